/*
 * Drives the settings panel. init paints the three switches from the player's saved flags, shows
 * the app version and the current language's native name, and fills the labels from the
 * localization table in the player's language. Each switch handler flips its flag, swaps the
 * sprite, saves and logs an analytics event, and the music and sound-effect switches also notify
 * the audio side. Other buttons open the language list, the credits or external pages, and
 * LanguageSelect calls init again when it closes so that the language text updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetting : BasicUIController
{
    public Sprite switchOn;
    public Sprite switchOff;

    public Text musicLabel;
    public Image musicSwitch;


    public Text seLabel;
    public Image seSwitch;

    public Text informLabel;
    public Image informSwitch;

    public Text languageLabel ;
    public Text currentLanguage;

    public Text versionLabel;
    public Text versionText;

    public Text aboutUs;
    public Text googlePlay ;
    public Text facebook;
    public Text instagram;
    public Text title;

    public void init()
    {
        musicSwitch.sprite = Singleton<Player>.Instance._playerData.isMusicOn ? switchOn : switchOff;
        seSwitch.sprite = Singleton<Player>.Instance._playerData.isSEOn ? switchOn : switchOff;
        informSwitch.sprite = Singleton<Player>.Instance._playerData.isInformOn ? switchOn : switchOff;

        versionText.text = Application.version;

        currentLanguage.text = languageText();


        // Labels are re-read on each init, so after a language change the next init shows the new
        // language.
        title.text = Singleton<TableManager>.Instance._LocalizationTextTable[2069].textDic[Singleton<Player>.Instance._CurrentLanguage];

        musicLabel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2070].textDic[Singleton<Player>.Instance._CurrentLanguage];

        seLabel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2071].textDic[Singleton<Player>.Instance._CurrentLanguage];

        informLabel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2072].textDic[Singleton<Player>.Instance._CurrentLanguage];

        languageLabel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2073].textDic[Singleton<Player>.Instance._CurrentLanguage];

        versionLabel.text = Singleton<TableManager>.Instance._LocalizationTextTable[2074].textDic[Singleton<Player>.Instance._CurrentLanguage];

        aboutUs.text = Singleton<TableManager>.Instance._LocalizationTextTable[2075].textDic[Singleton<Player>.Instance._CurrentLanguage];

        // This label is fixed text, not localized.
        googlePlay.text = "Google Play";
    }


    #region switch  相關 image 的切換
    public void swapImage(bool isOn  , Image target)
    {
        // swapImage only changes the sprite; callers change the stored flag themselves.
        target.sprite = isOn ? switchOn : switchOff;
    }

    /// <summary>
    /// The names match those LanguageSelect shows for each language; any other language yields an
    /// empty string.
    /// </summary>
    public string languageText()
    {
        string text  = string.Empty;
        switch (Singleton<Player>.Instance._CurrentLanguage)
        {
            case SystemLanguage.Chinese:
                text = "繁體中文";
                break;
            case SystemLanguage.English:
                text = "English";
                break;
            case SystemLanguage.ChineseSimplified:
                text =  "簡体中文";
                break;
            case SystemLanguage.Japanese:
                text = "日本語";
                break;
            case SystemLanguage.Korean:
                text =  "한국어";
                break;
        }
        return text;
    }

    #endregion

    #region override 相關UI控制
    public override bool OpenUI()
    {
        // init runs before base.OpenUI, so the panel's texts are filled first.
        init();
        base.OpenUI();

        return true;
    }

    public override bool CloseUI()
    {
        // Closing does nothing beyond the base close, because each switch change is already saved
        // when it is clicked.
        base.CloseUI();
        return true;
    }
    #endregion

    #region Button 相關
    public void onClickChangeLang()
    {
        // The language list opens on top without closing settings first.
        Singleton<UIManager>.Instance.GetUIController<LanguageSelect>(UITAG.LanguageSelect).OpenUI();
    }

    public void onClickAboutUs()
    {
        string Lang = string.Empty;
        // Both Chinese settings keep the page's default, and every other language adds the English
        // parameter.
        if (Singleton<Player>.Instance._playerData.currentLanguage == SystemLanguage.Chinese || Singleton<Player>.Instance._playerData.currentLanguage == SystemLanguage.ChineseSimplified)
        {
            //中文依舊預設
        }
        else
        {
            Lang = "&l=en";
        }
        Application.OpenURL("http://www.lanratra.example/presskit/sheet.php?p=desertopia" + Lang);
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Click About Us", string.Empty, 0);
    }

    public void onClickGooglePlay()
    {
        Application.OpenURL("market://details?id=com.lanratra.desertopia");
        // The label is reset before logging, so the event always records the same fixed text.
        googlePlay.text = "Google Play";
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Click Store", googlePlay.text, 0);
    }

    public void onClickFacebook()
    {
        Application.OpenURL("fb://page/YOUR_FACEBOOK_PAGE_ID");
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Click Facebook", string.Empty, 0);
    }

    public void onClickInstagram()
    {
        Application.OpenURL("instagram://user?username=lanratra");
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Click Instagram", string.Empty, 0);
    }

    public void onClickMusicSwitch()
    {
        // The flag is flipped first so that swapImage, the audio manager and the logged value all
        // see the new state.
        Singleton<Player>.Instance._playerData.isMusicOn = !Singleton<Player>.Instance._playerData.isMusicOn;
        swapImage(Singleton<Player>.Instance._playerData.isMusicOn, musicSwitch);

        // The audio manager is told the new state before saving; the sound-effect switch below has
        // no such call and only notifies EventViewManager.
        Singleton<AudioManager>.Instance.musicManagement(Singleton<Player>.Instance._playerData.isMusicOn);

        Singleton<Player>.Instance.SaveRecord();

        Singleton<EventViewManager>.Instance.UpdateSoundEnable();
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Switch Music", Singleton<Player>.Instance._playerData.isMusicOn.ToString(), 0);
    }

    public void onClickSESwitch()
    {
        Singleton<Player>.Instance._playerData.isSEOn = !Singleton<Player>.Instance._playerData.isSEOn;
        swapImage(Singleton<Player>.Instance._playerData.isSEOn, seSwitch);

        Singleton<Player>.Instance.SaveRecord();

        Singleton<EventViewManager>.Instance.UpdateSoundEnable();
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Switch SE", Singleton<Player>.Instance._playerData.isSEOn.ToString(), 0);
    }

    public void onClickInformSwitch()
    {
        // Only the stored flag changes here, and no sound component is notified.
        Singleton<Player>.Instance._playerData.isInformOn = !Singleton<Player>.Instance._playerData.isInformOn;
        swapImage(Singleton<Player>.Instance._playerData.isInformOn, informSwitch);
        Singleton<Player>.Instance.SaveRecord();
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Setting, "Switch Push" , Singleton<Player>.Instance._playerData.isInformOn.ToString(), 0);
    }


    public void onClickCredits()
    {
        // Credits opens over this panel, which is not closed first.
        Singleton<UIManager>.Instance.GetUIController<UICredits>(UITAG.Credits).OpenUI();
    }

    public void onClickClose()
    {
        CloseUI();
    }
    #endregion
}
