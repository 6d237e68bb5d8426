/*
 * Sets a child Text's content and turns each vertical bar into a line break, so "A|B" shows as two
 * lines.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TitleText : MonoBehaviour
{
    /// <summary>
    /// Public so it can be assigned in the inspector; when it is empty, the first child Text is
    /// found on first use.
    /// </summary>
    public Text _text;
    public Text Text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponentInChildren<Text>();
            }
            return _text;
        }
        set { _text = value; }
    }

    public void Set(string value)
    {
        Text.text = value.Replace("|", Environment.NewLine);
    }
}
