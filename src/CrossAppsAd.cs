/*
 * On Start it fetches a JSON list of promoted apps and compares it with the app ids already stored
 * in PlayerPrefs under jsonData. GetShownApp picks the first online app that is neither stored
 * nor, on Android, installed. WaitForTexture then downloads that app's picture, shows it with its
 * buttons and records the app id as seen. A failed request, a failed download, no eligible app,
 * the Escape key, the cancel button, or 3.3 seconds without a picture each lead to StartGame and
 * level 1; the OK and image buttons first open the app's market page.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine.UI;

internal class Point
{
    public Vector3 p;
    public Point next;
}

public class CrossAppsAd : MonoBehaviour {

    /// <summary>
    /// The Java class name is given to the native bridge, which is created on Android only.
    /// </summary>
    private const string CLASS_NAME = "com.androidnative.gms.googleplus.GoogleSocialApi";
    private string imgUrl;
    private string appid;
    /// <summary>
    /// Stored value: a JSON array of objects holding an appid field, one for each ad picture that
    /// has been shown.
    /// </summary>
    private const string PREFS_JSON_KEY = "jsonData";
    /// <summary>
    /// Null when nothing was stored; WaitForTexture then writes a new one-element array instead of
    /// appending to it.
    /// </summary>
    private List<JSONObject> localJsonArray;
    private AndroidNativeObjectInt androidNative;
    /// <summary>
    /// Becomes true only once the picture is on screen; the timeout and Update both check it.
    /// </summary>
    private bool hasTexture = false;

    [SerializeField]
    private UIElements uiElements;
    [SerializeField]
    private string url = "http://ads.example/newad/adslots.php";

    private float imageScale = 0f;
    // Use this for initialization
    void Start () {        
        //this will handle requesting response        
        
        GET(url);

        if(Application.platform == RuntimePlatform.Android){
            androidNative = new AndroidNativeObjectInt(string.Empty, CLASS_NAME);                       
        }
        
    }

    public WWW GET(string url){             
        // The timeout is started as a coroutine alongside the request: after 3.3 seconds without a
        // picture it leaves for level 1.
        StartCoroutine("requestTimeout");
        WWW www = new WWW(url);        
        StartCoroutine(WaitForRequest(www));
        return www;
    }
    
    //POST i dont used it
    public WWW POST(string url, Dictionary<string,string> post){
        WWWForm form = new WWWForm();        
        foreach(KeyValuePair<string,string> post_arg in post) {
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);        
        StartCoroutine(WaitForRequest(www));
        return www;
    }
    
    private IEnumerator WaitForRequest(WWW www){        
        // Yielding the WWW suspends the coroutine until the download finishes, whether it succeeds
        // or fails.
        yield return www;
        imgUrl = null;
        appid = null;
        // check for errors
        if (www.error == null){
            string jsonData = www.text;            
            JSONObject array = new JSONObject(jsonData);

            List<JSONObject> jsonArray = array.list; 
            Dictionary<string, string> shownApp = jsonArray.Count > 0 ? jsonArray[0].ToDictionary() : null;
            Dictionary<string, string> lastUnseenJson;
            // GetShownApp parses the reply text again on its own and fills lastUnseenJson with the
            // chosen app's fields, or leaves it null.
            GetShownApp(jsonData, out lastUnseenJson);
            
            if (lastUnseenJson != null)
            {
                // Regex.Unescape turns escaped sequences such as \/ back into plain characters
                // before the address is used.
                imgUrl = Regex.Unescape(lastUnseenJson["imgurl"]);
                appid = lastUnseenJson["appid"];
                WWW _www = new WWW(imgUrl);        
                StartCoroutine(WaitForTexture(_www));
            }
            else
            {
                StartGame();
            }
        }
        else{
            StartGame();
        }
    }

    private bool isPackageExisted(string package)
    {
        // Off Android this is false at once, and the && stops androidNative, which is only created
        // on Android, from being touched.
        return (Application.platform == RuntimePlatform.Android) && androidNative.Plugin.Call<bool>("isPackageExisted", package); 
    }

    /// <summary>
    /// 
    ///  Gets unseen ads from ad server reply
    /// </summary>
    /// <param name="serverJson">Ad server json reply</param>
    /// <param name="lastUnseenJson">unput = jsonData, output = unseen ads </param>
    public void GetShownApp(string serverJson, out Dictionary<string,string> lastUnseenJson)
    {
        lastUnseenJson = null;
        List<JSONObject> onlineJsonArray = new JSONObject(serverJson).list;

        // A null default, and an empty string on the next line, both count as nothing stored.
        string jsonData = PlayerPrefs.GetString(PREFS_JSON_KEY, null);

        if (jsonData != null && jsonData != string.Empty)
        {
            //local data is not null, check which ads we already have seen we first have locally and ads we haven't seen yet
            // then save it in lastUnseenJson
            localJsonArray =new JSONObject(jsonData).list;
            // An online app is new unless its appid matches a stored one or is installed; for
            // example, stored [A] and online [A, B] gives B.
            for (int i = 0; i < onlineJsonArray.Count; i++)
            {
                var onlineJsonDic = onlineJsonArray[i].ToDictionary();
                bool isNewApp = true;
                for (int j = 0; j < localJsonArray.Count; j++)
                {
                    var localJsonDic = localJsonArray[j].ToDictionary();
                    if ((lastUnseenJson == null && onlineJsonDic["appid"].Equals(localJsonDic["appid"])) 
                        || isPackageExisted(onlineJsonDic["appid"]))
                    {
                        isNewApp = false;
                    }
                }

                // means locally there no even interstials 
                if (localJsonArray.Count == 0)
                {
                    if (!isPackageExisted(onlineJsonDic["appid"]))
                    {
                        lastUnseenJson = onlineJsonDic;
                        break;
                    }
                }
                else
                {
                    if (isNewApp)
                    {
                        lastUnseenJson = onlineJsonDic;
                        break;
                    }
                }
            }
            

            //check that all of our ads are still avalible on server, otherwise delete them locally
            List<JSONObject> updatedLocalJsonArray = new List<JSONObject>();
            // Stored ids that are no longer online are dropped; for example, stored [A, C] and
            // online [A, B] keeps [A].
            for (int k = 0 ; k < localJsonArray.Count; k++)
            {
                JSONObject localJson = localJsonArray[k];
                var currentObjDic = localJsonArray[k].ToDictionary();
                if (onlineJsonArray.Find(x=>x.ToDictionary()["appid"].Equals(currentObjDic["appid"])))
                {
                    updatedLocalJsonArray.Add(localJson);
                }                
            }
            // PlayerPrefs is rewritten only when some stored id was dropped.
            if (updatedLocalJsonArray.Count != localJsonArray.Count)
            {
                localJsonArray = updatedLocalJsonArray;
                PlayerPrefs.SetString(PREFS_JSON_KEY, new JSONObject(localJsonArray.ToArray()).ToString());
                PlayerPrefs.Save();
            }
            
        }
        else
        {   // local data is null we have to show first ad
            localJsonArray = null;
            for (int i = 0; i < onlineJsonArray.Count; i++)
            {                
                var onlineJsonDic = onlineJsonArray[i].ToDictionary();
                if (!isPackageExisted(onlineJsonDic["appid"]))
                {
                    lastUnseenJson = onlineJsonDic;
                    break;
                }
            }
        }
                

    }

    private IEnumerator requestTimeout()
    {        
        yield return new WaitForSeconds(3.3f);
        if (!hasTexture)
        {            
            CloseAdd();
        }
    }

    void Update()
    {
        if (hasTexture)
        {            
            // The picture is fitted inside the screen less 10 pixels on each axis, using the
            // smaller scale: on 800 by 600 with bounds of 100 by 50, 790 / 100 = 7.9 beats 590 /
            // 50 = 11.8, which gives 790 by 395.
            var width = Screen.width - 10;
            var horizontalScale = width / uiElements.adImage.sprite.bounds.size.x;

            var height = Screen.height - 10;
            var verticalScale = height / uiElements.adImage.sprite.bounds.size.y;
            var imageScale = horizontalScale < verticalScale ? horizontalScale : verticalScale;

            if (this.imageScale != imageScale)
            {
                uiElements.adImage.rectTransform.sizeDelta = new Vector2(imageScale * uiElements.adImage.sprite.bounds.size.x, imageScale * uiElements.adImage.sprite.bounds.size.y);
            }
        }
        // Escape (the device's back key) leaves the ad at any time.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
           CloseAdd();
        }
        
    }

    //Handles the ad texture loading
    private IEnumerator WaitForTexture(WWW www){
        yield return www;        
        if (www.error == null){            
            if (www.texture != null)
            {      
                // At 1.42 pixels per unit the sprite's bounds are the texture's pixel size divided
                // by 1.42, which Update then scales to the screen.
                uiElements.adImage.sprite = Sprite.Create(www.texture, new Rect(0f,0f,www.texture.width,www.texture.height), new Vector2(0.5f,0.5f), 1.42f);
                hasTexture = true;
                JSONObject newJSON = new JSONObject();
                newJSON.AddField ("appid", appid);
                uiElements.okBotton.gameObject.SetActive(true);
                uiElements.cancelBotton.gameObject.SetActive(true);
                uiElements.buttonImage.gameObject.SetActive(true);
                // OK and the image both open the market page for the same appid.
                uiElements.okBotton.onClick.AddListener(() => ShowMarket(appid));
                uiElements.cancelBotton.onClick.AddListener(CloseAdd);
                uiElements.buttonImage.onClick.AddListener(() => ShowMarket(appid));
                // The id is appended to the list loaded from PlayerPrefs, or saved as a fresh
                // one-element array when none was stored.
                if (localJsonArray != null)
                {
                    localJsonArray.Add(newJSON);
                    PlayerPrefs.SetString(PREFS_JSON_KEY, new JSONObject(localJsonArray.ToArray()).ToString());
                    PlayerPrefs.Save();
                }
                else
                {
                    JSONObject[] array = {newJSON}; 
                    PlayerPrefs.SetString(PREFS_JSON_KEY, new JSONObject(array).ToString());
                    PlayerPrefs.Save();
                }
            }
            else
            {
                StartGame();
            }
        }
        else
        {
            StartGame();
        }
    }

    public void StartGame(){
        // Level 1 is the slot game.
        Application.LoadLevel(1);
    }

    public void ShowMarket(string appid){
        Application.OpenURL("market://details?id=" + appid);
        StartGame();
    }

    /// <summary>
    /// Cancel, Escape and the timeout all end up here, so each of them goes straight to level 1.
    /// </summary>
    public void CloseAdd(){        
        StartGame();
    }
    
    
}

/// <summary>
/// Serializable so that a scene can fill it as one field; Scenes sets it through reflection.
/// </summary>
[System.Serializable]
public class UIElements
{
    public Button okBotton;
    public Button cancelBotton;
    public Image adImage;
    public Button buttonImage;
}
