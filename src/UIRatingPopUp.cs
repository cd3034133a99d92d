using UnityEngine;

/// <summary>
/// Asks for a store rating after the ending; rating is remembered so the popup is not shown again.
/// </summary>
public class UIRatingPopUp : BasicUIController
{
    public void Rate()
    {
        Singleton<Player>.Instance._playerData.HasRate = true;
        Application.OpenURL("market://details?id=com.lanratra.desertopia");
        CloseUI();
    }

    public void Later()
    {
        CloseUI();
    }
}
