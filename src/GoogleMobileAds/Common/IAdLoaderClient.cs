using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// LoadAd returns nothing: results arrive only through the two events, so handlers must be
    /// attached before calling it.
    /// </summary>
    public interface IAdLoaderClient
    {
        // Describes a failed ad request.
        event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Describes a successful request for a custom native ad.
        event EventHandler<GoogleMobileAds.Api.CustomNativeEventArgs>
            OnCustomNativeTemplateAdLoaded;

        // Loads an ad request.
        void LoadAd(GoogleMobileAds.Api.AdRequest request);
    }
}
