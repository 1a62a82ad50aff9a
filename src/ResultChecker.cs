using System.Collections;
using UnityEngine;

/// <summary>
/// The game's rules: the symbols and what they pay, the 20 pay lines, where the reels stop and
/// what a stop pays. Rows are counted as Wheel reports a reel, top to bottom; rows 2, 3 and 4 are
/// the visible ones.
/// </summary>
public class ResultChecker
{
	public const int GAME_TYPE = 2;

	/// <summary>
	/// The visible row of each reel for pay lines 1 to 20: the middle row, the top, the bottom, a V,
	/// an inverted V, then zig-zags.
	/// </summary>
	public static readonly int[][] PAY_LINES = {
		new int[]{3, 3, 3, 3, 3}, new int[]{2, 2, 2, 2, 2}, new int[]{4, 4, 4, 4, 4}, new int[]{2, 3, 4, 3, 2},
		new int[]{4, 3, 2, 3, 4}, new int[]{2, 2, 3, 4, 4}, new int[]{4, 4, 3, 2, 2}, new int[]{3, 2, 2, 2, 3},
		new int[]{3, 4, 4, 4, 3}, new int[]{2, 3, 3, 3, 2}, new int[]{4, 3, 3, 3, 4}, new int[]{3, 2, 3, 4, 3},
		new int[]{3, 4, 3, 2, 3}, new int[]{2, 3, 2, 3, 2}, new int[]{4, 3, 4, 3, 4}, new int[]{3, 3, 2, 3, 3},
		new int[]{3, 3, 4, 3, 3}, new int[]{2, 2, 4, 2, 2}, new int[]{4, 4, 2, 4, 4}, new int[]{2, 4, 2, 4, 2}
	};

	private static ResultChecker instance;

	public static ResultChecker Instance
	{
		get
		{
			if (instance == null)
				instance = new ResultChecker();
			return instance;
		}
	}

	/// <summary>
	/// Indexed by symbol number, the N of "sprites_N". amount pays 2, 3, 4 and 5 of a kind; the
	/// rarer a symbol is on the strips, the more it pays.
	/// </summary>
	private SymbolResultData[] symbols = {
		new SymbolResultData("sprites_0", new int[]{1, 8, 20, 100}, false, true),
		new SymbolResultData("sprites_1", new int[]{0, 0, 0, 0}, true, false),
		new SymbolResultData("sprites_2", new int[]{0, 6, 15, 60}, false, false),
		new SymbolResultData("sprites_3", new int[]{0, 6, 15, 60}, false, false),
		new SymbolResultData("sprites_4", new int[]{0, 3, 11, 40}, false, false),
		new SymbolResultData("sprites_5", new int[]{0, 4, 12, 50}, false, false),
		new SymbolResultData("sprites_6", new int[]{0, 5, 14, 55}, false, false),
		new SymbolResultData("sprites_7", new int[]{1, 9, 25, 125}, false, false),
		new SymbolResultData("sprites_8", new int[]{0, 3, 11, 40}, false, false),
		new SymbolResultData("sprites_9", new int[]{0, 4, 12, 50}, false, false),
		new SymbolResultData("sprites_10", new int[]{0, 7, 16, 70}, false, false)
	};

	public SymbolResultData getSymbolResultData(int index)
	{
		return symbols[index];
	}

	public SymbolResultData getSymbolResultData(string spriteName)
	{
		foreach (SymbolResultData data in symbols)
			if (data.hasName(spriteName))
				return data;
		return null;
	}

	/// <summary>
	/// One random stop (a strip index) for each reel.
	/// </summary>
	public void getWinResult(int spinCount, int linesCount, out ArrayList winResult)
	{
		winResult = new ArrayList();
		for (int i = 0; i < GeneralData.reelChance.Length; i++)
			winResult.Add(Random.Range(0, GeneralData.COUNT_CHANGES));
	}

	/// <summary>
	/// Pays the first linesCount lines: the symbols matching from the left reel, the wild standing
	/// for any symbol but the scatter, each paying amount[matches - 2] x (betLevel + 1). Returns the
	/// total win; freeSpinsList holds the visible scatters as Vector2(row, reel).
	/// </summary>
	public float processResult(int linesCount, string[][] reelsResult, float betLevel, out ArrayList linesList, out ArrayList freeSpinsList)
	{
		float win = 0;
		linesList = new ArrayList();
		freeSpinsList = new ArrayList();
		for (int reel = 0; reel < reelsResult.Length; reel++)
			for (int row = 2; row <= 4; row++)
				if (getSymbolResultData(reelsResult[reel][row]).isScatter)
					freeSpinsList.Add(new Vector2(row, reel));

		for (int line = 0; line < linesCount; line++)
		{
			SymbolResultData lineSymbol = null;
			int matches = 0;
			for (; matches < reelsResult.Length; matches++)
			{
				SymbolResultData symbol = getSymbolResultData(reelsResult[matches][PAY_LINES[line][matches]]);
				if (symbol.isScatter || (!symbol.isWild && lineSymbol != null && lineSymbol != symbol))
					break;
				if (!symbol.isWild)
					lineSymbol = symbol;
			}
			if (lineSymbol == null)
				lineSymbol = symbols[0];
			if (matches < 2 || lineSymbol.amount[matches - 2] == 0)
				continue;
			ResultItem item = new ResultItem(lineSymbol);
			item.count = matches - 2;
			item.line = line + 1;
			for (int reel = 0; reel < matches; reel++)
				item.Add(new Vector2(PAY_LINES[line][reel], reel));
			linesList.Add(item);
			win += lineSymbol.amount[item.count] * (betLevel + 1);
		}
		linesList.Sort();
		return win;
	}
}
