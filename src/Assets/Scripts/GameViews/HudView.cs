/*
 * Drives the in-game heads-up display: a clock that shows the turn's year and remaining time, a
 * help button, a current-task panel, and a sidebar whose task queue is built from a prefab in
 * Awake. Show subscribes to game, session, turn-timer and sibling-view events, then replays the
 * current turn and task so the display matches the session; Hide removes those subscriptions. Many
 * handlers set a shared interaction flag together with the panel's preview permission, and that
 * flag gates queue clicks. Clicking a queued task runs an overlay animation and then rewrites the
 * session so the clicked task becomes current and the old current task takes its slot.
 */
using System;
using System.Collections;
using Filament;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Summary, dates, and clock to display time remaining in an administration term
/// </summary>
public class HudView : BaseView
{
    #region Fields

    /// <summary>
    /// Holds the booleans this view drives: clock position ("ClockPosition/On",
    /// "ClockPosition/InBuilding"), "Fader" and "ContinueButton".
    /// </summary>
    [SerializeField]
    Animator _animator;

    [SerializeField]
    CurrentTaskControl _currentTaskControl;

    [SerializeField]
    ClockControl _clock;

    [SerializeField]
    Button _buttonHelp;

    [SerializeField]
    SidebarControl _sidebarPrefab;

    [SerializeField]
    Transform _sidebarMount;

    [SerializeField]
    Animator _buttonAnimator;

    /// <summary>
    /// False after a turn ends and while a speech, White House, task delegation, troop deployment
    /// or map zoom is in progress. While false, preview show and hide are ignored and queue clicks
    /// do nothing. Most writers also copy the value into _currentTaskControl.canPreview.
    /// </summary>
    bool _canInteractWithTasks;

    /// <summary>
    /// Created from _sidebarPrefab under _sidebarMount in Awake. The sidebarControl and
    /// enableSidebar properties, Show and Hide all dereference it, so Awake must run before them.
    /// </summary>
    SidebarControl _sidebar;

    #endregion

    #region Properties

    public ClockControl clock
    {
        get { return _clock; }
    }

    public CurrentTaskControl currentTaskControl
    {
        get { return _currentTaskControl; }
    }

    public SidebarControl sidebarControl
    {
        get { return _sidebar; }
    }

    /// <summary>
    /// Move clock to building mode
    /// </summary>
    /// <value><c>true</c> if clock building mode; otherwise, <c>false</c>.</value>
    public bool clockBuildingMode
    {
        // HandleEnterBuilding sets this to true when the White House or delegation view shows, and
        // HandleExitBuilding sets it back to false when that view hides.
        get { return _animator.GetBool("ClockPosition/InBuilding"); }
        set { _animator.SetBool("ClockPosition/InBuilding", value); }
    }

    public bool enableClock
    {
        get { return _animator.GetBool("ClockPosition/On"); }
        set
        {
            // Writes both the animator flag and the clock object's active state. The speech
            // handlers write only the animator flag, so the two can disagree, and the getter reads
            // only the animator.
            _animator.SetBool("ClockPosition/On", value);
            _clock.gameObject.SetActive(value);
        }
    }

    public bool enableSidebar
    {
        // Reports the sidebar's own active flag, not whether it is visible through its parents.
        get { return _sidebar.gameObject.activeSelf; }
        set
        {
            // Keeps the button animator's "Sidebar" state in step with the sidebar's visibility.
            _buttonAnimator.SetBool("Sidebar", value);
            _sidebar.gameObject.SetActive(value);
        }
    }

