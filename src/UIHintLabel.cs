using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces messages one at a time: "Show" slides a message in, its end state calls DelaySlideOut,
/// "Hide" slides it out and its end calls endOfEvent, which shows the next queued message. Sits on
/// the object of the hint Animator.
/// </summary>
public class UIHintLabel : MonoBehaviour
{
    public Text label;
    public float showSeconds = 2f;

    private Queue<string> _events = new Queue<string>();
    private bool _showing = false;

    public void addEvent(string content)
    {
        if (_showing)
            _events.Enqueue(content);
        else
            Show(content);
    }

    public void DelaySlideOut()
    {
        StartCoroutine(SlideOut());
    }

    public void endOfEvent()
    {
        if (_events.Count > 0)
            Show(_events.Dequeue());
        else
            _showing = false;
    }

    private void Show(string content)
    {
        _showing = true;
        label.text = content;
        GetComponent<Animator>().SetTrigger("Show");
    }

    IEnumerator SlideOut()
    {
        yield return new WaitForSeconds(showSeconds);
        GetComponent<Animator>().SetTrigger("Hide");
    }
}
