/*
 * Turns mouse callbacks on this object's collider into begin, end and cancel UnityEvents for the
 * first touch, and ignores touches over UI. A press records the start point. Dragging the first
 * touch farther than moveCancelBound marks the press canceled. On release, End fires only for a
 * recorded, uncanceled press; otherwise Cancel fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ClickEvent : MonoBehaviour
{
    public UnityEvent BeginCallBackFunction;
    public UnityEvent CancelCallBackFunction;
    public UnityEvent EndCallBackFunction;

    public Vector2 beginTouch;
    public float moveCancelBound = 50;
    public bool touchCanceled;

    bool isMouseDown = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnMouseUp()
    {
        List<Touch> touch = new List<Touch>();
        touch.AddRange(Input.touches);

        // A touch over UI returns here before the flags are reset.
        if (touch.Count > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(touch[0].fingerId))
            {
                return;
            }
        }

        // With no touches, as with a plain mouse, OnMouseDown records nothing, so the release
        // always lands in Cancel.
        if (!touchCanceled && isMouseDown)
        {
            EndCallBackFunction.Invoke();
        }
        else
        {
            CancelCallBackFunction.Invoke();
        }

        touchCanceled = false;
        isMouseDown = false;
    }


    public void OnMouseDrag()
    {
        List<Touch> touch = new List<Touch>();
        touch.AddRange(Input.touches);
        if (touch.Count > 0 && touchCanceled == false)
        {
            // Distance is in screen pixels: with the default 50, moving the finger 60 pixels from
            // the start cancels the press.
            if (Vector2.Distance(beginTouch, touch[0].position) > moveCancelBound)
            {
                touchCanceled = true;
            }
        }
    }

    public void OnMouseDown()
    {
        List<Touch> touch = new List<Touch>();
        touch.AddRange(Input.touches);
        if (touch.Count > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(touch[0].fingerId))
            {
                return;
            }

            beginTouch = touch[0].position;
            BeginCallBackFunction.Invoke();
            isMouseDown = true;
            touchCanceled = false;
        }
    }
}
