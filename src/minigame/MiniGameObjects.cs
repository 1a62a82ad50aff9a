/*
 * Runs five small bonus games on one component: wheel, gift pick, envelope pick, double-or-half
 * arrow and scratch card, chosen by MINIGAME_TYPE. Init resets state, deals prize values and
 * builds the scratch mask. Each Update then runs the active game's per-frame step, routes clicks
 * and touches through hitTest to ProcessMiniGame, ScratchGameTest and hudHitTest, and starts the
 * spin coroutine when one is requested. A finished game raises the static OnWin event with its
 * amount; hasWon, subscribed to it, sets wonFlag, which stops further hits and repeat wins.
 * Closing plays an exit animation and switches the object off a second later, and OnDisable tears
 * down the games and asks for an interstitial.
 */
using System;
using System.Collections;
using UnityEngine;

namespace minigame
{
	public class MiniGameObjects : MonoBehaviour
	{
	    /// <summary>
	    /// Holds one of the TYPE_ constants 1 to 5; several sprite arrays are indexed with
	    /// MINIGAME_TYPE - 1, so they need one entry per type in that order.
	    /// </summary>
	    public int MINIGAME_TYPE = 3;

	    [SerializeField]
	    private UiController uiController;

	    [SerializeField]
	    private GameObject exitGameObject;

	    public const int TYPE_GIFT = 1;
	    public const int TYPE_ENVELOPE = 2;
	    public const int TYPE_WHEEL = 3;
	    public const int TYPE_DOUBLE = 4;
	    public const int TYPE_STAR = 5;

	    /// <summary>
	    /// Sixteen wheel sectors in angle order, picked by calculateIndex; a 0 sector pays minus
	    /// all current credits.
	    /// </summary>
	    private float[] wheelWinnings = { 0, 125, 180, 500, 100, 75, 450, 150, 125, 250, 500, 75, 375, 125, 150, 450 };
	    /// <summary>
	    /// Multipliers for the two halves of the double game: the payout is credits times this
	    /// value, rounded, so index 0 pays the credits and index 1 pays minus half of them.
	    /// </summary>
	    private float[] doubleNothing = { 1, -0.5f };
	    /// <summary>
	    /// Six gift values and nine envelope values, passed to MyUtils.shuffleArray in Init and
	    /// then dealt one per object in array order.
	    /// </summary>
	    private float[] giftWinnings = { 0, 50, 125, 250, 375, 500 };
	    private float[] letterWinnings = { 0, 0, 0, 50, 50, 125, 125, 250, 250 };
	    /// <summary>
	    /// The nine drawn scratch amounts, sorted ascending after drawing so that equal values sit
	    /// next to each other for the win check.
	    /// </summary>
	    private float[] scratchActualWinnings;
	    /// <summary>
	    /// Thirty-entry pool the scratch amounts are drawn from; repeated entries weight the draw,
	    /// e.g. 300 appears five times and 150 four times.
	    /// </summary>
	    private float[] scratchPossibleWinnings =
	    {
		    0, 0, 0, 0, 50, 50, 50, 50, 50, 50, 50, 100, 100, 100, 100, 150, 150,
		    150, 150, 250, 250, 250, 300, 300, 300, 300, 300, 500, 500, 500
	    };

	    [SerializeField]
	    private Animator anim;

	    public GameObject objectAmountText;

	    public GameObject[] giftObjects;
	    public GameObject[] letterObjects;
	    public GameObject[] scratchAmounts;

	    public GameObject wheelObject;
	    public GameObject halfWheelObject;
	    public GameObject handObject;
	    public GameObject arrowObject;
	    public GameObject rateObject;
        public GameObject noThanksObject;
        public GameObject starObject;

        public GameObject wheelGameObject;
        public GameObject halfGameObject;
        public GameObject letterGameObject;
        public GameObject giftsGameObject;

        public TextMesh instructionTextMesh;

        [SerializeField]
        private HUDElements hudElements;

