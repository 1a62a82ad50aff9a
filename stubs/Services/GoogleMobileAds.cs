// Stand-in for the AdMob ad service (GoogleMobileAds.Api): ads load at once, showing one writes a
// line to the log, and an interstitial is closed right after it is shown.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        /// <summary>Loads at once; OnAdLoaded is raised on the next frame, after the caller could
        /// subscribe.</summary>
        public void LoadAd(AdRequest request)
        {
            Player.nextFrame.Add(() => { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
        }

        public void Show() { Debug.Log("AdMob banner shown: " + adUnitId); }
        public void Hide() { Debug.Log("AdMob banner hidden: " + adUnitId); }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob interstitial shown: " + adUnitId);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }
}
