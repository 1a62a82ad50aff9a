/*
 * Holds the per-game HUD sprites and renderers, and remembers which renderers were switched to a
 * pressed sprite so they can be restored later.
 */
using System.Collections;
using UnityEngine;

namespace minigame
{
	[System.Serializable]
    public class HUDElements
    {
        //non pressed, pressed
        public Sprite[] bgSprites;
        public Sprite[] rateThisApp;
		public Sprite [] rateThisAppClicked;
		
        public SpriteRenderer bgRenderer;
        public SpriteRenderer rateUsRenderer;

        public ArrayList lastRenderers;
        public ArrayList lastSprites;

        public HUDElements()
        {
            lastSprites = new ArrayList();
            lastRenderers = new ArrayList();
        }

        /// <summary>
        /// Sets the renderer to sprites[1] and queues sprites[0] to be put back; the two lists stay
        /// index-aligned for hudHitTest.
        /// </summary>
        public void AddUiElements(SpriteRenderer renderer, Sprite[] sprites)
        {
            renderer.sprite = sprites[1];
            lastRenderers.Add(renderer);
            lastSprites.Add(sprites[0]);
        }
    }
}
