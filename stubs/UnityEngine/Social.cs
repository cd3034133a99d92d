// Stand-in for UnityEngine.Social: hands on to the active platform (the Play Games stand-in by default).
using System;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = PlayGamesPlatform.Instance); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        // Clears the stand-in services' statics (sign-in, records, ads, store); called by Host.Reset.
        public static void ResetServices()
        {
            active = null;
            PlayGamesPlatform.ResetStandIn();
            GoogleMobileAds.Api.RewardBasedVideoAd.ResetStandIn();
            Purchasing.UnityPurchasing.ResetStandIn();
            GoogleAnalyticsV4.Hits.Clear();
        }
    }
}