        /// <summary>
        /// wheelRotAngle is the number of degrees turned per frame by wheelGame or halfGame;
        /// wheelTotalRotationAngle sums those steps and decides the result.
        /// </summary>
        float wheelLastAngle = 0.0f;
	    float wheelTotalRotationAngle = 0.0f;
	    float wheelRotAngle = 0.0f;
	    int winIndex;

	    /// <summary>
	    /// Number of picks that ends a gift or envelope game; Update forces it to 1 or 3 every
	    /// frame.
	    /// </summary>
	    int guessCount = 1;
	    /// <summary>
	    /// doSpin is a request that Update consumes once; isSpinning blocks new requests and stays
	    /// set until Init.
	    /// </summary>
	    bool doSpin;
	    bool isSpinning;
	    /// <summary>
	    /// Set by hasWon; while it is true, hitTest reports nothing, the prize games raise no more
	    /// wins and a focus change closes the game.
	    /// </summary>
	    bool wonFlag = false;

	    float totalDistance = 0;

	    //true if guessed
	    GuessBlock[] gifts = new GuessBlock[6];
	    GuessBlock[] letters = new GuessBlock[9];
	    GuessBlock[] stars;

	    ArrayList labelsList;

	    public delegate void WinAction(float[] amount);


        /// <summary>
        /// Static, so every instance hears every win; Awake and OnDestroy pair the hasWon
        /// subscription so a destroyed component is not left on the event.
        /// </summary>
        public static event WinAction OnWin;
        public static event Action OnCancel;

        Texture2D scratchTexture;
        SpriteRenderer rendererScratchSprite;

        /// <summary>
        /// scratchedCount counts uncovered stars and xPixel and yPixel hold the clamped texel being
        /// painted; scratchRadius is in texels, touchRadius in world units.
        /// </summary>
        int scratchedCount = 0;
        int xPixel = 0;
        int yPixel = 0;
        int scratchRadius = 74;
        float touchRadius = 3f;

	    /// <summary>
	    /// Hides the rate button when the preferences record that the app was already rated.
	    /// </summary>
	    void Awake() {
            OnWin += hasWon;
            if (SlotsPreferences.Instance.RateApp)
            {
                rateObject.SetActive(false);
            }
        }

	    void OnDestroy() {
            OnWin -= hasWon;
        }

	    // Use this for initialization
	    void Start () {
	        Init();

        }

	    // Update is called once per frame
	   void Update () {
		
		// Runs the active game's per-frame step; gift and envelope also reset guessCount to their
		// pick counts every frame.
		switch(MINIGAME_TYPE) {
			case TYPE_WHEEL: wheelGame();
				break;
			case TYPE_GIFT: guessCount = 1; prizeGame(); 
				break;
			case TYPE_ENVELOPE: guessCount = 3; letterGame();
				break;
			case TYPE_DOUBLE: halfGame();
				break;
            case TYPE_STAR: scratchGame();
				break;
		}

        if (MINIGAME_TYPE == TYPE_STAR)
        {
            Vector3 pos = Vector3.zero;
            GameObject tt = null;

            // Every touch in Input.touches, whatever its phase, feeds the scratch card, so
            // scratching follows a dragging finger and not just the first press.
            foreach (Touch touch in Input.touches) //Touch Support
            {
                GameObject go = null;
                tt = go;
                hitTest(new Vector2(touch.position.x, touch.position.y), out pos, out go);

                if (go != null)
                {
                    ScratchGameTest(pos, go);
                }
            }

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {
                hudHitTest(tt);
            }
        }





		// Clicks are ignored while the exit or menu dialog is showing. Game objects react only on
		// press, while hudHitTest sees both press and release so it can restore button sprites.
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
		{
			if(!exitGameObject.activeInHierarchy && !uiController.menuDialogRequest.activeInHierarchy)
			{

				GameObject touchedObject=null;
				Vector3 wp = Vector3.zero;
				hitTest( new Vector2(Input.mousePosition.x, Input.mousePosition.y), out wp, out touchedObject);
				
				if(Input.GetMouseButtonDown(0)){
					if(touchedObject != null)
					{
						ProcessMiniGame(wp, touchedObject);
					}
				}

                hudHitTest(touchedObject);
			}
		}
		
		// The start angle is a random fraction of a turn plus one to three full turns (the int
		// form of Random.Range excludes 4), e.g. 200 + 720 = 920. That value becomes the first
		// frame's step and then decays in WheelAccelRotation.
		if(doSpin) {
			doSpin = false;
			isSpinning = true;
			
			wheelRotAngle = 0f;
			float randAngle = UnityEngine.Random.Range(0f,360f);
			wheelLastAngle = randAngle + 360*UnityEngine.Random.Range(1,4);
			wheelRotAngle = wheelLastAngle;

			StartCoroutine("WheelAccelRotation", wheelLastAngle);
		}
		
	}

