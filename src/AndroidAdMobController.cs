/*
 * Wraps Google Mobile Ads banner and interstitial handling in one controller, next to a small
 * holder for an Android Java plugin object. LoadAds either shows again a banner that has already
 * reported loading, or tears down both ads and requests new ones. The banner's load callback sets
 * bannerLoaded, which short-circuits later LoadAds calls until clearAllAds resets it. The
 * interstitial reloads itself after each close, and ShowInterstitial limits how often it can
 * appear.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AndroidNativeObjectInt
{
    private AndroidJavaObject plugin;
    private AndroidJavaObject joActivity;
    private AndroidJavaClass classObject;

    /// <summary>
    /// Gets the current Unity activity through UnityPlayer, then constructs the Java class named by
    /// className, passing that activity and handlerObjectName to its constructor; classObject
    /// exposes the same class for static access.
    /// </summary>
    public AndroidNativeObjectInt(string handlerObjectName, string className)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        joActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        classObject = new AndroidJavaClass(className);


        //wrap it to object
        plugin = new AndroidJavaObject(className, joActivity, handlerObjectName);
    }

    public AndroidJavaObject Plugin
    {
        get { return plugin; }
    }

    public AndroidJavaObject JoActivity
    {
        get { return joActivity; }
    }

    public AndroidJavaClass ClassObject
    {
        get { return classObject; }
    }
}



public class AndroidAdMobController : MySingleton<AndroidAdMobController>
{
    private InterstitialAd interstitial;
    /// <summary>
    /// Starts at -61 so the 60-second gap in ShowInterstitial is already met at startup: at
    /// Time.time 0, 0 - (-61) = 61 &gt; 60.
    /// </summary>
    float lastInterstitialAdTime = -61;
    private BannerView bannerView;
    public bool bannerLoaded =false;


    private AndroidAdMobController()
    {

    }


    #region methods

    /// <summary>
    /// Once a banner has loaded, this only shows it again. Otherwise it destroys any banner and
    /// interstitial still loading and requests both anew.
    /// </summary>
    public void LoadAds()
    {

		if(bannerLoaded){
			ShowBanner();
			return;
		}
		
        #region Banner
            // Destroying first keeps only one banner and one interstitial alive; Show is then
            // called right after the request, without waiting for OnAdLoaded.
            clearAllAds();
            RequestBanner();
        RequestInterstitial();
            bannerView.Show();
            #endregion
        }



        public void clearAllAds()
        {
            if (bannerView != null)
            {
                bannerView.Hide();
                bannerView.Destroy();
                bannerView = null;
            }
            if (interstitial != null)
            {
                interstitial.Destroy();
                interstitial = null;
            }
            bannerLoaded = false;
        }

        public void HideBanner()
        {
            if (bannerView != null)
            {
                bannerView.Hide();
            }
        }

        public void ShowBanner()
        {
            if (bannerView != null)
            {
                bannerView.Show();
            }
        }

        private void RequestInterstitial()
        {
            string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

           
            interstitial = new InterstitialAd(adUnitId);

            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")

                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
            interstitial.LoadAd(request);
            // Each close builds a fresh request and loads the same interstitial again, so a later
            // ShowInterstitial can find it loaded.
            interstitial.OnAdClosed += (sender, args) =>
            {
                request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")

                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
                interstitial.LoadAd(request);
            };
        }



        private void RequestBanner()
        {
            string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

           
            bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

            AdRequest request = new AdRequest.Builder()
                .AddTestDevice("TEST_DEVICE_ID_1")

                .AddTestDevice("TEST_DEVICE_ID_2")
                .Build();
            bannerView.LoadAd(request);

            // Only this callback sets bannerLoaded; until it fires, every LoadAds call rebuilds
            // both ads.
            bannerView.OnAdLoaded += (sender, args) =>
                {
                    bannerLoaded = true;
                };
        }

        public void ShowInterstitial()
        {
            // Shows only when an ad is loaded and more than 60 seconds of game time have passed
            // since the last show; e.g. after a show at 100, a call at 150 is skipped and one at
            // 161 goes through.
            if (interstitial != null && interstitial.IsLoaded() && Time.time - lastInterstitialAdTime > 60)

            {
                lastInterstitialAdTime = Time.time;
                interstitial.Show();
            }
        }


        #endregion
    }
