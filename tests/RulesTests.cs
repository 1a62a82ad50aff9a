/*
 * Calls ResultChecker.processResult on hand-built reels to pin its pay rules: line wins, pairs,
 * the wild, scatters, the line count and the order of wins. Pay turns the given rows into five
 * reels, each two empty cells followed by that reel's symbol from every row, named sprites_n, so
 * the rows sit at indexes 2 to 4. The last test scores many seeded spins from getWinResult and
 * estimates the return to player with the free spins counted.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>ResultChecker's rules on hand-made reels: rows 2, 3 and 4 given top to bottom.</summary>
public class RulesTests
{
    static float Pay(int lines, float betLevel, out ArrayList won, out ArrayList scatters, params string[] rows)
    {
        // For reel r it takes the r-th number of every row: rows "4 5 6 8 9", "2 2 2 2 2", "3 4 5
        // 6 8" give reel 0 the cells "", "", sprites_4, sprites_2, sprites_3.
        string[][] reels = Enumerable.Range(0, 5).Select(r => new[] { "", "" }.Concat(rows.Select(row => "sprites_" + row.Split(' ')[r])).ToArray()).ToArray();
        return ResultChecker.Instance.processResult(lines, reels, betLevel, out won, out scatters);
    }

    [Fact]
    public void LineOfFivePaysItsAmountTimesTheBetLevel()
    {
        Assert.Equal(60, Pay(1, 0, out ArrayList won, out ArrayList s, "4 5 6 8 9", "2 2 2 2 2", "3 4 5 6 8"));
        var item = (ResultItem)won[0];
        // Five in a row give count 3, while a pair below gives count 0.
        Assert.Equal(new object[] { 1, 3, "sprites_2" }, new object[] { item.line, item.count, item.resultData.name });
        // Each position is (row index, reel): row 3 on reels 0 to 4.
        Assert.Equal(Enumerable.Range(0, 5).Select(r => new Vector2(3, r)), item.symbolsPositions.Cast<Vector2>());
        // Bet level 2 triples the pay, 60 to 180, so the factor is betLevel + 1.
        Assert.Equal(180, Pay(1, 2, out won, out s, "4 5 6 8 9", "2 2 2 2 2", "3 4 5 6 8"));
    }

    [Fact]
    public void PairsPayOnlyForTheRareSymbols()
    {
        // Two 7s at the start of the line pay 1 with count 0; two 4s pay nothing, and no item is
        // listed.
        Assert.Equal(1, Pay(1, 0, out ArrayList won, out ArrayList s, "4 5 6 8 9", "7 7 4 5 6", "3 4 5 6 8"));
        Assert.Equal(0, ((ResultItem)won[0]).count);
        Assert.Equal(0, Pay(1, 0, out won, out s, "4 5 6 8 9", "4 4 5 6 8", "3 4 5 6 8"));
        Assert.Empty(won);
    }

    [Fact]
    public void WildStandsInForAnySymbolButTheScatter()
    {
        // The wild 0 takes the next symbol, so 0 3 3 scores as three 3s, paying 6.
        Assert.Equal(6, Pay(1, 0, out ArrayList won, out ArrayList s, "4 5 6 8 9", "0 3 3 4 5", "3 4 5 6 8"));
        Assert.Equal("sprites_3", ((ResultItem)won[0]).resultData.name);
        Assert.Equal(100, Pay(1, 0, out won, out s, "4 5 6 8 9", "0 0 0 0 0", "3 4 5 6 8"));
        // The wilds do not join the 1s: this pays 1, and five 1s pay nothing as a line.
        Assert.Equal(1, Pay(1, 0, out won, out s, "4 5 6 8 9", "0 0 1 1 1", "3 4 5 6 8"));
        Assert.Equal(0, Pay(1, 0, out won, out s, "4 5 6 8 9", "1 1 1 1 1", "3 4 5 6 8"));
    }

    [Fact]
    public void VisibleScattersAreListedWhereverTheyAre()
    {
        // Every 1 among the visible rows is a scatter, listed as (row, reel), and none of them
        // wins a line.
        Pay(1, 0, out ArrayList won, out ArrayList scatters, "1 5 6 8 9", "2 4 5 3 6", "3 6 1 9 1");
        Assert.Equal(new[] { new Vector2(2, 0), new Vector2(4, 2), new Vector2(4, 4) }, scatters.Cast<Vector2>());
        Assert.Empty(won);
    }

    [Fact]
    public void OnlyTheFirstLinesCountAndTheListIsSortedByPayout()
    {
        string[] rows = { "7 7 7 9 10", "4 4 4 6 8", "5 6 8 9 10" };
        Assert.Equal(3, Pay(1, 0, out ArrayList won, out ArrayList s, rows));
        Assert.Equal(12, Pay(3, 0, out won, out s, rows));
        Assert.Equal(new[] { 2, 1 }, won.Cast<ResultItem>().Select(i => i.line));
    }

    [Fact]
    public void SpinsReturnLessThanTheirStakeWithFreeSpinsCounted()
    {
        // A GeneralData object is placed in the scene before spinning, and seeding Random makes
        // all 100000 spins the same on each run.
        new GameObject("general_data").AddComponent<GeneralData>();
        Random.InitState(1);
        int spins = 100000, triggers = 0;
        float paid = 0, won = 0;
        for (int i = 0; i < spins; i++)
        {
            // Only the stops are kept; each one indexes that reel's 32-symbol strip.
            ResultChecker.Instance.getWinResult(0, 20, out ArrayList stops);
            // As Wheel lays a finished reel out: rows 2 and 3 from the strip, row 4 a random symbol.
            string[][] reels = Enumerable.Range(0, 5).Select(r => new[] { -1, -1, GeneralData.reelChance[r][(int)stops[r]], GeneralData.reelChance[r][((int)stops[r] + 1) % 32], Random.Range(0, 11) }
                .Select(n => "sprites_" + n).ToArray()).ToArray();
            float win = ResultChecker.Instance.processResult(20, reels, 0, out ArrayList lines, out ArrayList scatters);
            won += win;
            paid += win;
            // Three or more scatters count as a trigger, and the trigger spin's own win is added
            // twice more.
            if (scatters.Count > 2) { triggers++; paid += 2 * win; }
        }
        // A trigger's own win is tripled; it brings 10 spins, each of which may bring 10 more, all
        // tripled but the last.
        float p = (float)triggers / spins;
        // For example, at p = 0.01 a trigger chains 10 / 0.9 ≈ 11.1 free spins on average; 30 /
        // 0.9 - 2 ≈ 31.3 counts them tripled, less the untripled last spin, each at the mean win
        // won / spins. The stake is 20 per base spin.
        float rtp = (paid + triggers * (30 / (1 - 10 * p) - 2) * won / spins) / (20f * spins);
        Assert.True(rtp < 1);
    }
}
