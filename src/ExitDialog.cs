/*
 * Runs a quit dialog that reads taps on its own buttons and star buttons. It reacts to both press
 * and release. Update finds the object under the pointer through hitTest. On press, AddUiElements
 * shows a button's pressed sprite and stores its normal sprite. On release, the stored sprites are
 * put back before the tapped button acts: quit, cancel, rate, or a star choice. While the dialog
 * is enabled, its fade background is kept active as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ExitDialog : MonoBehaviour {

    public GameObject[] starButtons;

    [SerializeField]
    private FadeEffect fadeBgComponent;
    [SerializeField]
    private GameObject exitGameObject;
    [SerializeField]
    private GameObject starsGameObject;
    [SerializeField]
    private GameObject exitPopUp;
    [SerializeField]
    private GameObject cancelGamebject;
    [SerializeField]
    private GameObject rateGameObject;
    [SerializeField]
    private UiController controller;
    [SerializeField]
    private Sprite[] rateSprite, cancelSprite, exitSprite;

    private Texture2D fadedTexture;
    /// <summary>
    /// Parallel lists. The renderer at index i gets back the sprite at index i on the next release.
    /// </summary>
    public ArrayList lastSprites, lastRenderers;

    // Use this for initialization
    void Awake()
    {
        this.lastSprites = new ArrayList();
        this.lastRenderers = new ArrayList();

        // Once the user has rated, the rate button stays hidden every time the dialog wakes.
        if (SlotsPreferences.Instance.RateApp)
            rateGameObject.SetActive(false);
    }

    void OnEnable()
    {
        // The fade background follows the dialog's own enabled state, so it shows and hides with
        // it.
        fadeBgComponent.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        fadeBgComponent.gameObject.SetActive(false);
    }

    void Update()
    {
        // On mouse down/up state execute the code within if statement
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            // If mouse down state, then we will highlight the image and grow it in size
            bool isMouseDown = Input.GetMouseButtonDown(0);
            // Gets the collider2d from the touched GameObject
            GameObject currentObject;
            Vector3 wp;
            hitTest(new Vector2(Input.mousePosition.x, Input.mousePosition.y), out wp, out currentObject);

            // To set back to normal the last touched GameObject
            if (!isMouseDown && lastRenderers.Count > 0 && lastSprites.Count > 0)
            {
                for (int i = 0; i < lastRenderers.Count; i++)
                {
                    ((SpriteRenderer)lastRenderers[i]).sprite = (Sprite)lastSprites[i];
                }
                lastRenderers.Clear();
                lastSprites.Clear();
            }

            if(currentObject != null)
            {
                // Star buttons at index 3 or higher first open the store page for a fixed package
                // id. Every star then closes the dialog, brings back the exit popup for next time
                // and clears the controller's dialog-shown flag.
                for (int i = 0; i < starButtons.Length; i++)
                {
                    if (starButtons[i] == currentObject)
                    {
                        if (i >= 3)
                        {
                            this.showMarketApp("com.gamma.halloween");
                            gameObject.SetActive(false);
                            controller.setDialogShown(false);
                            starsGameObject.SetActive(false);
                            exitPopUp.SetActive(true);
                            break;
                        }
                        controller.setDialogShown(false);
                        starsGameObject.SetActive(false);
                        exitPopUp.SetActive(true);
                        gameObject.SetActive(false);
                        break;
                    }
                }
                // Close button
                if (currentObject == exitGameObject)
                {
                    // Press only swaps in the pressed sprite, and release quits the application.
                    if (isMouseDown)
                        AddUiElements((SpriteRenderer)exitGameObject.GetComponent<Renderer>(), exitSprite);
                    else
                        Application.Quit();
                }
                // Cancel button
                else if (currentObject == cancelGamebject)
                {
                    if (isMouseDown)
                        AddUiElements((SpriteRenderer)cancelGamebject.GetComponent<Renderer>(), cancelSprite);
                    else
                    {
                        gameObject.SetActive(false);
                        starsGameObject.SetActive(false);
                        exitPopUp.SetActive(true);
                        controller.setDialogShown(false);
                    }
                }
                // Rate button
                else if (currentObject == rateGameObject)
                {
                    if (isMouseDown)
                        AddUiElements((SpriteRenderer)rateGameObject.GetComponent<Renderer>(), rateSprite);
                    else
                    {
                        // Rating is saved to preferences, and the popup is swapped for the stars
                        // panel, so the star buttons become the next step.
                        SlotsPreferences.Instance.RateApp = true;
                        rateGameObject.SetActive(false);
                        exitPopUp.SetActive(false);
                        starsGameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private IEnumerator DisableGameObj()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }

    public void showMarketApp(string appId)
    {
        // Builds a store details URI from appId and hands it to the platform to open.
        Application.OpenURL("market://details?id=" + appId);
    }

    private void hitTest(Vector2 hit, out Vector3 wp, out GameObject touchedObject)
    {
        // Gets the Vector2 from the input that determines the button touch 
        wp = Camera.main.ScreenToWorldPoint(new Vector3(hit.x, hit.y, 0));
        Vector2 touchPos = new Vector2(wp.x, wp.y);
        Collider2D hitCollider = Physics2D.OverlapPoint(touchPos);

        if (hitCollider == null)
            touchedObject = null;
        else
            touchedObject = hitCollider.gameObject;
    }

    /**
	 * Adds the clicked button to the respective lists
	 */
    public void AddUiElements(SpriteRenderer renderer, Sprite[] sprites)
    {
        // Index 1 is the pressed sprite and index 0 is the normal one, so each array needs at
        // least two entries.
        renderer.sprite = sprites[1];
        lastRenderers.Add(renderer);
        lastSprites.Add(sprites[0]);
    }
}
