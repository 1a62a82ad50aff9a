/*
 * Shows a rewarded video ad through the Unity Ads API when one is ready. On a finished view it
 * passes 100 to the PointsCallback subscriber, and the class is reached through its MySingleton
 * Instance.
 */
using UnityEngine;


public class UnityAdsExample : MySingleton<UnityAdsExample>
{

    public System.Action<int> PointsCallback;

    public void Awake()
    {
    }

    public void ShowRewardedAd()
    {

        // When no ad is ready, nothing is shown and HandleShowResult doesn't run, so the caller
        // gets no callback at all.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            var options = new UnityEngine.Advertisements.ShowOptions
            { resultCallback = HandleShowResult };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
    }


    private void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                if (PointsCallback != null)
                {
                    PointsCallback(100);
                }
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
