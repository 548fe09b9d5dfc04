// Stand-in for the Unity Ads service (ad service): Initialize makes the "rewardedVideo" placement ready; Show logs the ad and reports it finished.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static readonly HashSet<string> ready = new HashSet<string>();

        public static bool isShowing { get; private set; }

        /// <summary>
        /// Ignores gameId and testMode and readies only "rewardedVideo", at once; in Unity Ads
        /// placements become ready later, after loading.
        /// </summary>
        public static void Initialize(string gameId, bool testMode)
        {
            ready.Add("rewardedVideo");
        }

        public static bool IsReady(string placementId)
        {
            return ready.Contains(placementId);
        }

        /// <summary>
        /// Shows nothing and calls resultCallback before returning; Unity Ads plays the ad and
        /// reports on closing, possibly Skipped. isShowing is false again before Show returns.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (IsReady(placementId) && !isShowing)
            {
                isShowing = true;
                Debug.Log("Ad shown: " + placementId);
                isShowing = false;
                result = ShowResult.Finished;
            }
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
