/*
 * Runs one slot reel as a column of ten pooled objects, with symbols in even slots and transparent
 * spacers in odd ones. doSpin picks the outcome with findResult and arms a state machine that
 * FixedUpdate steps each physics tick: backwards wind-up, rolling, deceleration, then snap back.
 * Whenever the lowest pair drops far enough it is recycled and a new pair is added on top, three
 * of them carrying the chosen result. On the tick it stops, after the snap or once
 * startSpinCounter sets doBreak, all objects jump to fixed grid rows and the listener gets the
 * non-empty sprite names.
 */
using System.Collections;
using System;
using UnityEngine;

public class Wheel : MonoBehaviour {

    private float initialStartDistance = 7f;
    private float initialSnapDistance = 3f;

    public const int NO_SYMBOLS = 10;
    /// <summary>
    /// Sentinels for addSymbol: EMPTY_INDEX picks the spacer sprite, RANDOM_INDEX a random game
    /// symbol.
    /// </summary>
    public const int EMPTY_INDEX = -2;
    public const int RANDOM_INDEX = -1;

    /// <summary>
    /// A symbol plus a spacer gives the 12.1 row pitch used throughout; half of it, 6.05, offsets
    /// an empty result.
    /// </summary>
    public const float symbolMaxHeight = 11.3f;
    public const float emptySymbolMaxHeight = 0.8f;
    public const float symbolMaxWidth = 11f;
    public const float symbolPadd = 1.5f;
    public GeneralData generalData;

    /// <summary>
    /// Pairs still to add before snapping may start; at 3, 2 and 1 the result symbols are inserted.
    /// </summary>
    private int symbolsToAdd = NO_SYMBOLS;
    private GameObject[] symbolObjects; // 10 symbols shown at a time

    private float rollingSpeed = 97f;
    private float snapSpeed = 32f;
    private float startSpeed = 36f;
    private float spinTime = .9f;
    private float initialSpeed;
    private float accel;

    private float initialSpinDistance;
    private float spinDistance;
    private float startDistance;
    private float snapDistance;
    /// <summary>
    /// Copied into Stopped at the top of each tick, so setting it ends the spin on the next
    /// FixedUpdate.
    /// </summary>
    private bool doBreak;
    public bool Stopped = true;
    private bool showLog;

    public int reelNumber;
    public GameObject reelContainer;
    public GameObject nextReelObject;

    private int[] reelChance;

    private int[] reelSymbols;

    private enum ReelAnimationState {
        StartSpin,
        Spinning,
        SlowSpin,
        SnapBack,
        Stopped
    }

    public int prevTexture = -1;

    private Texture2D emptySpriteTexture;
    private ReelAnimationState currentState;

    /// <summary>
    /// Reel-chance entries for the three result rows, set by findResult; a negative middle entry
    /// counts as an empty result.
    /// </summary>
    private int[] currentSymbolsIndex;
    public float smoothing = 1;

    public float centerSnapOffset = 30;

    private bool wasEmptyResult = false;
    private bool hasShownResult = false;

    private NewObjectPoolerScript objectPooler;

    private Sprite emptySprite;

    /// <summary>
    /// A value of 0 or more forces findResult to that reel-chance position; a negative value makes
    /// it random.
    /// </summary>
    private int resultIndex = 0;
    private Wheel.OnRotationFinishedListener rotationFinishedListener;

    public Wheel.OnRotationFinishedListener RotationFinishedListener {
        get { return this.rotationFinishedListener; }
        set { this.rotationFinishedListener = value; }
    }

    public int ResultIndex {
        get { return this.resultIndex; }
        set { this.resultIndex = value; }
    }

    /// <summary>
    /// Builds a 1×1 transparent spacer sprite; its name "empty" is what the stop tick filters out
    /// of the results.
    /// </summary>
    void Awake () {
        this.currentSymbolsIndex = new int[3];
        this.emptySpriteTexture = new Texture2D (1, 1);
        this.emptySpriteTexture.SetPixel (0, 0, new Color (0, 0, 0, 0));
        this.emptySpriteTexture.Apply ();
        this.emptySprite = Sprite.Create (emptySpriteTexture, new Rect (0, 0, 1, 1), new Vector2 (.5f, .5f));
        this.emptySprite.name = "empty";
        this.symbolObjects = new GameObject[NO_SYMBOLS];

        // Reel 0 travels 12.1 × 30 = 363 before snapping may begin, and each later reel travels
        // 60.5 more.
        this.initialSpinDistance = (symbolMaxHeight + emptySymbolMaxHeight) * (25 + (this.reelNumber + 1) * 5);
        this.spinDistance = this.initialSpinDistance;
        this.symbolsToAdd = NO_SYMBOLS;
    }

