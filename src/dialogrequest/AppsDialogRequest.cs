/*
 * Loads a list of apps from a server and lays their icons out in pages of eight that the user
 * moves through with arrow buttons. It also handles taps on the HUD's bonus, leaderboard and
 * more-credits buttons, and shows a credits count-up and a bonus countdown. Awake subscribes to
 * the request events and sends the request. onAppsResponse then builds one container per page and
 * fills appsList. Each icon texture comes either from the cache at once or later from the network,
 * and textureResponseAction places it by index. iconSetsList and appsList must be filled before
 * any texture arrives, because textureResponseAction indexes both. currentIconSet is shared by the
 * arrows, the texture step and OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SimpleJSON;
using System.Globalization;
using playgames;

namespace dialogrequest{

    public class AppsDialogRequest : MonoBehaviour {

        [SerializeField]
        private MessageDialog messageDialog;
        [SerializeField]
        private HUDElements hudElements;
        [SerializeField]
        private IconScroller iconScroller;
        [SerializeField]
        private SlotsServerRequest request;
        [SerializeField]
        private GameObject iconObject;
        [SerializeField]
        private UiController uiController;
        [SerializeField]
        private GameObject iconContainer;

        /**
		 * Number of icons shown in one icon set
		 */
        private const int NUM_OF_ICONS_PER_LINE = 8;

        /**
		 * The list of applications slots galore
		 */
        private List<KeyValuePair<string, string>> appsList = null;
        /**
		 * Icons List in the scene
		 */
        private Dictionary<int, GameObject> iconObjects;
        /**
		 * Current visible set of icons
		 */
        private short currentIconSet;
        /**
		 * IconSets GameObject container List
		 */
        private ArrayList iconSetsList;

        /**
		 * Keeps track of the icon sets
		 */
        private short listCount;

        /// <summary>
        /// Textures are stored under their image URL. onAppsResponse reads from it, and
        /// textureResponseAction writes network-fetched images into it.
        /// </summary>
        private TextureCache cache;

        /**
		 * The remaining winnings still to be added to the displayed credits
		 */
        private float mWinning;

        /**
		 * The number of credits recieved after winning coroutine
		 */
        private float initialCredits;

        /**
		 * The flag states if theres a connectivity error
		 */
        private bool hasError;

        /// <summary>
        /// The setter shows the left arrow only above page 0 and the right arrow only while a later
        /// page exists. For example, with 3 pages a value of 2 shows left and hides right. Update
        /// and textureResponseAction write the backing field directly, so this arrow logic runs
        /// only when the property is assigned.
        /// </summary>
        public short CurrentIconSet
        {
            get { return currentIconSet; }
            set
            {
                currentIconSet = value;
                if (currentIconSet <= 0)
                    hudElements.leftArrow.gameObject.SetActive(false);
                else
                    hudElements.leftArrow.gameObject.SetActive(true);
                if (currentIconSet < iconSetsList.Count - 1)
                    hudElements.rightArrow.gameObject.SetActive(true);
                else
                    hudElements.rightArrow.gameObject.SetActive(false);
            }
        }

        // Use this for initialization
        void Awake() {
            iconObjects = new Dictionary<int, GameObject>();

            // Handlers are attached before the request is sent, so that a quick response still
            // reaches them.
            request.OnServerTextureResponse += textureResponseAction;
            request.OnComplexServerResponse += onAppsResponse;
            request.OnServerError += OnServerError;

            cache = new TextureCache();
            iconSetsList = new ArrayList();

            // Sends the app-list request with no parameters, and the reply arrives in
            // onAppsResponse.
            request.sendAllAppsRequest(new Dictionary<string, string>());
        }

        /**
		 * In case of connectivity error show No internet dialog
		 */
        private void OnServerError(string message)
        {
            // The error is remembered so that OnEnable can show the no-connection message and
            // retry later. The message is shown right away only if the dialog is visible.
            hasError = true;
            if (gameObject.activeInHierarchy)
                uiController.showMessage(string.Empty, string.Empty, MessageDialog.MessageType.FALSE, false);
        }

        void OnEnable()
        {
            // On each re-enable, the current page's entry animation is replayed, but only once
            // pages exist.
            if (iconSetsList.Count > 0)
            {
                GameObject iconObject = (GameObject)iconSetsList[currentIconSet];
                Animator anim = iconObject.GetComponent<Animator>();
                anim.SetTrigger("inRight");
            }
            // Snapshot used as the starting value that ScoreCoroutine counts up from.
            this.initialCredits = SlotsPreferences.Instance.Credits;
            UpdateCreditText();
            if (hasError)
            {
                uiController.showMessage(string.Empty, string.Empty, MessageDialog.MessageType.FALSE, false);
                // Retries the app-list request while the last attempt has failed.
                request.sendAllAppsRequest(new Dictionary<string, string>());
            }
            // Started by name on every enable, since Unity stops an object's coroutines when it is
            // deactivated.
            StartCoroutine("freeCoinsTimerCoroutine");
        }

        void OnDisable()
        {
            // Hides the no-connection message that OnEnable or OnServerError may have shown.
            if (hasError)
                uiController.hideMessage();
        }

        public void UpdateCreditText()
        {
            // Invariant culture with "#,0.#" gives, for example, 1234567.5 as "1,234,567.5" and
            // 1000 as "1,000".
            hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", SlotsPreferences.Instance.Credits);
        }

        IEnumerator ScoreCoroutine()
        {
            yield return new WaitForSeconds(.9f);
            float noCalls = 5.0f;
            // Splits the winnings into about five steps, with at least 1 per step. For 100 the
            // step is 20: the remainder goes 80, 60, 40, 20, so four ticks add 80, then reaching 0
            // ends the loop. For 3 the step is 1, giving two ticks.
            int decreaseAmount = (int)(Math.Abs(mWinning) / noCalls);
            if (decreaseAmount < 1)
            {
                decreaseAmount = 1;
            }
            while ((mWinning -= decreaseAmount) > 0.1f)
            {
                initialCredits += decreaseAmount;
                hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", initialCredits);
                yield return new WaitForSeconds(0.08f);
            }
            // The shown value snaps to the stored credits, so the count-up only animates the
            // display and any remainder or rounding is dropped.
            hudElements.creditsText.text = string.Format(CultureInfo.InvariantCulture, "{0:#,0.#}", SlotsPreferences.Instance.Credits);
            initialCredits = SlotsPreferences.Instance.Credits;
        }

        public void StartWinningsCounter(float amount)
        {
            // Starts counting from the stored credits, and an amount of zero or less starts no
            // count-up.
            this.initialCredits = SlotsPreferences.Instance.Credits;
            mWinning = amount;
            if (mWinning > 0)
            {
                StartCoroutine("ScoreCoroutine");
            }
        }

        /**
		 * Gets the Vector2 from the input that determines the GameObject touch 
		 */
        void Update () {
            // On mouse down/up state execute the code within if statement
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {
                // If mouse down state, then we will highlight the image and grow it in size
                bool isMouseDown = Input.GetMouseButtonDown(0);
                // Gets the collider2d from the touched GameObject
                Vector3 wp = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                // The pointer is mapped to world space and tested against 2D colliders, in the
                // same way as the other dialogs.
                Vector2 touchPos = new Vector2(wp.x, wp.y);
                Collider2D hit = Physics2D.OverlapPoint(touchPos);

                // Records which element had been pressed. Arrows and icons act on release only
                // when that is the same object now under the pointer.
                GameObject currentGameObject = null;
                // To set back to normal the last touched GameObject
                if (!isMouseDown && hudElements.lastRenderers.Count > 0 && hudElements.lastSprites.Count > 0)
                {
                    // Puts back the normal sprites. currentGameObject ends as the last restored
                    // button, which the arrow branches compare with the release target.
                    for(int i = 0;i < hudElements.lastRenderers.Count;i++)
                    {
                        ((SpriteRenderer)hudElements.lastRenderers[i]).sprite = (Sprite)hudElements.lastSprites[i];
                        currentGameObject = ((SpriteRenderer)hudElements.lastRenderers[i]).gameObject;
                    }
                    hudElements.lastRenderers.Clear();
                    hudElements.lastSprites.Clear();
                }
                else if (!isMouseDown && hudElements.gameObjects.Count > 0)
                {
                    // Pressed icons are shrunk to 4.5 and put back to 5 here. currentGameObject is
                    // set only when the release lands on that same icon.
                    foreach(GameObject gObject in hudElements.gameObjects)
                    {
                        // set the scale back
                        gObject.transform.localScale = new Vector3(5, 5, 1);
                        // Check if we touched the GameObject that needs to be left untouched to finish the coroutine
                        if (hit != null && gObject == hit.gameObject)
                            currentGameObject = hit.gameObject;
                    }
                    hudElements.gameObjects.Clear();
                }
                if (hit != null)
                {
                    if (hit.gameObject == hudElements.collectBonus.gameObject)
                    {
                        // Mouse down
                        if (isMouseDown)
                            hudElements.AddUiElements(hudElements.collectBonus, hudElements.collectBonusStates);
                        // Get the credits and start the coroutine
                        else
                        {
                            // Only a positive bonus starts the count-up. It counts from
                            // initialCredits as last set by OnEnable or by the end of the previous
                            // count-up.
                            mWinning = uiController.GiveCreditBonus();
                            // If there exists bonus to give
                            if (mWinning > 0)
                            {                                
                                StartCoroutine("ScoreCoroutine");
                            }
                        }
                    }
                    else if (hit.gameObject == hudElements.leaderBoardButton.gameObject) {

                        if (isMouseDown)
                            hudElements.AddUiElements(hudElements.leaderBoardButton, hudElements.leaderBoardStates);
                        else
                        {
                            if (!GameManager.Instance.Authenticated)
                            {
                                // When not signed in, the leaderboard is queued to show on the
                                // success event before authentication starts. The sign-in attempt
                                // is also recorded in preferences.
                                GameManager.Instance.AuthenticationSuccessEvent += GameManager.Instance.PostAndShowLeaderboard;
                                GameManager.Instance.Authenticate();
                                SlotsPreferences.Instance.HasLogInGplus = true;
                            }
                            else
                                GameManager.Instance.PostAndShowLeaderboard();
                        }
                    }
                    else if (hit.gameObject == hudElements.moreCreditsButton.gameObject)
                    {
                        if (isMouseDown)
                            hudElements.AddUiElements(hudElements.moreCreditsButton, hudElements.moreCredtisStates);
                        else
                            UnityAdsExample.Instance.ShowRewardedAd();
                    }
                    // Scroll the GameObjects at GameObject
                    else if (hit.gameObject == hudElements.leftArrow.gameObject && !iconScroller.IsScrolling)
                    {
                        if (isMouseDown)
                            hudElements.AddUiElements(hudElements.leftArrow, hudElements.leftArrowStates);
                        else if(currentGameObject == hit.gameObject && currentIconSet > 0)
                        {
                            // The forward icons
                            GameObject forwardObject = (GameObject)iconSetsList[currentIconSet];
                            Animator forwardAnim = forwardObject.GetComponent<Animator>();
                            // The current page slides out to the right while the earlier page is
                            // activated and slides in from the left. The scroller's selected index
                            // is then kept equal to the new page.
                            forwardAnim.SetTrigger("outRight");
                            // The backwards icons
                            GameObject backwardObject = (GameObject)iconSetsList[currentIconSet - 1];
                            backwardObject.SetActive(true);
                            Animator backAnim = backwardObject.GetComponent<Animator>();

                            currentIconSet--;
                            backAnim.SetTrigger("inLeft");

                            iconScroller.LastSelectedObjectIndex = currentIconSet;
                        }
                    }
                    else if (hit.gameObject == hudElements.rightArrow.gameObject && !iconScroller.IsScrolling)
                    {
                        if (isMouseDown)
                            hudElements.AddUiElements(hudElements.rightArrow, hudElements.rightArrowStates);
                        else if (currentGameObject == hit.gameObject && currentIconSet < iconSetsList.Count - 1)
                        {                            
                            GameObject forwardObject = (GameObject)iconSetsList[currentIconSet];
                            Animator forwardAnim = forwardObject.GetComponent<Animator>();
                            forwardAnim.SetTrigger("outLeft");

                            GameObject backwardObject = (GameObject)iconSetsList[currentIconSet+1];
                            backwardObject.SetActive(true);
                            Animator backAnim = backwardObject.GetComponent<Animator>();
                            backAnim.SetTrigger("inRight");

                            currentIconSet++;
                            iconScroller.LastSelectedObjectIndex = currentIconSet;
                        }
                    }
                    // Start the scaling and the coroutine to get the download data
                    else if (hit.gameObject.name == "Icon" && !iconScroller.IsScrolling)
                    {
                        if (isMouseDown)
                        {
                            hit.gameObject.transform.localScale = new Vector3(4.5f, 4.5f, 1);
                            hudElements.AddGameObject(hit.gameObject);
                        }
                        else if (currentGameObject == hit.gameObject)
                        {
                            IconExtras icon = hit.gameObject.GetComponent<IconExtras>();
                            // Every icon opens its app through IconExtras except the one with the
                            // fixed package id, which instead closes this dialog and clears the
                            // controller's dialog flag.
                            if (icon.Package != "com.gamma.halloween")
                                icon.showApp();
                            else
                            {
                                uiController.dialogShown = false;
                                gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        /**
		 * The coroutine that updates the free coins remaining time
		 */
        IEnumerator freeCoinsTimerCoroutine()
        {
            while (true)
            {
                // Remaining milliseconds equal RechargePeriod minus the time since LastTime. Now
                // is counted on the DateTime tick scale, and values below zero are clamped to 0.
                // For example, a 600000 ms period with 125500 elapsed leaves 474500 ms, which is
                // shown as "BONUS 07:54". Anything above 59 minutes wraps because of % 60.
                long rechargeTime = SlotsPreferences.Instance.RechargePeriod - ((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) - SlotsPreferences.Instance.LastTime);
                if (rechargeTime < 0) rechargeTime = 0;
                int seconds = (int)(rechargeTime / 1000) % 60;
                int minutes = (int)((rechargeTime / (1000 * 60)) % 60);    
                if (rechargeTime == 0)
                {
                    hudElements.bonusText.text = "BONUS READY";
                }
                else
                {
                    hudElements.bonusText.text = "BONUS " + (minutes >= 10 ? minutes + "" : "0" + minutes) + ":" + (seconds >= 10 ? seconds + "" : "0" + seconds);
                }
                yield return new WaitForSeconds(1);
            }
        }

        /**
		 * Textures Response of http request for each image
		 */
        private void textureResponseAction(Texture2D texture, int index, bool writeToDisk)
        {
            // index / 8 picks the page and index % 8 picks the slot, so icon 13 goes to page 1,
            // slot 5.
            GameObject iconObject = (GameObject)iconSetsList[index / NUM_OF_ICONS_PER_LINE];

            // Only first-page textures are counted. The first page is shown, and the scroller
            // marked ready, when the count reaches 8 or reaches appsList.Count - 1, whichever
            // comes first. The counter then starts again from 0.
            if (index / NUM_OF_ICONS_PER_LINE == 0)
                listCount++;
            // If complete sheet or sheet containing last icon
            if (listCount >= NUM_OF_ICONS_PER_LINE || listCount >= appsList.Count - 1)
            {
                iconObject.SetActive(true);
                Animator iconSetAnimator = iconObject.GetComponent<Animator>();
                iconSetAnimator.SetTrigger("inRight");

                iconScroller.Initialized = true;
                currentIconSet = 0;
                listCount = 0;
            }
            GameObject icon = iconObject.transform.GetChild(index % NUM_OF_ICONS_PER_LINE).gameObject;
            // This name is how Update tells icons apart from other colliders.
            icon.name = "Icon";

            // We add a package name as a script to this gameObject
            IconExtras iconExtra = icon.AddComponent<IconExtras>();
            // The package comes from appsList at the same index. This works because onAppsResponse
            // adds each app before its texture is requested or delivered.
            iconExtra.Package = appsList[index].Key;

            SpriteRenderer icon_renderer = (SpriteRenderer)icon.GetComponent<Renderer>();
            // The sprite covers the whole texture, with its pivot centred and 100 pixels per world
            // unit.
            icon_renderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100.0f);
            icon.SetActive(true);
            // Only network-fetched textures are written to the cache, and cached ones pass false
            // so they are not written again.
            if (writeToDisk)
                cache.saveExternalData(appsList[index].Value, texture.EncodeToPNG());

        }

        /**
		 * Overrides the texture response to set a default writeToDisk to True
		 */
        private void textureResponseAction(Texture2D texture, int index)
        {
            // Calls from this overload always write the texture to the cache.
            textureResponseAction(texture, index, true);
        }

        private void onAppsResponse(System.Collections.ICollection result)
        {
            // remove the No internet connection popup
            // if the resquest was a success the connection exists
            hasError = false;
            uiController.hideMessage();
            // remove the subscription from the event
            request.OnComplexServerResponse -= onAppsResponse;

            // The result must really be a List<JSONObject>, or this cast throws.
            List<JSONObject> appJsonList = (List<JSONObject>)result;

            // Calculate the number of IconSets required
            if (appJsonList.Count % NUM_OF_ICONS_PER_LINE == 0)
                iconScroller.levelObjects = new GameObject[appJsonList.Count / NUM_OF_ICONS_PER_LINE];
            else
                iconScroller.levelObjects = new GameObject[appJsonList.Count / NUM_OF_ICONS_PER_LINE + 1];
            int levCounter = 0;
            // Create the IconSet GameObjects
            for (int i = 0; i < appJsonList.Count; i += NUM_OF_ICONS_PER_LINE)
            {
                if (i % NUM_OF_ICONS_PER_LINE == 0)
                {
                    GameObject iconSet = (GameObject)Instantiate(iconContainer, new Vector3(82, 0, transform.position.z - 0.1f), Quaternion.identity);
                    iconSet.SetActive(true);
                    iconScroller.levelObjects[levCounter++] = iconSet;
                    iconSet.transform.parent = transform;
                    this.iconSetsList.Add(iconSet);
                }
            }

            this.appsList = new List<KeyValuePair<string, string>>();

            for (int i = 0; i < appJsonList.Count; i++)
            {
                Dictionary<string, string> app = appJsonList[i].ToDictionary();
                string appId = string.Empty, imageUrl = string.Empty;
                // A missing key leaves its value null. The pair is still added, so index i stays
                // aligned with the icon slot and the texture callbacks.
                app.TryGetValue("appid", out appId);
                app.TryGetValue("imgurl", out imageUrl);
                KeyValuePair<string, string> kvPair = new KeyValuePair<string, string>(appId, imageUrl);

                // Add the current App to appsList                
                appsList.Add(kvPair);

                // try to get this texture from the cached memory
                Texture2D texture = cache.GetFromCache(imageUrl);

                // A cache hit is placed at once, with no disk write. A miss is fetched with index
                // i, so the response can be mapped back to its slot.
                if (texture != null) {
                    textureResponseAction(texture, i, false);
                }
                else
                    request.fetchTexture(kvPair.Value, i);
            }

            // If more than one icon set display the arrow indicator
            if (appsList.Count > NUM_OF_ICONS_PER_LINE)
                hudElements.rightArrow.gameObject.SetActive(true);
        }
    }
}
