// Stand-ins for the outside services the game calls: Unity Ads (Monetization), Unity Analytics and Google Play Games
// sign-in and leaderboard through UnityEngine.Social. Plain: no network, nothing is shown; what was asked is remembered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class PlacementContent
    {
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        // No ad is shown: the callback comes at once.
        public void Show(ShowAdFinishCallback callback)
        {
            callback(Monetization.ShowResultForTests);
        }
    }

    // Placements are ready once Initialize has run, unless a test sets isInitialized back.
    public static class Monetization
    {
        public static bool isInitialized;

        // Stand-in only: how the next ads end; Finished unless a test sets another.
        public static ShowResult ShowResultForTests = ShowResult.Finished;

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized;
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return isInitialized ? new ShowAdPlacementContent() : null;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AcquisitionType
    {
        Soft,
    }

    // Records each event, name and values, in Sent.
    public static class AnalyticsEvent
    {
        public static readonly List<string> Sent = new List<string>();

        public static void ScreenVisit(string screenName)
        {
            Record("ScreenVisit", screenName);
        }

        public static void ScreenVisit(string screenName, IDictionary<string, object> eventData)
        {
            Record("ScreenVisit", screenName, string.Join(",", eventData.Select(p => p.Key + "=" + p.Value)));
        }

        public static void LevelComplete(int levelIndex)
        {
            Record("LevelComplete", levelIndex);
        }

        public static void ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, float balance, string itemType, string level, string transactionId, IDictionary<string, object> eventData)
        {
            Record("ItemAcquired", currencyType, transactionContext, amount, itemId, balance, itemType, level);
        }

        public static void AdStart(bool rewarded)
        {
            Record("AdStart", rewarded ? "rewarded" : "interstitial");
        }

        private static void Record(string name, params object[] values)
        {
            Sent.Add(name + " " + string.Join(" ", values));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active;

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using UnityEngine;

    // Sign-in succeeds unless SignInFails is set; scores are kept per leaderboard id.
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }

        // Stand-in only: makes the next sign-ins fail, as with no network or a cancelled sign-in.
        public static bool SignInFails;

        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public bool IsLeaderboardShown { get; private set; }

        public bool authenticated { get; private set; }

        public ILocalUser localUser { get { return this; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = !SignInFails;
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
                Scores[board] = score;
            callback(authenticated);
        }

        public void ShowLeaderboardUI()
        {
            IsLeaderboardShown = authenticated;
        }
    }
}
