/*
 * Describes one slot symbol: its name, its payout amounts (ResultItem indexes them by match count)
 * and its scatter, wild, animation and sound flags.
 */
using System;

public class SymbolResultData
{
    public string name;
    public int[] amount;
    public bool isScatter;
    public bool isWild;
    public bool hasAnimation;
    public bool hasSound;


    /// <summary>
    /// Animation and sound default to on when not given.
    /// </summary>
    public SymbolResultData(string name, int[] amount, bool isScatter, bool isWild, bool hasAnimation = true, bool hasSound = true)
    {
        this.name = name;
        this.amount = amount;
        this.isScatter = isScatter;
        this.isWild = isWild;
        this.hasAnimation = hasAnimation;
        this.hasSound = hasSound;
    }

    public bool hasName(string name)
    {
        return this.name.Equals(name);
    }
}
