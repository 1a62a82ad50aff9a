// Stand-in for the Google Play Games sign-in and leaderboard service (GooglePlayGames): signing in
// always succeeds; scores and the leaderboard UI are written to the log.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled;

        /// <summary>A new, signed-out client.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance = new PlayGamesPlatform(); }

        /// <summary>Makes this platform the one Social hands its calls to.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Play Games: signed in");
            callback(true);
        }

        public void SignOut() { authenticated = false; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Play Games: score " + score + " posted to leaderboard " + board);
            callback(authenticated);
        }

        public void ShowLeaderboardUI() { Debug.Log("Play Games: leaderboard shown"); }
    }
}
