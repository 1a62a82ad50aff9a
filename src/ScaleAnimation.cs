/*
 * Grows or shrinks this object's scale through coroutines started by name, so stopUp and stopDown
 * can cancel them by the same names.
 */
using UnityEngine;
using System.Collections;

public class ScaleAnimation : MonoBehaviour {
	
	public float initiaLsmoothing = 4f;
	public float smoothing = 4f;
	public float maxScale = 3;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void scaleUp(){
		
		// The 3f becomes the seconds argument, so t gains deltaTime/3 each frame.
		StartCoroutine("UpScaler", 3f);
		
	}
	
	public void scaleDown(){
		
		StartCoroutine("DownScaler", 3f);
		
	}
	
	public void stopDown(){
		
		StopCoroutine("DownScaler");
		
	}
	
	public void stopUp(){
		
		StopCoroutine("UpScaler");
		
	}
	
	
    private IEnumerator UpScaler (float seconds) {
		
        float t = 0;
		
        while (transform.localScale.x<maxScale){
			
            t += Time.deltaTime / seconds;
			
            // Each frame lerps from the current scale. Once t reaches 1, which takes about 3
            // seconds, SmoothStep returns 1 and the scale lands exactly on maxScale, which ends
            // the loop.
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(maxScale, maxScale, 1), Mathf.SmoothStep(0.0f, 1.0f, t));
			
            yield return null;
        }
		
    }
	
	
	 private IEnumerator DownScaler (float seconds) {
		
        float t = 0;
		
        // If x is already 0 or less, the loop never runs. Otherwise it stops once SmoothStep
        // reaches 1 and sets x to exactly 0.
        while (transform.localScale.x>0){
			
            t += Time.deltaTime / seconds;
			
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(0, 0, 1), Mathf.SmoothStep(0.0f, 1.0f, t));
			
            yield return null;
        }
		
    }
}
