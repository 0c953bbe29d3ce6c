// Stand-in for the ads service (the classes of GoogleMobileAds.Api that src/GoogleMobileAds does not
// hold): no network; every call works, nothing fails, and no ad content is served. Shown ads print a
// line instead.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        /// <summary>
        /// As high as the display allows: 32, 50 or 90 dp.
        /// </summary>
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        private bool Loaded;

        // Raised by the real service only; here a load never fails and nobody closes an ad.
#pragma warning disable CS0067
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning restore CS0067

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Loaded = true;
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        public void Show()
        {
            if (Loaded)
            {
                Console.WriteLine("ad: interstitial shown");
            }
        }

        public void Destroy()
        {
            Loaded = false;
        }
    }

    public class BannerView
    {
        private readonly AdPosition Position;

#pragma warning disable CS0067
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            Position = position;
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            Console.WriteLine("ad: banner shown at " + Position);
        }

        public void Hide()
        {
            Console.WriteLine("ad: banner hidden");
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// A smart banner's height on the display: 32 dp up to 400 dp high, 50 up to 720, else 90,
        /// where a dp is the display's width / 360 pixels.
        /// </summary>
        public float GetHeightInPixels()
        {
            float dp = Screen.currentResolution.width / 360f;
            float displayDp = Screen.currentResolution.height / dp;
            return (displayDp <= 400 ? 32 : displayDp <= 720 ? 50 : 90) * dp;
        }
    }
}
