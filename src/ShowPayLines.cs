using System.Collections;
using UnityEngine;

/// <summary>
/// Marks the active pay lines and draws pay lines across the reels, one LinesWinGR per line, with
/// the rows of ResultChecker.PAY_LINES.
/// </summary>
public class ShowPayLines : MonoBehaviour
{
	public Wheel[] wheels;
	/// <summary>
	/// The markers of lines 1 to 20 beside the reels; the active ones are shown.
	/// </summary>
	public GameObject[] lineNumbers;

	private LinesWinGR[] lines;

	void Awake ()
	{
		lines = new LinesWinGR[ResultChecker.PAY_LINES.Length];
		for (int i = 0; i < lines.Length; i++) {
			GameObject line = new GameObject ("payline_" + (i + 1));
			line.transform.parent = transform;
			lines [i] = line.AddComponent<LinesWinGR> ();
		}
	}

	public void showLineNumbers (int n)
	{
		for (int i = 0; i < lineNumbers.Length; i++)
			lineNumbers [i].SetActive (i < n);
	}

	public void setLines (int n)
	{
		clearLines ();
		showLineNumbers (n);
		for (int line = 1; line <= n; line++)
			showLine (line, new ArrayList (), wheels.Length);
	}

	/// <summary>
	/// Draws the line through the given symbols, then on across the rest of the reels at the line's
	/// rows.
	/// </summary>
	public void showLine (int line, ArrayList symbolTransforms, int wheelsCount)
	{
		LinesWinGR lineRenderer = lines [line - 1];
		lineRenderer.clearPoints ();
		for (int reel = 0; reel < wheelsCount; reel++) {
			Transform symbol = reel < symbolTransforms.Count ? (Transform)symbolTransforms [reel]
				: wheels [reel].getSymbolAt (2 * ResultChecker.PAY_LINES [line - 1] [reel]).transform;
			lineRenderer.Points.Add (symbol.position - lineRenderer.transform.position);
		}
		lineRenderer.updateLines ();
	}

	public void clearLines ()
	{
		foreach (LinesWinGR line in lines)
			line.clearPoints ();
	}
}
