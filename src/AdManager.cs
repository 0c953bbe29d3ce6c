/*
 * Singleton Unity component that initializes Google Mobile Ads and keeps one interstitial
 * preloaded plus one top banner. Awake sets Instance and the timer, and Start loads both ads.
 * TryShowAd limits interstitials with the stopwatch and ForceShowAd skips that limit; both restart
 * the timer, queue a new interstitial and run the callback on every path. A failed load destroys
 * the ad and nulls its field, so a later call rebuilds it.
 */
using GoogleMobileAds.Api;
using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Its constructor takes a type and ignores it, so the attribute carries no data.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}

public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    public int MinuteInterval;

    Stopwatch AdsTimer;

    InterstitialAd AdInter;
    BannerView AdBanner;

    /// <summary>
    /// Cached banner height in pixels; -1 means not measured yet.
    /// </summary>
    float BannerHeight;
    public float CurrentBannerHeight
    {
        get
        {
            if (AdBanner != null)
            {
                if (BannerHeight == -1)
                    BannerHeight = AdBanner.GetHeightInPixels();

                // Rescales from the Loader's standard height to the current screen height, e.g.
                // 100 px with 1920 standard and 1080 current gives 56.25.
                return (BannerHeight / Loader.Instance.StandardRes.height) * Screen.currentResolution.height;
            }
            else
            {
                // Resetting here makes the next banner get measured again.
                BannerHeight = -1;
                return 0;
            }
        }
    }

    void Awake()
    {
        Instance = this;

        // The timer stays stopped until the first show, so TryShowAd shows that first ad without
        // waiting.
        AdsTimer = new Stopwatch();

        BannerHeight = -1;
    }

    void Start()
    {
        var appID = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appID);

        PrepareGoogleAd();
        TryRequestBanner();
    }

    void PrepareGoogleAd()
    {
        string googleAdId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        AdInter = new InterstitialAd(googleAdId);
        AdRequest nextRequest = new AdRequest.Builder().Build();
        AdInter.LoadAd(nextRequest);

        //Error loading
        AdInter.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>((s, e) =>
        {
            // Clearing the field makes the next show call start a new load.
            AdInter.Destroy();
            AdInter = null;
        });
    }

    public void TryShowAd(Action afterAd = null)
    {
        // With MinuteInterval 3 and 2.5 minutes elapsed this fails and only afterAd runs.
        if (!AdsTimer.IsRunning || (AdsTimer.IsRunning && AdsTimer.Elapsed.TotalMinutes >= MinuteInterval))
        {
            if (AdInter != null)
            {
                if (AdInter.IsLoaded())
                {
                    // Kept in a local because PrepareGoogleAd replaces AdInter before this ad
                    // closes.
                    var toShow = AdInter;
                    toShow.Show();

                    toShow.OnAdClosed += new System.EventHandler<System.EventArgs>((s, e) =>
                    {
                        toShow.Destroy();
                    });

                    PrepareGoogleAd();

                    AdsTimer.Stop();
                    AdsTimer.Reset();
                    AdsTimer.Start();

                    // Runs right after Show is called, not when the ad closes.
                    if (afterAd != null)
                        afterAd();
                }
                else
                {
                    if (afterAd != null)
                        afterAd();
                }
            }
            else
            {
                PrepareGoogleAd();

                if (afterAd != null)
                    afterAd();
            }
        }
        else
        {
            if (afterAd != null)
                afterAd();
        }
    }

    /// <summary>
    /// Skips the interval check but still restarts the timer, delaying the next TryShowAd.
    /// </summary>
    public void ForceShowAd(Action afterAd)
    {
        if (AdInter != null)
        {
            if (AdInter.IsLoaded())
            {
                var toShow = AdInter;
                toShow.Show();

                toShow.OnAdClosed += new System.EventHandler<System.EventArgs>((s, e) =>
                {
                    toShow.Destroy();
                });

                PrepareGoogleAd();

                AdsTimer.Stop();
                AdsTimer.Reset();
                AdsTimer.Start();

                if (afterAd != null)
                    afterAd();
            }
            else
            {
                if (afterAd != null)
                    afterAd();
            }
        }
        else
        {
            PrepareGoogleAd();

            if (afterAd != null)
                afterAd();
        }
    }

    public void TryRequestBanner()
    {
        if (AdBanner == null)
        {
            try
            {
                string bannerId = "YOUR_BANNER_AD_UNIT_ID";
                AdBanner = new BannerView(bannerId, AdSize.SmartBanner, AdPosition.Top);
                AdRequest newRequest = new AdRequest.Builder().Build();

                // Error loading
                AdBanner.OnAdFailedToLoad += new System.EventHandler<AdFailedToLoadEventArgs>((s, e) =>
                {
                    AdBanner.Destroy();
                    AdBanner = null;
                });

                // The failure handler is attached before loading starts, and nulling AdBanner
                // makes CurrentBannerHeight return 0.
                AdBanner.LoadAd(newRequest);
                AdBanner.Show();
            }
            catch (Exception)
            {
                // If building or loading throws, any partial banner is destroyed so a later call
                // can retry.
                if (AdBanner != null)
                    AdBanner.Destroy();

                AdBanner = null;
            }
        }
        else
        {
            AdBanner.Show();
        }
    }

    public void HideBanner()
    {
        // Hide keeps the object, so TryRequestBanner can show it again without a new request.
        if (AdBanner != null)
            AdBanner.Hide();
    }
}
