// Stand-in for Google Play Games (sign-in service): sign-in succeeds; reported scores keep the best per leaderboard; the leaderboard UI prints them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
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

    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in succeeds at once with no account prompt or network call; the real client can
        /// fail or be cancelled.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Play Games: signed in");
            callback(true);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly SortedDictionary<string, long> best = new SortedDictionary<string, long>();

        public ILocalUser localUser => user;

        /// <summary>
        /// The configuration is ignored here; the real call sets up the client with it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            if (!best.TryGetValue(board, out long old) || score > old)
                best[board] = score;
            Debug.Log("Play Games: score " + score + " reported to " + board + ", best " + best[board]);
            callback(true);
        }

        /// <summary>
        /// Prints the best kept score of each board to the log instead of opening the Play Games
        /// leaderboard screen; scores here never leave this object.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            if (best.Count == 0)
                Debug.Log("Leaderboard: no scores");
            foreach (var entry in best)
                Debug.Log("Leaderboard " + entry.Key + ": " + entry.Value);
        }
    }
}
