/*
 * Fades in a material on enable by easing a shader float named fadeValue toward 1.
 */
using UnityEngine;
using System.Collections;

public class FadeEffect : MonoBehaviour {

    private float fadeSmoothing = 8.0f;

    public float FadeSmoothing
    {
        get { return this.fadeSmoothing; }
        set { this.fadeSmoothing = value; }
    }
	// Use this for initialization
	void Start () {
	
	}

    void OnEnable()
    {
        GetComponent<Renderer>().material.SetFloat("fadeValue", 0.0f);
        StartCoroutine("fadeStepCoroutine");
    }

    IEnumerator fadeStepCoroutine()
    {
        float fadeValue = 0.0f;
        while (fadeValue <= 0.8)
        {
            // With t = deltaTime × 8 at 60 fps (about 0.133), the first step goes 0 → 0.133, and
            // the loop ends once the value passes 0.8.
            fadeValue = Mathf.Lerp(fadeValue, 1, Time.deltaTime * fadeSmoothing);
            GetComponent<Renderer>().material.SetFloat("fadeValue", fadeValue);
            yield return null;
        }
    }
}
