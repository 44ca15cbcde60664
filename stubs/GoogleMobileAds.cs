// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service that is not rebuilt here. Its
// events come on a later frame; a test ad fills unless a test sets failLoads; a shown interstitial is
// closed on a later frame, as if the child closed it.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddExtra(string key, string value) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class BannerView
    {
        public static bool failLoads;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) => EngineHost.Later(0, () =>
        {
            if (failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        });

        public void Show() => Debug.Log("AdMob banner shown");
        public void Hide() => Debug.Log("AdMob banner hidden");
        public void Destroy() => Debug.Log("AdMob banner destroyed");
    }

    public class InterstitialAd
    {
        public static bool failLoads;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => EngineHost.Later(0, () =>
        {
            loaded = !failLoads;
            if (failLoads) OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
            else OnAdLoaded?.Invoke(this, EventArgs.Empty);
        });

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob interstitial shown");
            EngineHost.Later(0, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
