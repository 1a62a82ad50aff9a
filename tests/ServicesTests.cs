/*
 * Presses the menu's leaderboard and more-credits buttons in a Session and checks the lines the
 * service stubs print, the credits and the message dialog. The leaderboard test restarts over the
 * kept data folder to check that the sign-in is remembered and done again at start.
 */
using UnityEngine;
using Xunit;

/// <summary>The sign-in and rewarded-video services as the menu uses them.</summary>
public class ServicesTests
{
    [Fact]
    public void LeaderboardSignsInPostsTheCreditsAndShowsTheBoard()
    {
        string data;
        using (var s = new Session())
        {
            // A scene's own GameManager going with its scene leaves the singleton to be made anew.
            Object.Destroy(new GameObject("scene_games").AddComponent<playgames.GameManager>().gameObject);
            string screen = s.Run("tap leader", "tap leaderboard");
            // The sign-in comes before posting the 1000 start credits, and the board is shown
            // last.
            Assert.Contains("Play Games: signed in\nPlay Games: score 1000 posted to leaderboard YOUR_LEADERBOARD_ID\nPlay Games: leaderboard shown", screen);
            data = s.Keep();
        }
        using (var s = new Session(data: data))
        {
            // The restart finds the sign-in flag saved and signs in again without a tap.
            Assert.True(SlotsPreferences.Instance.HasLogInGplus);
            Assert.Contains("Play Games: signed in", s.Started);
        }
    }

    [Fact]
    public void MoreCreditsAddsAHundredAndSaysSoForTwoSeconds()
    {
        using (var s = new Session())
        {
            string screen = s.Run("tap leader", "tap more_credits");
            Assert.Contains("Unity Ads video shown: rewardedVideo", screen);
            Assert.Contains("credits: 1100", screen);
            Assert.Contains("message_title: 100", screen);
            Assert.Contains("dialogs: menu, message OK", screen);
            // After two seconds the message has closed, and the menu shows the new total with a
            // thousands separator.
            screen = s.Run("wait 2");
            Assert.Contains("menu_credits: 1,100", screen);
            Assert.Contains("dialogs: menu\n", screen + "\n");
        }
    }
}