        /// <summary>
        /// Any focus change after a win closes the game, whether focus was gained or lost.
        /// </summary>
        void OnApplicationFocus(bool resumed)
        {
                if (wonFlag)
                    CloseMiniGame();
        }


	/// <summary>
	/// Converts the screen point to world space and returns the object whose 2D collider covers it,
	/// or null; after a win both outputs are cleared so no game reacts.
	/// </summary>
	void hitTest(Vector2 hit, out Vector3 wp, out GameObject touchedObject){
		if(wonFlag)
        {
            touchedObject = null;
            wp = Vector3.zero;
			return;
		}
		
		wp = Camera.main.ScreenToWorldPoint(new Vector3(hit.x,hit.y,0));
		Vector2 v = new Vector2( wp.x, wp.y );
		
		Collider2D hitCollider = Physics2D.OverlapPoint(v);
        if (hitCollider == null)
        {
            touchedObject = null;
            return;
        }

		touchedObject =hitCollider.gameObject;
		
	}

	/// <summary>
	/// The wheel, the half wheel and the hand all start a spin. A spin is ignored while isSpinning
	/// is set. The clicked flag is set before the flip animation, so the pick counts on the next
	/// frame.
	/// </summary>
	public void ProcessMiniGame(Vector3 wp, GameObject touchedObject){

		if(touchedObject == wheelObject)
		{
			if(!isSpinning)
				doSpin = true;
		}
		if(touchedObject == halfWheelObject || touchedObject == handObject)
		{
			if(!isSpinning)
				doSpin = true;
		}

        if (MINIGAME_TYPE == TYPE_GIFT)
        {
            foreach (GuessBlock gift in gifts)
            {
                if (gift.gameObject == touchedObject && !gift.clicked)
                {
                    gift.clicked = true;
                    StartCoroutine("ButtonSwap", gift);
                }

            }
        }
        else if (MINIGAME_TYPE == TYPE_ENVELOPE)
        {
            foreach (GuessBlock letter in letters)
            {
                if (letter.gameObject == touchedObject && !letter.clicked)
                {
                    letter.clicked = true;
                    StartCoroutine("ButtonSwap", letter);
                }
            }
        }

    }

