using UnityEngine;

public class Symbol : MonoBehaviour {
	
	Sprite sprite;
	float textureWidth,textureHeight;
	SpriteRenderer sprRenderer;
	float symbolHeight, symbolWidth, imageAspect;
	float pixelsToUnit = 50f;
	float heightScale;
	float symbolMaxHeight, symbolMaxWidth;
	float symbolAspect;
	float minScale;
	float smoothing = 1f; 
	
	public float TextureWidth {
		get {
			return textureWidth;
		}
		set {
			textureWidth = value;
		}
	}
	
	public float TextureHeight {
		get {
			return textureHeight;
		}
		set {
			textureHeight = value;
		}
	}
	
	public Sprite Sprite {
		get {
			return sprite;
		}
		
		set {
			sprite = value;
			textureWidth = sprite.textureRect.width;
			textureHeight = sprite.textureRect.height;
		}
	}
	
	public void setMaxSizes(float symbolMaxWidth, float symbolMaxHeight){
		
		this.symbolMaxWidth = symbolMaxWidth;
	
		this.symbolMaxHeight = symbolMaxHeight;
	}
	
	/// <summary>
	/// Call after setting Sprite and setMaxSizes; otherwise the divisions use zero.
	/// </summary>
	public void setSizes(){
		
		imageAspect = TextureWidth/TextureHeight;
		
		// Scale that fits the texture height to symbolMaxHeight at 50 pixels per unit: max height
		// 2 and a 200 px texture give 2 * 50 / 200 = 0.5.
		heightScale = symbolMaxHeight * pixelsToUnit/TextureHeight;

		symbolAspect = symbolMaxWidth/symbolMaxHeight;
		
		
		// A texture wider than the symbol's box is fitted to symbolMaxWidth instead.
		minScale = imageAspect > symbolAspect ? symbolMaxWidth * pixelsToUnit/TextureWidth : heightScale;
		
		symbolWidth = textureWidth * minScale / pixelsToUnit;
		symbolHeight = textureHeight * minScale / pixelsToUnit;
		
		sprRenderer = gameObject.GetComponent<SpriteRenderer>();
	
		sprRenderer.sprite = sprite;
		
		
		// The same factor on both axes keeps the image aspect, so the other side follows from the
		// fitted one.
		transform.localScale = new Vector3(minScale, minScale, 1);
		
		
		
	}
	

	// Use this for initialization
	void Start () {
	
	}
	
	
}
