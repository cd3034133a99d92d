/*
 * One language-list row: init stores its label and SystemLanguage, and a click sets that language
 * in the player's data, moves LanguageSelect's marker to this row and saves.
 */
using UnityEngine;
using UnityEngine.UI;


public class LanguageItem : MonoBehaviour
{
    public Text content;
    private SystemLanguage setting;
    private int index;

    public void init(string content ,  SystemLanguage setting , int index)
    {
        this.content.text = content;
        this.setting = setting;
        this.index = index;
    }

    public void onClickLanguage()
    {
        Singleton<Player>.Instance._playerData.currentLanguage = setting;
        Singleton<UIManager>.Instance.GetUIController<LanguageSelect>(UITAG.LanguageSelect).setCurrentSelect(this.gameObject);
        Singleton<Player>.Instance.SaveRecord();

        // The From value is the device language, not the previously chosen one.
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "SwitchLanguage", "From : " + Application.systemLanguage.ToString() + " , To : " + setting.ToString() , 0);
    }
}