	    public void ScratchGameTest(Vector3 wp, GameObject touchedObject)
	    {
	        if (MINIGAME_TYPE == TYPE_STAR)
	        {
	            if (touchedObject == starObject)
	            {
	                SpriteRenderer rendererSprite = touchedObject.GetComponent<Renderer>() as SpriteRenderer;
	                float maxX = rendererSprite.bounds.size.x;
	                float maxY = rendererSprite.bounds.size.y;

	                // Maps the world hit point to 0..1 across the sprite's bounds, e.g. a hit a
	                // quarter of the way in from the left edge gives x 0.25; the shader receives
	                // it as _SlicePosition.
	                Vector2 texcoord =
	                    new Vector2(
	                        (wp.x - touchedObject.GetComponent<Renderer>().bounds.min.x)/
	                        maxX,
	                        (wp.y - touchedObject.GetComponent<Renderer>().bounds.min.y)/
	                        maxY);
	                rendererSprite.material.SetVector("_SlicePosition", new Vector4(texcoord.x, texcoord.y));

	                // Converts to texels of the sprite's rect, which Init also used as the size of
	                // scratchTexture.
	                int tex_x = (int) (texcoord.x*rendererSprite.sprite.textureRect.width);
	                int tex_y = (int) (texcoord.y*rendererSprite.sprite.textureRect.height);

	                // Paints a filled disc of black texels: for each column offset u the
	                // half-height is sqrt(r² - u²), so u = 0 spans 74 rows each way and u = 73
	                // only 12. Texels past an edge are clamped onto that edge.
	                for (int u = -scratchRadius; u < scratchRadius; u++)
	                {
	                    int v = (int) (Mathf.Sqrt(scratchRadius*scratchRadius - u*u));

	                    for (int j = -v; j < v; j++)
	                    {
	                        xPixel = tex_x + u;
	                        yPixel = tex_y + j;

	                        xPixel = xPixel >= 0 ? xPixel : 0;
	                        xPixel = xPixel < scratchTexture.width ? xPixel : scratchTexture.width - 1;
	                        yPixel = yPixel >= 0 ? yPixel : 0;
	                        yPixel = yPixel < scratchTexture.height ? yPixel : scratchTexture.height - 1;

	                        scratchTexture.SetPixel(xPixel, yPixel, new Color(0, 0, 0));
	                    }


	                }
	                // Apply uploads the painted texels; until it runs, the mask the shader reads
	                // does not change.
	                scratchTexture.Apply();

	                // Marks at most one unscratched star per call: the first whose position lies
	                // within touchRadius of the hit on both axes.
	                foreach (GuessBlock star in stars)
	                {
	                    if (!star.clicked)
	                    {
	                        if (wp.y <= star.gameObject.transform.position.y + touchRadius)
	                        {
	                            if (wp.y >= star.gameObject.transform.position.y - touchRadius)
	                            {
	                                if (wp.x <= star.gameObject.transform.position.x + touchRadius)
	                                {
	                                    if (wp.x >= star.gameObject.transform.position.x - touchRadius)
	                                    {
	                                        scratchedCount++;
	                                        star.clicked = true;
	                                        break;
                                    }
	                                }
	                            }
	                        }
	                    }
	                }
	                // All nine are uncovered. Scanning the sorted amounts from the top, prevCount
	                // counts equal neighbours in a row, so reaching 2 means three equal amounts
	                // and the highest such amount is paid. E.g. {0,50,50,50,100,150,150,250,300}
	                // pays 50; with no triple, OnWin gets 0.
	                if (scratchedCount == 9)
	                {
	                    int prevCount = 0;
	                    float winning = 0;

	                    if (OnWin != null)
	                    {
	                        for (int i = 9 - 1; i > 0; i--)
	                        {
	                            if (scratchActualWinnings[i] == scratchActualWinnings[i - 1])
	                            {
	                                prevCount++;
	                                if (prevCount >= 2)
	                                {
	                                    winning = scratchActualWinnings[i];
	                                    OnWin(new float[] { winning });

	                                    return;
	                                }
	                            }
	                            else
	                            {
	                                prevCount = 0;
	                            }
	                        }
	                        if (winning == 0)
	                            OnWin(new float[] {winning});

	                        return;
                        }
                    

	                    return;
	                }
	            }
	        }
	    }

