/*
 * Shows a military task's description after Game.ParseString.
 */
using UnityEngine;
using UnityEngine.UI;

public class MilitaryContentControl : MonoBehaviour
{
    [SerializeField]
    private Text _description;

    public void SetContent(MilitaryTaskContent content)
    {
        _description.text = Game.instance.ParseString(content.description);
    }
}