    public bool enableHelp
    {
        get { return _buttonHelp.gameObject.activeSelf; }
        set { _buttonHelp.gameObject.SetActive(value); }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Interaction starts out allowed and delegation off. The help listener is added once here
    /// rather than in Show, so it stays attached while the view is hidden.
    /// </summary>
    void Awake()
    {
        _canInteractWithTasks = true;
        _isDelegating = false;

        // Enable help button
        _buttonHelp.onClick.AddListener(HandleOnHelpClick);

        // Create sidebar mount
        _sidebar = Utils.Util.Mount<SidebarControl>(_sidebarPrefab, _sidebarMount);
    }

    /// <summary>
    /// Nothing is subscribed when the base Show fails, and the method then returns false.
    /// </summary>
    public override bool Show()
    {
        if (!base.Show())
        {
            return false;
        }

        // Turns
        Game.instance.onTurnStarted += HandleTurnStarted;
        Game.instance.onTurnEnded += HandleTurnEnded;

        // Session
        GameSession session = Game.instance.session;
        session.onCurrentTurnChanged += HandleCurrentTurnChanged;
        session.onPlayerAddedTask += HandlePlayerAddedTask;
        session.onPlayerRemovedTask += HandlePlayerRemovedTask;
        session.onCurrentTaskChanged += HandleCurrentTaskChanged;
        session.onCurrentTaskCompleted += HandleCurrentTaskCompleted;

        // Sidebar
        _sidebar.taskQueueControl.onQueuedTaskClick += HandleQueueTaskClick;

        //  Turn timer
        Utils.Timer timer = Game.instance.turnTimer;
        timer.onUpdate += HandleTurnUpdate;
        timer.onStop += HandleTurnPause;
        timer.onStart += HandleTurnResume;

        // Clock
        if (timer.active)
        {
            // Opens the clock if the turn timer is already running and closes it if not, the same
            // way HandleTurnResume and HandleTurnPause respond later.
            clock.Open(useSound: true);
        }
        else
        {
            clock.Close(useSound: true);
        }

        // WhiteHouse
        WhiteHouseView whiteHouseView = ViewManager.instance.GetView<WhiteHouseView>();

        // Each sibling view is optional and skipped when absent. The White House view and the
        // delegation view each get two handlers per event: one blocks or restores task
        // interaction, the other moves the clock into or out of building mode.
        if (whiteHouseView != null)
        {
            whiteHouseView.onShow += HandleWhiteHouseShow;
            whiteHouseView.onShow += HandleEnterBuilding;
            whiteHouseView.onHide += HandleWhiteHouseHide;
            whiteHouseView.onHide += HandleExitBuilding;
        }

        // Speech
        SpeechView speechView = ViewManager.instance.GetView<SpeechView>();

        if (speechView != null)
        {
            speechView.onShow += HandleOnSpeechShow;
            speechView.onHide += HandleOnSpeechHide;
        }

        // Cutscene
        DiplomacyCutsceneView diplomacyCutscene = ViewManager.instance.GetView<DiplomacyCutsceneView>();

        if (diplomacyCutscene != null)
        {
            diplomacyCutscene.onShow += HandleDiplomacyCutsceneShow;
            diplomacyCutscene.onHide += HandleDiplomacyCutsceneHide;
        }

        // Delegation
        DelegationView delegationView = ViewManager.instance.GetView<DelegationView>();

        if (delegationView != null)
        {
            delegationView.onShow += HandleDelegateViewShow;
            delegationView.onShow += HandleEnterBuilding;
            delegationView.onHide += HandleDelegateViewHide;
            delegationView.onHide += HandleExitBuilding;

            delegationView.onDelegateTaskStart += HandleDelegateTaskStart;
            delegationView.onDelegateTaskEnd += HandleDelegateTaskEnd;

            delegationView.onDeployTroopsStart += HandleDeployTroopsStart;
            delegationView.onDeployTroopsEnd += HandleDeployTroopsEnd;
        }

        // Military
        GameplayView gameplayView = ViewManager.instance.GetView<GameplayView>();

        if (gameplayView != null)
        {
            gameplayView.onZoomStart += HandleZoomStart;
            gameplayView.onZoomEnd += HandleZoomEnd;
        }

        // Current tasks
        _currentTaskControl.onFullPreviewHide += HandlePreviewHide;
        _currentTaskControl.onFullPreviewShow += HandlePreviewShow;

        // Initialize UI
        HandleCurrentTurnChanged(session.currentTurn);
        // Replays the current turn and task so the display catches up with changes made while
        // hidden. Passing a null location skips the overlay animation and goes straight to
        // UpdateCurrentTask. Both handlers return early unless the object is active in the
        // hierarchy.
        HandleCurrentTaskChanged(session.currentTaskId, location: null);

        return true;
    }

    /// <summary>
    /// Removes every subscription Show added, except the current-task preview events. If the base
    /// Hide fails, nothing is removed and the method returns false.
    /// </summary>
    public override bool Hide()
    {
        if (!base.Hide())
        {
            return false;
        }

        // Turns
        Game.instance.onTurnStarted -= HandleTurnStarted;
        Game.instance.onTurnEnded -= HandleTurnEnded;

        // Session
        GameSession session = Game.instance.session;
        session.onCurrentTurnChanged -= HandleCurrentTurnChanged;
        session.onPlayerAddedTask -= HandlePlayerAddedTask;
        session.onPlayerRemovedTask -= HandlePlayerRemovedTask;
        session.onCurrentTaskChanged -= HandleCurrentTaskChanged;
        session.onCurrentTaskCompleted -= HandleCurrentTaskCompleted;

        // Sidebar
        _sidebar.taskQueueControl.onQueuedTaskClick -= HandleQueueTaskClick;

        // Turn timer
        Utils.Timer timer = Game.instance.turnTimer;
        timer.onUpdate -= HandleTurnUpdate;
        timer.onStop -= HandleTurnPause;
        timer.onStart -= HandleTurnResume;

        // Views
        WhiteHouseView whiteHouseView = ViewManager.instance.GetView<WhiteHouseView>();

        if (whiteHouseView != null)
        {
            whiteHouseView.onShow -= HandleWhiteHouseShow;
            whiteHouseView.onShow -= HandleEnterBuilding;
            whiteHouseView.onHide -= HandleWhiteHouseHide;
            whiteHouseView.onHide -= HandleExitBuilding;
        }

        // Speech
        SpeechView speechView = ViewManager.instance.GetView<SpeechView>();

        if (speechView != null)
        {
            speechView.onShow -= HandleOnSpeechShow;
            speechView.onHide -= HandleOnSpeechHide;
        }

        // Cutscene
        DiplomacyCutsceneView diplomacyCutscene = ViewManager.instance.GetView<DiplomacyCutsceneView>();

        if (diplomacyCutscene != null)
        {
            diplomacyCutscene.onShow -= HandleDiplomacyCutsceneShow;
            diplomacyCutscene.onHide -= HandleDiplomacyCutsceneHide;
        }

        // Delegation
        DelegationView delegationView = ViewManager.instance.GetView<DelegationView>();

        if (delegationView != null)
        {
            delegationView.onShow -= HandleDelegateViewShow;
            delegationView.onShow -= HandleEnterBuilding;
            delegationView.onHide -= HandleDelegateViewHide;
            delegationView.onHide -= HandleExitBuilding;
            delegationView.onDelegateTaskStart -= HandleDelegateTaskStart;
            delegationView.onDelegateTaskEnd -= HandleDelegateTaskEnd;
            delegationView.onDeployTroopsStart -= HandleDeployTroopsStart;
            delegationView.onDeployTroopsEnd -= HandleDeployTroopsEnd;
        }

        // Military
        GameplayView gameplayView = ViewManager.instance.GetView<GameplayView>();

        if (gameplayView != null)
        {
            gameplayView.onZoomStart -= HandleZoomStart;
            gameplayView.onZoomEnd -= HandleZoomEnd;
        }

        return true;
    }

    /// <summary>
    /// Passes a queue slot index straight to the task queue control.
    /// </summary>
    public void ExpireTask(int index)
    {
        _sidebar.taskQueueControl.Expire(index);
    }

    void HandleTurnStarted()
    {
        // The chained assignment sets the interaction flag and the panel's preview permission to
        // the same value in one line.
        _currentTaskControl.canPreview = _canInteractWithTasks = true;
    }

    void HandleTurnEnded()
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
    }

