using UnityEngine;

/// <summary>
/// Asks for a store rating after the ending; rating is remembered so the popup is not shown again.
/// </summary>
public class UIRatingPopUp : BasicUIController
{
    public void Rate()
    {
        Singleton<Player>.Instance._playerData.HasRate = true;
        Singleton<UIManager>.Instance.GetUIController<UISetting>(UITAG.Setting).onClickGooglePlay();
        CloseUI();
    }

    public void Later()
    {
        CloseUI();
    }
}