        /// <summary>
        /// Handles how the frame looks 
        /// </summary>
        /// <param name="touchedObject"></param>
	    public void hudHitTest(GameObject touchedObject)
	    {
	        // okpressed is true only on the press frame; any other call puts back the sprites
	        // saved by AddUiElements, which undoes the pressed look on release.
	        bool okpressed = Input.GetMouseButtonDown(0);


            if (!okpressed && hudElements.lastRenderers.Count > 0 && hudElements.lastSprites.Count > 0)
	        {
	            for (int x = 0; x < hudElements.lastRenderers.Count; x++)
	            {
	                ((SpriteRenderer) hudElements.lastRenderers[x]).sprite = (Sprite) hudElements.lastSprites[x];
	            }
	            hudElements.lastRenderers.Clear();
	            hudElements.lastSprites.Clear();
	        }

	        // Rate button: a press shows this game's clicked sprite; a release records the rating,
	        // hides the button and opens the store page for the given app id.
	        if (touchedObject == rateObject)
                {
                    if (okpressed)
                    {
                        hudElements.AddUiElements(hudElements.rateUsRenderer,
	                        new Sprite[] {hudElements.rateThisApp[MINIGAME_TYPE  - 1], hudElements.rateThisAppClicked[MINIGAME_TYPE - 1]});
                    }
                    else
                    {

                        SlotsPreferences.Instance.RateApp = true;

                        rateObject.SetActive(false);

	                    showMarketApp("com.example.halloween");


                    }

                }
	        else if(touchedObject ==noThanksObject)
                {
	            // No thanks acts on press and leaves the handling to OnCancel listeners.
	            if (okpressed)
	            {
	                if (OnCancel != null)
	                {
	                    OnCancel(); 
	                }
	            }

	            
	        }
	    }

	    /// <summary>
	    /// Only stores the type; Init reads it for sprites and instructions, so it must be set
	    /// before Init runs for those to match.
	    /// </summary>
	    public void setMiniGame(int currentGame)
	    {
	        MINIGAME_TYPE = currentGame;
	    }

	    public void Init()
	    {
	        isSpinning = false;
	        labelsList = new ArrayList();


	        wheelLastAngle = 0.0f;
	        wheelTotalRotationAngle = 0.0f;
	        wheelRotAngle = 0.0f;
	        guessCount = 0;
	        wonFlag = false;
	        gifts = new GuessBlock[6];
	        letters = new GuessBlock[9];
	        // Both prize arrays go through MyUtils.shuffleArray before being dealt to the gifts
	        // and envelopes below.
	        MyUtils.shuffleArray(letterWinnings);
	        MyUtils.shuffleArray(giftWinnings);


	        SpriteRenderer spriteRenderer = starObject.GetComponent<SpriteRenderer>();

	        Rect r = spriteRenderer.sprite.textureRect;

	        scratchedCount = 0;

	        // The scratch mask matches the star sprite's texel size and starts fully red;
	        // ScratchGameTest paints black over it, and the sprite's material reads it as
	        // _SliceGuide.
	        scratchTexture = new Texture2D((int) r.width, (int) r.height, TextureFormat.RGB24, false);
	        for (int j = 0; j < r.width; j++)
	            for (int i = 0; i < r.height; i++)
	                scratchTexture.SetPixel(j, i, new Color(1, 0, 0));
	        scratchTexture.Apply();
	        // Also rebuilds stars, the blocks that scratchedCount counts from zero again.
	        setScratchAmounts();

	        spriteRenderer.material.SetTexture("_SliceGuide", scratchTexture);

	        // Rotations are reset because ButtonSwap leaves picked blocks turned edge-on.
	        for (int i = 0; i < 6; i++)
	        {
	            gifts[i] = new GuessBlock();
	            gifts[i].gameObject = giftObjects[i];
	            gifts[i].gameObject.transform.rotation = Quaternion.identity;
	            gifts[i].amount = giftWinnings[i];
	        }

	        for (int i = 0; i < 9; i++)
	        {
	            letters[i] = new GuessBlock();
	            letters[i].gameObject = letterObjects[i];
	            letters[i].gameObject.transform.rotation = Quaternion.identity;
	            letters[i].amount = letterWinnings[i];
	        }

	        wheelObject.transform.rotation = Quaternion.identity;
	        handObject.transform.rotation = Quaternion.identity;

            // Type 1 uses sprite index 0, type 5 uses index 4.
            hudElements.bgRenderer.sprite = hudElements.bgSprites[MINIGAME_TYPE - 1];
            hudElements.rateUsRenderer.sprite = hudElements.rateThisApp[MINIGAME_TYPE - 1];

	        switch (MINIGAME_TYPE)
	        {
                //spin the wheel to reveal your prize. You can lose all of your in-game credits if you hit BANKRUPT.
	            case TYPE_WHEEL:
	                setInstructionsText("Spin the wheel to reveal your prize. \nYou can lose all of your in game \ncredits if you hit BANKRUPT. \nClick No thanks! to skip.");
                    break;
				// Select a gift to reveal your prize.
	           case TYPE_GIFT:
	                setInstructionsText("Select a gift to reveal your prize.");
	                break;
				// Select 3 envelopes to reveal your prize.
	            case TYPE_ENVELOPE:
	                setInstructionsText("Select 3 envelopes to reveal your \nprize.");
	                break;
				// Spin the arrow to win or loose. 
	            case TYPE_DOUBLE:
	                setInstructionsText("Spin the arrow to win or loose. In this\ngame you can win 2x or loose 1/2 of\nyour in game credits.\nClick No Thanks! to skip.");
	                break;
				// Scratch the card to win
	            case TYPE_STAR:
	                setInstructionsText("Scratch the card to win. 3x same \namount wins it.");
	                break;

	        }
	    }

