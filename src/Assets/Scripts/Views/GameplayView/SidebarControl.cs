/*
 * Keeps the sidebar in step with the game session: the agenda-support and approval meters, the
 * current issue's name and icon, and the war indicator. OnEnable subscribes to the session's
 * change events and draws the current values at once, and OnDisable unsubscribes. Change handlers
 * either animate a meter over one second with a sound and an animator trigger, or set it directly
 * when effects are off. The first time the delegation view prompts a new task, the task queue
 * tutorial is shown. It is hidden when the delegation view hides or the HUD starts a task swap,
 * whichever comes first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SidebarControl : MonoBehaviour {
    [Serializable]
    public class MeterContainer {
        public Slider slider;
        public Text text;
        public Image bgFill;
    }

#pragma warning disable 0649
    [SerializeField] private Animator _animator;

    [SerializeField] private Transform _agendaMount;
    /// <summary>
    /// _agendaPrefabs, _agendaFeedbackIcons and _agendaColors are indexed by the IssueType integer
    /// value, so each needs an entry for every issue.
    /// </summary>
    [SerializeField] private Transform[] _agendaPrefabs;
    [SerializeField] private Transform[] _agendaFeedbackIcons;
    [SerializeField] private Image _agendaIconBg;
    [SerializeField] private Color[] _agendaColors;

    [SerializeField] private MeterContainer _agenda;
    [SerializeField] private MeterContainer _approval;
    [SerializeField] private Text _issueText;

    [SerializeField] private Animator _warStatusAnimator;

    [SerializeField] private TaskQueueControl _taskQueueControl;
#pragma warning restore 0649

    /// <summary>
    /// Mounted instances, one for each entry in _agendaPrefabs.
    /// </summary>
    private GameObject[] _agendaIcons;

    public TaskQueueControl taskQueueControl {
        get { return _taskQueueControl; }
    }

    private void Awake() {
        // Create all our icons
        _agendaIcons = new GameObject[_agendaPrefabs.Length];
        for (int i = 0; i < _agendaPrefabs.Length; i++) {
            _agendaIcons[i] = Utils.Util.Mount(_agendaPrefabs[i].gameObject, _agendaMount);
        }
    }

    private void OnEnable() {
        GameSession session = Game.instance.session;

        session.onWartimeStatusChanged += HandleWarTimeStatusChanged;
        session.onAgendaSupportChanged += HandleAgendaSupportChanged;
        session.onApprovalRatingChanged += HandleApprovalRatingChanged;
        session.onIssueChanged += HandleIssueChanged;

        // Initial values are drawn instantly and without effects, so enabling does not replay
        // change animations.
        ToggleWarStatus(session.warState == WarState.War, true);
        SetApprovalRating(session.approvalRating, true);
        SetAgendaSupport(session.agendaSupport, true);
        HandleIssueChanged(session.issue);

        CheckAgendaSupport();

        DelegationView delegation = ViewManager.instance.GetView<DelegationView>();
        delegation.onPromptNewTask += HandlePromptNewTask;
    }

    private void OnDisable() {
        GameSession session = Game.instance.session;

        session.onWartimeStatusChanged -= HandleWarTimeStatusChanged;
        session.onAgendaSupportChanged -= HandleAgendaSupportChanged;
        session.onApprovalRatingChanged -= HandleApprovalRatingChanged;
        session.onIssueChanged -= HandleIssueChanged;

        DelegationView delegation = ViewManager.instance.GetView<DelegationView>();
        delegation.onPromptNewTask -= HandlePromptNewTask;
    }

    /// <summary>
    /// The session flag makes this run once. Later prompts return straight away.
    /// </summary>
    private void HandlePromptNewTask() {
        GameSession session = Game.instance.session;
        if (session.hasSeenQueueTutorial) {
            return;
        }

        session.hasSeenQueueTutorial = true;

        _taskQueueControl.ShowTutorial();

        DelegationView delegation = ViewManager.instance.GetView<DelegationView>();
        delegation.onHide += HandlePromptNewTask_DelegationHide;

        HudView hud = ViewManager.instance.GetView<HudView>();
        hud.onTaskSwapStart += HandlePromptNewTask_HudTaskSwap;
    }

    /// <summary>
    /// Each of the two hide handlers removes both subscriptions, so whichever fires first hides the
    /// tutorial and the other never runs.
    /// </summary>
    private void HandlePromptNewTask_HudTaskSwap() {
        DelegationView delegation = ViewManager.instance.GetView<DelegationView>();
        delegation.onHide -= HandlePromptNewTask_DelegationHide;

        HudView hud = ViewManager.instance.GetView<HudView>();
        hud.onTaskSwapStart -= HandlePromptNewTask_HudTaskSwap;

        _taskQueueControl.HideTutorial();
    }

    private void HandlePromptNewTask_DelegationHide(BaseView view) {
        DelegationView delegation = ViewManager.instance.GetView<DelegationView>();
        delegation.onHide -= HandlePromptNewTask_DelegationHide;

        HudView hud = ViewManager.instance.GetView<HudView>();
        hud.onTaskSwapStart -= HandlePromptNewTask_HudTaskSwap;

        _taskQueueControl.HideTutorial();
    }

    private void CheckAgendaSupport() {
        GameSession session = Game.instance.session;
        Settings settings = SettingsManager.instance.settings;
        // Exact float equality, so the highlight shows only when support equals the maximum.
        _animator.SetBool("AgendaMeter/MaxHighlight", session.agendaSupport == settings.generalSettings.maxAgendaSupport);
    }

    public void AwardAgendaSupport() {
        StartCoroutine(AwardAgendaSupport_CR());
    }

    /// <summary>
    /// After the end-feedback trigger and a one-second wait, the current fill is copied to bgFill.
    /// The meter then animates from the session value down to 0, and its text is left unchanged.
    /// </summary>
    private IEnumerator AwardAgendaSupport_CR() {
        _animator.SetTrigger("AgendaMeter/EndFeedback");
        yield return new WaitForSeconds(1f);

        _agenda.bgFill.fillAmount = _agenda.slider.value;
        StartCoroutine(AdjustAgendaMeter(Game.instance.session.agendaSupport, 0, 1f, false));
    }

    public void AwardApprovalSupport() {
        StartCoroutine(AwardApprovalSupport_CR());
    }

    private IEnumerator AwardApprovalSupport_CR() {
        _animator.SetTrigger("ApprovalMeter/EndFeedback");
        yield return new WaitForSeconds(1f);

        _approval.bgFill.fillAmount = _approval.slider.value;
        StartCoroutine(AdjustApprovalMeter(Game.instance.session.approvalRating, 0, 1f, false));
    }

    public void AwardAgendaBonus() {
        _animator.SetTrigger("AgendaMeter/Bonus");
    }

    public void AwardWarBonus(bool success) {
        _animator.SetBool("WarIndicator/Positive", success);
        _animator.SetTrigger("WarIndicator/Bonus");
    }

    private void HandleIssueChanged(IssueType newIssue) {
        _issueText.text = ContentManager.instance.GetIssue(newIssue).name;
        for (int i = 0; i < _agendaPrefabs.Length; i++) {
            _agendaIcons[i].SetActive(false);
            _agendaFeedbackIcons[i].gameObject.SetActive(false);
        }
        // Only the current issue's icon, feedback icon and colour are shown. An issue value
        // outside the arrays throws.
        _agendaIcons[(int)newIssue].SetActive(true);
        _agendaFeedbackIcons[(int)newIssue].gameObject.SetActive(true);

        _agendaIconBg.color = _agendaColors[(int)newIssue];
    }

    private void HandleWarTimeStatusChanged(WarState warState) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        // Changes are always applied instantly, with no transition.
        ToggleWarStatus(warState == WarState.War, true);
    }

    private void ToggleWarStatus(bool atWar, bool instant) {
        _warStatusAnimator.SetBool("War", atWar);
        _warStatusAnimator.SetBool("Instant", instant);
    }

    private void HandleAgendaSupportChanged(float oldValue, float newValue, bool showEffects) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (showEffects) {
            Settings settings = SettingsManager.instance.settings;
            // With a maximum of 100: old and new both 100 gives Maxed, 80 to 100 gives
            // MaxAchieved, 80 to 90 gives Increase, and 90 to 80 gives Decrease. Equal values
            // below the maximum fire no trigger, but the meter still animates.
            if (oldValue == newValue && oldValue == settings.generalSettings.maxAgendaSupport) {
                Game.instance.PlaySFX("meter_increase");
                _animator.SetTrigger("AgendaMeter/Maxed");
            }
            else if (oldValue < newValue && newValue == settings.generalSettings.maxAgendaSupport) {
                Game.instance.PlaySFX("meter_increase");
                 _animator.SetTrigger("AgendaMeter/MaxAchieved");
            }
            else if (newValue > oldValue) {
                Game.instance.PlaySFX("meter_increase");
                _animator.SetTrigger("AgendaMeter/Increase");
            }
            else if (newValue < oldValue) {
                Game.instance.PlaySFX("meter_decrease");
                _animator.SetTrigger("AgendaMeter/Decrease");
            }

            StartCoroutine(AdjustAgendaMeter(oldValue, newValue, 1f, true));
        }
        else {
            SetAgendaSupport(newValue, true);
        }

        CheckAgendaSupport();
    }

    private void SetAgendaSupport(float value, bool setText) {
        // Normalizes the value to the 0–1 slider range, and the text rounds up. For example, 42.3
        // out of 100 gives 0.423, which shows as 43%.
        float newVal = value / SettingsManager.instance.settings.generalSettings.maxAgendaSupport;
        _agenda.slider.value = newVal;
        if (setText) {
            _agenda.text.text = Mathf.CeilToInt(newVal * 100) + "%";
        }
    }

    /// <summary>
    /// Interpolates linearly over duration from Time.time. The last frame clamps the scale to 1, so
    /// the meter ends exactly on newValue. For example, at 0.5 s of 1 s going from 20 to 60, it
    /// shows 40.
    /// </summary>
    private IEnumerator AdjustAgendaMeter(float oldValue, float newValue, float duration, bool setText) {
        float diff = newValue - oldValue;
        float startTime = Time.time;

        float scale = 0;
        while (scale < 1) {
            scale = Mathf.Clamp((Time.time - startTime) / duration, 0, 1);
            SetAgendaSupport(oldValue + diff * scale, setText);

            yield return null;
        }
    }

    private void HandleApprovalRatingChanged(float oldValue, float newValue, bool showEffects) {
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (showEffects) {
            Settings settings = SettingsManager.instance.settings;
            // Maxed compares the values rounded up, so 99.2 to 99.8 with a maximum of 100 counts
            // as maxed. MaxAchieved uses the raw new value.
            if (Mathf.Ceil(oldValue) == Mathf.Ceil(newValue) && Mathf.Ceil(oldValue) == settings.generalSettings.maxApprovalRating) {
                Game.instance.PlaySFX("meter_increase");
                _animator.SetTrigger("ApprovalMeter/Maxed");
            }
            else if (oldValue < newValue && newValue == SettingsManager.instance.settings.generalSettings.maxApprovalRating) {
                Game.instance.PlaySFX("meter_increase");
                _animator.SetTrigger("ApprovalMeter/MaxAchieved");
            }
            else if (newValue > oldValue) {
                Game.instance.PlaySFX("meter_increase");
                _animator.SetTrigger("ApprovalMeter/Increase");
            }
            else if (newValue < oldValue) {
                Game.instance.PlaySFX("meter_decrease");
                _animator.SetTrigger("ApprovalMeter/Decrease");
            }

            StartCoroutine(AdjustApprovalMeter(oldValue, newValue, 1f, true));
        }
        else {
            SetApprovalRating(newValue, true);
        }
    }

    private void SetApprovalRating(float value, bool setText) {
        float newVal = value / SettingsManager.instance.settings.generalSettings.maxApprovalRating;
        _approval.slider.value = newVal;
        if (setText) {
            _approval.text.text = Mathf.CeilToInt(newVal * 100) + "%";
        }
    }

    private IEnumerator AdjustApprovalMeter(float oldValue, float newValue, float duration, bool setText) {
        float diff = newValue - oldValue;
        float startTime = Time.time;

        float scale = 0;
        while (scale < 1) {
            scale = Mathf.Clamp((Time.time - startTime) / duration, 0, 1);
            // Each frame's value is rounded up before it is normalized, so the approval meter
            // moves in whole-unit steps, unlike the agenda meter.
            SetApprovalRating(Mathf.CeilToInt(oldValue + diff * scale), setText);

            yield return null;
        }
    }
}
