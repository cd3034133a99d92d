/*
 * Shows rewarded video ads from Unity Ads or Google Mobile Ads and runs a stored callback when a
 * reward is earned. Start loads the first Google ad and hooks its events. playAD alternates which
 * network it tries first, falls back to the other, and opens a warning popup when neither is
 * ready. A closed Google ad raises a flag that Update turns into the next load request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class ADManager : Singleton<ADManager>
{
    /// <summary>
    /// Incremented on every playAD call, whether or not an ad is shown, so even values try Unity
    /// Ads first and odd values try Google first; e.g. count 0 prefers Unity Ads and count 1
    /// prefers Google.
    /// </summary>
    public int count;

    string adUnitId;
    Action FinishCallback;

    RewardBasedVideoAd googleAdInstance;

    /// <summary>
    /// Counts consecutive playAD calls that found no ad ready; any show resets it to 0, and
    /// OpenInternetWarn reads it to choose the popup text.
    /// </summary>
    private int warnCount = 0;


    /// <summary>
    /// Set by onAdClose and consumed by Update, which sends one new Google request and clears it.
    /// </summary>
    bool isReload = false;

    // Start is called before the first frame update
    void Start()
    {
        // prepareData has to run first because LoadAd below reads adUnitId.
        prepareData();
        googleAdInstance = RewardBasedVideoAd.Instance;

        AdRequest request = new AdRequest.Builder().Build();

        googleAdInstance.OnAdRewarded += onFinishAD;
        googleAdInstance.OnAdLoaded += onLoadAD;
        googleAdInstance.OnAdFailedToLoad += onLoadFail;
        googleAdInstance.OnAdClosed += onAdClose;
        googleAdInstance.LoadAd(request, adUnitId);
    }

    public bool isInitialized()
    {
        return Advertisement.isInitialized;
    }

    public void playAD()
    {
        if (count % 2 == 0)
        {
            if ((Advertisement.isInitialized) && Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
                warnCount = 0;
            }
            else if (googleAdInstance.IsLoaded())
            {
                googleAdInstance.Show();
                warnCount = 0;
            }
            else
            {
                // The coroutine runs up to its 0.1 second wait before warnCount++ executes, so the
                // popup choice sees the incremented count.
                StartCoroutine(OpenInternetWarn());
                Debug.Log("Not Loaded Yet , Reload");
                warnCount++;
            }
        }
        else
        {
            if (googleAdInstance.IsLoaded())
            {
                googleAdInstance.Show();
                warnCount = 0;
            }
            else if ((Advertisement.isInitialized) && Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions { resultCallback = HandleShowResult };
                Advertisement.Show("rewardedVideo", options);
                warnCount = 0;
            }
            else
            {
                StartCoroutine(OpenInternetWarn());
                Debug.Log("Not Loaded Yet , Reload");
                warnCount++;
            }

        }


        count++;
        // This counter and the achievement check run only when an ad was shown (warnCount reset).
        if (warnCount == 0)
        {
            Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Trader]++;
            Singleton<Player>.Instance.achievementChecker(AchievementCounter.Trader);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a fully watched Unity Ads video runs the callback; skipped and failed results
            // are only logged.
            case ShowResult.Finished:
                FinishCallback();
                Debug.Log("The ad was successfully shown.");

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    public void setFinishCallback(Action callback)
    {
        FinishCallback = callback;
    }

    void prepareData()
    {
        this.adUnitId = "YOUR_AD_UNIT_ID";
    }


    /// <summary>
    /// Raised by Google's OnAdRewarded event, the Google counterpart of the Finished case in
    /// HandleShowResult.
    /// </summary>
    public void onFinishAD(object sender, Reward args)
    {
        if (FinishCallback != null)
            FinishCallback();
    }

    public void onLoadAD(object sernder, EventArgs args)
    {
        Debug.Log("AD Load");
    }

    public void onLoadFail(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(args.Message);
    }

    public void onAdClose(object sender, EventArgs args)
    {
        // Only flags the reload; the request itself is sent from Update on a later frame.
        isReload = true;
    }

    private void Update()
    {
        if (isReload)
        {
            Debug.Log("Load Start");
            AdRequest request = new AdRequest.Builder().Build();
            googleAdInstance.LoadAd(request, adUnitId);
            Debug.Log("Load End : " + adUnitId);

            isReload = false;
        }
    }

    IEnumerator OpenInternetWarn()
    {
        yield return new WaitForSeconds(0.1f);

        // Because the increment happens before this check, failures one to three show entry 2088
        // and the fourth and later show entry 2089 until a show resets the count.
        if (warnCount < 4)
        {
            TextPopUp textPopup = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            textPopup.OpenUI();
            textPopup.show(Singleton<TableManager>.Instance._LocalizationTextTable[2088].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
        else
        {
            TextPopUp textPopup = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            textPopup.OpenUI();
            textPopup.show(Singleton<TableManager>.Instance._LocalizationTextTable[2089].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }
}
