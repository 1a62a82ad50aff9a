/*
 * Drives the cross-promo screen shown at start and the menu's list of promoted apps against the
 * local promo server that Session starts. The cross-promo tests skip the preloader so the promo
 * screen comes first, and Keep carries the remembered shown apps into a restart. The menu tests
 * read the app list the host prints, page through it, and check that icons come from the server
 * first and then from the disk cache. The last tests run without the server, and set the bonus
 * countdown by moving LastTime.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The promoted apps: the cross-promo screen at start and the menu's app sets.</summary>
public class PromoTests
{
    [Fact]
    public void CrossPromoShowsTheFirstUnseenAppAndOkOpensItsStorePage()
    {
        string data;
        using (var s = new Session(preloader: false))
        {
            // After 0.1 s the promo screen shows its three buttons, and its image texture is the
            // 32-pixel-wide one the server sends.
            Assert.Contains("buttons: ok cancel ad_image", s.Run("wait 0.1"));
            Assert.Equal(32, Game.Find("ad_image").GetComponent<Image>().sprite.texture.width);
            // Ok opens the store page of the first app not yet seen, then the game goes on to
            // level 1.
            string screen = s.Run("tap ok");
            Assert.Contains("OpenURL market://details?id=com.example.puzzle", screen);
            Assert.Contains("level 1", screen);
            data = s.Keep();
        }
        // On restart the first app counts as seen, so the second app in the server's list is
        // offered, and tapping the image opens it too.
        using (var s = new Session(preloader: false, data: data))
            Assert.Contains("OpenURL market://details?id=com.example.solitaire", s.Run("wait 0.1", "tap ad_image"));
    }

    [Fact]
    public void CancelBackOrNoServerStartTheGame()
    {
        using (var s = new Session(preloader: false))
            Assert.Contains("level 1", s.Run("wait 0.1", "tap cancel"));
        using (var s = new Session(preloader: false))
            Assert.Contains("level 1", s.Run("wait 0.1", "back"));
        // NoServer points at a port with no promo server, so the promo cannot load and the game
        // starts on its own.
        using (var s = new Session(preloader: false, server: Session.NoServer))
            Assert.Contains("level 1", s.Run("wait 0.1"));
    }

    [Fact]
    public void RememberedAppsTheServerNoLongerListsAreForgotten()
    {
        using (var s = new Session(preloader: false))
        {
            s.Run("wait 0.1");
            // jsonData lists the apps already shown; the gone app is missing from the server list
            // passed next, so GetShownApp drops it and keeps only puzzle.
            PlayerPrefs.SetString("jsonData", "[{\"appid\":\"com.example.gone\"},{\"appid\":\"com.example.puzzle\"}]");
            Game.Find("cross_promo").GetComponent<CrossAppsAd>().GetShownApp(
                "[{\"appid\":\"com.example.puzzle\",\"imgurl\":\"a\"},{\"appid\":\"com.example.chess\",\"imgurl\":\"b\"}]", out Dictionary<string, string> unseen);
            // With puzzle already shown, chess is the first unseen app and comes back in the out
            // dictionary.
            Assert.Equal("com.example.chess", unseen["appid"]);
            Assert.Equal("[{\"appid\":\"com.example.puzzle\"}]", PlayerPrefs.GetString("jsonData"));
        }
    }

    [Fact]
    public void MenuShowsTheAppsInSetsOfEightFromTheServerThenFromTheDiskCache()
    {
        string data;
        // The first eight app ids in server order; the newline appended to the output makes the
        // match end exactly after the eighth.
        string firstSet = "apps: com.example.puzzle com.example.solitaire com.gamma.halloween com.example.bingo com.example.poker com.example.roulette com.example.blackjack com.example.mahjong\n";
        using (var s = new Session())
        {
            Assert.Contains(firstSet, s.Run("tap leader", "wait 1") + "\n");
            // Twelve images are cached, one for each app in the two sets.
            Assert.Equal(12, Directory.GetFiles(Path.Combine(s.Data, "GammaSlots", "Images")).Length);
            data = s.Keep();
        }
        // A 4-pixel texture cached under the puzzle icon's URL tells the sources apart: a cached
        // icon comes back 4 wide, a server one 32 wide.
        var png = new Texture2D(4, 4);
        new TextureCache().saveExternalData("http://127.0.0.1:8765/icons/puzzle.png", png.EncodeToPNG());
        using (var s = new Session(data: data))
        {
            Assert.Contains(firstSet, s.Run("tap leader", "wait 1") + "\n");
            Assert.Equal(4, ((SpriteRenderer)Game.Find("Icon").GetComponent<Renderer>()).sprite.texture.width);
            Assert.Equal(32, ((SpriteRenderer)Game.Find("Icon", 2).GetComponent<Renderer>()).sprite.texture.width);
        }
    }

    [Fact]
    public void ArrowsAndSwipesPageBetweenTheSets()
    {
        using (var s = new Session())
        {
            s.Run("tap leader", "wait 1");
            // The first set has nothing before it, so the left arrow is hidden.
            Assert.False(Session.Shown("left_arrow"));
            string second = "apps: com.example.sudoku com.example.chess com.example.bubbles com.example.racing\n";
            // The second set holds the remaining four apps and is the last, so the right arrow
            // hides.
            Assert.Contains(second, s.Run("tap right_arrow", "wait 2") + "\n");
            Assert.True(Session.Shown("left_arrow") && !Session.Shown("right_arrow"));
            Assert.Contains("apps: com.example.puzzle", s.Run("tap left_arrow", "wait 2"));
            // A swipe of -600 moves to the next set as the right arrow does, and +600 moves back.
            Assert.Contains(second, s.Run("swipe -600", "wait 2") + "\n");
            Assert.Contains("apps: com.example.puzzle", s.Run("swipe 600", "wait 2"));
        }
    }

    [Fact]
    public void TappedAppOpensOnTheDeviceAndTheGamesOwnClosesTheMenu()
    {
        using (var s = new Session())
        {
            // Icon 2 is the second app; it is opened on the device or in the store while the menu
            // stays open.
            string screen = s.Run("tap leader", "wait 1", "tap Icon 2");
            Assert.Contains("tryOpenAppOrMarket(com.example.solitaire)", screen);
            Assert.Contains("dialogs: menu", screen);
            // The third app is the id this game's rate link opens, and tapping it closes the menu.
            Assert.DoesNotContain("dialogs", s.Run("tap Icon 3"));
        }
    }

    [Fact]
    public void WithoutTheServerTheMenuSaysSoAndAsksAgainWhenReopened()
    {
        using (var s = new Session(server: Session.NoServer))
        {
            // With the server down, the menu opens with the FALSE message.
            Assert.Contains("dialogs: menu, message FALSE", s.Run("tap leader", "wait 0.1"));
            Assert.DoesNotContain("dialogs", s.Run("back"));
            // serverUrl is private, so reflection swaps in the working server; reopening the menu
            // then asks again and lists the apps.
            typeof(SlotsServerRequest).GetField("serverUrl", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(Game.Find("game").GetComponent<SlotsServerRequest>(), Session.Server + "apps.json");
            string screen = s.Run("tap leader", "wait 1");
            Assert.Contains("dialogs: menu\n", screen + "\n");
            Assert.Contains("apps: com.example.puzzle", screen);
        }
    }

    [Fact]
    public void MenuCountsTheBonusDownAndCollectsIt()
    {
        using (var s = new Session())
        {
            // Now in milliseconds, the unit LastTime and RechargePeriod are set in here.
            long now = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;
            // Just after start the countdown reads 59 minutes and some seconds, so only its
            // leading digits are matched.
            Assert.Contains("menu_bonus: BONUS 59:5", s.Run("tap leader"));
            // Leaves 90.9 s of the period, which the display shows as 01:30.
            SlotsPreferences.Instance.LastTime = now - SlotsPreferences.Instance.RechargePeriod + 90900;
            Assert.Contains("menu_bonus: BONUS 01:30", s.Run("wait 1"));
            // A full period gone makes the bonus ready; collecting it adds 250 to the 1000 start
            // credits.
            SlotsPreferences.Instance.LastTime = now - SlotsPreferences.Instance.RechargePeriod;
            Assert.Contains("menu_bonus: BONUS READY", s.Run("wait 1"));
            s.Run("tap collect_bonus");
            Assert.Equal(1250, Session.Credits);
            Assert.Contains("menu_credits: 1,250", s.Run("wait 2"));
        }
    }
}
