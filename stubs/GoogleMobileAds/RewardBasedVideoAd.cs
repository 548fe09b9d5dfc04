// Stand-in for the AdMob rewarded video service (ad service): LoadAd loads (or fails once when FailNextLoad is set); Show rewards, then closes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public readonly List<string> TestDevices = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.TestDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return request;
            }
        }
    }

    public class AdSize { }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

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

        public void Show()
        {
            if (loadedUnit == null)
                return;
            Debug.Log("Ad shown: rewarded video " + loadedUnit);
            loadedUnit = null;
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
