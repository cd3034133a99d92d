using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared yes/no popup. Each call to show replaces the texts, callbacks and close flags.
/// </summary>
public class TextPopUp : BasicUIController
{
    public Text content;
    public Button yesButton;
    public Button noButton;

    private Action yesAction;
    private Action noAction;

    public Animator TextPopUpAnimator;
    private bool AutoClose;
    private bool backgroundClose;

    public void show(string text, Action yes, Action no, bool autoClose, bool OneOption , bool backgroundClose = true)
    {
        // Opens the popup only if it is hidden, so calling show while open just reuses the visible
        // popup.
        if (!gameObject.activeSelf)
        {
            OpenUI();
        }

        content.text = text;
        yesButton.GetComponentInChildren<Text>().text = Singleton<TableManager>.Instance._LocalizationTextTable[2017].textDic[Player.Instance._CurrentLanguage];
        noButton.GetComponentInChildren<Text>().text = Singleton<TableManager>.Instance._LocalizationTextTable[2018].textDic[Player.Instance._CurrentLanguage];

        yesAction = yes;
        noAction = no;

        AutoClose = autoClose;

        this.backgroundClose = backgroundClose;

        // The animator trigger picks the one- or two-button layout. The animator must define both
        // "One" and "Two".
        if (OneOption)
        {
            TextPopUpAnimator.SetTrigger("One");
        }
        else
        {
            TextPopUpAnimator.SetTrigger("Two");
        }
    }

    public void yesActionFunc()
    {
        // A null action is allowed, in which case the button only closes the popup when AutoClose
        // is set. AutoClose closes it before the callback, so a popup the callback shows stays
        // open; without AutoClose the callback must close it.
        Action action = yesAction;
        if (AutoClose)
        {
            CloseUI();
        }
        if (action != null)
        {
            action();
        }
    }

    public void noActionFunc()
    {
        Action action = noAction;
        if (AutoClose)
        {
            CloseUI();
        }
        if (action != null)
        {
            action();
        }
    }

    public void OnClickBackground()
    {
        if (backgroundClose)
        {
            CloseUI();
        }
    }

    public override bool CloseUI()
    {
        // Callbacks are cleared on close so a later click cannot run an old popup's action.
        yesAction = null;
        noAction = null;
        base.CloseUI();
        return true;
    }
}
