/*
 * Runs the congress speech minigame. After an intro message and a cutscene, the player picks
 * between two speech lines per round, and each pick adjusts the session's agenda support. Show
 * gathers the session's unused speeches for the current issue into a pool. Each round, Next_CR
 * draws one wrong and one correct line of the round's type from that pool. HandleOnOptionClick_CR
 * scores the choice and then either starts the next round or shows the closing message.
 * _messageCallback gates input: while a message is pending, Continue runs its callback and option
 * clicks are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Filament;
using Filament.Audio;
using Utils;

public class SpeechView : BaseView {

    /// <summary>
    /// Button and text of one answer slot; the first slot's text also shows the intro and closing
    /// messages.
    /// </summary>
    [System.Serializable]
    public class ChoiceOption {
        public Button button;
        public Text content;
    }

    // Serialized
    [SerializeField] private CongressBackgroundControl _congressBackgroundPrefab;
    [SerializeField] private Transform _congressBackgroundMount;
    [SerializeField] private Animator _animator;
    [SerializeField] private Button _buttonSpeechContinue;
    [SerializeField] private ChoiceOption   _option1;
    [SerializeField] private ChoiceOption   _option2;

    // Privated
    private int _speechCount;
    /// <summary>
    /// The two lines offered this round, in shuffled order; indices 0 and 1 match the two option
    /// buttons.
    /// </summary>
    private List<SpeechContent> _speechOptions;
    /// <summary>
    /// Pool for this visit. Drawn lines are removed, so none repeats within one visit.
    /// </summary>
    private List<SpeechContent> _availableSpeeches;
    private CongressBackgroundControl       _congressBackground;
    /// <summary>
    /// Action for the pending message. A non-null value means Continue is expected and option
    /// clicks are blocked.
    /// </summary>
    private Action                          _messageCallback;
    /// <summary>
    /// Kept so the end-of-speech sound can be stopped when the closing message is dismissed.
    /// </summary>
    private SoundInterface                  _applauseSfx;

    private void Awake () {
        // Each button passes its index into _speechOptions.
        _option1.button.onClick.AddListener( () => { HandleOnOptionClick(0); } );
        _option2.button.onClick.AddListener( () => { HandleOnOptionClick(1); } );

        _speechOptions = new List<SpeechContent>();
        _availableSpeeches = new List<SpeechContent>();

        _congressBackground = Util.Mount( _congressBackgroundPrefab, _congressBackgroundMount );
        _congressBackground.SetHudMode(true);
        _buttonSpeechContinue.onClick.AddListener( HandleContinueClick );
    }

    public override bool Show () {
        if (!base.Show()) {
            return false;
        }

        GameSession session = Game.instance.session;

        // Counts the rounds remaining; Next_CR also uses it to pick each round's type.
        _speechCount = SettingsManager.instance.settings.generalSettings.numCongressOptions;

        ShowMessage( Game.instance.GetString(session.warState == WarState.Peace ? "Congress_Start" : "Congress_StartWar"), HandleOnIntroMessageComplete );

        // Only lines of the current issue that earlier visits have not marked completed.
        List<SpeechState> speeches = session.speeches.Cast<SpeechState>().Where(x => !x.isCompleted && x.issue == session.issue).ToList();

        int numOptions = SettingsManager.instance.settings.generalSettings.numCongressOptions;
        // The first numOptions - numOptions/2 rounds are Problem rounds and the rest are Solution
        // rounds. Each round needs one wrong and one correct line of its type. For example, 3
        // rounds give 2 Problem and 1 Solution, so at least 6 lines are needed. If the unused
        // lines fall short, every line of the issue is marked unused and the whole set is offered
        // again.
        if (speeches.Count < numOptions * 2 || !HasSpeeches(speeches, SpeechContent.Type.Problem, numOptions - numOptions/2) || !HasSpeeches(speeches, SpeechContent.Type.Solution, numOptions/2)) {
            speeches = session.speeches.Cast<SpeechState>().Where(x => x.issue == session.issue).ToList();
            speeches.ForEach( x => x.isCompleted = false );
        }

        _availableSpeeches.Clear();

        foreach (SpeechState speechState in speeches) {
            _availableSpeeches.Add( ContentManager.instance.GetSpeech(speechState.id) );
        }

        // Lower music
        Game.instance.SetMusicVolume( SettingsManager.instance.settings.generalSettings.buildingMusicVolume, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration );

        // The cutscene plays over this view, and the buttons stay disabled until it hides.
        CongressCutsceneView congressView = ViewManager.instance.GetView<CongressCutsceneView>();
        congressView.onHide += HandleOnCongressHide;
        congressView.Show();

        _buttonSpeechContinue.interactable = false;
        _option1.button.interactable = false;
        _option2.button.interactable = false;

        return true;
    }

    public override bool Hide () {
        if (!base.Hide()) {
            return false;
        }

        // Leaves the building and returns the music to volume 1, over the same duration Show used
        // to lower it.
        Game.instance.LeaveBuilding(true);

        // Return music to normal
        Game.instance.SetMusicVolume( 1.0f, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration );


        return true;
    }

    // True when the speeches hold a wrong and a correct option of the type for each of its rounds.
    private bool HasSpeeches (List<SpeechState> speeches, SpeechContent.Type type, int rounds) {
        List<SpeechContent> contents = speeches.Select( x => ContentManager.instance.GetSpeech(x.id) ).Where( x => x.type == type ).ToList();
        return contents.Count( x => x.answer == SpeechContent.Answer.Wrong ) >= rounds && contents.Count( x => x.answer == SpeechContent.Answer.Correct ) >= rounds;
    }

    private void HandleOnCongressHide (BaseView view) {
        // Unsubscribing makes this handler run once per Show; the next Show subscribes again.
        view.onHide -= HandleOnCongressHide;

        _congressBackground.avatarFrontControl.Talk();
        _buttonSpeechContinue.interactable = true;
        _option1.button.interactable = true;
        _option2.button.interactable = true;
    }

    private void ShowMessage (string text, Action callback = null) {
        // Messages reuse the first option's text field; Next_CR overwrites it with a speech line.
        _option1.content.text = text;
        _congressBackground.avatarFrontControl.Talk();

        _messageCallback = callback;
    }

    private void HandleContinueClick () {
        if (_messageCallback != null) {
            _messageCallback();
        }

        // Cleared after the callback runs, which also unblocks option clicks. A callback that
        // registers a new message synchronously would have it wiped here.
        _messageCallback = null;
    }

    private void HandleOnIntroMessageComplete () {
        StartCoroutine( HandleOnIntroMessageComplete_CR() );
    }


    /// <summary>
    /// Resets the intro animation states with short pauses before the first round starts.
    /// </summary>
    private IEnumerator HandleOnIntroMessageComplete_CR () {
        _animator.SetBool("ChoicesOn", false);

        yield return new WaitForSeconds(0.1f);

        _animator.SetBool("SpeechBubbleButton", false);
        _animator.SetBool("SpeechStart", false);
        yield return new WaitForSeconds(0.1f);

        Next();
    }


    private void Next () {
        StartCoroutine( Next_CR() );
    }

    private IEnumerator Next_CR () {
        _animator.SetBool("PanelOn", true);
        _animator.SetBool("ChoicesOn", true);

        // A round is a Problem round while the remaining count is above half the setting. With 3
        // rounds, counts 3 and 2 exceed 1 and give Problem, and count 1 gives Solution.
        SpeechContent.Type type = _speechCount > SettingsManager.instance.settings.generalSettings.numCongressOptions/2 ? SpeechContent.Type.Problem : SpeechContent.Type.Solution;

        _speechOptions.Clear();

        List<SpeechContent> wrongList = _availableSpeeches.FindAll( x => x.answer == SpeechContent.Answer.Wrong && x.type == type );
        // Random.Range with int bounds excludes the maximum, so the index stays within the list.
        SpeechContent wrongItem = wrongList[ UnityEngine.Random.Range( 0, wrongList.Count ) ];
        _availableSpeeches.Remove(wrongItem);
        _speechOptions.Add(wrongItem);

        List<SpeechContent> correctList = _availableSpeeches.FindAll( x => x.answer == SpeechContent.Answer.Correct && x.type == type );
        SpeechContent correctItem = correctList[ UnityEngine.Random.Range( 0, correctList.Count ) ];
        _availableSpeeches.Remove(correctItem);
        _speechOptions.Add(correctItem);

        // Shuffling decides whether the correct line appears as option 1 or option 2.
        Util.ShuffleList(_speechOptions);

        // Both lines are marked completed in the session at once, so later visits leave them out
        // of the unused pool.
        Game.instance.session.GetSpeech( _speechOptions[0].id ).isCompleted = true;
        Game.instance.session.GetSpeech( _speechOptions[1].id ).isCompleted = true;

        _option1.content.text = _speechOptions[0].content;
        _option2.content.text = _speechOptions[1].content;

        yield return new WaitForSeconds(0.5f);
        _option1.button.interactable = true;
        _option2.button.interactable = true;
    }

    private void HandleOnOptionClick (int option) {
        // The options are only filled once the message before them is continued
        if (_messageCallback != null) {
            return;
        }

        StartCoroutine( HandleOnOptionClick_CR(option) );
    }

    private IEnumerator HandleOnOptionClick_CR (int option) {
        yield return new WaitForEndOfFrame();

        _option1.button.interactable = false;
        _option2.button.interactable = false;

        // Fires Speech/Choice1 or Speech/Choice2 for option index 0 or 1.
        _animator.SetTrigger("Speech/Choice"+(option+1));
        _animator.SetBool("PanelOn", false);

        _congressBackground.avatarFrontControl.Talk();
        Game.instance.PlaySwish(0.5f);

        yield return new WaitForSeconds(0.75f);
        Game.instance.PlaySwish(0.5f);

        yield return new WaitForSeconds(0.75f);



        _animator.SetBool("ChoicesOn", false);

        SpeechContent.Answer selectedAnswer = _speechOptions[option].answer;
        GameSession session = Game.instance.session;
        Settings.AgendaModifiers agenda = SettingsManager.instance.settings.agendaModifiers;

        if (selectedAnswer == SpeechContent.Answer.Wrong) {
            Game.instance.PlaySFX("Group_murmur");
            // Change Agenda
            if (session.agendaSupport > 0) {
                session.SetAgenda( session.agendaSupport + agenda.speechWrong, true );
                yield return new WaitForSeconds(0.5f);
            }
            else {
                yield return new WaitForSeconds(0.5f);
            }
        } else if (selectedAnswer == SpeechContent.Answer.Correct) {
            Game.instance.PlaySFX("Applause_short3");
            session.SetAgenda( session.agendaSupport + agenda.speechCorrect, true );
            yield return new WaitForSeconds(0.5f);
        }

        _speechCount--;

        // The speech ends after the last round, or as soon as support reaches the maximum,
        // whichever comes first. Otherwise another round is drawn.
        if (_speechCount == 0 || session.agendaSupport == SettingsManager.instance.settings.generalSettings.maxAgendaSupport) {
            _animator.SetBool("SpeechBubbleButton", true);
            yield return new WaitForSeconds(0.5f);
            _animator.SetTrigger("SpeechEnd");
            // The handle is kept so HandleLastMessageComplete can stop this sound.
            _applauseSfx = Game.instance.PlaySFX("congress_end_of_speech");
            ShowMessage( Game.instance.GetString("Congress_End"), HandleLastMessageComplete );
        } else {
            Next();
        }
    }

    private void HandleLastMessageComplete () {
        _applauseSfx.Stop();

        // Track stats

        // Passed if max agenda
        if (WebManager.instance.isLoggedIn) {
            GameSession session = Game.instance.session;
            Settings settings = SettingsManager.instance.settings;
            // The stat records Yes only if support ended exactly at the maximum.
            WebManager.instance.SetStat("Focus Supported", session.agendaSupport == settings.generalSettings.maxAgendaSupport ? "Yes" : "No" );
        }

        // Hide leaves the building and restores the music before the invitation is hidden.
        Hide();
        Game.instance.HideCongressInvitation();
    }


}
