/*
 * Ending dialog with two choices. On enable it fills the two button labels from texts 2090 and
 * 2091 and shows only the text block for the current language. OnClean and OnCancel both count
 * The_Origin, log the choice, set IsEnd, close the dialog, and open the rating popup if the player
 * has not rated yet. Only OnClean also changes the world.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingLayout : BasicUIController
{
    public Text Clean;
    public Text Cancel;
    public Text Text_En;
    public Text Text_TW;
    public Text Text_CH;
    public Text Text_JP;
    public Text Text_KO;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        Clean.text = Singleton<TableManager>.Instance._LocalizationTextTable[2090].textDic[Player.Instance._CurrentLanguage];
        Cancel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2091].textDic[Player.Instance._CurrentLanguage];
        // SystemLanguage.Chinese shows Text_TW and ChineseSimplified shows Text_CH; any language
        // not listed here leaves all five hidden.
        Text_En.gameObject.SetActive(Player.Instance._CurrentLanguage == SystemLanguage.English);
        Text_TW.gameObject.SetActive(Player.Instance._CurrentLanguage == SystemLanguage.Chinese);
        Text_CH.gameObject.SetActive(Player.Instance._CurrentLanguage == SystemLanguage.ChineseSimplified);
        Text_JP.gameObject.SetActive(Player.Instance._CurrentLanguage == SystemLanguage.Japanese);
        Text_KO.gameObject.SetActive(Player.Instance._CurrentLanguage == SystemLanguage.Korean);
    }

    public void OnClean()
    {
        Player.Instance._playerData.AchievementCounter[(int)AchievementCounter.The_Origin]++;
        Player.Instance.achievementChecker(AchievementCounter.The_Origin);
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Ending, "Ending", "Clean", 0);
        // Clean expires every event, strips Ape, Hotel and Reserve effects and all toxic from
        // every tile, refreshes the toxic overlay, and kills every monster with APE_ID.
        foreach (var eventdata in Player.Instance._EventManager._EventDataList)
        {
            eventdata._Expired = true;
        }

        foreach (var tile in Player.Instance.GetAllTileGround())
        {
            tile.RemoveEffect(TileGroundEffectType.Ape);
            tile.RemoveEffect(TileGroundEffectType.Hotel);
            tile.RemoveEffect(TileGroundEffectType.Reserve);
            tile._TileGroundData._Toxic = 0;
        }

        ToxicEffectControl.Instance.SetToxicEffectDirty();

        var monsters = Player.Instance.GetMonsterDataByID(EventManager.APE_ID);
        for (int i = 0; i < monsters.Count; i++)
        {
            monsters[i].Die();
        }

        Player.Instance._playerData.IsEnd = true;

        // The rating check runs after CloseUI, so the popup opens once the ending dialog is
        // already closed.
        CloseUI();

        if (!Player.Instance._playerData.HasRate)
        {
            UIManager.Instance.GetUIController<UIRatingPopUp>(UITAG.Rating).OpenUI();
        }
    }

    public void OnCancel()
    {
        Player.Instance._playerData.AchievementCounter[(int)AchievementCounter.The_Origin]++;
        Player.Instance.achievementChecker(AchievementCounter.The_Origin);
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Ending, "Ending", "Cancel", 0);
        Player.Instance._playerData.IsEnd = true;
        CloseUI();

        if (!Player.Instance._playerData.HasRate)
        {
            UIManager.Instance.GetUIController<UIRatingPopUp>(UITAG.Rating).OpenUI();
        }
    }


}
