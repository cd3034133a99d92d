// Stand-in for Unity Ads (UnityEngine.Advertisements): always ready; Show plays nothing and reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed = 0,
        Skipped = 1,
        Finished = 2
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get { return true; } }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: " + placementId + " shown");
            // The callback runs inside Show, before it returns; with Unity Ads it comes only when
            // the ad closes.
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
