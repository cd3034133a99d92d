using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every screen (the BasicUIControllers under it, inactive ones included) by its UITAG, the
/// loading screen and mask, the HUD counters and the shared map overlays and effects.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    public UITAG CurrentOpenedNormalUI = UITAG.HomeScreen;

    public GameObject loadingScreen;
    public GameObject loadingMask;
    public Text coinText;
    public Text energyText;
    public GainEffectArea gainEffectArea;
    public GameObject shineEffect;

    public TimeLineUIController timeLineUI;
    public UIHintLabel hintLabel;
    public WorldMapGrid worldMapGrid;
    public GameObject RainAnimation;
    public GameObject SunAnimation;
    public Sprite tileGrid1;
    public Sprite tileGrid2;

    private Dictionary<UITAG, BasicUIController> _screens = new Dictionary<UITAG, BasicUIController>();

    public void init()
    {
        RegisterScreens();
        loadingMask.SetActive(true);
        CurrentOpenedNormalUI = UITAG.HomeScreen;
    }

    private void RegisterScreens()
    {
        _screens.Clear();
        foreach (BasicUIController ui in GetComponentsInChildren<BasicUIController>(true))
        {
            _screens[ui._UITAG] = ui;
        }
    }

    /// <summary>
    /// The screen registered under tag, or null when there is none (or it is not a T).
    /// </summary>
    public T GetUIController<T>(UITAG tag) where T : BasicUIController
    {
        if (_screens.Count == 0)
            RegisterScreens();
        BasicUIController ui;
        _screens.TryGetValue(tag, out ui);
        return ui as T;
    }

    public void OpenLoading()
    {
        loadingScreen.SetActive(true);
    }

    public void CloseLoading()
    {
        loadingScreen.SetActive(false);
    }

    public bool isLoadingOpened()
    {
        return loadingScreen.activeSelf;
    }

    public void closeLoadingMask()
    {
        loadingMask.SetActive(false);
    }

    public void refreshCoin()
    {
        coinText.text = Singleton<Player>.Instance._playerData.GameCoin.ToString();
    }

    public void refreshEnergy()
    {
        energyText.text = Singleton<Player>.Instance._playerData.Energy.ToString();
    }

    public void onClickTimeLineUI()
    {
        timeLineUI.OpenUI();
    }

    public void onClickHideTimeLine()
    {
        timeLineUI.CloseUI();
    }

    public void PlayEnergyEffect(Vector3 screenPos, int count)
    {
        gainEffectArea.PlayGainEnergyEffect(screenPos, count);
    }

    public void PlayCoinEffect(Vector3 screenPos, int count)
    {
        gainEffectArea.PlayGainCoinEffect(screenPos, count);
    }

    /// <summary>
    /// Hides the home screen while a targeting mode runs (true) and shows it again after (false).
    /// </summary>
    public void HideHomeScreen(bool hide)
    {
        GetUIController<BasicUIController>(UITAG.HomeScreen).gameObject.SetActive(!hide);
    }

    public void playShineEffect()
    {
        shineEffect.SetActive(true);
        StartCoroutine(HideLater(shineEffect, 0.5f));
    }

    /// <summary>
    /// Shows message at worldPos as a text that drifts up and removes itself after 1.5 seconds.
    /// </summary>
    public void setTextmessage(Vector3 worldPos, string message)
    {
        GameObject textObject = new GameObject("TextMessage");
        textObject.transform.SetParent(transform);
        textObject.transform.position = worldPos;
        textObject.AddComponent<Text>().text = message;
        StartCoroutine(FloatAndRemove(textObject));
    }

    IEnumerator HideLater(GameObject target, float delay)
    {
        yield return new WaitForSeconds(delay);
        target.SetActive(false);
    }

    IEnumerator FloatAndRemove(GameObject textObject)
    {
        for (float t = 0; t < 1.5f; t += Time.deltaTime)
        {
            textObject.transform.position += new Vector3(0, Time.deltaTime, 0);
            yield return null;
        }
        Destroy(textObject);
    }
}
