/*
 * Closes a star-rating dialog when a star is clicked. A press or release is hit-tested against 2D
 * colliders, and a star at index 3 or above first opens the app's store page.
 */
using UnityEngine;

public class RateDialog : MonoBehaviour {

	public GameObject[] starButtons;

	void Update () 
	{
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
		{
			bool isButtonDown = Input.GetMouseButtonDown(0);

			GameObject touchedObject = null;            
			Vector3 wp = Vector3.zero;
			hitTest (new Vector2(Input.mousePosition.x, Input.mousePosition.y), out wp, out touchedObject);           

			for(int i = 0; i < starButtons.Length; i++)
			{
				if(starButtons[i] == touchedObject)
				{
					if(i >= 3)
					{
						showMarketApp("com.example.halloween");
						gameObject.SetActive(false);
						break;
					}
					else
					{
						gameObject.SetActive(false);
						break;
					}
				}
			}
		}
	}

	public void showMarketApp(string appId)
	{
		Application.OpenURL("market://details?id=" + appId);
	}


	private void hitTest(Vector2 hit, out Vector3 wp, out GameObject touchedObject) {

		// Only x and y of this world point reach OverlapPoint; when no 2D collider lies there,
		// touchedObject comes back null.
		wp = Camera.main.ScreenToWorldPoint (new Vector3 (hit.x, hit.y, 0));
		Vector2 touchPos = new Vector2(wp.x, wp.y);
		Collider2D collider2D = Physics2D.OverlapPoint(touchPos);
		if(collider2D == null)
		{
			touchedObject = null;
			return;
		}
		else
			touchedObject = collider2D.gameObject;
	}
}
