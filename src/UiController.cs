/*
 * Drives a five-reel slot machine screen in Unity. Taps on 2D colliders become bet, line, spin,
 * sound, menu, pay-table and bonus actions, which start the reels. As each Wheel reports it has
 * stopped, the symbols are gathered and ResultChecker is asked for the payout. Winnings go into
 * SlotsPreferences credits at once, while coroutines count the shown credit text up or down and
 * animate the winning lines. The isRunning and dialogShown flags gate input between spins, dialogs
 * and the mini game, while noFreeSpins, closeFreeSpins and toShowMiniGame carry a free-spin run
 * and a mini game held back until it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using GoogleMobileAds.Api;
using System;
using playgames;
using minigame;
using dialogrequest;

/// <summary>
/// Registered in Awake as the rotation-finished listener of each wheel, so onRotationFinished runs
/// once per reel stop.
/// </summary>
public class UiController : MonoBehaviour, Wheel.OnRotationFinishedListener
{
	/// <summary>
	/// Must hold at most five entries, because wheels and reelsResult are both sized to five; a
	/// spin counts as finished when reelCount reaches this length.
	/// </summary>
	public GameObject[] reelObjects = new GameObject[5];
	public GameObject paytableObject;
	public ParticleSystem coinParticles, bonusCompleteParticles;
	public GameObject soundButton;
	public GameObject tapjoyObject, miniGameObject;
	public GameObject linesObject;
	public GameObject menuDialogRequest;
	public MessageDialog messageDialog;
	public TextMesh creditTextMesh, betTextMesh,paidTextMesh, totalBetTextMesh, linesTextMesh,
					freeSpinsTextMesh, freeSpinsWinningsMesh;
	public GameObject GameButtons;
	public AudioClip[] winAudioClips;
	public ExitDialog exitDialogComponent;
	/// <summary>
	/// Names of the collider GameObjects: ProcessHit switches on the hit object's name, so a scene
	/// object whose name matches none of these produces no button action.
	/// </summary>
	public const string B_AUDIO = "audio";
	public const string B_BETMAX = "betmax";
	public const string B_BETONE = "betone";
	public const string BAR_BONUS = "bonus";
	public const string B_LEADER = "leader";
	public const string B_SPIN = "spin";
	public const string B_LINES = "no_lines";
	public const string B_PAYTABLE = "paytable";
	public AudioSource ambienceAudioSource;
	public HUDElements hudElements;

	private string playLink;
	private int reelCount;
	/// <summary>
	/// Symbol names per reel, stored in stop order by onRotationFinished and passed whole to
	/// ResultChecker once every reel has stopped.
	/// </summary>
	private string[][] reelsResult;
	private AudioSource buttonSource, reelSpinSource;
	/// <summary>
	/// Payout still to be counted into the credit display. The score coroutines step it toward
	/// zero, and a value above zero while isRunning is set means a count is in progress.
	/// </summary>
	private float mWinning;

	private float winningsAdded;
	/// <summary>
	/// Set from startGame until the count-up finishes or the mini game closes; the bet, lines, spin
	/// and pay-table buttons ignore taps while it is set.
	/// </summary>
	private bool isRunning;
	private Wheel[] wheels = new Wheel[5];

	private bool minigameShown, showBonusParticles = true;
	/// <summary>
	/// betSum is the bet per line, totalBetSum is betSum times linesCount, and maxBet caps the
	/// per-line bet.
	/// </summary>
	private float betSum = 1, totalBetSum = 1, maxBet = 5;
	private ArrayList symbolSounds = new ArrayList();
	private int linesCount = 1, spinCount;
	/// <summary>
	/// Start value for the count-up coroutines, changed step by step for display while
	/// SlotsPreferences already holds the final total.
	/// </summary>
	private float initialCredits;
	public bool dialogShown;
	SlotsServerRequest request;
	int adCounter = 0;
	minigame.MiniGameObjects miniGameObjComponent;
	float[] miniGameWinnings;
	AudioSource stopSource, winSource, loseSource;
	AppsDialogRequest menuDialogComponent;
	private ShowPayLines showPayLines;
	float initialPayTableXPos, initialButtonsYPosition, initialFreeCreditBarXPosition;
	private static string ENABLE_LOGGING_ANDROID = "enable_logging";
	/// <summary>
	/// Free spins still to be played; ProcessHit ignores all taps while this is above zero.
	/// </summary>
	int noFreeSpins = 0;
	/// <summary>
	/// Total won during the current free-spin run, already including the x3 multiplier.
	/// </summary>
	float amountFreeSpins = 0;
	/// <summary>
	/// Set once the last free spin has started, so the next checkFreeSpin restores the buttons and
	/// shows the run total.
	/// </summary>
	bool closeFreeSpins;
	/// <summary>
	/// Countdown for a mini game deferred during free spins: checkMiniGame sets it to 2, and
	/// checkShowMiniGame shows the game when it reaches 1.
	/// </summary>
	int toShowMiniGame = 0;
	/// <summary>
	/// Wait before the next free spin, set to 1.94 s per winning line (3 lines give 5.82 s); zero
	/// makes freeSpinCoroutine fall back to 0.5 s.
	/// </summary>
	float nextSpinDelay = 0;
	float bottomFreeCoinsLevelElementPos;

	void Awake ()
	{
		updateCamera ();
		// Activating and then deactivating the menu object runs Awake on its scripts once, before
		// the menu is first shown.
		menuDialogRequest.SetActive (true);
		menuDialogRequest.SetActive (false);
		showPayLines = linesObject.GetComponent<ShowPayLines> ();
		menuDialogComponent = menuDialogRequest.GetComponent<AppsDialogRequest> ();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		request = gameObject.GetComponent<SlotsServerRequest> ();
		MySingleton<AndroidAdMobController>.Instance.LoadAds ();
		miniGameObjComponent = miniGameObject.GetComponent<MiniGameObjects> ();
		// Static events: the matching removals in OnDestroy keep a destroyed controller from being
		// called.
		MiniGameObjects.OnWin += HandleOnWin;
		MiniGameObjects.OnCancel += HandleCancelMiniGame;
		isRunning = false;
		creditTextMesh.text = SlotsPreferences.Instance.Credits+ "";
		for (int i = 0; i < reelObjects.Length; i++) {
			wheels [i] = reelObjects [i].GetComponent<Wheel> ();
			wheels [i].RotationFinishedListener = this;
		}
		reelsResult = new string[5][];
		buttonSource = AddAudio (GeneralData.SOUND_BUTTON, false, true, 1f);
		reelSpinSource = AddAudio (GeneralData.SOUND_SPIN, false, true, 1f);
		// Sound 0 means muted; playSound plays only when Sound is 1.
		if (SlotsPreferences.Instance.Sound == 0) {
				hudElements.audioButton.sprite = hudElements.audioOnSprite;
				ambienceAudioSource.Stop ();
		}
		else {
				hudElements.audioButton.sprite = hudElements.audioOffSprite;
				ambienceAudioSource.Play ();
		}
		// Resting positions, remembered so the pay-table and button-bar slide coroutines can
		// return exactly there.
		initialPayTableXPos = paytableObject.transform.position.x;
		initialButtonsYPosition = GameButtons.transform.position.y;
		updateCredits ();
	}

	void OnDestroy ()
	{
		MiniGameObjects.OnWin -= HandleOnWin;
		MiniGameObjects.OnCancel -= HandleCancelMiniGame;
	}

	/// <summary>
	/// Closing without a result clears both gates and lets a pending free spin continue, the same
	/// path as a zero result in HandleOnWin.
	/// </summary>
	void HandleCancelMiniGame ()
	{
		isRunning = false;
		dialogShown = false;
		miniGameObjComponent.CloseMiniGame ();
		checkFreeSpin ();
	}

	/// <summary>
	/// amount[0] is the net result. The credit total changes at once, and a coroutine then animates
	/// the display from initialCredits: up for a gain, or down for a loss with credits floored at
	/// 0.
	/// </summary>
	void HandleOnWin (float[] amount)
	{
		dialogShown = false;
		miniGameWinnings = amount;
		if (amount [0] > 0f) {
			initialCredits = SlotsPreferences.Instance.Credits;
			SlotsPreferences.Instance.Credits += amount [0];
			StartCoroutine ("ScoreMiniGameCoroutine");
		} else if (amount [0] < 0f) {
			initialCredits = SlotsPreferences.Instance.Credits;
			SlotsPreferences.Instance.Credits += amount [0];
			if (SlotsPreferences.Instance.Credits < 0)
				SlotsPreferences.Instance.Credits = 0;
			StartCoroutine ("DecScoreMiniGameCoroutine");
		} else {
			mWinning = 0f;
				updateCredits ();
				miniGameObjComponent.CloseMiniGame ();
				isRunning = false;
				checkFreeSpin ();
		}
	}

	/// <summary>
	/// Multiplies the orthographic size by the camera-rect aspect over the screen aspect. A full
	/// rect (1 by 1) on a 1920x1080 screen multiplies it by 1/1.777, about 0.5625.
	/// </summary>
	void updateCamera()
	{

		
		float targetaspect;
		float windowaspect;
		Rect rect = Camera.main.rect;
		targetaspect = rect.width / Camera.main.rect.height;
		windowaspect = (float)Screen.width / (float)Screen.height;
		Camera.main.orthographicSize *= targetaspect / windowaspect;
	}

	/// <summary>
	/// After a wait, counts the shown credits down in steps sized to last about the 1.358 s lose
	/// sound at 0.01 s per tick. A loss of 500 gives steps of (int)(500 * 0.02 / 1.358) = 7.
	/// </summary>
	IEnumerator DecScoreMiniGameCoroutine ()
	{
		float soundDuration = 1.358f;
		yield return new WaitForSeconds (1.5f);
		checkFreeSpin ();
		if (loseSource == null)
			loseSource = AddAudio (GeneralData.SOUND_LOSE,false,true,1f);
		playSound (loseSource);
		miniGameObjComponent.CloseMiniGame ();
		// mWinning is negative here, and the loop adds steps until it reaches 0; the final
		// updateCredits replaces any rounding overshoot with the stored total.
		mWinning = miniGameWinnings [0];
		int decreaseAmount = (int)(Math.Abs (mWinning) * 0.02f / soundDuration);
		if (decreaseAmount < 1)
			decreaseAmount = 1;
		while (mWinning < 0) {
			mWinning += decreaseAmount;
			initialCredits -= decreaseAmount;
			creditTextMesh.text = initialCredits+"";
			yield return new WaitForSeconds (0.01f);
		} 
		updateCredits ();
		isRunning = false;
	}
	
	IEnumerator ScoreMiniGameCoroutine ()
	{
		yield return new WaitForSeconds (1.5f);
		checkFreeSpin ();
		miniGameObjComponent.CloseMiniGame ();
		playSound (winSource);
		mWinning += miniGameWinnings [0];
		paidTextMesh.text = mWinning+"";
		yield return new WaitForSeconds (0.9f);
		// Aims for about 12.5 ticks, so a win of 250 uses steps of 20, and the displayed credit
		// rises by the same step.
		float noCalls = 12.5f;
		int increaseAmount = (int)(Math.Abs (mWinning) / noCalls);
		if (increaseAmount < 1)
			increaseAmount = 1;
		// The loop stops once at most 0.1 remains; a last step may overshoot, and updateCredits
		// then shows the exact stored total.
		while (mWinning > 0.1f) {
			mWinning -= increaseAmount;
			initialCredits += increaseAmount;
			winningsAdded++;
			creditTextMesh.text = initialCredits+"";
			yield return new WaitForSeconds (0.08f);
		}
		updateCredits ();
		isRunning = false;
	}

	/// <summary>
	/// On first launch switches to a Guest user; sign-in runs only if it was used before.
	/// </summary>
	void Start ()
	{
		if (SlotsPreferences.Instance.PlayerPrefsFirstTime) {
			SlotsPreferences.Instance.switchUser("Guest");
			SlotsPreferences.Instance.User = "Guest";
			SlotsPreferences.Instance.PlayerPrefsFirstTime = false;
		}
		if (SlotsPreferences.Instance.HasLogInGplus) {
			GameManager.Instance.Authenticate ();
		}
		showPayLines.showLineNumbers (linesCount);
		linesTextMesh.text = linesCount+"";	
		winSource = AddAudio (GeneralData.SOUND_WIN, false, true, 1f);

		// Builds one AudioSource per win clip, indexed like the symbol data, or reuses the shared
		// win sound when that symbol has none. WinLinesCoroutine indexes this list with the number
		// taken from a result's name.
		for (int i=0; i< winAudioClips.Count(); i++) {
			if(ResultChecker.Instance.getSymbolResultData(i).hasSound)
			symbolSounds.Add (AddAudio (winAudioClips [i], false, true, 1f));
			else
			symbolSounds.Add (winSource);
		}

		// Bottom edge of the bonus bar plus 0.2 units; freeCoinsTimerCoroutine keeps the scaled
		// bar anchored here so that it grows upward.
		bottomFreeCoinsLevelElementPos = hudElements.bonusLine.transform.position.y - hudElements.bonusLine.sprite.bounds.size.y / 2 + 0.2f;
		StartCoroutine ("freeCoinsTimerCoroutine");
		UnityAdsExample.Instance.PointsCallback = HandleTapPointsEarned;
	}

	/// <summary>
	/// Losing focus saves external data, and regaining focus reads it back.
	/// </summary>
	void OnApplicationFocus (bool resumed)
	{
		if(!resumed)
			SlotsPreferences.Instance.saveExternalData ();
		else 
			SlotsPreferences.Instance.tryReadExternalData ();
	}
		
	/// <summary>
	/// Set as the ads points callback in Start. Adds the points to credits, runs the menu's counter
	/// if the menu is open, and shows a message that closes after 2 seconds.
	/// </summary>
	public void HandleTapPointsEarned(int points)
	{
		if (menuDialogComponent.gameObject.activeInHierarchy)
		menuDialogComponent.StartWinningsCounter (points);
		SlotsPreferences.Instance.Credits += points;
		updateCredits ();
		showMessage ("credits have been added to your account", ""+points, MessageDialog.MessageType.OK);	
		StartCoroutine("closeCreditsMessage");
	}

	public void HandleSpendTapPointsSucceeded(int points)
	{
	}

	void resolveTapJoyPoints(int points)
	{
	}

	/// <summary>
	/// Handles both press and release of the first mouse button. On release it restores sprites
	/// that AddUiElements swapped for pressed states and keeps the last restored object, so
	/// ProcessHit can tell a release over the same button, which the menu and pay table need before
	/// they act.
	/// </summary>
	void Update ()
	{
		if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonUp (0)) {
			bool isDown = Input.GetMouseButtonDown(0);
			Vector3 wp = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
			Vector2 touchPos = new Vector2 (wp.x, wp.y);
			Collider2D hit =  Physics2D.OverlapPoint (touchPos);
			GameObject lastHit = null;
			if(!isDown)
			{
				if(hudElements.lastRenderers.Count > 0 && hudElements.lastSprites.Count > 0)
				{
					
					for(int i = 0;i < hudElements.lastRenderers.Count ; i++)
					{
						((SpriteRenderer)hudElements.lastRenderers[i]).sprite = (Sprite)hudElements.lastSprites[i];
						lastHit = ((SpriteRenderer)hudElements.lastRenderers[i]).gameObject;
					}
					hudElements.lastRenderers.Clear();
					hudElements.lastSprites.Clear();
				}
			}
			if(hit != null)
			{
				ProcessHit(hit,isDown,lastHit == hit.gameObject);
			}
			
		}
		processBackPress();
	}

	/// <summary>
	/// Escape closes in priority order: first the pay table, then the mini game (cancelled) or the
	/// menu, and otherwise opens the exit dialog and counts adCounter.
	/// </summary>
	void processBackPress ()
	{
	if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(paytableObject.activeInHierarchy)
			{
				hidePayTable();
			}
		else if(dialogShown)
			{
				if(miniGameObjComponent.gameObject.activeInHierarchy)
				{
					HandleCancelMiniGame();
				}
				else
				removeHUD();
			}
		else {
				adCounter++;
			exitDialogComponent.gameObject.SetActive(true);	
			dialogShown = true;
			}
		}
	}

	/// <summary>
	/// Any press first clears shown lines and stops the line animation. If a win is still being
	/// counted, it checks for a mini game and then finishes the count at once; the credits are
	/// already stored.
	/// </summary>
	void ProcessHit (Collider2D Collider,bool isDown,bool isSameObjectUp)
	{
		if (dialogShown || noFreeSpins > 0) {
			return;
		}
		if (isDown) {
			showPayLines.clearLines ();
			StopCoroutine ("WinLinesCoroutine");
			if (mWinning > 0f && isRunning) { 
				if (!minigameShown)
					checkShowMiniGame ();
				StopCreditTransfer ();
			} 
			showPayLines.clearLines ();
			
		} 
		switch (Collider.transform.gameObject.name) {
		case BAR_BONUS:
			if (isDown)
				GiveCreditBonus ();
		break;
		case B_BETONE:
			if(!isRunning) { 
				if (isDown) {
					hudElements.AddUiElements(hudElements.betButton,hudElements.betButtonStates);
					// Largest per-line bet the credits allow: 30 credits over 20 lines gives
					// (int)(30 / 20) = 1; with enough credits it is maxBet, 5.
					float maximumNoBets = ((SlotsPreferences.Instance.Credits < maxBet * linesCount) ? (int)(SlotsPreferences.Instance.Credits / linesCount) :  maxBet); 
									// With less than one credit per line the bet becomes 0, and
									// checkRefill opens the menu if credits are exactly 0.
									if( maximumNoBets == 0) {
										checkRefill();
										betSum = 0;
									}
									else {
										// Cycles 1..max and then wraps to 1: at betSum >= max it
										// adds -betSum+1.
										betSum += ((betSum < maximumNoBets) ? 1 : -betSum +1); 
									}
									
									totalBetSum = betSum * linesCount;
									playSound (buttonSource);
					betTextMesh.text = betSum+"";
					totalBetTextMesh.text = totalBetSum+"";
				}
			}
			break;
		case B_BETMAX:
			if(!isRunning) { 
				if (isDown) {
					hudElements.AddUiElements(hudElements.betMaxButton,hudElements.betMaxButtonStates);
									// Sets all 20 lines and the largest affordable bet, then spins
									// at once if that total can be paid.
									linesCount = 20;
									showPayLines.showLineNumbers(linesCount);
									betSum = ((SlotsPreferences.Instance.Credits < maxBet * linesCount) ? (int)(SlotsPreferences.Instance.Credits / linesCount) :  maxBet); 
									totalBetSum = betSum * linesCount;
									checkRefill();
									playSound (buttonSource);
					betTextMesh.text = betSum+"";
					totalBetTextMesh.text = totalBetSum+"";
					linesTextMesh.text = linesCount+"";
									if ( totalBetSum > 0 && (SlotsPreferences.Instance.Credits - totalBetSum) >= 0 && !miniGameObject.activeInHierarchy) {
										playSound (buttonSource);
										paidTextMesh.text = "0";
										if(paytableObject.activeInHierarchy)
										{
											hidePayTable ();
										}
										startGame ();
										// Credits are taken after startGame, which reads only
										// linesCount and the stored spin count, so the shown
										// credit excludes the bet while the reels turn.
										SlotsPreferences.Instance.Credits -= totalBetSum;
										creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
									}
				}
			}
		break;
		case B_SPIN:
			if(!isRunning) { 
				if (isDown) {
					hudElements.AddUiElements(hudElements.spinButton,hudElements.spinButtonStates);
									// A stored bet that no longer fits drops to what the credits
									// allow per line: 50 credits, 20 lines and bet 5 give bet 2
									// and total 40.
									checkRefill();
									if ((SlotsPreferences.Instance.Credits - totalBetSum) < 0) {
										betSum=  (int)(SlotsPreferences.Instance.Credits / linesCount);
										totalBetSum = betSum * linesCount;
										betTextMesh.text = betSum+"";
										totalBetTextMesh.text = totalBetSum+"";
									}
									// A zero bet is raised to 1 when credits cover one per line.
									if( betSum == 0 && SlotsPreferences.Instance.Credits >= linesCount){
										betSum = 1;totalBetSum = betSum * linesCount;
										betTextMesh.text = betSum+"";
										totalBetTextMesh.text = totalBetSum+"";
									}
									// Spins only with a positive total bet and no mini game
									// showing.
									if (totalBetSum > 0  && !miniGameObject.activeInHierarchy ) {
										paidTextMesh.text = "0";
										playSound (buttonSource);
										if(paytableObject.activeInHierarchy)
										{
											hidePayTable ();
										}
										startGame ();
										SlotsPreferences.Instance.Credits -= totalBetSum;
										creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
									}
				}
			}
		break;
		case B_AUDIO:
			if (isDown) {
					toggleSound (Collider);
					playSound (buttonSource);
			}
		break;
		case B_LEADER:
			if(isDown)
			{
				hudElements.AddUiElements(hudElements.menuButton,hudElements.menuButtonStates);
			}
			else if(isSameObjectUp)			{
				playSound (buttonSource);
				showMenuDialog ();
			}
		break;
		case B_PAYTABLE:
			if (!isRunning) {
				if (isDown) {
										if(!paytableObject.activeInHierarchy)
										hudElements.AddUiElements(hudElements.payTableButton,hudElements.payTableButtonStates);
										else
											hudElements.AddUiElements(hudElements.payTableButton,hudElements.backToGameButtonStates);
				}
				else if(isSameObjectUp) {
					playSound(buttonSource);
					if (paytableObject.activeInHierarchy) {
											hidePayTable ();
										} else {
											showPayTable ();
										}

				}
			}
			break;
		case B_LINES:
			if(!isRunning) {
				if(isDown) {
					hudElements.AddUiElements(hudElements.linesButton,hudElements.linesButtonStates);
					playSound(buttonSource);
					// Cycles through 1 to 20: 20 + 1 gives 21 % 21 = 0, which becomes 1. If the
					// total bet from before this press exceeds credits, it resets to 1 line.
					linesCount = ((linesCount + 1) % 21);
					if(totalBetSum <= SlotsPreferences.Instance.Credits) {
						linesCount = linesCount != 0 ? linesCount : 1;
					}
					else {
					linesCount = 1;
					}
					totalBetSum = linesCount * betSum;
					StopCoroutine("hideLines");
					StartCoroutine("hideLines");
					linesTextMesh.text = linesCount+"";
					showPayLines.setLines(linesCount);
					totalBetTextMesh.text = totalBetSum+"";
				}
			}
			break;
		}
	}

	public void setDialogShown(bool shown) {
		dialogShown = shown;
	}
	/// <summary>
	/// Pays only once the recharge period has passed: tier index 0 pays 250, index 1 pays 500 and
	/// so on, and the index wraps at FREE_COINS_TIERS. Returns the amount paid, or 0.
	/// </summary>
	public float GiveCreditBonus ()
	{
		float levelStage = 0;
		if(checkFreeCoinsPeriod(out levelStage))
		{
		playSound (buttonSource);
		int bonusValue = 250 * (SlotsPreferences.Instance.FreeCoinsIndex + 1);
		SlotsPreferences.Instance.FreeCoinsIndex = (short)((SlotsPreferences.Instance.FreeCoinsIndex + 1) % SlotsPreferences.FREE_COINS_TIERS);
		SlotsPreferences.Instance.Credits += bonusValue;
		updateCredits ();
		paidTextMesh.text = bonusValue + "";
		coinParticles.gameObject.SetActive (true);
		coinParticles.maxParticles = bonusValue;
		coinParticles.Play ();

		
		// Stores the current time in milliseconds, the unit checkFreeCoinsPeriod compares against,
		// which restarts the recharge period.
		SlotsPreferences.Instance.LastTime = System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
		showBonusParticles = true;
		return bonusValue;
		}
		return 0f;
	}

	IEnumerator hideLines()
	{
		yield return new WaitForSeconds(2);
		showPayLines.clearLines();
	}

	/// <summary>
	/// Stopping the running slide first keeps a show and a hide from moving the table at the same
	/// time.
	/// </summary>
	private void showPayTable() {
		StopCoroutine("paytableCoroutine");
		hudElements.payTableButton.sprite = hudElements.backToGameButtonStates[0];
			paytableObject.SetActive (true);
		StartCoroutine("paytableCoroutine",1);	
	}
		
	void hidePayTable() {
		StopCoroutine("paytableCoroutine");
		hudElements.payTableButton.sprite = hudElements.payTableButtonStates[0];
			StartCoroutine("paytableCoroutine",-1);
	}

	/// <summary>
	/// Eases the pay table toward x 0 to show it, or toward its start x to hide it, by 10% of the
	/// remaining gap each frame. It snaps once within 0.05 and deactivates the table after hiding;
	/// the hide loop runs only when the resting x is right of its current x.
	/// </summary>
	IEnumerator paytableCoroutine(int direction) {
		if(direction > 0) {
		while(paytableObject.transform.position.x > 0.05f) {
		Vector3 pos = paytableObject.transform.position;
		pos.x = Mathf.Lerp(pos.x,0,0.1f);
		paytableObject.transform.position = pos;
		yield return null;
		}
		paytableObject.transform.position = new Vector3(0,paytableObject.transform.position.y,paytableObject.transform.position.z);
		}
		else {
			while(paytableObject.transform.position.x < initialPayTableXPos - 0.05f) {
		Vector3 pos = paytableObject.transform.position;
		pos.x = Mathf.Lerp(pos.x,initialPayTableXPos,0.1f);
		paytableObject.transform.position = pos;
		yield return null;
		}
		paytableObject.transform.position = new Vector3(initialPayTableXPos,paytableObject.transform.position.y,paytableObject.transform.position.z);
		paytableObject.SetActive(false);
	}
	}

	/// <summary>
	/// Once a second, sets the bonus bar's height to 0.98 of the elapsed share of the recharge
	/// period and moves the bar so its bottom stays fixed. When the period is complete it plays the
	/// completion particles once, until GiveCreditBonus rearms them.
	/// </summary>
	IEnumerator freeCoinsTimerCoroutine() {
		while(true) {
		float levelStage = 0;
		if(checkFreeCoinsPeriod(out levelStage))
		{
				if(showBonusParticles) {
					bonusCompleteParticles.gameObject.SetActive(true);
					bonusCompleteParticles.Play();
					showBonusParticles = false;
				}
		}
		hudElements.bonusLine.gameObject.transform.localScale = new Vector3(hudElements.bonusLine.gameObject.transform.localScale.x,(0.98f * levelStage / SlotsPreferences.Instance.RechargePeriod),hudElements.bonusLine.gameObject.transform.localScale.z);
		hudElements.bonusLine.gameObject.transform.position = new Vector3(hudElements.bonusLine.gameObject.transform.position.x,bottomFreeCoinsLevelElementPos + hudElements.bonusLine.gameObject.transform.localScale.y * hudElements.bonusLine.sprite.bounds.size.y/2,hudElements.bonusLine.gameObject.transform.position.z);

		yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// With direction above 0, shows the button bar and eases it back to its start y. Otherwise it
	/// eases the bar 20 units down and hides it for free spins. Easing factors are 0.06 and 0.04
	/// per frame, and the bar snaps near the target.
	/// </summary>
	IEnumerator uiFreeSpinsCoroutine(int direction) {
		float buttonsOffset = 20f;
		if(direction > 0) {
			GameButtons.SetActive(true);
				while(GameButtons.transform.position.y < initialButtonsYPosition - 0.06f) {
					Vector3 pos = GameButtons.transform.position;
					pos.y = Mathf.Lerp(pos.y,initialButtonsYPosition,0.06f);
					GameButtons.transform.position = pos;

					yield return null;
				}
				GameButtons.transform.position = new Vector3(GameButtons.transform.position.x,initialButtonsYPosition,GameButtons.transform.position.z);
		}
		else {
			while(GameButtons.transform.position.y > (initialButtonsYPosition - buttonsOffset + 0.04f)) {
					Vector3 pos = GameButtons.transform.position;
					pos.y = Mathf.Lerp(pos.y,initialButtonsYPosition - buttonsOffset,0.04f);
					GameButtons.transform.position = pos;

					yield return null;
				}
				GameButtons.transform.position = new Vector3(GameButtons.transform.position.x,initialButtonsYPosition - buttonsOffset,GameButtons.transform.position.z);
				GameButtons.SetActive(false);
		}
	}
	

	void showMenuDialog ()
	{
		menuDialogRequest.SetActive (true);
		dialogShown = true;
	}

	/// <summary>
	/// Flips Sound between 0 and 1; turning sound on during a spin restarts the reel sound so that
	/// it matches the turning reels.
	/// </summary>
	void toggleSound (Collider2D Collider)
	{
			SlotsPreferences.Instance.Sound = (SlotsPreferences.Instance.Sound + 1) % 2;
			if (SlotsPreferences.Instance.Sound == 0) {
			hudElements.audioButton.sprite = hudElements.audioOnSprite;
			if (reelSpinSource.isPlaying) {
					reelSpinSource.Stop ();
				}
			ambienceAudioSource.Stop ();
		}
		else {
				if(isRunning) {
					playReelSpin();
				}
				ambienceAudioSource.Play ();
			hudElements.audioButton.sprite = hudElements.audioOffSprite;
			}

	}

	/// <summary>
	/// Resets the reel-stop count and asks ResultChecker for an outcome keyed by the stored spin
	/// count. Wheel i gets entry i of that result, or -1 when it is null. The stored count wraps to
	/// 0 past MAX_SPINS.
	/// </summary>
	void startGame ()
	{
		spinCount++;
		reelCount = 0;
		isRunning = true;
		playReelSpin ();
		ArrayList winResult;
		ResultChecker.Instance.getWinResult (SlotsPreferences.Instance.SpinCount, linesCount, out winResult);
		
		for (int i=0; i < wheels.Count(); i++) {
			if(winResult != null)
			wheels [i].ResultIndex = (int)winResult[i];
			else
			wheels [i].ResultIndex = -1;	
			
			wheels [i].doSpin ();
		}
		SlotsPreferences.Instance.SpinCount++;
		if(SlotsPreferences.Instance.SpinCount > SlotsPreferences.MAX_SPINS)
			SlotsPreferences.Instance.SpinCount = 0;
	}

	private void playReelSpin() {
		if (reelSpinSource.isPlaying) {
					reelSpinSource.Stop ();
				}
				playSound (reelSpinSource);
	}
	/// <summary>
	/// Each call adds a new AudioSource component to this GameObject.
	/// </summary>
	private AudioSource AddAudio (AudioClip clip, bool loop, bool playAwake, float vol)
	{
		AudioSource newAudio = gameObject.AddComponent<AudioSource> ();
		newAudio.clip = clip;
		newAudio.loop = loop;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;
		return newAudio;
	}
	private AudioSource AddAudio (string clipName, bool loop, bool playAwake, float vol)
	{
		AudioClip clip = Resources.Load<AudioClip> (clipName);
		AudioSource newAudio = gameObject.AddComponent<AudioSource> ();
		newAudio.clip = clip;
		newAudio.loop = loop;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;
		return newAudio;
		
	}

	public void playSound(AudioSource soundSource)
	{
		if(SlotsPreferences.Instance.Sound == 1)
		{
			soundSource.PlayDelayed(0);
		}
	}

	public void removeHUD() {
		menuDialogRequest.SetActive (false);
		dialogShown = false;
	}

	private void loggedIn (bool isLogged)
	{
		updateCredits ();

	}

	public void updateCredits() {
		creditTextMesh.text = SlotsPreferences.Instance.Credits + "";
	}

		/// <summary>
		/// Ends any count-up or line animation and zeroes mWinning. Credits were already stored, so
		/// updateCredits shows the final total.
		/// </summary>
		public void StopCreditTransfer() {
		isRunning = false;
		StopCoroutine ("ScoreCoroutine");
		StopCoroutine ("DecScoreMiniGameCoroutine");
		StopCoroutine ("ScoreMiniGameCoroutine");
		StopCoroutine("WinLinesCoroutine");
		paidTextMesh.text = 0 +"";
		mWinning = 0;
		updateCredits ();
	}

	/// <summary>
	/// At exactly 0 credits, opens the menu and, one frame later, a no-credits message that closes
	/// after 2 seconds.
	/// </summary>
	public void checkRefill() {
		if (SlotsPreferences.Instance.Credits == 0) {
			showMenuDialog();
			StartCoroutine("showCreditsMessage");
		}
	}
	
	IEnumerator showCreditsMessage() {
		yield return null;
		showMessage ("No credits available in game, get more credits.", "No credits!", MessageDialog.MessageType.NO_CREDITS);	
		StartCoroutine("closeCreditsMessage");
	}
	IEnumerator closeCreditsMessage() {
		yield return new WaitForSeconds(2);
		hideMessage();
	}

	/// <summary>
	/// Counts a line win into the shown credits in about five steps of 0.08 s. A win of 40 steps by
	/// 8: the display rises by 8, 16, 24 and 32, and the fifth subtraction reaches 0 and ends the
	/// loop before adding, so updateCredits supplies the final value.
	/// </summary>
	IEnumerator ScoreCoroutine ()
	{
		yield return new WaitForSeconds (0.9f);
		float noCalls = 5;
		int decreaseAmount = (int)(Math.Abs (mWinning) / noCalls);
		if (decreaseAmount < 1)
			decreaseAmount = 1;
		while ((mWinning -= decreaseAmount) > 0.1f) {
			initialCredits += decreaseAmount;
			creditTextMesh.text = initialCredits+"";
			yield return new WaitForSeconds (0.08f);
		}
		updateCredits ();
		mWinning = 0;
		isRunning = false;
		checkShowMiniGame ();
	}

	/// <summary>
	/// Plays mini games 1 to 5 in a shuffled order kept in preferences and reshuffles when that
	/// order is missing or used up, so each game appears once per cycle.
	/// </summary>
	public void showMiniGame() {
			dialogShown = true;
			int nextMiniGame = 0;
			if (SlotsPreferences.Instance.MiniGameOrder == null || SlotsPreferences.Instance.MiniGameOrder.Length <= SlotsPreferences.Instance.NextMiniGamePosition) {
				float[] miniGameOrder = {1,2,3,4,5};
				SlotsPreferences.Instance.NextMiniGamePosition = 0;
				MyUtils.shuffleArray(miniGameOrder);
				SlotsPreferences.Instance.MiniGameOrder = miniGameOrder.Select(x=>(int)x).ToArray();
			}
			nextMiniGame = SlotsPreferences.Instance.MiniGameOrder[SlotsPreferences.Instance.NextMiniGamePosition++];
			miniGameObjComponent.setMiniGame(nextMiniGame);
			miniGameObjComponent.Init ();
			miniGameObjComponent.ShowMiniGame ();
	}

	public void checkShowMiniGame()
	{
		// A mini game deferred during free spins counts down once per call after the run ends, and
		// shows when the counter reaches 1.
		if(!closeFreeSpins && noFreeSpins <= 0) {
		if(toShowMiniGame > 0) {
				if(toShowMiniGame == 1) {
				toShowMiniGame = 0;
				showMiniGame();
				}
				else {
					toShowMiniGame--;
				}
			}
		}
		// When the spin count hits the current interval, NextMiniGame moves up to tier 2, then to
		// tier 3, and stays capped at tier 3; isRunning is set while the game shows.
		if (checkMiniGame ()) {
			minigameShown = true;
			if (SlotsPreferences.Instance.NextMiniGame < SlotsPreferences.MINIGAME_TIER2) {
				SlotsPreferences.Instance.NextMiniGame = SlotsPreferences.MINIGAME_TIER2;
			} else if (SlotsPreferences.Instance.NextMiniGame < SlotsPreferences.MINIGAME_TIER3) {
				SlotsPreferences.Instance.NextMiniGame = SlotsPreferences.MINIGAME_TIER3;
			} else if (SlotsPreferences.Instance.NextMiniGame > SlotsPreferences.MINIGAME_TIER3) {
				SlotsPreferences.Instance.NextMiniGame = SlotsPreferences.MINIGAME_TIER3;
			}
			isRunning = true;
			showMiniGame ();
		} else {
			minigameShown = false;
		}
	}

	/// <summary>
	/// True when the stored spin count is a positive multiple of miniGameTiers[NextMiniGame mod
	/// length]; an interval of 25 fires at 25, 50 and so on. During free spins it sets
	/// toShowMiniGame to 2 and returns false instead.
	/// </summary>
	public bool checkMiniGame()
	{
		int spinCount = SlotsPreferences.Instance.SpinCount;
		if (spinCount > 0 && spinCount % SlotsPreferences.Instance.miniGameTiers [((SlotsPreferences.Instance.NextMiniGame) % SlotsPreferences.Instance.miniGameTiers.Length)] == 0) {
			if(noFreeSpins > 0) {
				toShowMiniGame = 2;
				return false;
			} else {
				return true;
			}
		} else {
			return false;
		}
	}

	public void showMessage(string message, string title,MessageDialog.MessageType type, bool blurBg = true)
	{
		messageDialog.Message = message;
		messageDialog.Title = title;
		messageDialog.Type = type;
		messageDialog.BlurBg = blurBg;
		messageDialog.gameObject.SetActive (true);
	}

	public void hideMessage ()
	{
		if (messageDialog.gameObject.activeInHierarchy) {
			messageDialog.gameObject.SetActive(false);	
		}
	}

	IEnumerator messageCloseCoroutine() {
		yield return new WaitForSeconds(2);
		hideMessage();
	}

	/// <summary>
	/// For each winning line, collects the symbol transforms, the digits of each sprite name as
	/// animation numbers, the animators of animated symbols and the line's sound. It then loops
	/// until stopped by name: it draws each line and plays its sound only on the first pass with no
	/// dialog open. It also sets each animator's number for 1 s, resets it to -1 and clears the
	/// line.
	/// </summary>
	IEnumerator WinLinesCoroutine (ArrayList resultList)
	{
		ArrayList animationsList = new ArrayList ();
		ArrayList symbolsTransforms = new ArrayList ();
		ArrayList symbolNumbers = new ArrayList ();
		ArrayList auxSounds = new ArrayList ();
		for (int i =0; i<resultList.Count; i++) {
			animationsList.Add (new ArrayList ());
			symbolsTransforms.Add (new ArrayList ());
			symbolNumbers.Add (new ArrayList ());
			int soundFileNumber = -1;
			foreach (Vector2 symbol in ((ResultItem)resultList[i]).symbolsPositions) {
				// symbolsPositions holds the reel index in y and the row in x, and getSymbolAt
				// takes twice the row, so row 1 reads slot 2.
				GameObject symbolObject = wheels [((int)(symbol.y))].getSymbolAt ((int)(2 * symbol.x));
				((ArrayList)symbolsTransforms [i]).Add (symbolObject.transform);
				string symbolSpriteName = ((SpriteRenderer)symbolObject.GetComponent<Renderer> ()).sprite.name;
				// Keeps only the digits of the sprite name, so sprite names must contain digits
				// for int.Parse to succeed.
				int symbolNumber = int.Parse (Regex.Replace (symbolSpriteName, "[^\\d]", string.Empty));
				soundFileNumber = int.Parse (Regex.Replace (((ResultItem)resultList [i]).resultData.name, "[^\\d]", string.Empty));
				((ArrayList)symbolNumbers [i]).Add (symbolNumber);
				SymbolResultData symbolResult = ResultChecker.Instance.getSymbolResultData(symbolSpriteName);
				if(symbolResult.hasAnimation)
				{	
				Animator symbolAnimator = symbolObject.GetComponent<Animator> ();
				((ArrayList)animationsList[i]).Add (symbolAnimator);
				}
			}
			// soundFileNumber comes from the result data name and indexes symbolSounds, built in
			// Start in win-clip order.
			if (((ResultItem)resultList [i]).resultData.hasSound) {
				auxSounds.Add (symbolSounds [soundFileNumber]);
			} else {
				auxSounds.Add(winSource);
			}
		}
	
		bool firstShow = true;

		while (true) {
					for (int i=0; i<resultList.Count; i++) {
						
							showPayLines.showLine (((ResultItem)resultList [i]).line, (ArrayList)symbolsTransforms [i],wheels.Length);
							int animNo = 0;
							yield return new WaitForSeconds (0.1f);
							if (firstShow && !dialogShown)
								playSound ((AudioSource)auxSounds [i]);
							foreach (Animator symbolAnimator in ((ArrayList)animationsList[i])) {
								animNo = ((int)((ArrayList)symbolNumbers [i]) [((ArrayList)animationsList [i]).IndexOf (symbolAnimator)]);
								if (!symbolAnimator.enabled) {
									symbolAnimator.enabled = true;
								}
								symbolAnimator.SetInteger ("number", (animNo));

				    		}
				
							yield return new WaitForSeconds (1);
							foreach (Animator symbolAnimator in ((ArrayList)animationsList[i])) {
								symbolAnimator.SetInteger ("number", (-1));
							}
							for (int j = 0; j<((ArrayList)animationsList[i]).Count; j++) {
								

								Animator symbolAnimator = (Animator)(((ArrayList)animationsList [i]) [j]);
								symbolAnimator.SetInteger ("number", -1);

				
									
							}
							showPayLines.clearLines ();

							yield return new WaitForSeconds (0.5f);
						}
					firstShow = false;
				}
	}

	/// <summary>
	/// Waits for the line animations, or 0.5 s, stops any remaining count-up, then starts the next
	/// free spin; startGame takes no bet, so these spins cost no credits.
	/// </summary>
	IEnumerator freeSpinCoroutine() {
		yield return new WaitForSeconds(nextSpinDelay != 0 ? nextSpinDelay: 0.5f);
		StopCreditTransfer ();
		showPayLines.clearLines ();
		startGame();
	}

	IEnumerator closeParticles() {
			yield return new WaitForSeconds(coinParticles.duration);
			coinParticles.gameObject.SetActive(false);
		}

	/// <summary>
	/// Advances a free-spin run. The call after the last free spin has started restores the buttons
	/// and shows the run total; any other call uses one spin and schedules it, marking the last
	/// one.
	/// </summary>
	void checkFreeSpin ()
	{
		if(closeFreeSpins) {
			StartCoroutine ("uiFreeSpinsCoroutine", 1);
			closeFreeSpins = false;
			paidTextMesh.text = amountFreeSpins+"";
		}
		else if (noFreeSpins > 0) {
			noFreeSpins--;
			if(noFreeSpins == 0) {
				closeFreeSpins = true;
			}
			StartCoroutine ("freeSpinCoroutine");
		}
	}

	void updateSpinsText() {
		freeSpinsTextMesh.text = noFreeSpins + (noFreeSpins == 1 ? " Free Spin Left": " Free Spins Left");
		// amountFreeSpins already includes the tripling, so dividing by 3 shows the base amount
		// beside the multiplier.
		freeSpinsWinningsMesh.text = "Win " + (amountFreeSpins/3f)+" x3";
	}

	/// <summary>
	/// ticksDiff is the milliseconds left in the recharge period, floored at 0, and levelStage is
	/// the elapsed part. With a period of 60000 and 15000 ms since LastTime, 45000 remain,
	/// levelStage is 15000 and it returns false.
	/// </summary>
	public bool checkFreeCoinsPeriod(out float levelStage)
	{
		long ticksDiff = SlotsPreferences.Instance.RechargePeriod - ((System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) - SlotsPreferences.Instance.LastTime);
		if (ticksDiff < 0)
			ticksDiff = 0;
		levelStage = SlotsPreferences.Instance.RechargePeriod - ticksDiff;
		if (ticksDiff <= 0)
						return true;
				else
						return false;
	}
	
		#region implemented abstract members of Wheel.OnRotationFinishedListener
		/// <summary>
		/// Runs once per reel stop, in stop order, storing that reel's symbols. The last stop
		/// scores all reels with betSum - 1 and the line count. Three or more free-spin symbols add
		/// 10 spins, resetting the run total if none were left, and hide the buttons. During free
		/// spins the win is tripled.
		/// </summary>
		public void onRotationFinished (ICollection symbolNames)
		{

		 if(stopSource == null)
		  	stopSource = AddAudio(GeneralData.SOUND_REEL_STOP,false,true,1f);
		  	playSound(stopSource);
		
		ArrayList result = new ArrayList ();
		// reelCount is reset to 0 in startGame, so each spin fills reelsResult from index 0.
		reelsResult[reelCount++] = new string[symbolNames.Count];
		int i =0;
		foreach (string sprite in symbolNames) {
			reelsResult[reelCount-1][i++] = sprite;
		}
		// Reset on every reel stop; only the final stop sets a new win and delay.
		mWinning = 0;
		nextSpinDelay = 0;
		if (reelCount == reelObjects.Length) {
			ArrayList linesList = null;
			ArrayList freeSpinsList = null;
						mWinning = ResultChecker.Instance.processResult (linesCount, reelsResult, (betSum - 1), out linesList,out freeSpinsList);
						if (freeSpinsList.Count > 2) {
							if(GameButtons.activeInHierarchy) {
								StartCoroutine("uiFreeSpinsCoroutine",-1);
							}
							if(noFreeSpins == 0) {
								amountFreeSpins = 0;
							}
							noFreeSpins += 10;
							closeFreeSpins = false;
							
						}
						if(noFreeSpins > 0) {
							mWinning *= 3;
						} else {
						paidTextMesh.text = mWinning+"";
						}
						creditTextMesh.text = SlotsPreferences.Instance.Credits+"";
						reelSpinSource.Stop();	
						// A win is stored in credits at once and then counted and animated; with
						// no win the gate clears and the mini game check runs.
						if (mWinning > 0 && linesList != null) {
							nextSpinDelay = linesList.Count * 1.94f;
							coinParticles.gameObject.SetActive (true);
							coinParticles.maxParticles = (int)mWinning;
							coinParticles.Play ();
							StartCoroutine ("WinLinesCoroutine", linesList);
							winningsAdded = 0;
							initialCredits = SlotsPreferences.Instance.Credits;
							SlotsPreferences.Instance.Credits += mWinning;
							if (noFreeSpins > 0)
								amountFreeSpins += mWinning;
							StartCoroutine ("ScoreCoroutine");
						} else {
							isRunning = false;
							checkShowMiniGame ();
						}
						checkFreeSpin ();
			if(noFreeSpins > 0 || closeFreeSpins)
			updateSpinsText();
			
		}
		}
		#endregion
	}
