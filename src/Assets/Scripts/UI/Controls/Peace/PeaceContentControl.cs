/*
 * Reloads the peace treaty text from the string table each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeaceContentControl : MonoBehaviour
{
    [SerializeField]
    private Text _content;

    private void OnEnable()
    {
        _content.text = Game.instance.GetString("Addresses_PeaceTreatyBody");
    }
}