    /// <summary>
    /// Runs when the full task preview closes. It is ignored while interaction is blocked. It
    /// re-enables queue tasks and turns off the fader and continue button that HandlePreviewShow
    /// turned on.
    /// </summary>
    void HandlePreviewHide()
    {
        if (!_canInteractWithTasks)
        {
            return;
        }

        _sidebar.taskQueueControl.EnableTasks(false);

        _animator.SetBool("Fader", false);
        _animator.SetBool("ContinueButton", false);
    }

    /// <summary>
    /// Runs when the full preview opens. The queue is disabled, so HandleQueueTaskClick cannot
    /// start a swap while the preview covers the screen.
    /// </summary>
    void HandlePreviewShow()
    {
        if (!_canInteractWithTasks)
        {
            return;
        }

        _sidebar.taskQueueControl.DisableTasks();

        _animator.SetBool("Fader", true);
        _animator.SetBool("ContinueButton", true);
    }

    #region Diplomacy Cutscene

    void HandleDiplomacyCutsceneShow(BaseView view)
    {
        // Hides the clock object directly rather than through enableClock, so the animator flag is
        // left as it was.
        _clock.gameObject.SetActive(false);
    }

    void HandleDiplomacyCutsceneHide(BaseView view)
    {
        _clock.gameObject.SetActive(true);
    }

