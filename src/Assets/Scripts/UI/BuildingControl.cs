/*
 * Makes a map building clickable: hovering over it or its tooltip tints its graphic, and a click
 * sends the player to the building's waypoint when the building is both clickable and available.
 * On arrival it may first park the current task back in the paper stack, then stops the turn
 * timer, disables every building click, zooms in and shows the department's view. When that view
 * hides, gameplay returns, the camera unzooms, the next queued task starts, the timer restarts and
 * clicks are re-enabled. Arrival and destination-set handlers are subscribed per trip and removed
 * either on arrival or when the player is given a new destination.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuildingControl : MonoBehaviour
{
    [SerializeField]
    private PointerListeners _pointerListeners;
    [SerializeField]
    private Graphic _graphic;
    [SerializeField]
    private WaypointCreator _waypoint;
    [SerializeField]
    private DepartmentType _department;
    [SerializeField]
    private Transform _zoomPoint;
    [SerializeField]
    private bool _disableCurrentTask;
    [SerializeField]
    private AvatarControl.Facing _avatarExitFacing;
    [SerializeField]
    private AvatarControl.Facing _avatarEnterFacing;
    [SerializeField]
    private Color _colorNormal = Color.white;
    [SerializeField]
    private Color _colorHover = Color.white;
    /// <summary>
    /// Raised by the isAvailable setter on every assignment, even when the value does not change.
    /// </summary>
    public System.Action<bool> onAvailableChange;
    public System.Action onEnterBuilding;
    public System.Action onExitBuilding;
    private bool _isOverTooltip;
    private bool _isAvailable;
    private bool _isOver;
    
    /// <summary>
    /// Independent of availability; GotoBuilding needs both to be true.
    /// </summary>
    public bool isClickable { get; set; }
    
    public bool isOverTooltip
    {
        get
        {
            return _isOverTooltip;
        }
        
        // Recomputes the tint at once, since the tooltip counts as hovering the building.
        set
        {
            _isOverTooltip = value;
            CheckHoverState();
        }
    }
    
    public DepartmentType department
    {
        get { return _department; }
    }
    
    public bool isAvailable
    {
        get
        {
            return _isAvailable;
        }
        
        // Only raises onAvailableChange; the tint is recomputed on the next hover change.
        set
        {
            _isAvailable = value;
            
            if (onAvailableChange != null) { onAvailableChange(value); }
        }
    }
    
    public WaypointCreator waypoint
    {
        get { return _waypoint; }
    }
    
    private void Awake()
    {
        _pointerListeners.onUp += HandleOnClick;
        _pointerListeners.onEnter += HandleOnEnter;
        _pointerListeners.onExit += HandleOnExit;
        
        isClickable = true;
        // Assigned through the property so CheckHoverState also runs; with availability still
        // false this sets the normal colour.
        isOverTooltip = false;
        _isOver = false;
        _graphic.color = _colorNormal;
    }
    
    /// <summary>
    /// Clears hover state from before the object was disabled, and the property re-tints the
    /// graphic.
    /// </summary>
    private void OnEnable()
    {
        _isOver = false;
        isOverTooltip = false;
    }
    
    /// <summary>
    /// An unavailable building always shows the normal colour; an available one shows the hover
    /// colour while the pointer is over the building or its tooltip.
    /// </summary>
    private void CheckHoverState()
    {
        if (!isAvailable)
        {
            _graphic.color = _colorNormal;
        }
        else if (_isOverTooltip || _isOver)
        {
            _graphic.color = _colorHover;
        }
        else
        {
            _graphic.color = _colorNormal;
        }
    }
    
    private void HandleOnEnter()
    {
        _isOver = true;
        CheckHoverState();
    }
    
    private void HandleOnExit()
    {
        _isOver = false;
        CheckHoverState();
    }
    
    private void HandleOnClick()
    {
        GotoBuilding();
    }
    
    /// <summary>
    /// Returns false, with no sound or movement, when the building is not clickable or not
    /// available. The destination is found by the waypoint creator's name. If the player already
    /// stands at that waypoint and is still, arrival is handled immediately; if it is there but
    /// moving, nothing is subscribed and true is still returned.
    /// </summary>
    public bool GotoBuilding()
    {
        if (!isClickable || !isAvailable) { return false; }
        
        Game.instance.PlaySFX("click_to_move_indicator");

        GameplayView gameplay = ViewManager.instance.GetView<GameplayView>();
        Waypoint destination = gameplay.waypointManager.GetWaypointByName(_waypoint.name);
        if (destination != gameplay.player.currentWaypoint)
        {
            gameplay.player.SetDestination(destination);
            
            // Subscribed after SetDestination, so only a later destination change triggers
            // HandleOnDestinationSet and cancels this trip.
            gameplay.player.onArrive += HandleOnArrive;
            gameplay.player.onDestinationSet += HandleOnDestinationSet;
        }
        else if (!gameplay.player.isMoving)
        {
            HandleOnArrive();
        }
        
        return true;
    }
    
    private void HandleOnArrive()
    {
        // The White House cannot be entered while "BillKids01" has no free slots; the aide
        // explains instead.
        if (_department == DepartmentType.WhiteHouse && Game.instance.session.GetAvailableSlots("BillKids01") <= 0)
        {
            ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_QueueFull" }));
            return;
        }
        
        StartCoroutine(HandleOnArrive_Delay());
    }
    
    private IEnumerator HandleOnArrive_Delay()
    {
        // We yield here in order to let any coroutines (such as a queueing task) set a
        // flag that would prevent us for entering the building
        yield return new WaitForEndOfFrame();
        
        GameplayView gameplay = ViewManager.instance.GetView<GameplayView>();
        PlayerControl player = gameplay.player;
        // From here the trip is over, so the handlers are removed, every building stops taking
        // clicks and the turn timer stops before entering.
        player.avatar.SetFacing(_avatarEnterFacing);
        player.onArrive -= HandleOnArrive;
        player.onDestinationSet -= HandleOnDestinationSet;
        gameplay.DisableAllBuildingClicks();
        Game.instance.turnTimer.Stop();

        if (_disableCurrentTask)
        {
            // Wait for swap to complete before queueing current task
            OverlayView overlay = ViewManager.instance.GetView<OverlayView>();
            if (overlay.isSwapping)
            {
                // HandlePreviousSwapComplete unsubscribes itself, so it runs once per swap.
                overlay.onSwapComplete += HandlePreviousSwapComplete;
            }
            else
            {
                StartCoroutine(QueueCurrentTask_CR());
            }
        }
        else
        {            
            EnterBuilding();
        }
    }

    private void HandlePreviousSwapComplete()
    {
        ViewManager.instance.GetView<OverlayView>().onSwapComplete -= HandlePreviousSwapComplete;
        StartCoroutine(HandlePreviousSwapComplete_CR());
    }

    private IEnumerator HandlePreviousSwapComplete_CR()
    {
        // We yield for a bit because there is a delay in the overlay view before we can use all buildings
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(QueueCurrentTask_CR());
    }

    /// <summary>
    /// Puts the current task back into the player's queue at the paper preview, waits 0.1 s, then
    /// clears the current task before entering.
    /// </summary>
    private IEnumerator QueueCurrentTask_CR()
    {
        GameSession session = Game.instance.session;
        
        if (session.currentTaskId != null)
        {
            session.AddPlayerTask(session.currentTaskId, 0, TaskLocation.PaperPreview);
            yield return new WaitForSeconds(0.1f);  // Wait for new task to arrive in paper stack, causing stack to initialize
            session.SetCurrentTask(null);
        }
        
        EnterBuilding();
    }
    
    /// <summary>
    /// Does nothing when the turn is no longer active. Otherwise it listens for the turn ending so
    /// the zoom can be reset mid-zoom, zooms to the negated zoom point, and raises onEnterBuilding
    /// as soon as the zoom starts rather than when it ends.
    /// </summary>
    private void EnterBuilding()
    {
        if (!Game.instance.isTurnActive) { return; }
        
        Game.instance.onTurnEnded += HandleTurnEnded;
        ViewManager.instance.GetView<GameplayView>().ZoomTo(-_zoomPoint.position, HandleOnArrive_ZoomComplete);

        if (onEnterBuilding != null) { onEnterBuilding(); }
    }

    private void HandleTurnEnded()
    {
        Game.instance.onTurnEnded -= HandleTurnEnded;
        
        ViewManager.instance.GetView<GameplayView>().ResetZoom();
    }
    
    /// <summary>
    /// The zoom finished, so the turn-ended listener is no longer needed; gameplay is hidden and
    /// the view is chosen by department and, for the Capitol, by the current turn's congress type.
    /// </summary>
    private void HandleOnArrive_ZoomComplete()
    {
        Game.instance.onTurnEnded -= HandleTurnEnded;
        
        GameplayView gameplay = ViewManager.instance.GetView<GameplayView>();
        gameplay.Hide();
        
        if (_department == DepartmentType.Capitol)
        {
            Settings.Turn curSettings = SettingsManager.instance.settings.turns[Game.instance.session.currentTurn];
            
            // Inauguration resets the zoom and re-enables clicks right away; when the agenda view
            // hides, the turn ends.
            if (curSettings.congressType == Settings.Turn.CongressType.Inaguration)
            {
                AgendaSelectionView view = ViewManager.instance.GetView<AgendaSelectionView>();
                view.onHide += HandleOnAgendaSelectionComplete;
                view.Show();
                
                gameplay.ResetZoom();
                ViewManager.instance.GetView<GameplayView>().EnableAllBuildingClicks();
                return;
            }
            else if (curSettings.congressType == Settings.Turn.CongressType.AgendaSpeech)
            {
                SpeechView view = ViewManager.instance.GetView<SpeechView>();
                view.onHide += HandleOnViewHide;
                view.Show();
                
                GameSession session = Game.instance.session;
                // A value of -1 means no pending congress invite; otherwise that event is marked
                // complete and the id reset.
                if (session.currentCongressInviteId != -1)
                {
                    EventState eventState = session.GetEvent(session.currentCongressInviteId);
                    eventState.isComplete = true;
                    session.currentCongressInviteId = -1;
                }
                return;
            }
            else if (curSettings.congressType == Settings.Turn.CongressType.Farewell)
            {
                gameplay.ResetZoom();
                Game.instance.EndGame();
                return;
            }
        }
        else if (_department == DepartmentType.WhiteHouse)
        {
            WhiteHouseView view = ViewManager.instance.GetView<WhiteHouseView>();
            view.onHide += HandleOnViewHide;
            view.Show();
            return;
        }
        else
        {
            DelegationView delegationView = ViewManager.instance.GetView<DelegationView>();
            delegationView.onHide += HandleOnViewHide;
            delegationView.Show(_department);
        }
    }
    
    private void HandleOnAgendaSelectionComplete(BaseView view)
    {
        view.onHide -= HandleOnAgendaSelectionComplete;
        Game.instance.EndTurn();
    }
    
    private void HandleOnViewHide(BaseView view)
    {
        view.onHide -= HandleOnViewHide;
        
        // Started on Game.instance rather than on this component, so it does not depend on this
        // building's object being active.
        Game.instance.StartCoroutine(HandleOnViewHide_Delay());
    }
    
    /// <summary>
    /// Shows gameplay, turns the avatar to the exit facing and unzooms. If no task is current and
    /// tasks are queued, the next one is taken from the paper preview and made current after 0.85
    /// s.
    /// </summary>
    private IEnumerator HandleOnViewHide_Delay()
    {
        GameplayView gameplay = ViewManager.instance.GetView<GameplayView>();
        
        gameplay.Show();
        gameplay.player.avatar.SetFacing(_avatarExitFacing);
        
        gameplay.Unzoom(HandleOnViewHide_UnzoomComplete);
        
        GameSession session = Game.instance.session;
        if (session.currentTaskId == null && session.playerTasks.Count > 0)
        {
            string newTask = session.DequeuePlayerTask(TaskLocation.PaperPreview);
            
            yield return new WaitForSeconds(0.85f); // Wait out animation and a breath
            
            // Start next task
            session.SetCurrentTask(newTask);
        }
    }
    
    private void HandleOnViewHide_UnzoomComplete()
    {
        StartCoroutine(HandleOnViewHide_UnzoomComplete_CR());
    }
    
    private IEnumerator HandleOnViewHide_UnzoomComplete_CR()
    {
        // Start timer again
        Game.instance.turnTimer.Start();
        
        yield return new WaitForSeconds(0.85f); // Wait out animation and a breath
        
        // Clicks come back only when the aide has no queued messages; onExitBuilding is raised
        // either way.
        if (ViewManager.instance.GetView<AideView>().queuedMessageCount == 0)
        {
            ViewManager.instance.GetView<GameplayView>().EnableAllBuildingClicks();
        }
        
        if (onExitBuilding != null) { onExitBuilding(); }
    }
    
    /// <summary>
    /// The player got a new destination before arriving, so this building's arrival handling is
    /// dropped.
    /// </summary>
    private void HandleOnDestinationSet()
    {
        PlayerControl player = ViewManager.instance.GetView<GameplayView>().player;
        player.onArrive -= HandleOnArrive;
        player.onDestinationSet -= HandleOnDestinationSet;
    }
}