        /// <summary>
        /// Draws nine amounts from the pool, with repeats allowed. Once a value is drawn for the
        /// third time, every copy of it is removed from the pool, so no amount shows more than
        /// three times. The labels get the draw order; only the stored array is sorted afterwards.
        /// </summary>
        public void setScratchAmounts()
	    {
	        scratchActualWinnings = new float[9];
	        stars = new GuessBlock[9];

	        ArrayList possiblesArrayList = new ArrayList(scratchPossibleWinnings);

	        for (int i = 0; i < 9; i++)
	        {
	            float current = (float) possiblesArrayList[UnityEngine.Random.Range(0,possiblesArrayList.Count)];
	            int count = 0;
	            for (int j = 0 ; j < i; j++)
	            {
	                if (scratchActualWinnings[j] == current)
	                {
	                    count++;
	                    if (count == 2)
	                    {
	                        while (possiblesArrayList.Contains(current))
	                        {
	                            possiblesArrayList.Remove(current);
	                        }
	                    }
	                }
	            }
	            scratchActualWinnings[i] = current;
	            TextMesh mesh = scratchAmounts[i].GetComponent<TextMesh>();
	            mesh.text = "" + scratchActualWinnings[i];
	            stars[i] = new GuessBlock();
	            stars[i].gameObject = scratchAmounts[i];

	        }
	        Array.Sort(scratchActualWinnings);
	    }

	    public void setInstructionsText(string text)
	    {
	        instructionTextMesh.text = text;
	    }


	    void scratchGame()
        {
            if (!starObject.activeInHierarchy)
            {
                starObject.SetActive(true);
            }
	    }

	    /// <summary>
	    /// Sums the amounts of the clicked gifts and raises OnWin with that sum once guessCount of
	    /// them are clicked; wonFlag, set through hasWon, stops this from repeating on later
	    /// frames.
	    /// </summary>
	    void prizeGame()
	    {
	        if (!giftsGameObject.activeInHierarchy)
	        {
	            giftsGameObject.SetActive(true);
	            guessCount = 1;
	        }

	        int uncoveredGifts = 0;
	        float won = 0;
	        for (int i = 0; i < gifts.Length; i++)
	        {
	            //check if this gift is clicked
	            if (gifts[i].clicked)
	            {
	                won += gifts[i].amount;
	                uncoveredGifts++;
	                if (uncoveredGifts >= guessCount)
	                {
	                    if (OnWin != null && !wonFlag)
	                    {
	                        OnWin(new float[] {won});
	                    }
	                }

	            }
	        }
	    }

