/*
 * Plays the diplomacy trip cutscene. It fast-forwards the turn clock by the flight duration and
 * resolves game events that fall inside that skipped window. It then animates either a secret
 * arrival or a plane, newspaper and mailbox sequence, and finally hides. Show sets all per-trip
 * state, and animator state listeners chain the handlers, each removing itself before the next is
 * subscribed. In the plane path, arrival leads to the newspaper, the newspaper to the results, the
 * Continue button to departure, and departure to a clock sweep from the saved start time to the
 * end time; the secret path applies the same results between its arrive and depart states.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Filament.Util;
using Utils;

public class DiplomacyCutsceneView : BaseView {
    // ================= Serialized Fields (assigned in inspector) ================

    [System.Serializable]
    public class MailboxContainer {
        public Animator animator;
        public Text count;
    }

    [System.Serializable]
    public class NewpaperContainer {
        public Text header;
        public Text subheader;
        public Button buttonContinue;
    }

    [SerializeField]
    private Animator _clockInAnimator;

    [SerializeField]
    private ClockControl _clock;

    [SerializeField]
    private Animator _planeAnimator;

    [SerializeField]
    private Animator _secretAnimator;

    [SerializeField]
    private MailboxContainer _mailbox;

    [SerializeField]
    private NewpaperContainer _newspaper;

    [SerializeField]
    private SidebarControl _sidebarPrefab;

    [SerializeField]
    private Transform _sidebarMount;

    // ================== Private members ==================

    private bool _showSecret;
    /// <summary>
    /// Mailbox number on screen; it starts at the session's queue size and AddMail raises it one
    /// letter at a time.
    /// </summary>
    private int _mailCount;
    /// <summary>
    /// Count of non-military task events resolved during the skip, split between the arrival and
    /// departure mail animations.
    /// </summary>
    private int _newMail;
    private DiplomacyTaskContent _task;
    /// <summary>
    /// Half the flight duration; AddMail paces its letters from it.
    /// </summary>
    private float _duration;
    /// <summary>
    /// Turn-timer time before and after the skip, used for the clock sweep; _endTime is not
    /// clamped, unlike the timer itself.
    /// </summary>
    private float _startTime;
    private float _endTime;
    private SidebarControl _sidebar;

    // ================== Unity callbacks ==================

    void Awake() {
        _newspaper.buttonContinue.onClick.AddListener(HandleOnContinueClick);

        // The sidebar is a separate instance mounted inside this view; it lists the player's
        // tasks, which are disabled for the cutscene.
        _sidebar = Utils.Util.Mount<SidebarControl>(_sidebarPrefab, _sidebarMount);

        _sidebar.gameObject.name = "SideBarDupe";
    }

    // ================== Public methods ==================

    public void Show(DiplomacyTaskContent task, bool showSecret) {
        // A view that is already active returns early, leaving the running sequence and its
        // subscriptions as they are.
        if (this.gameObject.activeSelf) { return; }

        base.Show();

        var session = Game.instance.session;

        _mailCount = session.mailboxQueue.Count;
        _mailbox.count.text = _mailCount.ToString();

        _task = task;
        _showSecret = showSecret;
        _newMail = 0;

        _sidebar.taskQueueControl.Clear();
        for(int i=0; i<session.playerTasks.Count; ++i) {
            _sidebar.taskQueueControl.Add(session.playerTasks[i], i);
        }

        _sidebar.taskQueueControl.DisableTasks();

        var timer = Game.instance.turnTimer;

        float flightDuration = SettingsManager.instance.settings.generalSettings.flightDuration;

        _startTime = timer.time;
        _endTime = _startTime + flightDuration;

        //jump forward in time, handle events that will fire but haven't
        foreach (EventState evt in session.gameEvents) {
            // Only events strictly after the current time and strictly before the flight's end are
            // resolved; e.g. time 20 and flight 10 handle an event at 25 but not one at 20 or 30.
            // Marking each fired keeps this loop from handling it again on a later trip.
            if ((evt.hasFired == false) && (evt.time > timer.time) && (evt.time < (timer.time + flightDuration))) {
                evt.hasFired = true;
                evt.isComplete = true;

                if (evt.type == GameEventType.TaskEvent) {
                    // Military task events are marked done but add no task and count no mail.
                    if (evt.taskType != TaskType.Military) {
                        if (evt.contentId == Game.RANDOM_ID) {
                            Game.instance.AddRandomTask(evt.taskType, true);
                        } else {
                            Game.instance.AddTaskByID(evt.contentId, true);
                        }
                        // Each added task counts as one new letter for the mailbox animation.
                        _newMail += 1;
                    }
                } else if (evt.type == GameEventType.WarEvent) {
                    Game.instance.StartWar(null);
                }
            }
        }

        // The clock never passes the turn's duration, so a trip near the end of the turn is cut
        // short; the session time is kept in step with the timer.
        timer.time = Mathf.Min(timer.time + flightDuration, timer.duration);
        session.turnTime = timer.time;
        Game.instance.PlaySFX("air_force_two_departing_us");

        _duration = flightDuration * 0.5f;
        // Secret trips skip the mailbox and newspaper; the results apply once the secret animator
        // enters its Complete state.
        if (_showSecret) {
            _secretAnimator.gameObject.SetActive(true);
            _planeAnimator.gameObject.SetActive(false);
            _secretAnimator.SetTrigger("Arrive");
            StateListener
                .Find(_secretAnimator, "Complete")
                .onStateEnter += HandleSecretArriveComplete;
        } else {
            _secretAnimator.gameObject.SetActive(false);
            _planeAnimator.gameObject.SetActive(true);
            _mailbox.animator.SetBool("On", true);
            _planeAnimator.SetBool("On", true);
            _planeAnimator.SetTrigger("Arrive");
            _clockInAnimator.SetBool("ClockPosition/On", false);
            StateListener
                .Find(_planeAnimator, "ArriveComplete")
                .onStateEnd += HandleOnArriveComplete;

            // The floor of half the new mail arrives now and the ceiling half on departure, so 5
            // letters become 2 then 3, and the two calls always add up to _newMail.
            StartCoroutine(AddMail(Mathf.FloorToInt(_newMail * 0.5f)));
        }
    }

    // ================== Private methods ==================

    private void HandleSecretArriveComplete(StateListener listener) {
        // Unsubscribes first so this handler runs once per subscription; each state handler below
        // follows the same pattern.
        listener.onStateEnter -= HandleSecretArriveComplete;
        FlightResults();

        _secretAnimator.SetTrigger("Depart");
        StateListener
            .Find(_secretAnimator, "Complete")
            .onStateEnter += HandleSecretDepartComplete;
    }

    private void HandleOnArriveComplete(StateListener listener) {
        listener.onStateEnd -= HandleOnArriveComplete;

        // Headline and subheader come from the task's success paper, passed through ParseString
        // and upper-cased.
        _newspaper.header.text = Game.instance.ParseString(_task.successPaper.headline).ToUpper();
        _newspaper.subheader.text = Game.instance.ParseString(_task.successPaper.subheader).ToUpper();

        // The listener is attached before the Newspaper trigger fires, so the state it waits for
        // cannot start unobserved.
        StateListener
            .Find(_planeAnimator, "NewspaperComplete")
            .onStateEnd += HandleNewspaperComplete;

        _planeAnimator.SetTrigger("Newspaper");
        _planeAnimator.SetBool("On", false);

        Game.instance.PlayStinger("trumpet_stinger");
        Game.instance.PlaySFX("newspaper_plane");
    }

    private void HandleNewspaperComplete(StateListener listener) {
        listener.onStateEnd -= HandleNewspaperComplete;

        FlightResults();
    }

    /// <summary>
    /// Applies the trip outcome: approval rises by the diplomacy delegate-success amount, and a
    /// task flagged for war also advances war-ending progress. Each path calls this once per trip.
    /// </summary>
    private void FlightResults() {
        var session = Game.instance.session;

        session.SetApproval(
            session.approvalRating + SettingsManager.instance.settings.approvalModifiers.diplomacy.delegateSuccessPresident,
            false
        );

        if (_task.warState == WarState.War) {
            session.endWarProgress += SettingsManager.instance.settings.warSettings.diplomacyCompletedPresident;
        }
    }

    private void HandleOnContinueClick() {
        // Runs from the newspaper's Continue button; it starts the return flight and the second
        // half of the mail.
        _planeAnimator.SetTrigger("Depart");
        _planeAnimator.SetBool("On", true);
        StateListener
            .Find(_planeAnimator, "DepartComplete")
            .onStateEnd += HandleDepartComplete;
        StartCoroutine(AddMail(Mathf.CeilToInt(_newMail * 0.5f)));
        Game.instance.PlaySFX("air_force_two_arriving_us");
    }

    void HandleSecretDepartComplete(StateListener listener) {
        listener.onStateEnter -= HandleSecretDepartComplete;
        Hide();
    }

    private void HandleDepartComplete(StateListener listener) {
        listener.onStateEnd -= HandleDepartComplete;
        StartCoroutine(HandleDepartComplete_Delay());
    }

    /// <summary>
    /// Swings the clock in at the trip's start and sweeps it to the end, as fractions of the
    /// current turn's length; e.g. start 30, end 45 and turn 60 sweep from 0.5 to 0.75, and an end
    /// past the turn clamps to 1.
    /// </summary>
    IEnumerator HandleDepartComplete_Delay() {
        var session = Game.instance.session;
        var settings = SettingsManager.instance.settings;
        float turnDuration = settings.turns[session.currentTurn].duration;

        _planeAnimator.SetBool("On", false);
        yield return new WaitForSeconds(0.2f);
        _clockInAnimator.SetBool("ClockPosition/On", true);
        _clock.SetYear(settings.turns[session.currentTurn].displayYear);
        _clock.SetTime(_startTime / turnDuration);
        _clock.Open(true);
        yield return new WaitForSeconds(1.0f);
        _clock.TimeJump(_startTime / turnDuration, Mathf.Clamp01(_endTime / turnDuration), 1.0f);
        yield return new WaitForSeconds(1.0f);
        _clock.Close(true);
        _clockInAnimator.SetBool("ClockPosition/InBuilding", true);
        yield return new WaitForSeconds(0.5f);
        Hide();
    }

    private IEnumerator AddMail(int amount) {

        // Waits a tenth of _duration, then spreads the letters over a fifth of it; e.g. flight 10
        // gives _duration 5, a 0.5 s delay and 3 letters 0.33 s apart. With amount 0 the interval
        // is infinite, but the loop never runs.
        yield return new WaitForSeconds(_duration * 0.1f);

        var interval = (_duration * 0.2f) / amount;

        for(int i=0; i<amount; ++i) {
            _mailCount += 1;
            _mailbox.count.text = _mailCount.ToString();
            _mailbox.animator.SetTrigger("NewMail");
            yield return new WaitForSeconds(interval);
        }
    }
}
