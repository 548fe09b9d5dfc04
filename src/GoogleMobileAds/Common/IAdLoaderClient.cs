/*
 * Declares an ad loader client that loads an ad from a request and reports either a failure or a
 * loaded custom native template through events.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{

    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads an ad
        void LoadAd(AdRequest request);

    }
}
