using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Each platform implements this to drive its native banner; the events report the ad
    /// lifecycle.
    /// </summary>
    public interface IBannerClient
    {
        // Raised when an ad is loaded into the banner view.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raised when an ad fails to load into the banner view.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raised when an ad opened full screen content.
        event EventHandler<EventArgs> OnAdOpening;

        // Raised when the ad closed full screen content.
        event EventHandler<EventArgs> OnAdClosed;

        // Raised when the ad causes the user to leave the application.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        // Creates a banner view with the specified AdSize and position on the screen.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Creates a banner view with the specified AdSize at the specified location on the
        // screen.
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        // Loads an ad.
        void LoadAd(AdRequest request);

        // Shows the banner view on the screen.
        void ShowBannerView();

        // Hides the banner view from the screen.
        void HideBannerView();

        // Destroys the banner view.
        void DestroyBannerView();
    }
}
