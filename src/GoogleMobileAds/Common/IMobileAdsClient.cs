namespace GoogleMobileAds.Common
{
    // Defines the interface for initializing Google Mobile Ads and for setting
    // some global settings synchronously.
    public interface IMobileAdsClient
    {
        // Initializes the mobile ads client.
        void Initialize(string appId);

        // Sets the application's volume with respect to all other sounds in the
        // system.
        void SetApplicationVolume(float volume);

        // Indicates whether the app should be muted (audio should not play).
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Named for iOS. pause chooses whether the app pauses while in the background.
        /// </summary>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
