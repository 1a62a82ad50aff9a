using System.Collections;
using UnityEngine;

public class ResultItem : System.IComparable
{
	//num of the win row
	//num of the winning line
	public SymbolResultData resultData;
    public int count;
    public int line;
	public ArrayList symbolsPositions;
	
	public ResultItem(SymbolResultData resultData)
	{
        this.resultData = resultData;
		count = 0;//Start from 0 = matches only 2
		symbolsPositions = new ArrayList();
	}
	
	public void Add(Vector2 pos){
		symbolsPositions.Add(pos);
	}
    public bool hasName(string name)
    {
        return resultData.name.Equals(name);
    }
	public int CompareTo(System.Object obj)
	 {
	 	// Sorts in descending order of the payout at each item's current count. If this pays 50
	 	// and the other pays 100, it returns +1, so this item goes after the other.
	 	return System.Math.Sign(((ResultItem)obj).resultData.amount[((ResultItem)obj).count] - resultData.amount[count]);
	 }
}
