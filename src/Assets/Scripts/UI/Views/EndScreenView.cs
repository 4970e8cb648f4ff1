/*
 * Shows the end-of-game results screen. Show computes four impact point parts from the session
 * (approval, agenda support, a full-support bonus and a war-resolution bonus), stores their sum on
 * the session and reports it through WebManager.CompleteGame. It also starts a farewell speech
 * keyed by the war and agenda outcomes, with the congress cutscene playing over it. When the
 * speech ends, a coroutine reveals each part in turn, counting the row and total numbers up, then
 * shows the certificate and replay buttons. Replay hides every view and reloads the main menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Filament.Audio;

public class EndScreenView : BaseView {
    [Serializable]
    public class ScoreItemContainer {
        public Text textLabel;
        public Text textPoints;
        public Animator animator;
    }

    // ================= Serialized Fields (assigned in inspector) =================

    [SerializeField]
    private CongressBackgroundControl _congressBackgroundPrefab;

    [SerializeField]
    private Transform _congressBackgroundMount;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private ScoreItemContainer _publicApproval;

    [SerializeField]
    private ScoreItemContainer _agendaProgress;

    [SerializeField]
    private ScoreItemContainer _agendaSupport;

    [SerializeField]
    private ScoreItemContainer _warResolutionBonus;

    [SerializeField]
    private Text _textImpactPoints;

    [SerializeField]
    private Button _buttonCertificate;

    [SerializeField]
    private Button _buttonReplay;

    [SerializeField]
    private SpeechBubbleControl _speechBubble;

    [SerializeField, Space(16f)]
    private Transform[] _agendaIcons;

    [SerializeField]
    private Color[] _agendaIconBgColors;

    [SerializeField]
    private Image _agendaIconBg;

    [SerializeField, Space(16f)]
    private Image _warBonusIconBg;

    [SerializeField]
    private Color _warBonusIconWarBgColor;

    [SerializeField]
    private Color _warBonusIconPeaceBgColor;

    // ================== Private members ==================

    private CongressBackgroundControl _congressBackground;
    /// <summary>
    /// Running total already counted into _textImpactPoints; each stage starts its counter from
    /// here and then adds its own points.
    /// </summary>
    private int _pointsTotal;
    private int _pointsApproval;
    private int _pointsAgenda;
    private int _pointsAgendaBonus;
    private int _pointsWarBonus;
    /// <summary>
    /// Applause handle, kept so that speech completion can stop it.
    /// </summary>
    private SoundInterface _applauseSfx;

    // ================== Unity callbacks ==================

    void Awake() {
        _buttonReplay.onClick.AddListener(HandleReplayClick);
        _buttonCertificate.onClick.AddListener(HandleCertificateClick);

        _congressBackground = Utils.Util.Mount<CongressBackgroundControl>(_congressBackgroundPrefab, _congressBackgroundMount);
        _congressBackground.SetHudMode(true);
    }

    // ================== Public methods ==================

    public override bool Show() {
        if(base.Show() == false) { return false; }

        GameSession session = Game.instance.session;
        Settings settings = SettingsManager.instance.settings;
        Settings.ImpactPoints points = SettingsManager.instance.settings.impactPointSettings;

        // Approval is rounded up before scaling and the product rounded down; e.g. factor 2 and
        // rating 67.3 give 2 × 68 = 136.
        _pointsApproval = Mathf.FloorToInt(points.approval * Mathf.CeilToInt(session.approvalRating));
        _pointsAgenda = Mathf.FloorToInt(points.agenda * session.agendaSupport);

        // The bonus needs support exactly equal to the maximum.
        if (session.agendaSupport == settings.generalSettings.maxAgendaSupport) {
            _pointsAgendaBonus = points.agendaBonus;
        } else {
            _pointsAgendaBonus = 0;
        }

        // Only turns 3 and 4 earn a war bonus; -1 or any other value gives none.
        if (session.warEndTurn == 3) {
            _pointsWarBonus = points.warBonusYear3;
        }
        else if (session.warEndTurn == 4) {
            _pointsWarBonus = points.warBonusYear4;
        } else {
            _pointsWarBonus = 0;
        }

        _pointsTotal = 0;

        // The total is saved on the session at once, before any animation, and it is the value
        // CompleteGame reports.
        session.impactPoints = _pointsApproval + _pointsAgenda + _pointsAgendaBonus + _pointsWarBonus;

        // Every number starts at zero; the feedback coroutine either counts it up or leaves it at
        // 0.
        _publicApproval.textPoints.text = "0";
        _agendaProgress.textPoints.text = "0";
        _agendaSupport.textPoints.text = "0";
        _warResolutionBonus.textPoints.text = "0";
        _textImpactPoints.text = "0";

        // The speech key gets a war part and an agenda part, e.g.
        // Addresses_FarewellWarGoodAgendaGood; an unexpected warEndTurn logs an error and leaves
        // the war part out.
        string key = "Addresses_Farewell";
        if (session.warEndTurn == -1) {
            key += "WarBad";
            _warResolutionBonus.textLabel.text = "WAR NOT RESOLVED";
        } else if (session.warEndTurn == 4) {
            key += "WarOk";
            _warResolutionBonus.textLabel.text = "WAR RESOLVED SLOWLY";
        } else if (session.warEndTurn == 3) {
            key += "WarGood";
            _warResolutionBonus.textLabel.text = "WAR RESOLVED QUICKLY";
        } else {
            Debug.LogError("Unsupported war end turn!");
        }

        if(session.agendaSupport == settings.generalSettings.maxAgendaSupport) {
            key += "AgendaGood";
            _agendaSupport.textLabel.text = "AGENDA SUPPORTED";
        } else {
            key += "AgendaBad";
            _agendaSupport.textLabel.text = "AGENDA NOT SUPPORTED";
        }

        _congressBackground.avatarFrontControl.Talk();
        _speechBubble.ShowKeys(new string[] { key }, HandleSpeechComplete);
        _applauseSfx = Game.instance.PlaySFX("congress_end_of_speech");

        // Success and failure share one callback, so the saved game is cleared whichever way the
        // server call ends.
        WebManager.instance.CompleteGame(
            session.impactPoints,
            CompleteGame_Success_Failure,
            CompleteGame_Success_Failure
        );

        // The congress cutscene plays over this screen; when it hides, the front avatar starts
        // talking again for the speech.
        CongressCutsceneView cutsceneView = ViewManager.instance.GetView<CongressCutsceneView>();

        cutsceneView.onHide += HandleOnCongressHide;

        cutsceneView.Show();

        return true;
    }

    // ================== Private methods ==================

    void HandleOnCongressHide(BaseView view) {
        view.onHide -= HandleOnCongressHide;

        _congressBackground.avatarFrontControl.Talk();
    }

    void CompleteGame_Success_Failure() {
        SaveManager.instance.ClearGame(null, null);
    }

    void HandleSpeechComplete() {
        _applauseSfx.Stop();
        _speechBubble.gameObject.SetActive(false);

        StartCoroutine(ShowFeedback_CR());
    }

    IEnumerator ShowFeedback_CR() {
        GameSession session = Game.instance.session;
        HudView hud = ViewManager.instance.GetView<HudView>();

        foreach (Transform t in _agendaIcons) {
            t.gameObject.SetActive(false);
        }

        // The session's issue enum is used as an index, so _agendaIcons and _agendaIconBgColors
        // must follow that enum's order with an entry for each value.
        _agendaIcons[(int)session.issue].gameObject.SetActive(true);
        _agendaIconBg.color = _agendaIconBgColors[(int)session.issue];

        // The war bonus background shows whether the session ends at peace.
        _warBonusIconBg.color = (session.warState == WarState.Peace) ? _warBonusIconPeaceBgColor : _warBonusIconWarBgColor;

        _animator.SetBool("On", true);

        yield return new WaitForSeconds(1.0f);

        // Each of the four stages follows one pattern. With points, it awards the sidebar item,
        // triggers the row, counts the row and the total up over one second, then marks the row
        // done. With none, it triggers the row and shows 0 without touching the total.
        if (_pointsApproval > 0) {
            hud.sidebarControl.AwardApprovalSupport();

            Game.instance.PlaySFX("end_game_bounce");
            yield return new WaitForSeconds(1.0f);
            _animator.SetTrigger("Approval");
            Game.instance.PlaySFX("end_game_new_line");
            Game.instance.PlaySFX("end_game_score_counter");
            StartCoroutine(AddPoints(_publicApproval.textPoints, 0, _pointsApproval, 1f));
            // The total counter starts from _pointsTotal before that is increased, so each stage
            // continues where the previous one ended, e.g. from 136 after approval.
            StartCoroutine(AddPoints(_textImpactPoints, _pointsTotal, _pointsApproval, 1f));
            _pointsTotal += _pointsApproval;

            yield return new WaitForSeconds(1.0f);
            _publicApproval.animator.SetTrigger("Done");
            _animator.SetTrigger("ImpactPoints");
            yield return new WaitForSeconds(0.5f);
        } else {
            _animator.SetTrigger("Approval");
            yield return new WaitForSeconds(0.5f);
            _publicApproval.animator.SetTrigger("Done");
            _publicApproval.textPoints.text = "0";
            Game.instance.PlaySFX("end_game_new_line");
        }

        if (_pointsAgenda > 0) {
            hud.sidebarControl.AwardAgendaSupport();

            Game.instance.PlaySFX("end_game_bounce");
            yield return new WaitForSeconds(1.0f);
            _animator.SetTrigger("Agenda");
            Game.instance.PlaySFX("end_game_new_line");
            Game.instance.PlaySFX("end_game_score_counter");
            StartCoroutine(AddPoints(_agendaProgress.textPoints, 0, _pointsAgenda, 1f));
            StartCoroutine(AddPoints(_textImpactPoints, _pointsTotal, _pointsAgenda, 1f));
            _pointsTotal += _pointsAgenda;

            yield return new WaitForSeconds(1.0f);
            _agendaProgress.animator.SetTrigger("Done");
            _animator.SetTrigger("ImpactPoints");
            yield return new WaitForSeconds(0.5f);
        } else {
            _animator.SetTrigger("Agenda");
            yield return new WaitForSeconds(0.5f);
            _agendaProgress.animator.SetTrigger("Done");
            _agendaProgress.textPoints.text = "0";
            Game.instance.PlaySFX("end_game_new_line");
        }

        if (_pointsAgendaBonus > 0) {
            hud.sidebarControl.AwardAgendaBonus();

            Game.instance.PlaySFX("end_game_bounce");
            yield return new WaitForSeconds(1.0f);
            _animator.SetTrigger("AgendaBonus");
            Game.instance.PlaySFX("end_game_new_line");
            Game.instance.PlaySFX("end_game_score_counter");
            // The bonus rows show their value at once; only the total counts up.
            _agendaSupport.textPoints.text = _pointsAgendaBonus.ToString();
            StartCoroutine(AddPoints(_textImpactPoints, _pointsTotal, _pointsAgendaBonus, 1f));
            _pointsTotal += _pointsAgendaBonus;

            yield return new WaitForSeconds(1.0f);
            _agendaSupport.animator.SetTrigger("Done");
            _animator.SetTrigger("ImpactPoints");
            yield return new WaitForSeconds(0.5f);
        } else {
            _animator.SetTrigger("AgendaBonus");
            yield return new WaitForSeconds(0.5f);
            _agendaSupport.animator.SetTrigger("Done");
            _agendaSupport.textPoints.text = "0";
            Game.instance.PlaySFX("end_game_new_line");
        }

        if (_pointsWarBonus > 0) {
            hud.sidebarControl.AwardWarBonus(session.warEndTurn != -1);

            Game.instance.PlaySFX("end_game_bounce");
            yield return new WaitForSeconds(1.0f);
            _animator.SetTrigger("WarBonus");
            Game.instance.PlaySFX("end_game_new_line");
            Game.instance.PlaySFX("end_game_score_counter");
            _warResolutionBonus.textPoints.text = _pointsWarBonus.ToString();
            StartCoroutine(AddPoints(_textImpactPoints, _pointsTotal, _pointsWarBonus, 1f));
            _pointsTotal += _pointsWarBonus;

            yield return new WaitForSeconds(1.0f);
            _warResolutionBonus.animator.SetTrigger("Done");
            _animator.SetTrigger("ImpactPoints");
        } else {
            _animator.SetTrigger("WarBonus");
            yield return new WaitForSeconds(0.5f);
            _warResolutionBonus.animator.SetTrigger("Done");
            _warResolutionBonus.textPoints.text = "0";
            Game.instance.PlaySFX("end_game_new_line");
        }

        // The last stage has no trailing half-second, so this short pause comes before the
        // buttons.
        yield return new WaitForSeconds(0.25f);

        _animator.SetBool("ButtonsOn", true);
    }

    /// <summary>
    /// Counts text from oldPoints to oldPoints + newPoints over duration seconds, one step per
    /// frame. Lerp clamps its fraction at 1, so the frame that passes duration shows the exact end;
    /// e.g. old 136 and new 50 show 161 halfway.
    /// </summary>
    IEnumerator AddPoints(Text text, int oldPoints, int newPoints, float duration) {
        float time = 0f;

        while (time < duration) {
            time += Time.deltaTime;

            int currentPoints = oldPoints + Mathf.FloorToInt(Mathf.Lerp(0f, newPoints, time / duration));

            text.text = currentPoints.ToString();

            yield return new WaitForEndOfFrame();
        }
    }

    void HandleCertificateClick() {
        CertificateView view = ViewManager.instance.GetView<CertificateView>();

        view.onHide += HandleCertificateHide;

        view.Show();

        // Images on this screen are turned off while the certificate is open and turned back on
        // when it hides.
        Utils.Util.ToggleComponents<Image>(this.gameObject, false);
    }

    void HandleCertificateHide(BaseView view) {
        view.onHide -= HandleCertificateHide;

        Utils.Util.ToggleComponents<Image>(this.gameObject, true);
    }

    void HandleReplayClick() {
        // Started on Game.instance rather than this view, so it keeps running after HideAllViews
        // hides this view, whose GameObject may be deactivated.
        Game.instance.StartCoroutine(HandleReplayClick_CR());
    }

    System.Collections.IEnumerator HandleReplayClick_CR() {
        ViewManager.instance.HideAllViews();

        yield return new WaitForEndOfFrame();

        ViewManager.instance.GetView<LoadingView>().Show();

        // When the menu views finish loading, the loading screen is hidden and the title menu
        // shown.
        Game.instance.LoadMainMenuViews(HandleViewsLoaded);
    }

    void HandleViewsLoaded() {
        ViewManager.instance.GetView<LoadingView>().Hide();
        ViewManager.instance.GetView<TitleMenuView>().Show(true);
    }
}
