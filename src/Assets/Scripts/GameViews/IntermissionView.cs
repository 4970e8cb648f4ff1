/*
 * Plays intermission news skits. Show(Type) chooses one or more skit ids from the intermission
 * type. For the final type it builds four ids from the session's war, agenda and approval results,
 * then resets the indices and calls Next. Next walks through each skit's dialogs in order, loads
 * the next skit from the content manager when one runs out, and hides the view after the last. The
 * continue button advances one dialog per click. ShowDialog sets the text, the matching TV image,
 * animator triggers and which speaker avatar talks. The base Show override starts the music and a
 * looping jingle, and Hide stops the jingle.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Filament.Audio;

// This complex view manages displaying all the intermission skits by
// selecting specific skit content based on the game's progress and displaying them.
public class IntermissionView : BaseView
{
    /// <summary>
    /// Type of intermissions the view can display
    /// </summary>
    public enum Type
    {
        None,
        Opening,
        Welcome,
        Turn1,
        Turn2,
        Turn3,
        Turn4
    }

    #region Container
    /// <summary>
    /// Container for images to be displayed on the TV
    /// </summary>
    [Serializable]
    public class ImageContainer
    {
        public Transform inauguration;
        public Transform pressConference;
        public Transform goodWar;
        public Transform badWar;
    }
    #endregion

    #region Container
    /// <summary>
    /// Container for the frontal image of the person speaking
    /// </summary>
    [Serializable]
    public class SpeakerContainer
    {
        public AvatarFrontControl ted;
        public AvatarFrontControl jane;
    }
    #endregion

    #region Fields
    [SerializeField]
    Animator _animator;

    [SerializeField]
    Button _buttonContinue;

    [SerializeField]
    Text _content;

    [SerializeField]
    ImageContainer _tvImages;

    [SerializeField]
    SpeakerContainer _speaker;

    // rumble news sound
    SoundInterface _jingleSFX;

    /// <summary>
    /// The current skits ids to be displayed - each skit can have multiple levels
    /// </summary>
    string[] _skitIds;

    /// <summary>
    /// The current skit level being displayed
    /// </summary>
    int _skitIndex;

    /// <summary>
    /// The current dialog index from the skit
    /// </summary>
    int _skitDialogIndex;

    /// <summary>
    /// The current skit
    /// </summary>
    SkitContent _currentSkit;
    #endregion

    #region Methods
    /// <summary>
    /// The continue button is the only thing that moves through the skit dialogs.
    /// </summary>
    private void Awake()
    {
        _buttonContinue.onClick.AddListener(HandleOnContinueClick);
    }

    /// <summary>
    /// Show the intermission
    /// </summary>
    public override bool Show()
    {
        if (!base.Show())
        {
            return false;
        }

        // Rumble!
        Game.instance.PlayMusic(Game.MusicType.Intermission);
        Game.instance.PlaySFX("news_stinger");
        // The looping jingle's handle is kept so that Hide can stop it.
        _jingleSFX = SoundManager.PlaySFXLoop("news_jingle");

        return true;
    }

    /// <summary>
    /// Show specific content for a given intermission type
    /// </summary>
    /// <param name="type">The intermission type</param>
    public void Show(Type type)
    {
        // Starts the music and jingle through the override above before any skit is chosen.
        Show();

        GameSession session = Game.instance.session;
        Settings.Intermission settings = SettingsManager.instance.settings.intermissionSettings;
        Settings.War warSettings = SettingsManager.instance.settings.warSettings;
        Settings.General generalSettings = SettingsManager.instance.settings.generalSettings;

        switch (type)
        {
            case Type.Opening:
              _skitIds = new string[] { "Intermission_0_Opening" };
              break;
            case Type.Welcome:
              _skitIds = new string[] { "Intermission_0_Welcome" };
              break;
            case Type.Turn1:
              _skitIds = new string[] { "Intermission_1_EasingIn" };
              break;
            case Type.Turn2:
              _skitIds = new string[] { "Intermission_2_WarBegins" };
              break;
            case Type.Turn3:

              if (session.warState == WarState.War)
              {
                // Both casts force float division. For example, a progress of 6 against a
                // threshold of 10 gives 0.6, and the good skit plays when that is at or above
                // year3WarGood.
                float endWarPct = (float) session.endWarProgress / (float)warSettings.endWarThreshold;
                if (endWarPct >= settings.year3WarGood)
                {
                  _skitIds = new string[] { "Intermission_3_WarContinuesGood" };
                }
                else
                {
                  _skitIds = new string[] { "Intermission_3_WarContinuesBad" };
                }
              }
              else
              {
                _skitIds = new string[] { "Intermission_3_WarEnds" };
              }

              break;
            case Type.Turn4:
            // we must determine sequence order based on stats
            _skitIds = new string[4];
            // Each of the three checks below adds 3 for good, 2 for ok and 1 for bad, so the total
            // is always between 3 and 9 and one overall branch always fills the fourth id. For
            // example, good war, ok agenda and bad approval give 3+2+1 = 6, which selects the
            // overall Ok skit.
            int goodnessRating = 0;

            // The war end turn must equal one of the two settings exactly; any other turn counts
            // as bad.
            if (session.warEndTurn == settings.year4WarGood)
            {
              _skitIds[0] = "Intermission_4_WarGood";
              goodnessRating += 3;
            }
            else if(session.warEndTurn == settings.year4WarOk)
            {
              _skitIds[0] = "Intermission_4_WarOk";
              goodnessRating += 2;
            }
            else
            {
              _skitIds[0] = "Intermission_4_WarBad";
              goodnessRating += 1;
            }

            float agendaPct = session.agendaSupport /  generalSettings.maxAgendaSupport;

            if (agendaPct >= settings.year4AgendaGood)
            {
              _skitIds[1] = "Intermission_4_AgendaGood";
              goodnessRating += 3;
            }
            else if(agendaPct >= settings.year4AgendaOk)
            {
              _skitIds[1] = "Intermission_4_AgendaOk";
              goodnessRating += 2;
            }
            else
            {
              _skitIds[1] = "Intermission_4_AgendaBad";
              goodnessRating += 1;
            }

            float apprPct = session.approvalRating /  generalSettings.maxApprovalRating;

            if (apprPct >= settings.year4ApprovalGood)
            {
              _skitIds[2] = "Intermission_4_ApprovalGood";
              goodnessRating += 3;
            }
            else if(apprPct >= settings.year4ApprovalOk)
            {
              _skitIds[2] = "Intermission_4_ApprovalOk";
              goodnessRating += 2;
            }
            else
            {
              _skitIds[2] = "Intermission_4_ApprovalBad";
              goodnessRating += 1;
            }

            // 9 Best - 7-8 Good - 5-6 Ok - 3-4 Bad
            if (goodnessRating >= 9)
            {
              _skitIds[3] = "Intermission_4_OverallBest";
            }
            else if (goodnessRating >= 7)
            {
              _skitIds[3] = "Intermission_4_OverallGood";
            }
            else if (goodnessRating >= 5)
            {
              _skitIds[3] = "Intermission_4_OverallOk";
            }
            else if (goodnessRating >= 3)
              {
              _skitIds[3] = "Intermission_4_OverallBad";
            }
            break;
        }

        // Both indices start at -1 and the skit at null, so the first Next raises the dialog index
        // to 0, sees no skit loaded, and loads skit 0.
        _skitDialogIndex = -1;
        _skitIndex = -1;
        _currentSkit = null;

        Next();
    }

    /// <summary>
    /// Hide the intermission
    /// </summary>
    public override bool Hide()
    {
        if (!base.Hide())
        {
            return false;
        }

        // Stops the jingle loop started by Show.
        _jingleSFX.Stop();

        return true;
    }

    /// <summary>
    /// Show the given intermission skit dialog
    /// </summary>
    /// <param name="dialog">The intermission dialog</param>
    void ShowDialog(SkitContent.Dialog dialog)
    {
        _content.text = Game.instance.ParseString(dialog.content);
        // Each image is active only when it equals the dialog's image, so at most one shows.
        _tvImages.badWar.gameObject.SetActive(dialog.image == SkitContent.Image.BadWar);
        _tvImages.goodWar.gameObject.SetActive(dialog.image == SkitContent.Image.GoodWar);
        _tvImages.pressConference.gameObject.SetActive(dialog.image == SkitContent.Image.PressConference);
        _tvImages.inauguration.gameObject.SetActive(dialog.image == SkitContent.Image.Inauguration);
        // Fires a trigger named after the speaker enum value, then the shared "SpeechChange"
        // trigger.
        _animator.SetTrigger(dialog.speaker.ToString());
        _animator.SetTrigger("SpeechChange");

        // Only the current speaker's avatar loops its talking animation; the other one is stopped.
        if (dialog.speaker == SkitContent.Speaker.Ted)
        {
            _speaker.ted.LoopingTalk(true);
            _speaker.jane.LoopingTalk(false);
        }
        else
        {
            _speaker.ted.LoopingTalk(false);
            _speaker.jane.LoopingTalk(true);
        }
    }

    /// <summary>
   /// Intermission flow control. Determines which skit and dialog to display next.
   /// </summary>
   void Next()
    {
        _skitDialogIndex++;

        // For a skit with 3 dialogs, calls show indices 0, 1 and 2. The next call reaches 3, which
        // equals the count, so it moves to the next skit at dialog 0. Past the last skit id, the
        // view hides and nothing more is shown.
        if (_currentSkit == null || _skitDialogIndex == _currentSkit.dialogs.Count)
        {
            _skitIndex++;

            if (_skitIndex < _skitIds.Length)
            {
                _skitDialogIndex = 0;

                string skitId = _skitIds[_skitIndex];
                _currentSkit = ContentManager.instance.GetSkit(skitId);
            }
            else
            {
                Hide();

                return;
            }
        }

        ShowDialog(_currentSkit.dialogs[_skitDialogIndex]);
    }

    #region Handlers
    void HandleOnContinueClick()
    {
        // Each click advances exactly one dialog, and after the last dialog the view hides.
        Next();
    }
    #endregion
    #endregion
}
