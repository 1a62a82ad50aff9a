using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a settable list of icon JSON objects; Start is empty and the cache field is never assigned
/// here.
/// </summary>
public class IconsPreloader : MonoBehaviour 
{
	
	[SerializeField]
	private SlotsServerRequest request;

	private List<JSONObject> iconsList;
	private TextureCache cache; 


	public List<JSONObject> IconsList
	{
		get
		{
			return iconsList;
		}
		set
		{
			iconsList = value;
		}
	}

	void Start () {
	
	}


}
