/*
 * Defines the client interfaces for loading ads and reading native ads. An IAdLoaderClient takes
 * an AdRequest in LoadAd and reports through two events, either a load failure or a loaded custom
 * native template ad. ICustomNativeTemplateClient reads such an ad's text and image assets by key
 * and records clicks and impressions; IMobileAdsClient initializes with an app id.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}
