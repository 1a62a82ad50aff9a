using UnityEngine;

public class Preloader : MonoBehaviour {
	
	
	
	// Use this for initialization
	void Start () {
		
		
		// Loads whatever scene sits at build index 1 in Build Settings.
		Application.LoadLevel (1);
	}
	
	
}