    // Use this for initialization
    void Start () {
        // Generate reel position indexes
        this.reelChance = GeneralData.reelChance [this.reelNumber];
        this.reelSymbols = this.generalData.gameSymbols;
        // populateReels draws from this pooler, so it must be fetched first.
        this.objectPooler = this.GetComponent<NewObjectPoolerScript>();
        populateReels ();
        this.Stopped = true;
        this.initialSpeed = this.rollingSpeed;

    }

    /// <summary>
    /// FixedUpdate is called every fixed framerate frame, if the MonoBehaviour is enabled.
    /// </summary>
    void FixedUpdate () {
        if (!this.Stopped) {
            // Per tick: StartSpin lifts symbols 1.008, Spinning drops them 2.716, SnapBack lifts
            // them 0.896; SlowSpin lowers the speed by accel per second down to 38.8, which is 40%
            // of base.
            float distance = .028f; //tick distance

            if (this.currentState == ReelAnimationState.StartSpin) {
                distance *= -this.startSpeed;
            } else if (this.currentState == ReelAnimationState.Spinning || this.currentState == ReelAnimationState.SlowSpin) {

                if (this.currentState == ReelAnimationState.SlowSpin) {
                    if (this.rollingSpeed > this.initialSpeed * .4f) {
                        this.rollingSpeed -= this.accel * Time.smoothDeltaTime;
                    } else {
                        this.rollingSpeed = this.initialSpeed * .4f;
                    }
                }

                distance *= this.rollingSpeed;
            } else if (this.currentState == ReelAnimationState.SnapBack) {
                distance *= -this.snapSpeed;
            }

            Vector3 middlePosition = new Vector3 ();

            // doBreak takes effect only here, so a snap finishing this tick stops the reel on the
            // next one; once stopped, objects are placed on grid rows instead of moved.
            this.Stopped = this.doBreak;

            for (int i = 0; i < NO_SYMBOLS; i++) {
                if (this.Stopped == false) {
                    this.symbolObjects [i].transform.Translate (0, -distance, 0);

                } else {
                    // Each pair shares a row: slots 0–1 sit 36.3 above the reel, 6–7 at its centre
                    // and 8–9 at −12.1, all raised 6.05 for an empty result.
                    float newPosY = ((symbolMaxHeight + emptySymbolMaxHeight) * (3 - (i / 2)) + 
                        ((!isEmptyResult()) ? 0 : ((symbolMaxHeight + emptySymbolMaxHeight)/2)));
                    middlePosition = new Vector3 (this.transform.position.x, this.transform.position.y + newPosY, this.transform.position.z);
                    this.symbolObjects [i].transform.position = middlePosition;
                }
            }

            this.spinDistance -= distance;
            // slot stays at 10 or more, blocking the symbolsToAdd countdown, until spinDistance
            // drops below 113; the wind-up raises spinDistance.
            int slot = (int) (this.spinDistance / symbolMaxHeight);
            if (this.currentState == ReelAnimationState.Spinning || this.currentState == ReelAnimationState.SlowSpin) {
                Transform selectedSymbol = this.symbolObjects [6].transform;

                // Snapping needs the travel spent (spinDistance ≤ −3, or ≤ 3.05 after an empty
                // spin), no pairs left to add, and slot 6 at least 3 below centre (no more than
                // 3.05 above it for an empty result); snapDistance then holds the gap to the
                // target less one tick.
                if (this.spinDistance <= -(this.initialSnapDistance - ((!this.wasEmptyResult) ? 0 : ((symbolMaxHeight + emptySymbolMaxHeight)/2)))) {
                    if (this.transform.position.y - selectedSymbol.position.y >= this.initialSnapDistance - ((!isEmptyResult()) ? 0 : ((symbolMaxHeight + emptySymbolMaxHeight)/2)) && this.symbolsToAdd <= 0) {
                        if (this.showLog) Debug.Log ((this.transform.position.y - selectedSymbol.position.y) + "~~~~~~~~~~~~~~");
                        if (this.showLog) Debug.Log ((this.initialSnapDistance - ((!isEmptyResult()) ? 0 : ((symbolMaxHeight + emptySymbolMaxHeight)/2)) + ((this.wasEmptyResult) ? ((symbolMaxHeight + emptySymbolMaxHeight)/2) : 0)) + "!!!!!!!!!!!!!!!!!");
                        this.snapDistance = this.transform.position.y - selectedSymbol.position.y + ((!isEmptyResult()) ? 0 : ((symbolMaxHeight + emptySymbolMaxHeight)/2)) - this.snapSpeed * Time.smoothDeltaTime;
                        this.currentState = ReelAnimationState.SnapBack;
                    }
                }

                // Deceleration begins with five or fewer pairs left, after an immediate 10% cut
                // (97 to 87.3).
                if (this.symbolsToAdd <= 5 && this.currentState == ReelAnimationState.Spinning) {
                    this.rollingSpeed *= 0.9f;
                    this.currentState = ReelAnimationState.SlowSpin;
                }
            } else if (this.currentState == ReelAnimationState.StartSpin) {
                this.startDistance += distance;

                if (this.startDistance <= 0) {
                    this.currentState = ReelAnimationState.Spinning;
                }
            } else if (this.currentState == ReelAnimationState.SnapBack) {
                this.snapDistance += distance;

                // This only sets doBreak; grid placement and the listener call follow on the next
                // tick.
                if (this.snapDistance <= 0) {
                    this.currentState = ReelAnimationState.Stopped;
                    this.doBreak = true;
                }

            }
            
            // Runs once per spin, because the outer check skips every later tick.
            if (this.Stopped) {
                if(this.rotationFinishedListener != null) {
                    ArrayList resultsArray = new ArrayList();
                    foreach (GameObject gO in symbolObjects) {
                        Symbol symbol = gO.GetComponent<Symbol>();
                        if(!"empty".Equals(symbol.Sprite.name))
                        {
                            resultsArray.Add(symbol.Sprite.name);
                        }
                    }
                    this.rotationFinishedListener.onRotationFinished(resultsArray);
                }
                if (isEmptyResult()) {
                    this.wasEmptyResult = true;
                } else {
                    this.wasEmptyResult = false;
                }
            }

            // A spacer goes 0.8 above the old top symbol, then a symbol goes 11.3 above that
            // spacer; with symbolsToAdd at 3, 2 and 1 the result entries 2, 1 and 0 arrive in
            // turn, so entry 0 ends highest.
            if (removeLastObject ()) {
                addSymbol (1, symbolObjects [2].transform.position.y + emptySymbolMaxHeight, EMPTY_INDEX);
                if (slot < NO_SYMBOLS) {
                    this.symbolsToAdd--;
                }
                if (this.symbolsToAdd < (NO_SYMBOLS - 6) && this.symbolsToAdd > 0) {
                    int sym = currentSymbolsIndex [this.symbolsToAdd - 1];
                    addSymbol (0, symbolObjects [1].transform.position.y + symbolMaxHeight, sym);
                } else {
                    addSymbol (0, symbolObjects [1].transform.position.y + symbolMaxHeight);
                }
            }
        }
    }