	    /// <summary>
	    /// Works like prizeGame with three picks, e.g. envelopes of 50, 125 and 0 pay 175.
	    /// </summary>
	    void letterGame()
	    {
	        if (!letterGameObject.activeInHierarchy)
	        {
	            letterGameObject.SetActive(true);
	            guessCount = 3;
	        }
	        int uncoveredLetters = 0;
	        float won = 0;
	        for (int i = 0; i < letters.Length; i++)
	        {
	            //check if this letter is clicked
	            if (letters[i].clicked)
	            {
	                won += letters[i].amount;
	                uncoveredLetters++;
	                if (uncoveredLetters >= guessCount)
	                {
	                    if (OnWin != null && !wonFlag)
	                    {
	                        OnWin(new float[] { won});
	                    }
	                }

	            }
	        }
	    }

	    /// <summary>
	    /// Turns the wheel by this frame's step around its own position; the step is 0 when no spin
	    /// is running.
	    /// </summary>
	    void wheelGame()
	    {
	        if (!wheelGameObject.activeInHierarchy)
            {
                wheelGameObject.SetActive(true);
            }

            wheelObject.transform.RotateAround(wheelObject.transform.position, Vector3.forward, wheelRotAngle);
	    }

	    void halfGame()
	    {
	        if (!halfGameObject.activeInHierarchy)
	        {
	            halfGameObject.SetActive(true);
	        }

	        handObject.transform.RotateAround(handObject.transform.position, Vector3.forward, wheelRotAngle);
	    }


	    /// <summary>
	    /// The wheel has sixteen 22.5° sectors and rounds to the nearest: 1000° gives 44.4, rounded
	    /// to 44, and 44 % 16 = 12, which pays 375. The double game has two 180° halves and floors:
	    /// 1000° gives 5, and 5 % 2 = 1, the halving side.
	    /// </summary>
	    void calculateIndex(float offsetAngle)
	    {
	        if (MINIGAME_TYPE == TYPE_WHEEL)
	        {
	            float angleOffset = 360.0f/16f;
	            winIndex = (int) System.Math.Round(offsetAngle/angleOffset)%16;
	        }
	        else
	        {
	            float angleOffset = 180.0f/1f;
	            winIndex = (int) System.Math.Floor(offsetAngle/angleOffset)%2;
	        }
        }

	    /// <summary>
	    /// Each frame moves the step 3·deltaTime of the way toward zero and adds it to the total;
	    /// below 0.04 the step snaps to 0, which also stops wheelGame and halfGame turning.
	    /// </summary>
	    private IEnumerator WheelAccelRotation(float limit)
	    {
	        wheelTotalRotationAngle = 0;
	        while (wheelRotAngle > 0.04)
	        {
	            wheelRotAngle = Mathf.Lerp(wheelRotAngle, 0, 3 * Time.deltaTime);
	            wheelTotalRotationAngle += wheelRotAngle;
	            if (wheelRotAngle <= 0.04f)
	            {
	                wheelRotAngle = 0;
	            }

	            yield return null;
	        }
            //the wheel has stopped
	        if (OnWin != null)
	        {
	            calculateIndex(wheelTotalRotationAngle);
	            // The wheel pays its sector value, or minus all credits on a 0 sector; the double
	            // game pays credits times its multiplier, rounded.
	            OnWin(new float[] {MINIGAME_TYPE != TYPE_WHEEL ? (float) System.Math.Round(SlotsPreferences.Instance.Credits*doubleNothing[winIndex]) : wheelWinnings[winIndex] != 0 ? wheelWinnings[winIndex] : -SlotsPreferences.Instance.Credits});
	        }
        }