    #endregion

    #region Whitehouse

    void HandleEnterBuilding(BaseView view)
    {
        clockBuildingMode = true;
    }

    void HandleExitBuilding(BaseView view)
    {
        clockBuildingMode = false;
    }
    #endregion

    #region Timer
    /// <summary>
    /// Closes the clock when the turn timer stops. Sound plays only if the animator's clock-on flag
    /// is set, so a pause during a speech is silent.
    /// </summary>
    void HandleTurnPause(Utils.Timer timer)
    {
        _clock.Close(useSound: enableClock);
    }

    void HandleTurnResume(Utils.Timer timer)
    {
        _clock.Open(useSound: enableClock);
    }
    #endregion

    #region Help
    void HandleOnHelpClick()
    {
        // The clock is hidden while the help view is open and shown again in HandleOnHelpClosed.
        _clock.gameObject.SetActive(false);

        HelpView helpView = ViewManager.instance.GetView<HelpView>();
        // Subscribes on every click and unsubscribes in the close handler, so each opening gets
        // exactly one close callback.
        helpView.onHide += HandleOnHelpClosed;
        helpView.Show();
    }

    void HandleOnHelpClosed(BaseView view)
    {
        view.onHide -= HandleOnHelpClosed;

        _clock.gameObject.SetActive(true);
    }

    #endregion

    #region Speech

    void HandleOnSpeechShow(BaseView view)
    {
        // Moves only the clock's animator position. The clock object stays active, so timer
        // updates keep reaching it.
        _animator.SetBool("ClockPosition/On", false);
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
        _sidebar.taskQueueControl.DisableTasks();
    }

    void HandleOnSpeechHide(BaseView view)
    {
        _animator.SetBool("ClockPosition/On", true);
        _currentTaskControl.canPreview = _canInteractWithTasks = true;
        _sidebar.taskQueueControl.EnableTasks(true);
    }

    #endregion

    #region Map view

    void HandleZoomStart()
    {
        // During a map zoom, task preview, queue clicks and the help button are all blocked;
        // HandleZoomEnd restores them.
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
        _buttonHelp.interactable = false;
    }

