/*
 * Serializable set of references to the slot HUD's button renderers, each button's state sprites
 * and the audio on/off sprites, plus three lists filled at runtime by the two methods; the
 * constructor creates the lists, so neither method meets a null list.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class HUDElements {

	public SpriteRenderer bonusLine;
	public SpriteRenderer menuButton;
	public SpriteRenderer payTableButton;
	public SpriteRenderer linesButton;
	public SpriteRenderer betButton;
	public SpriteRenderer betMaxButton;
	public SpriteRenderer spinButton;
	public SpriteRenderer audioButton;

	public Sprite[] menuButtonStates;
	public Sprite[] payTableButtonStates;
	public Sprite[] linesButtonStates;
	public Sprite[] betButtonStates;
	public Sprite[] betMaxButtonStates;
	public Sprite[] spinButtonStates;
	public Sprite[] backToGameButtonStates;

	public Sprite audioOffSprite;
	public Sprite audioOnSprite;

	public ArrayList lastRenderers;
	public ArrayList lastSprites;

	public ArrayList gameObjects;

	public HUDElements () {
		this.lastSprites = new ArrayList ();
		this.lastRenderers = new ArrayList ();
		this.gameObjects = new ArrayList ();
	}

	/// <summary>
	/// Needs at least two sprites: index 1 is shown now and index 0 is kept, so lastRenderers[k]
	/// pairs with lastSprites[k].
	/// </summary>
	public void AddUiElements (SpriteRenderer renderer, Sprite[] sprites) {
		renderer.sprite = sprites [1];
		this.lastRenderers.Add (renderer);
		this.lastSprites.Add (sprites [0]);
	}

	public void AddGameObject (GameObject gameObject) {
		gameObjects.Add (gameObject);
	}

}