	    /// <summary>
	    /// Turns the picked block to 90° about Y with a growing Lerp factor. It then places the
	    /// block's amount label there edge-on and turns the label face-on.
	    /// </summary>
	    private IEnumerator ButtonSwap(GuessBlock guessBlock)
	    {
	        GameObject giftObject = guessBlock.gameObject;
	        float t = 0;
	        float smoothing = 5f;
	        float angle = 0f;

	        float angleLabel = 90;
	        float labelT = 0;

	        Vector3 axis;
	        giftObject.transform.rotation.ToAngleAxis(out angle, out axis);


	        while (angle < 89.96)
	        {
	            t += Time.deltaTime*smoothing;
	            giftObject.transform.rotation = Quaternion.Lerp(giftObject.transform.rotation,
	                Quaternion.AngleAxis(90f, new Vector3(0,1,0)), t);
	            giftObject.transform.rotation.ToAngleAxis(out angle, out axis);

	            yield return null;
	        }
	        GameObject amountTextObject = null;
	        // The first reveal uses the template label itself; later reveals use clones, kept in
	        // labelsList so OnDisable can destroy them.
	        if (!objectAmountText.activeInHierarchy)
	        {
	            objectAmountText.SetActive(true);
	            amountTextObject = objectAmountText;
	        }
	        else
	        {
	            amountTextObject = Instantiate(objectAmountText);
	            amountTextObject.transform.parent = this.transform;
	            labelsList.Add(amountTextObject);
	        }


	        TextMesh mesh = amountTextObject.GetComponent<TextMesh>();
	        mesh.text = "" + guessBlock.amount;
	        amountTextObject.transform.position = giftObject.transform.position;
	        amountTextObject.transform.rotation = Quaternion.AngleAxis(90, new Vector3(0, 1, 0));


	        while (angleLabel > 0.04)
	        {

	            labelT += Time.deltaTime*1f;
	            amountTextObject.transform.rotation = Quaternion.Lerp(amountTextObject.transform.rotation,
	              Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), labelT);
	        amountTextObject.transform.rotation.ToAngleAxis(out angleLabel, out axis);
	            yield return null;
	        }
	        
	    }

	    public void hasWon(float[] winnings){
		wonFlag = true;
	}

	    public void showMarketApp(string appid)
        {
            Application.OpenURL("market://details?id=" + appid);
        }

	    public void CloseMiniGame()
	    {
            // The one-second wait gives the exit animation time to play before the object is
            // switched off.
            anim.SetTrigger("exit");
            StartCoroutine("DeactivateMinigameCoroutine");
	    }

	    public void ShowMiniGame()
	    {
	        // Moves the object to y 0 before enabling it.
	        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
	        gameObject.SetActive(true);
	    }

	    IEnumerator DeactivateMinigameCoroutine()
	    {
	        yield return new WaitForSeconds(1);
	        DeactivateMinigame();
	    }

	    public void DeactivateMinigame()
	    {
	        gameObject.SetActive(false);
	    }

	    /// <summary>
	    /// Readies the component for the next Init: destroys cloned labels, hides the template
	    /// label and switches off every game root. It then asks the ad controller for an
	    /// interstitial, which still applies its own 60-second limit.
	    /// </summary>
	    private void OnDisable()
	    {
	        foreach (GameObject go in labelsList)
	        {
	            Destroy(go);
	        }
	        if (objectAmountText != null)
	        {
	            objectAmountText.SetActive(false);
	        }
	        wheelGameObject.SetActive(false);
	        halfGameObject.SetActive(false);
	        letterGameObject.SetActive(false);
	        giftsGameObject.SetActive(false);
            starObject.SetActive(false);
            MySingleton<AndroidAdMobController>.Instance.ShowInterstitial();
        }

	    /// <summary>
	    /// One pickable object with its prize; clicked means picked for gifts and envelopes, and
	    /// uncovered for stars.
	    /// </summary>
	    private class GuessBlock
	    {
	        public GameObject gameObject;
	        public Quaternion quaternion;
	        public bool clicked;
	        public float amount;
	    }
	}
}
