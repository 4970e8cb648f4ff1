using Filament.Util;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// Fills a diplomacy letter from task content and the session's state for that task. War or peace
/// picks the header text and tint from the task settings. Most text fields pass through
/// Game.ParseString, and at most one stamp shows the chosen delegate.
/// </summary>
public class DiplomacyContentControl : MonoBehaviour
{
    [SerializeField]
    private Text _header;

    [SerializeField]
    private Image[] _coloredImages;
    
    [SerializeField]
    private Text _greetings;

    [SerializeField]
    private Text _dignitaryName;

    [SerializeField]
    private Text _dignitaryLocation;

    [SerializeField]
    private Text _description;

    [SerializeField]
    private Text _senderName;

    [SerializeField]
    private Transform _presidentStamp;

    [SerializeField]
    private Transform _stateStamp;

    public void SetContent(DiplomacyTaskContent content)
    {
        var stateTask = Game.instance.session.GetTask(content.id) as DiplomacyTaskState;

        var sett = SettingsManager.instance.settings.tasks;

        if (content.warState == WarState.War)
        {
            _header.text = sett.war.headerText;

            // Takes the header colour's RGB but keeps each image's own alpha, e.g. an image at
            // alpha 0.5 stays at 0.5.
            foreach (var coloredImage in _coloredImages)
            {
                var a = coloredImage.color.a;
                var col = sett.war.headerColor;
                col.a = a;
                coloredImage.color = col;
            }
        }
        else
        {
            _header.text = sett.peace.headerText;

            foreach (var coloredImage in _coloredImages)
            {
                var a = coloredImage.color.a;
                var col = sett.peace.headerColor;
                col.a = a;
                coloredImage.color = col;
            }
        }

        // Each stamp shows only for its own delegate; any other selectedDelegate value hides both.
        _presidentStamp.gameObject.SetActive(stateTask.selectedDelegate == DiplomacyTaskState.SelectedDelegate.President);
        _stateStamp.gameObject.SetActive(stateTask.selectedDelegate == DiplomacyTaskState.SelectedDelegate.SecretaryOfState);

        // The location is shown as given, without ParseString.
        _dignitaryLocation.text = content.dignitaryLocation;
        _dignitaryName.text = Game.instance.ParseString(content.dignitaryName);
        _greetings.text = Game.instance.GetString("Dear_President");
        _description.text = Game.instance.ParseString(content.description);

        _senderName.text = Game.instance.ParseString(content.senderName);
    }
}
