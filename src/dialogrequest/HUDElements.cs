/*
 * Serializable set of references to dialog HUD renderers, two text meshes and each button's state
 * sprites, with three runtime lists that the constructor creates before either method can append
 * to them.
 */
using UnityEngine;
using System.Collections;
using System;

namespace dialogrequest
{
    [Serializable]
    internal class HUDElements
    {

        public SpriteRenderer leaderBoardButton;
        public SpriteRenderer moreCreditsButton;
        public SpriteRenderer collectBonus;
        public SpriteRenderer leftArrow;
        public SpriteRenderer rightArrow;

        public TextMesh creditsText;
        public TextMesh bonusText;

        public Sprite[] leaderBoardStates;
        public Sprite[] moreCredtisStates;
        public Sprite[] collectBonusStates;
        public Sprite[] leftArrowStates;
        public Sprite[] rightArrowStates;

        public ArrayList lastRenderers;
        public ArrayList lastSprites;

        public ArrayList gameObjects;

        public HUDElements()
        {
            this.lastSprites = new ArrayList();
            this.lastRenderers = new ArrayList();
            this.gameObjects = new ArrayList();

        }

        /// <summary>
        /// Needs at least two sprites; index 1 is shown and index 0 stored, so lastRenderers[k] and
        /// lastSprites[k] come from the same call.
        /// </summary>
        public void AddUiElements(SpriteRenderer renderer, Sprite[] sprites)
        {
            renderer.sprite = sprites[1];
            this.lastRenderers.Add(renderer);
            this.lastSprites.Add(sprites[0]);
        }

        public void AddGameObject(GameObject gameObject)
        {
            gameObjects.Add(gameObject);
        }
    }
}