    /// <summary>
    /// Stops the reel 1.1 × the given time after the call; for example, 2 s becomes 2.2 s.
    /// </summary>
    IEnumerator spinCounter (float spinTime) {
        yield return new WaitForSeconds (spinTime);
        StartCoroutine ("spinDelayedCounter", .1f * spinTime);
    }

    IEnumerator spinDelayedCounter (float spinTime) {
        yield return new WaitForSeconds (spinTime);
        doBreak = true;
    }

    /// <summary>
    /// Fires when slot 8 falls 18.55 below the reel. The two shifts move each reference down two
    /// slots but leave slots 0 and 1 pointing at the old top symbol, so addSymbol must overwrite
    /// both.
    /// </summary>
    bool removeLastObject () {
        GameObject go = symbolObjects [symbolObjects.Length - 2];
        if (go.transform.position.y <= this.transform.position.y - 18.550001f) {
            removeSymbol (symbolObjects.Length - 1);
            removeSymbol (symbolObjects.Length - 2);
            for (int i = 0; i < 2; i++) {
                for (int j = symbolObjects.Length - 1; j >= 1; j--) {
                    symbolObjects [j] = symbolObjects [j - 1];
                }
            }
            return true;
        }
        return false;
    }

    bool isEmptyResult () {
        return this.currentSymbolsIndex [1] < 0;
    }

    /// <summary>
    /// Starts symbols at 36.3, 24.2, 12.1, 0 and −12.1 relative to the reel, each with a spacer
    /// 11.3 above it in the next odd slot.
    /// </summary>
    void populateReels () {
        for (int i = 0; i < symbolObjects.Length; i += 2) {
            float yI = (symbolMaxHeight + emptySymbolMaxHeight) * (5 - i + 1) / 2f;
            addSymbol (i, this.transform.position.y + yI);
            addSymbol (i + 1, this.transform.position.y + yI + symbolMaxHeight, EMPTY_INDEX);
        }
    }

