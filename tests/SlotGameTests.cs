/*
 * Plays level 1 through a Session's scene and text commands: spins, bets, lines, the paytable,
 * sound, the bonus bar, free spins, dialogs, ads and two small components. The spin tests seed
 * Random through Session.SeedSpin so that the stopped reels give a win or three scatters. They
 * then read the symbols back from the host's reels line with Shown and score them again with
 * ResultChecker. Most tests wait half a second first so that level 1 is up before they tap.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The slot game on level 1, played through the host's scene and commands.</summary>
public class SlotGameTests
{
    /// <summary>
    /// Takes the last "reels: " line, splits it into reels at " | " and pads each reel with two
    /// empty cells, so the symbols sit from index 2 on, as processResult expects.
    /// </summary>
    static string[][] Shown(string screen)
    {
        return screen.Split('\n').Last(l => l.StartsWith("reels: ")).Substring(7).Split(" | ")
            .Select(r => new[] { "", "" }.Concat(r.Split(' ')).ToArray()).ToArray();
    }

    [Fact]
    public void PreloaderLoadsTheSlotGame()
    {
        using (var s = new Session())
            Assert.StartsWith("level 1", s.Run("look"));
    }

    [Fact]
    public void SpinChargesBetTimesLinesAndCountsTheWinOfTheShownSymbolsIn()
    {
        using (var s = new Session())
        {
            // One tap each takes lines from 1 to 2 and the bet from 1 to 2, so the total bet is 4.
            s.Run("wait 0.5", "tap no_lines", "tap betone");
            Assert.Equal("4", Session.Text("total_bet"));
            Session.SeedSpin(rows => Session.PredictedWin(rows, 2) > 0);
            // The stake is taken at once: 1000 - 4 = 996.
            Assert.Contains("credits: 996", s.Run("tap spin"));
            string screen = s.Run("wait 12");
            // The win is scored again from the symbols shown once the reels stop, at bet level 1,
            // which is bet 2.
            float win = ResultChecker.Instance.processResult(2, Shown(screen), 1, out ArrayList lines, out ArrayList scatters);
            Assert.True(win > 0);
            Assert.Equal(996 + win, Session.Credits);
            Assert.Contains("credits: " + (996 + win), screen);
            // A square symbol is fitted to the reel's width, at 50 pixels a unit.
            Symbol symbol = Game.Find("reel_0").GetComponent<Wheel>().getSymbolAt(6).GetComponent<Symbol>();
            Assert.Equal(Wheel.symbolMaxWidth * 50 / symbol.TextureWidth, symbol.transform.localScale.x, 3);
        }
    }

    [Fact]
    public void LinesButtonDrawsTheLinesForTwoSeconds()
    {
        using (var s = new Session())
        {
            // One tap takes lines from 1 to 2, and the total bet follows.
            string screen = s.Run("wait 0.5", "tap no_lines");
            Assert.Contains("lines_count: 2", screen);
            Assert.Contains("total_bet: 2", screen);
            Assert.Contains("pay lines drawn: payline_1 payline_2\n", screen + "\n");
            Assert.True(Session.Shown("line_2") && !Session.Shown("line_3"));
            // About two seconds later the drawn lines are cleared.
            Assert.DoesNotContain("pay lines drawn", s.Run("wait 2.1"));
        }
    }

    [Fact]
    public void WinningLineIsDrawnThroughItsSymbols()
    {
        using (var s = new Session())
        {
            s.Run("wait 0.5");
            Session.SeedSpin(rows => Session.PredictedWin(rows, 1) > 0);
            s.Run("tap spin", "wait 6");
            LinesWinGR line = null;
            // The winning line is drawn some time after the stop, so the test polls in 0.05 s
            // steps, at most 200 times, for a line that has points.
            for (int i = 0; i < 200 && line == null; i++)
            {
                s.Run("wait 0.05");
                line = UnityEngine.Object.FindObjectsOfType(typeof(LinesWinGR)).Cast<LinesWinGR>().FirstOrDefault(l => l.Points.Count > 0);
            }
            Assert.Equal("payline_1", line.gameObject.name);
            for (int reel = 0; reel < 5; reel++)
                Assert.Equal(Game.Find("reel_" + reel).GetComponent<Wheel>().getSymbolAt(6).transform.position, (Vector3)line.Points[reel]);
        }
    }

    [Fact]
    public void BetOneCyclesUpToWhatTheCreditsAllow()
    {
        using (var s = new Session())
        {
            Assert.Contains("bet: 2", s.Run("wait 0.5", "tap betone"));
            // With 2 credits a bet of 3 would pass them, so betone cycles 2 → 1 → 2 → 1.
            SlotsPreferences.Instance.Credits = 2;
            Assert.Contains("bet: 1", s.Run("tap betone"));
            Assert.Contains("bet: 2", s.Run("tap betone"));
            Assert.Contains("bet: 1", s.Run("tap betone"));
        }
    }

    [Fact]
    public void BetMaxPlaysTwentyLinesAtTheHighestAffordableBet()
    {
        using (var s = new Session())
        {
            // 60 credits over 20 lines allow at most a bet of 3; betmax stakes all 60 and starts
            // the spin at once.
            SlotsPreferences.Instance.Credits = 60;
            string screen = s.Run("wait 0.5", "tap betmax");
            Assert.Contains("lines_count: 20", screen);
            Assert.Contains("bet: 3", screen);
            Assert.Contains("total_bet: 60", screen);
            Assert.Contains("credits: 0", screen);
            Assert.True(Session.Shown("line_20"));
            Assert.False(Game.Find("reel_0").GetComponent<Wheel>().Stopped);
        }
    }

    [Fact]
    public void LinesCycleToTwentyAndBackToOneWhenTheBetPassesTheCredits()
    {
        using (var s = new Session())
        {
            s.Run("wait 0.5");
            // From 1 line, nineteen taps reach 20, and the next tap wraps to 1.
            for (int i = 0; i < 19; i++) s.Run("tap no_lines");
            Assert.Equal("20", Session.Text("lines_count"));
            Assert.Equal("1", s.Run("tap no_lines") == null ? "" : Session.Text("lines_count"));
            // With 2 credits the lines still go 1 → 2 → 3, then the next tap falls back to 1 and
            // not to 4.
            SlotsPreferences.Instance.Credits = 2;
            s.Run("tap no_lines", "tap no_lines");
            Assert.Equal("3", Session.Text("lines_count"));
            s.Run("tap no_lines");
            Assert.Equal("1", Session.Text("lines_count"));
        }
    }

    [Fact]
    public void PaytableSlidesInAndBackHidesIt()
    {
        using (var s = new Session())
        {
            // After two seconds the paytable has slid in to x = 0.
            Assert.Contains("dialogs: paytable_screen", s.Run("wait 0.5", "tap paytable", "wait 2"));
            Assert.Equal(0f, Game.Find("paytable_screen").transform.position.x);
            s.Run("back", "wait 1");
            // One second after back it is already moving off to the right, and two seconds more
            // remove it.
            Assert.True(Game.Find("paytable_screen").transform.position.x > 100);
            Assert.DoesNotContain("paytable_screen", s.Run("wait 2"));
        }
    }

    [Fact]
    public void SoundToggleIsKeptAcrossARestart()
    {
        string data;
        using (var s = new Session())
        {
            Assert.True(Game.Find("ambience").GetComponent<AudioSource>().isPlaying);
            // Turning the sound off swaps in the audio_on button and stops the ambience.
            Assert.Contains(" audio=audio_on ", s.Run("tap audio"));
            Assert.False(Game.Find("ambience").GetComponent<AudioSource>().isPlaying);
            data = s.Keep();
        }
        // The restart reads Sound 0 and starts muted; one tap brings the ambience back.
        using (var s = new Session(data: data))
        {
            Assert.Equal(0, SlotsPreferences.Instance.Sound);
            Assert.False(Game.Find("ambience").GetComponent<AudioSource>().isPlaying);
            s.Run("tap audio");
            Assert.True(Game.Find("ambience").GetComponent<AudioSource>().isPlaying);
        }
    }

    [Fact]
    public void BonusBarFillsOverTheHourAndPaysInTurnWhenFull()
    {
        using (var s = new Session())
        {
            long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            // With the period just begun, the bonus pays nothing.
            Assert.Contains("credits: 1000", s.Run("wait 0.5", "tap bonus"));
            // LastTime half a period back fills the bar to 50%.
            SlotsPreferences.Instance.LastTime = now - SlotsPreferences.Instance.RechargePeriod / 2;
            Assert.Contains("bonus bar: 50%", s.Run("wait 1"));
            SlotsPreferences.Instance.LastTime = now - SlotsPreferences.Instance.RechargePeriod;
            // A full period pays 250 and starts the period over, so an immediate second tap pays
            // nothing.
            Assert.Contains("credits: 1250", s.Run("tap bonus"));
            Assert.Equal("250", Session.Text("paid"));
            Assert.Contains("credits: 1250", s.Run("tap bonus"));
            SlotsPreferences.Instance.LastTime = now - SlotsPreferences.Instance.RechargePeriod;
            // The next full period pays 500, so the payouts go up in turn: 250, then 500.
            Assert.Contains("credits: 1750", s.Run("tap bonus"));
        }
    }

    [Fact]
    public void ThreeScattersGiveTenFreeSpinsWhileTheButtonsAreAway()
    {
        using (var s = new Session())
        {
            s.Run("wait 0.5");
            // Picks a seed whose stops show a 1 on three of the reels, in row 2 or 3.
            Session.SeedSpin(rows => rows.Count(r => r.Contains(1)) == 3);
            s.Run("tap spin", "wait 8");
            // Matched to 0 decimal places: the stake of 1 has been taken from 1000.
            Assert.Equal(999, Session.Credits, 0);
            Assert.False(Session.Shown("buttons"));
            Assert.Contains("Free Spins Left", Session.Text("free_spins"));
            // Waits a second at a time, at most 300 times, until the buttons come back after the
            // free spins.
            for (int i = 0; i < 300 && !Session.Shown("buttons"); i++) s.Run("wait 1");
            Assert.Equal("0 Free Spins Left", Session.Text("free_spins"));
            // SpinCount ends 1 past a multiple of 10: the paid spin plus the ten free ones.
            Assert.Equal(1, SlotsPreferences.Instance.SpinCount % 10);
            s.Run("wait 3");
            // Three seconds later the buttons have slid back to y = -32.
            Assert.Equal(-32f, Game.Find("buttons").transform.position.y);
        }
    }

    [Fact]
    public void NoCreditsOpensTheMenuWithTheNoCreditsMessage()
    {
        using (var s = new Session())
        {
            SlotsPreferences.Instance.Credits = 0;
            // With no credits a spin opens the menu with NO_CREDITS, and the message closes itself
            // after two seconds.
            Assert.Contains("dialogs: menu, message NO_CREDITS", s.Run("wait 0.5", "tap spin"));
            Assert.Contains("dialogs: menu\n", s.Run("wait 2.1") + "\n");
        }
    }

    [Fact]
    public void ExitDialogCancelsRatesAndCloses()
    {
        using (var s = new Session())
        {
            Assert.Contains("dialogs: exit", s.Run("wait 0.5", "back"));
            Assert.DoesNotContain("dialogs", s.Run("tap cancel"));
            // Cancel closes the exit dialog; rate then opens the stars over it.
            Assert.Contains("dialogs: exit, stars", s.Run("back", "tap rate"));
            // Four stars open this game's store page and close all dialogs.
            string screen = s.Run("tap star_4");
            Assert.Contains("OpenURL market://details?id=com.gamma.halloween", screen);
            Assert.DoesNotContain("dialogs", screen);
            s.Run("back");
            // Once the app is rated, the rate button is no longer shown.
            Assert.False(Session.Shown("rate"));
            Assert.True(SlotsPreferences.Instance.RateApp);
            // Close asks the player to quit.
            Assert.Contains("Quit", s.Run("tap close"));
            Assert.True(Player.QuitRequested);
        }
    }

    [Fact]
    public void BannerIsShownAndInterstitialLoadedAtStart()
    {
        using (var s = new Session())
        {
            Assert.Contains("AdMob banner shown", s.Started);
            var ads = MySingleton<AndroidAdMobController>.Instance;
            Assert.True(ads.bannerLoaded);
            // Cleared ads are requested anew, and a banner still loading is dropped for the next one.
            ads.clearAllAds();
            ads.ShowInterstitial();
            s.Run("look");
            ads.LoadAds();
            ads.LoadAds();
            // The log gives the order: the banner is shown, hidden as the second load replaces it,
            // and shown again.
            Assert.Contains("AdMob banner shown: YOUR_BANNER_AD_UNIT_ID\nAdMob banner hidden: YOUR_BANNER_AD_UNIT_ID\nAdMob banner shown", s.Run("wait 0.1"));
            Assert.True(ads.bannerLoaded);
        }
    }

    [Fact]
    public void RateDialogOpensTheStoreFromTheFourthStarOn()
    {
        using (var s = new Session())
        {
            // Builds a rate dialog by hand: five stars 10 units apart from x = -30 to 10, each
            // with an 8-unit collider, so a tap by name hits only that star.
            var dialog = new GameObject("rate_dialog");
            dialog.transform.position = new Vector3(0, 0, -9);
            var stars = Enumerable.Range(1, 5).Select(i => new GameObject("rate_star_" + i)).ToArray();
            for (int i = 0; i < 5; i++)
            {
                stars[i].transform.parent = dialog.transform;
                stars[i].transform.localPosition = new Vector3(-30 + 10 * i, 0, 0);
                stars[i].AddComponent<BoxCollider2D>().size = new Vector2(8, 8);
            }
            dialog.AddComponent<RateDialog>().starButtons = stars;
            // Three stars hide the dialog without opening the store.
            Assert.DoesNotContain("OpenURL", s.Run("tap rate_star_3"));
            Assert.False(dialog.activeSelf);
            // The first tap hid the dialog, so it is shown again before the second.
            dialog.SetActive(true);
            Assert.Contains("OpenURL market://details?id=com.example.halloween", s.Run("tap rate_star_4"));
            Assert.False(dialog.activeSelf);
        }
    }

    [Fact]
    public void ScaleAnimationGrowsToItsMaximumAndShrinksAway()
    {
        using (var s = new Session())
        {
            var scaled = new GameObject("scaled").AddComponent<ScaleAnimation>();
            // scaleUp grows the scale to 3 within 3.1 s, and scaleDown takes it to 0 in as long.
            scaled.scaleUp();
            s.Run("wait 3.1");
            Assert.Equal(3f, scaled.transform.localScale.x);
            scaled.scaleDown();
            s.Run("wait 3.1");
            Assert.Equal(0f, scaled.transform.localScale.x);
        }
    }
}
