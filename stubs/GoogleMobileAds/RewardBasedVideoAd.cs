// Stand-in for the AdMob rewarded video service (ad service): LoadAd loads (or fails once when FailNextLoad is set); Show rewards, then closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize { }

    public class Reward : EventArgs { }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class RewardBasedVideoAd
    {
        /// <summary>Test switch: the next LoadAd fails (then it is off again).</summary>
        public static bool FailNextLoad;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        string loadedUnit;

        /// <summary>
        /// LoadAd raises OnAdLoaded or OnAdFailedToLoad before it returns; the real ad service
        /// answers later, after a network request.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (FailNextLoad)
            {
                FailNextLoad = false;
                loadedUnit = null;
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill for " + adUnitId });
                return;
            }
            loadedUnit = adUnitId;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loadedUnit != null;
        }

        /// <summary>
        /// Show plays nothing: it logs, then raises OnAdRewarded and OnAdClosed at once, as if the
        /// whole video had been watched.
        /// </summary>
        public void Show()
        {
            if (loadedUnit == null)
                return;
            Debug.Log("Ad shown: rewarded video " + loadedUnit);
            loadedUnit = null;
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