    void HandleZoomEnd()
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = true;
        _buttonHelp.interactable = true;
    }

    #endregion

    #region Delegation

    /// <summary>
    /// True between the delegation view's show and hide. It selects the Delegate overlay location
    /// for swaps and the Delegate state in UpdateCurrentTask.
    /// </summary>
    private bool _isDelegating;

    void HandleDeployTroopsEnd()
    {
        _currentTaskControl.ShowPapers();
    }

    void HandleDeployTroopsStart()
    {
        // Runs as a coroutine so the wait below does not block the caller.
        StartCoroutine(HandleDeployTroopsStart_Delay());
    }

    IEnumerator HandleDeployTroopsStart_Delay()
    {
        // Blocks task interaction and switches the panel to its Military state. The papers are
        // hidden 0.4 seconds of scaled time later, and HandleDeployTroopsEnd shows them again.
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
        _sidebar.taskQueueControl.DisableTasks();

        _currentTaskControl.GotoState(CurrentTaskControl.State.Military);

        yield return new WaitForSeconds(0.4f);

        _currentTaskControl.HidePapers();
    }

    void HandleDelegateTaskStart()
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
        _sidebar.taskQueueControl.DisableTasks();
    }

    void HandleDelegateTaskEnd()
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = true;
        _sidebar.taskQueueControl.EnableTasks(true);
    }

    #endregion

    #region WhiteHouse

    void HandleWhiteHouseShow(BaseView view)
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = false;
        _sidebar.taskQueueControl.DisableTasks();
    }

    void HandleWhiteHouseHide(BaseView view)
    {
        _currentTaskControl.canPreview = _canInteractWithTasks = true;
        _sidebar.taskQueueControl.EnableTasks(false);
    }

    void HandleDelegateViewShow(BaseView view)
    {
        // The Delegate state is applied only when a task is current. _isDelegating is set either
        // way, so a task that becomes current later still gets the Delegate state.
        if (Game.instance.session.currentTaskId != null)
        {
            _currentTaskControl.GotoState(CurrentTaskControl.State.Delegate);
        }

        _isDelegating = true;
    }

    void HandleDelegateViewHide(BaseView view)
    {
        if (Game.instance.session.currentTaskId != null)
        {
            // Returns a current task to Preview when delegation closes.
            _currentTaskControl.GotoState(CurrentTaskControl.State.Preview);
        }

        _isDelegating = false;
    }
    #endregion

    #region Swapping

    /// <summary>
    /// Is the user currently swapping tasks?
    /// </summary>
    private bool _isSwappingTasks;

    /// <summary>
    /// Swap callback
    /// </summary>
    public System.Action onTaskSwapStart;

    /// <summary>
    /// Complete callback
    /// </summary>
    public System.Action onTaskSwapEnd;

    /// <summary>
    /// Starts moving a clicked queued task into the current-task position. Clicks are ignored while
    /// the HUD is inactive, interaction is blocked, a swap is running here or in the overlay, or
    /// the full preview is open.
    /// </summary>
    void HandleQueueTaskClick(QueuedTaskControl queueTask)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (!_canInteractWithTasks || _isSwappingTasks
            || _currentTaskControl.state == CurrentTaskControl.State.FullPreview)
        {
            return;
        }

        OverlayView taskOverlay = ViewManager.instance.GetView<OverlayView>();

        if (taskOverlay.isSwapping)
        {
            return;
        }

        // Marks a swap as running. Until HandleOnQueueTaskClick_Complete clears the flag, further
        // clicks and session add and current-task events are ignored here.
        _isSwappingTasks = true;
        _currentTaskControl.canPreview = false;

        int index = _sidebar.taskQueueControl.GetSlot(queueTask.taskId);

        if (index == -1)
        {
            Debug.LogError("Task '" + queueTask.taskId + "' does not exist in queue!");

            return;
        }

        // Queue slots map to TaskLocation values offset by one: slot 0 gives value 1, and slot 2
        // gives value 3. The add and remove handlers use the same mapping.
        TaskLocation location = (TaskLocation)(index + 1);

        GameSession session = Game.instance.session;

        // With no current task, the clicked task just flies into the current position. Otherwise
        // the overlay exchanges the current task with the clicked one. Both paths call the same
        // milestone and completion handlers.
        if (session.currentTaskId == null)
        {
            taskOverlay.TaskTransition(queueTask.taskId, 
                location, 
                _isDelegating ? TaskLocation.CurrentTaskOverlayDelegate : TaskLocation.CurrentTaskOverlay,
                onMilestone: () =>
                {
                    HandleOnQueueTaskClick_Swap(queueTask.taskId);
                }, 
                onComplete: () =>
                {
                    HandleOnQueueTaskClick_Complete(queueTask.taskId);
                });
        }
        else
        {
            taskOverlay.TaskSwap(session.currentTaskId, 
                _isDelegating ? TaskLocation.CurrentTaskOverlayDelegate : TaskLocation.CurrentTaskOverlay, 
                queueTask.taskId,
                location,
                onMilestone: () =>
                {
                    HandleOnQueueTaskClick_Swap(queueTask.taskId);
                },
                onComplete: () =>
                {
                    HandleOnQueueTaskClick_Complete(queueTask.taskId);
                });
        }

        // Raised right after the overlay animation starts, not when it finishes.
        if (onTaskSwapStart != null)
        {
            onTaskSwapStart();
        }
    }

    void HandleOnQueueTaskClick_Swap(string taskId)
    {
        // The slot is looked up again because the queue may have changed while the animation ran.
        int index = _sidebar.taskQueueControl.GetSlot(taskId);

        if (index == -1)
        {
            Debug.LogError("Task '" + taskId + "' does not exist in queue!");

            return;
        }

        // At the overlay milestone, the source slot and the current panel are hidden so that only
        // the animated copies are visible.
        _sidebar.taskQueueControl.HideSlot(index);
        _currentTaskControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finishes a swap. It restores the panel, clears the swap flag and shows the slot again. It
    /// then removes the clicked task from the session, puts the previous current task into that
    /// same slot, and makes the clicked task current. For example, clicking the task in slot 2
    /// while A is current leaves A in slot 2 and the clicked task current.
    /// </summary>
    void HandleOnQueueTaskClick_Complete(string taskId)
    {
        GameSession session = Game.instance.session;

        _currentTaskControl.gameObject.SetActive(true);

        // The flag is cleared before the session calls below, so any add or current-task events
        // they raise are not filtered out by it.
        _isSwappingTasks = false;
        _currentTaskControl.canPreview = true;

        int index = _sidebar.taskQueueControl.GetSlot(taskId);

        if (index == -1)
        {
            Debug.LogError("Task '" + taskId + "' does not exist in queue!");

            return;
        }

        _sidebar.taskQueueControl.ShowSlot(index);

        session.RemovePlayerTask(taskId);

        if (session.currentTaskId != null)
        {
            session.AddPlayerTask(session.currentTaskId, index);
        }

        session.SetCurrentTask(taskId);

        if (onTaskSwapEnd != null)
        {
            onTaskSwapEnd();
        }
    }

    #endregion

    #region Current task

    /// <summary>
    /// Handles when current task has completed
    /// </summary>
    /// <param name="taskId">Task identifier</param>
    void HandleCurrentTaskCompleted(string taskId)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        _currentTaskControl.Finish();
    }

    /// <summary>
    /// Handles when current task has changed
    /// </summary>
    void HandleCurrentTaskChanged(string taskId, TaskLocation? location)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            // While inactive, the panel is set to Off instead of being left showing a stale task.
            // Show later replays the current task.
            _currentTaskControl.GotoState(CurrentTaskControl.State.Off);
            return;
        }

        // Ignore because the swapping flow will handle it
        if (_isSwappingTasks)
        {
            return;
        }

        // When a source location is given, the overlay animates the task from there into the paper
        // preview, and the panel updates only when the animation completes. Without a location, it
        // updates at once.
        if (location != null)
        {
            ViewManager.instance.GetView<OverlayView>().TaskTransition(taskId, 
                (TaskLocation)location, 
                TaskLocation.PaperPreview,
                onMilestone: null,
                onComplete: HandleCurrentTaskChanged_Complete);
        }
        else
        {
            UpdateCurrentTask();
        }
    }

    void HandleCurrentTaskChanged_Complete()
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            // The HUD may have been hidden while the transition was playing.
            return;
        }

        UpdateCurrentTask();
    }

    void UpdateCurrentTask()
    {
        GameSession session = Game.instance.session;

        if (session.currentTaskId != null)
        {
            // Loads the session's current task into the panel, then chooses Delegate or Preview
            // from _isDelegating; with no current task, the panel goes Off.
            _currentTaskControl.SetTask(session.currentTaskId);

            if (_isDelegating)
            {
                _currentTaskControl.GotoState(CurrentTaskControl.State.Delegate);
            }
            else
            {
                _currentTaskControl.GotoState(CurrentTaskControl.State.Preview);
            }
        }
        else
        {
            _currentTaskControl.GotoState(CurrentTaskControl.State.Off);
        }
    }
    #endregion

    #region Task Queue

    void HandlePlayerRemovedTask(string taskId, int index, TaskLocation? location)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            // While inactive, the task is removed from the queue at once with no animation, so the
            // queue does not keep stale entries.
            _sidebar.taskQueueControl.Remove(taskId, true);
            return;
        }

        if (location != null)
        {
            // Animates the task from its slot (slot index + 1) to the given destination. The slot
            // is hidden at the milestone, and the queue entry is removed only when the animation
            // completes.
            ViewManager.instance.GetView<OverlayView>().TaskTransition(taskId, 
                (TaskLocation)(index + 1), 
                (TaskLocation)location,
                onMilestone: () =>
                {
                    HandleOnTaskRemoved_Swap(index);
                },
                onComplete: () =>
                {
                    HandleOnTaskRemoved_Complete(taskId);
                });
        }
        else
        {
            _sidebar.taskQueueControl.Remove(taskId, true);
        }
    }

    void HandleOnTaskRemoved_Swap(int index)
    {
        _sidebar.taskQueueControl.HideSlot(index);
    }

    void HandleOnTaskRemoved_Complete(string taskId)
    {
        _sidebar.taskQueueControl.Remove(taskId, true);
    }

    void HandlePlayerAddedTask(string taskId, int index, TaskLocation? location)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // swap flow already handles scenario
        if (_isSwappingTasks)
        {
            return;
        }

        // The task enters the queue at once, but its slot stays hidden while the overlay flies the
        // task in from the given location to the slot. HandleOnTaskAdded_Complete shows the slot
        // when the animation completes.
        _sidebar.taskQueueControl.Add(taskId, index);

        if (location != null)
        {
            _sidebar.taskQueueControl.HideSlot(index);

            ViewManager.instance.GetView<OverlayView>().TaskTransition(taskId, 
                (TaskLocation)location, 
                (TaskLocation)(index + 1),
                onMilestone: null,
                onComplete: () =>
                {
                    HandleOnTaskAdded_Complete(index);
                });
        }
    }

    void HandleOnTaskAdded_Complete(int index)
    {
        _sidebar.taskQueueControl.ShowSlot(index);
    }
    #endregion

    #region Timer
    /// <summary>
    /// Update timer clock UI
    /// </summary>
    /// <param name="timer">Timer that was updated</param>
    void HandleTurnUpdate(Utils.Timer timer)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Reads the game's turn timer rather than the timer argument, and shows its percent value
        // on the clock.
        _clock.SetTime(Game.instance.turnTimer.percent);
    }
    #endregion

    #region Session
    /// <summary>
    /// Update the displayed year
    /// </summary>
    /// <param name="value">The current turn index</param>
    void HandleCurrentTurnChanged(int value)
    {
        // Ignore if not active, state will be reset next time view is shown
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Looks up the display year by turn index in the settings list, so the index must be a
        // valid position in that list.
        _clock.SetYear(SettingsManager.instance.settings.turns[value].displayYear);
    }
    #endregion
    #endregion
}
