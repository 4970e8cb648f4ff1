/*
 * Splits a war's parsed description on CRLF or LF and shows the first three lines in three text
 * fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WarContentControl : MonoBehaviour
{
    [SerializeField]
    private Text _paragraph1;

    [SerializeField]
    private Text _paragraph2;

    [SerializeField]
    private Text _paragraph3;

    public void SetContent(WarContent content)
    {
        // StringSplitOptions.None keeps empty lines, e.g. "a\n\nb" yields "a", "", "b".
        var paragraphs = Game.instance.ParseString(content.description).Split(new string[]{"\r\n", "\n" }, StringSplitOptions.None);

        _paragraph1.text = paragraphs[0];
        _paragraph2.text = paragraphs[1];
        _paragraph3.text = paragraphs[2];
    }
}
