/*
 * Drives the slot game through a Session to bring up each kind of mini-game at a chosen spin, play
 * it and check the credits it leaves. Open sets the saved spin count and mini-game order, seeds a
 * spin that pays nothing and waits for the mini-game to appear. SeedTurn picks a random seed whose
 * simulated wheel turn lands where a test wants it. CreditsAfter plays the last move and reads the
 * credits once the mini-game has closed. Tests that open a second mini-game reuse the session, so
 * credits and saved settings carry over.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mini-game that follows the 10th spin, then every 30th, in each of its five kinds.</summary>
public class MiniGameTests
{
    /// <summary>Plays the spin that brings the mini-game of that kind (or of a new shuffled order).</summary>
    static string Open(Session s, int kind, int spinCount = 9)
    {
        // With 9 spins already counted, the tapped spin is the 10th; callers pass 29 and 59 for
        // the 30th and 60th.
        SlotsPreferences.Instance.SpinCount = spinCount;
        // Kind 0 clears the order so the game makes a new one; any other kind fills three
        // positions with that kind, so position 0 brings it.
        SlotsPreferences.Instance.MiniGameOrder = kind == 0 ? null : new[] { kind, kind, kind };
        SlotsPreferences.Instance.NextMiniGamePosition = 0;
        s.Run("wait 0.5");
        // Seeds a spin whose PredictedWin with 1 is zero and in which fewer than two rows contain
        // 1, so the spin itself pays nothing.
        Session.SeedSpin(rows => Session.PredictedWin(rows, 1) == 0 && rows.Count(r => r.Contains(1)) < 2);
        s.Run("tap spin");
        // Waits at most 100 steps of 0.2 s, that is 20 s of game time, for the mini-game to show.
        for (int i = 0; i < 100 && !Session.Shown("minigame"); i++) s.Run("wait 0.2");
        return s.Run("wait 0.1");
    }

    /// <summary>Seeds the spin of the wheel (or the arrow) so that it turns through a wanted angle.</summary>
    static void SeedTurn(Func<float, bool> wanted)
    {
        for (int seed = 0; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // The start step is 0 to 360 degrees plus one to three full turns, since the integer
            // Range excludes 4. Each frame Lerp at 3 × 1/60 cuts the step by 5%, so the total is
            // about 19 times the start step; a start of 400 gives about 7600 degrees.
            float step = UnityEngine.Random.Range(0f, 360f) + 360 * UnityEngine.Random.Range(1, 4), total = 0;
            while (step > 0.04)
            {
                step = Mathf.Lerp(step, 0, 3 * Time.deltaTime);
                total += step > 0.04f ? step : 0;
            }
            if (!wanted(total)) continue;
            // Reseeding with the matching seed makes the game's next draws repeat the ones just
            // tested. The loop has no bound and tries seeds until one fits.
            UnityEngine.Random.InitState(seed);
            return;
        }
    }

    static float CreditsAfter(Session s, string command, float credits)
    {
        s.Run(command);
        // Waits while the mini-game is shown, at most 20 s of game time, then 3 s more before the
        // credits line is checked.
        for (int i = 0; i < 100 && Session.Shown("minigame"); i++) s.Run("wait 0.2");
        Assert.Contains("credits: " + credits, s.Run("wait 3"));
        return Session.Credits;
    }

    [Fact]
    public void TenthSpinShowsTheKindsInAShuffledOrder()
    {
        using (var s = new Session())
        {
            Open(s, 0);
            int[] order = SlotsPreferences.Instance.MiniGameOrder;
            // Kind 0 leaves the order to the game, which must hold each of the five kinds once and
            // have moved past position 0.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, order.OrderBy(k => k));
            Assert.Equal(1, SlotsPreferences.Instance.NextMiniGamePosition);
            Assert.Equal(order[0], Game.Find("minigame").GetComponent<minigame.MiniGameObjects>().MINIGAME_TYPE);
        }
    }

    [Fact]
    public void GiftPaysTheAmountItHides()
    {
        using (var s = new Session())
        {
            Assert.Contains("instructions: Select a gift to reveal your prize.", Open(s, 1));
            s.Run("tap gift_2", "wait 1");
            float amount = float.Parse(Session.Text("amount"));
            Assert.Equal(999 + amount, CreditsAfter(s, "look", 999 + amount));
        }
    }

    [Fact]
    public void ThreeEnvelopesPayTheirSum()
    {
        using (var s = new Session())
        {
            Assert.Contains("instructions: Select 3 envelopes", Open(s, 2));
            string screen = s.Run("tap envelope_1", "tap envelope_5", "tap envelope_9", "wait 1.2");
            float sum = screen.Split('\n').Where(l => l.StartsWith("amount")).Select(l => float.Parse(l.Split(": ")[1])).Sum();
            Assert.Equal(3, screen.Split('\n').Count(l => l.StartsWith("amount")));
            Assert.Equal(999 + sum, CreditsAfter(s, "look", 999 + sum));
        }
    }

    [Fact]
    public void WheelPaysItsSliceAndTheEmptySliceTakesAllCredits()
    {
        using (var s = new Session())
        {
            Assert.Contains("instructions: Spin the wheel", Open(s, 3));
            // The wheel has 16 slices of 22.5 degrees; landing on slice 3 must take 999 credits to
            // 1499.
            SeedTurn(total => Math.Round(total / 22.5) % 16 == 3);
            Assert.Equal(1499, CreditsAfter(s, "tap wheel", 1499));
            s.Run("wait 2");
            Open(s, 3, 29);
            // Slice 0 is the empty slice and must take every credit.
            SeedTurn(total => Math.Round(total / 22.5) % 16 == 0);
            Assert.Equal(0, CreditsAfter(s, "tap wheel", 0));
        }
    }

    [Fact]
    public void DoubleOrHalfDoublesOrLosesHalfTheCredits()
    {
        using (var s = new Session())
        {
            Assert.Contains("instructions: Spin the arrow to win or loose.", Open(s, 4));
            // An even count of half turns must land on the doubling half, so 999 becomes 1998.
            SeedTurn(total => Math.Floor(total / 180) % 2 == 0);
            Assert.Equal(1998, CreditsAfter(s, "tap hand", 1998));
            s.Run("wait 2");
            Open(s, 4, 29);
            // Losing removes half the credits, rounded by Math.Round, which rounds .5 to even; at
            // 1998 credits this gives 1998 − 999 = 999.
            float credits = Session.Credits + (float)Math.Round(Session.Credits * -0.5);
            SeedTurn(total => Math.Floor(total / 180) % 2 == 1);
            Assert.Equal(credits, CreditsAfter(s, "tap half_wheel", credits));
        }
    }

    [Fact]
    public void ScratchCardPaysTheHighestAmountShownThreeTimes()
    {
        using (var s = new Session())
        {
            Assert.Contains("instructions: Scratch the card to win.", Open(s, 5));
            var card = Game.Find("minigame").GetComponent<minigame.MiniGameObjects>();
            for (int seed = 0; seed < 100; seed++)
            {
                UnityEngine.Random.InitState(seed);
                card.setScratchAmounts();
                // Over 100 seeds, no amount may fill more than three of the nine spots.
                Assert.True(Enumerable.Range(1, 9).GroupBy(i => Session.Text("scratch_amount_" + i)).Max(g => g.Count()) <= 3);
            }
            float[] amounts = Enumerable.Range(1, 9).Select(i => float.Parse(Session.Text("scratch_amount_" + i))).ToArray();
            // The prize is the highest amount shown at least three times, or 0 when none is; 50
            // three times and 20 three times gives 50.
            float win = amounts.GroupBy(a => a).Where(g => g.Count() >= 3).Select(g => g.Key).DefaultIfEmpty(0).Max();
            // Touching eight spots must leave the card open; the ninth touch finishes it and pays.
            for (int i = 1; i < 9; i++) s.Run("touch scratch_amount_" + i);
            Assert.True(Session.Shown("minigame"));
            Assert.Equal(999 + win, CreditsAfter(s, "touch scratch_amount_9", 999 + win));
        }
    }

    [Fact]
    public void NoThanksClosesItWithNothingPaid()
    {
        using (var s = new Session())
        {
            Open(s, 1);
            Assert.Equal(999, CreditsAfter(s, "tap no_thanks", 999));
        }
    }

    [Fact]
    public void RateOpensTheStoreOnceAndIsNotOfferedAgain()
    {
        using (var s = new Session())
        {
            Open(s, 2);
            Assert.Contains("OpenURL market://details?id=com.example.halloween", s.Run("tap rate_app"));
            Assert.True(SlotsPreferences.Instance.RateApp);
            // Closing through no thanks leaves the credits at 999 before the 30th spin opens the
            // next mini-game.
            CreditsAfter(s, "tap no_thanks", 999);
            Open(s, 2, 29);
            Assert.False(Session.Shown("rate_app"));
        }
    }

    [Fact]
    public void InterstitialFollowsAClosedMiniGameAtMostOnceAMinute()
    {
        using (var s = new Session())
        {
            Open(s, 1);
            s.Run("tap no_thanks");
            // The first closed mini-game is followed by an interstitial within 1.1 s of game time.
            Assert.Contains("AdMob interstitial shown", s.Run("wait 1.1"));
            Open(s, 1, 29);
            s.Run("tap no_thanks");
            // The second closes inside the same minute of game time, so no interstitial may
            // follow.
            Assert.DoesNotContain("AdMob interstitial shown", s.Run("wait 1.1"));
            // Sixty seconds of game time later, the 60th spin's mini-game brings an interstitial
            // again.
            s.Run("wait 60");
            Open(s, 1, 59);
            s.Run("tap no_thanks");
            Assert.Contains("AdMob interstitial shown", s.Run("wait 1.1"));
        }
    }
}
