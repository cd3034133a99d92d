/*
 * Reveals a string letter by letter. StartType resets the count. Update then adds charsPerSecond
 * times the frame time to a fractional count and shows that many leading letters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types a text out into typeText, charsPerSecond letters a second.
/// </summary>
public class UITextTypeEffect : MonoBehaviour
{
    public Text typeText;
    public float charsPerSecond = 20f;

    private string _content = string.Empty;
    private float _typed;

    public void StartType(string content)
    {
        _content = content;
        _typed = 0;
        typeText.text = string.Empty;
    }

    void Update()
    {
        // Stops once every letter is out; an empty text stops at once.
        if (_typed >= _content.Length)
            return;
        _typed += charsPerSecond * Time.deltaTime;
        typeText.text = _content.Substring(0, Math.Min(_content.Length, (int)_typed));
    }
}
