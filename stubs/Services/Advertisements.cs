// Stand-in for the Unity Ads service (UnityEngine.Advertisements): a video is always ready, and
// showing one writes a line to the log and reports it watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads video shown: " + placementId);
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