    void removeSymbol (int i) {
        if (this.symbolObjects [i] != null) {
            this.symbolObjects [i].SetActive (false);
            this.symbolObjects [i] = null;
        }
    }

    /// <summary>
    /// Animators are reset even mid-spin, but the setup below runs only on a stopped reel, so
    /// repeated calls do not restart it; accel = 97 / 0.9 ≈ 107.8 per second.
    /// </summary>
    public void doSpin () {

        for (int i = 0; i < this.symbolObjects.Length; i += 2) {
            Animator anim = this.symbolObjects [i].GetComponent<Animator> ();
            anim.enabled = false;
            this.symbolObjects [i].transform.rotation = Quaternion.identity;
        }

        if (this.Stopped == true) {

            this.hasShownResult = false;
            findResult ();
            this.rollingSpeed = this.initialSpeed;
            this.accel = this.rollingSpeed / this.spinTime;
            this.Stopped = false;
            this.doBreak = false;
            this.spinDistance = this.initialSpinDistance;
            this.startDistance = this.initialStartDistance;
            this.snapDistance = this.initialSnapDistance;
            this.currentState = ReelAnimationState.StartSpin;

        }
    }

    public void startSpinCounter (float time) {
        StartCoroutine ("spinCounter", time);
    }

    /// <summary>
    /// Other index values are positions in reelSymbols mapped through reelSprites. The pooled
    /// object is reset (animator off, identity rotation, unit scale), then placed at the reel's x
    /// and z at world height yOffset.
    /// </summary>
    void addSymbol (int i, float yOffset, int index = RANDOM_INDEX) {

        int texture = 0;
        int si = 0;
        Sprite sprite = null;
        if (index == RANDOM_INDEX) {
            si = UnityEngine.Random.Range (0, this.generalData.gameSymbols.Length);
            texture = reelSymbols [si];
            prevTexture = texture;
            sprite = this.generalData.reelSprites [texture];
        } else if (index == EMPTY_INDEX) {
            sprite = this.emptySprite;
        } else {
            si = index;
            texture = this.reelSymbols[si];
            prevTexture = texture;
            sprite = this.generalData.reelSprites [texture];
        }

        this.symbolObjects [i] = this.objectPooler.GetPooledObject();
        this.symbolObjects [i].SetActive (true);
        Symbol symbol = this.symbolObjects [i].GetComponent<Symbol> ();

        this.symbolObjects [i].transform.parent = this.transform;
        this.symbolObjects [i].layer = this.gameObject.layer;

        Animator animator = this.symbolObjects [i].GetComponent<Animator> ();
        animator.enabled = false;
        this.symbolObjects [i].transform.rotation = Quaternion.identity;
        this.symbolObjects [i].transform.localScale = new Vector3 (1, 1, 1);
        this.symbolObjects[i].transform.position = new Vector3(0, 0, 0);
        this.symbolObjects [i].transform.Translate (this.transform.position.x, yOffset, this.transform.position.z);

        symbol.Sprite = sprite;
        symbol.setMaxSizes(symbolMaxWidth, symbolMaxHeight);
        symbol.setSizes();
    }

    /// <summary>
    /// The local resultIndex shadows the field. Neighbours wrap over 32 entries: position 0 yields
    /// entries 31, 0 and 1, and position 31 yields 30, 31 and 0.
    /// </summary>
    public void findResult () {
        int resultIndex = 0;
        if (this.resultIndex >= 0) {
            resultIndex = this.resultIndex;
        } else {
            resultIndex = UnityEngine.Random.Range (0, reelChance.Length);
        }
        this.currentSymbolsIndex [0] = reelChance [(resultIndex - 1 >= 0 ? resultIndex - 1 : 31) % 32];
        this.currentSymbolsIndex [1] = reelChance [resultIndex % 32];
        this.currentSymbolsIndex [2] = reelChance [(resultIndex + 1) % 32];

        this.symbolsToAdd = NO_SYMBOLS;
    }

    public GameObject getSymbolAt (int index) {
        return this.symbolObjects [index];
    }

    //interface to notify the after rotation for the last reel is finished.
    public interface OnRotationFinishedListener {
        /// <summary>
        /// Receives the sprite names from one stop, with spacers excluded.
        /// </summary>
        void onRotationFinished (ICollection item);
    }
}
