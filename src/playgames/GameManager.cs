using UnityEngine;
using System.Collections.Generic;
using playgames;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace playgames
{
    /// <summary>
    /// Play Games sign-in and leaderboard helper; the credits held in SlotsPreferences are the
    /// score that gets posted.
    /// </summary>
    public class GameManager : MySingleton<GameManager> 
    {

        // debugging 
        private bool hasSignedIn = false;

        private bool mAuthenticating;

        // Listener for whenever user is authenticated
        public delegate void AuthenticationSuccess();
        public event AuthenticationSuccess AuthenticationSuccessEvent;

        public void Awake() {

            // This is required.  Sometime the Social interface will get called before this is initialized.
            // And if this is not called before the Social api gets referenced, it will use iOS by default.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);

            // recommended for debugging:
            PlayGamesPlatform.DebugLogEnabled = true;

            // Activate the Google Play Games platform
            PlayGamesPlatform.Activate();
        }

        /// <summary>
        /// Authenticates with Google Play Games.
        /// Authentication is needed for score submission, leaderboard UI, and more.
        /// </summary>
        public void Authenticate() {
            if(!Social.localUser.authenticated) {
                // Authenticate (login) with Google Play Games
                Social.localUser.Authenticate((bool success) => {
                    // Set once the sign-in attempt has finished, whether or not it succeeded.
                    hasSignedIn = true;
                    if (success && AuthenticationSuccessEvent != null)
                        AuthenticationSuccessEvent();
                });
            }
        }

        /// <summary>
        /// Similar to the authenticate function, but it is needed for consumers
        /// to query whether or not authentication succeeded.
        /// </summary>
        public bool Authenticated {
            get {
                return Social.localUser.authenticated;
            }
        }

        /// <summary>
        /// Signs out of Google Play Games
        /// </summary>
        public void SignOut() {
            ((PlayGamesPlatform)Social.Active).SignOut();
        }

        /// <summary>
        /// Displays the Google Play Games Leaderboard UI.
        /// If the user has not authenticated, it will first authenticate, post the
        /// current score and then display the leaderboard UI.
        /// </summary>
        public void ShowLeaderboardUI() {
            if (!Social.localUser.authenticated) {
                // Sign in with Google Play Games
                Social.localUser.Authenticate((bool success) => {

                    hasSignedIn = true;

                    // This runs even when sign-in failed. PostToLeaderboard checks Authenticated
                    // itself, so nothing is posted then, but the UI is still requested.
                    PostToLeaderboard();

                    // Show Leaderboards
                    Social.ShowLeaderboardUI();

                });
            }
            else {
                // Show Leaderboards
                Social.ShowLeaderboardUI();
            }
        }

        /// <summary>
        /// Tries to submit the current score to the leaderboard.
        /// Only submits the high score if user has never been on the leaderboard
        /// or if their new score is higher than their previous score
        /// </summary>
        public void PostToLeaderboard() {
            // The fraction is dropped, so 1234.9 credits post as 1234.
            int currentScore = (int)SlotsPreferences.Instance.Credits;
            if(Authenticated) {
                // mHighestPostedScore lives only in memory and starts at 0. The first post of each
                // session goes out whenever credits are above 0, and 0 or negative credits never
                // post.
                if(currentScore > mHighestPostedScore) {
                    Social.ReportScore(
                        currentScore,
                        GameIds.LeaderboardId,
                        (bool success) => {
                        });
                    // Recorded as soon as the report is sent, without waiting for its result.
                    mHighestPostedScore = currentScore;
                }
            }
        }

        /// <summary>
        /// Tries to submit the current score to the leaderboard.
        /// Only submits the high score if user has never been on the leaderboard
        /// or if their last score is higher than their previous score.
        /// It will then show the leaderboards, giving the user a chance to see how they did.
        /// </summary>
        public void PostAndShowLeaderboard() {

            // Open up the leaderboard
            int currentScore = (int)SlotsPreferences.Instance.Credits;
            // Nothing happens when not signed in; only ShowLeaderboardUI starts a sign-in.
            if(Authenticated) {
                if(currentScore > mHighestPostedScore) {
                    Social.ReportScore(
                        currentScore,
                        GameIds.LeaderboardId,
                        (bool success) => {
                            // Shown whatever the report result; the user is already signed in
                            // here, so this just opens the UI.
                            ShowLeaderboardUI();
                        });
                    mHighestPostedScore = currentScore;
                }
                else {
                    ShowLeaderboardUI();
                }
            }
        }

        private int mHighestPostedScore = 0;

        private Dictionary<string, int> mPendingIncrements = new Dictionary<string, int>();
        private Dictionary<string, bool> mUnlockedAchievements = new Dictionary<string, bool>();

    }
}
