/*
 * Shows the current task's paper (bill, diplomacy or military) and moves it between animator
 * positions as the player previews, expands, delegates or finishes it. Awake mounts one instance
 * of each paper prefab under a shared mount and hides them all, and SetTask later turns on only
 * the one matching the task type. GotoState drives the animator's "Position" integer and records
 * the previous state, which the full-preview close uses to go back. Opening the full preview stops
 * the turn timer if it was running, and closing restarts it only in that case. While the finish
 * animation runs, both buttons ignore clicks.
 */
using Filament.Util;
using System;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class CurrentTaskControl : MonoBehaviour
{
    [Serializable]
    public class PapersContainer
    {
        /// <summary>
        /// Each prefab is instantiated once in Awake under papersMount and reused for every task.
        /// </summary>
        public LawContentControl lawPrefab;
        public MilitaryContentControl militaryPrefab;
        public DiplomacyContentControl diplomacyPrefab;
        public Transform papersMount;
    }

    public enum State 
    {
        Off, Preview, FullPreview, Delegate, Military
    }

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Button _buttonPreview;

    [SerializeField]
    private Button _buttonFull;

    [SerializeField]
    private PapersContainer _papers;

    [SerializeField]
    private PointerListeners _listeners;

    public bool canPreview
    {
        get;
        set;
    }

    public Action onFullPreviewShow;
    public Action onFullPreviewHide;

    /// <summary>
    /// State held before the latest assignment to state; the full preview returns to it when
    /// closed.
    /// </summary>
    private State _lastState;
    private State _state;

    private LawContentControl _lawControl;
    private MilitaryContentControl _militaryControl;
    private DiplomacyContentControl _diplomacyControl;

    /// <summary>
    /// True from Finish starting the animation until Finish_Complete; both click handlers ignore
    /// input while it is set.
    /// </summary>
    private bool _finishAnim;
    /// <summary>
    /// Set when HandlePreviewClick stopped a running turn timer, so HandleFullClick restarts the
    /// timer only in that case.
    /// </summary>
    private bool _wasTimePaused;

    private void Awake()
    {
        _buttonPreview.onClick.AddListener(HandlePreviewClick);
        _buttonFull.onClick.AddListener(HandleFullClick);

        _lawControl = Util.Mount(_papers.lawPrefab, _papers.papersMount);
        _lawControl.gameObject.SetActive(false);

        _militaryControl = Util.Mount(_papers.militaryPrefab, _papers.papersMount);
        _militaryControl.gameObject.SetActive(false);

        _diplomacyControl = Util.Mount(_papers.diplomacyPrefab, _papers.papersMount);
        _diplomacyControl.gameObject.SetActive(false);

        // Goes through the setter, so _lastState also becomes Off, the default of _state.
        state = State.Off;

        _finishAnim = false;
        canPreview = true;

        _listeners.onEnter += HandlePointerEnter;
        _listeners.onExit += HandlePointerExit;
    }

    private void HandlePointerEnter()
    {
        _animator.SetBool("Hover", true);
    }

    private void HandlePointerExit()
    {
        _animator.SetBool("Hover", false);
    }

    public void ShowPapers()
    {
        _papers.papersMount.gameObject.SetActive(true);
    }
    public void HidePapers()
    {
        _papers.papersMount.gameObject.SetActive(false);
    }

    public State state
    {
        get
        {
            return _state;
        }
        // Every assignment shifts the old value into _lastState, e.g. Preview then FullPreview
        // leaves _lastState at Preview; setting the same state twice makes both equal.
        private set
        {
            _lastState = _state;
            _state = value;
        }
    }

    /// <summary>
    /// Preview, FullPreview, Delegate and Military map to Position 1 to 4; Off deactivates the
    /// whole object without touching the animator. The state is recorded after the switch, so
    /// _lastState keeps the state left.
    /// </summary>
    public void GotoState(State state)
    {
        switch(state)
        {
            case State.Off:
                gameObject.SetActive(false);
                break;
            case State.Preview:
                gameObject.SetActive(true);
                _animator.SetInteger("Position", 1);
                break;
            case State.FullPreview:
                gameObject.SetActive(true);
                _animator.SetInteger("Position", 2);
                break;
            case State.Delegate:
                gameObject.SetActive(true);
                _animator.SetInteger("Position", 3);
                break;
            case State.Military:
                gameObject.SetActive(true);
                _animator.SetInteger("Position", 4);
                break;
        }
        this.state = state;
    }

    public void Expire()
    {
        _animator.SetBool("Expired", true);
    }

    public void Finish()
    {
        // Only Delegate or Military may finish; any other state logs and returns without
        // animating.
        if (state != State.Delegate && state != State.Military)
        {
            Debug.LogError("Finish animation only works in Delegate state.");
            return;
        }

        // Subscribes before firing the trigger so the end of the "Finish" animator state is
        // caught.
        StateListener.Find(_animator, "Finish").onStateEnd += Finish_Complete;
        _animator.SetTrigger("Action");
        _finishAnim = true;
    }

    private void Finish_Complete(StateListener listener)
    {
        // Unsubscribes first so a later Finish does not call this twice, then hides the control
        // and lets clicks through again.
        listener.onStateEnd -= Finish_Complete;
        GotoState(State.Off);
        _finishAnim = false;
    }

    public void SetTask(string taskId)
    {
        BaseTaskContent task = ContentManager.instance.GetTask(taskId);

        // An unknown id logs and leaves the currently shown paper as it was.
        if (task == null)
        {
            Debug.LogError("Task '" + taskId + "' does not exist!");
            return;
        }

        // All papers are hidden first, so a task type matching none of the branches below leaves
        // no paper shown.
        _lawControl.gameObject.SetActive(false);
        _diplomacyControl.gameObject.SetActive(false);
        _militaryControl.gameObject.SetActive(false);

        if (task.type == TaskType.Bill)
        {
            _lawControl.SetContent(task as BillTaskContent);
            _lawControl.gameObject.SetActive(true);
            return;
        }

        if (task.type == TaskType.Diplomacy)
        {
            _diplomacyControl.SetContent(task as DiplomacyTaskContent);
            _diplomacyControl.gameObject.SetActive(true);
            return;
        }

        if (task.type == TaskType.Military)
        {
            _militaryControl.SetContent(task as MilitaryTaskContent);
            _militaryControl.gameObject.SetActive(true);
            return;

        }
    }

    private void HandlePreviewClick()
    {
        if (_finishAnim || !canPreview)
        {
            return;
        }

        // Only Preview or Delegate open the full preview; clicks in Military or Off do nothing.
        if (state == State.Preview || state == State.Delegate)
        {
            GotoState(State.FullPreview);

            if (onFullPreviewShow != null)
            {
                onFullPreviewShow();
            }

            if (Game.instance.turnTimer.active)
            {
                // pause time
                _wasTimePaused = true;
                Game.instance.turnTimer.Stop();
            }
            else
            {
                _wasTimePaused = false;
            }

            // The preview button stays disabled until HandleFullClick closes the full preview.
            _buttonPreview.interactable = false;
        }
    }

    private void HandleFullClick()
    {
        if (_finishAnim || !canPreview)
        {
            return;
        }

        if (state == State.FullPreview)
        {
            // Returns to whichever of Preview or Delegate was held before opening.
            GotoState(_lastState);

            if (onFullPreviewHide != null)
            {
                onFullPreviewHide();
            }

            // if we were counting down, continue ticking
            var gameplayView = ViewManager.instance.GetView<GameplayView>();

            // Restarts only if this control stopped the timer and the gameplay view is still
            // active in the hierarchy.
            if (_wasTimePaused  && gameplayView.gameObject.activeInHierarchy)
            {
                Game.instance.turnTimer.Start();
            }

            _buttonPreview.interactable = true;
        }
    }
}
