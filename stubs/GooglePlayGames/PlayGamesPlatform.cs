// Stand-in for GooglePlayGames.PlayGamesPlatform: a local player signs in; achievements and scores are recorded and printed.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        // Achievement id -> steps incremented so far; leaderboard id -> last score reported.
        public static readonly Dictionary<string, int> Achievements = new Dictionary<string, int>();
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        private readonly LocalUser user = new LocalUser();
        private readonly SavedGameClient savedGame = new SavedGameClient();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public ILocalUser localUser { get { return user; } }

        public ISavedGameClient SavedGame { get { return savedGame; } }

        /// <summary>
        /// The configuration is ignored in this stub; the real InitializeInstance uses it to set up
        /// the platform instance.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        /// <summary>
        /// No request is sent here: steps only add up in Achievements and the callback always gets
        /// true, while the real call goes to the Play Games service and can report failure.
        /// </summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Achievements.TryGetValue(achievementID, out int total);
            Achievements[achievementID] = total + steps;
            Debug.Log("Play Games: achievement " + achievementID + " +" + steps + " (total " + (total + steps) + ")");
            callback?.Invoke(true);
        }

        /// <summary>
        /// Scores keeps the last value here, even a lower one, while a real leaderboard keeps the
        /// player's best.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            Debug.Log("Play Games: leaderboard " + board + " score " + score);
            callback?.Invoke(true);
        }

        internal static void ResetStandIn()
        {
            instance = null;
            Achievements.Clear();
            Scores.Clear();
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            // Sign-in succeeds; like the real service, the answer comes on a later frame.
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                CallbackRunner.Post(() => callback?.Invoke(true));
            }
        }
    }

    // Runs posted callbacks on the next frame (lives on a hidden helper object).
    internal class CallbackRunner : MonoBehaviour
    {
        private static CallbackRunner runner;
        private readonly List<Action> pending = new List<Action>();

        public static void Post(Action action)
        {
            if (runner == null)
            {
                runner = new GameObject("PlayGamesCallbacks").AddComponent<CallbackRunner>();
            }
            runner.pending.Add(action);
        }

        private void Update()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action action in due)
            {
                action();
            }
        }
    }
}
