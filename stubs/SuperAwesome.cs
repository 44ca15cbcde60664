// Stand-in for SuperAwesome's publisher SDK (tv.superawesome.sdk.publisher), an ad service that is not
// rebuilt here. Callbacks come on a later frame: load gives adLoaded (adFailedToLoad a second later where
// a test set failLoads), play gives adShown then adClosed, or adFailedToShow when nothing was loaded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace tv.superawesome.sdk.publisher
{
    public enum SAEvent { adLoaded, adFailedToLoad, adShown, adFailedToShow, adClicked, adClosed }

    // The loaded placements of one kind of ad, and its callback
    class SAPlacements
    {
        readonly HashSet<int> loaded = new HashSet<int>();
        readonly string kind;
        public Action<int, SAEvent> callback;

        public SAPlacements(string kind)
        {
            this.kind = kind;
            EngineHost.cleared += loaded.Clear;
        }

        void Tell(int id, SAEvent evt) => EngineHost.Later(0, () => callback?.Invoke(id, evt));

        public bool Has(int id) => loaded.Contains(id);

        // a failed load answers a second later, as a request that timed out
        public void Load(int id, bool fail) => EngineHost.Later(fail ? 1 : 0, () =>
        {
            if (!fail) loaded.Add(id);
            callback?.Invoke(id, fail ? SAEvent.adFailedToLoad : SAEvent.adLoaded);
        });

        public void Play(int id, bool closes)
        {
            bool shown = loaded.Remove(id);
            Debug.Log(kind + (shown ? " shown" : " failed to show"));
            Tell(id, shown ? SAEvent.adShown : SAEvent.adFailedToShow);
            if (shown && closes) EngineHost.Later(0, () => Tell(id, SAEvent.adClosed));
        }
    }

    public class SABannerAd
    {
        public static bool failLoads;
        readonly SAPlacements ads = new SAPlacements("SuperAwesome banner");
        int placement;

        public static SABannerAd createInstance() => new SABannerAd();
        public void enableTestMode() { }
        public void setConfigurationProduction() { }
        public void setCallback(Action<int, SAEvent> value) => ads.callback = value;
        public bool hasAdAvailable() => ads.Has(placement);
        public void play() => ads.Play(placement, false);
        public void close() => Debug.Log("SuperAwesome banner closed");

        public void load(int placementId)
        {
            placement = placementId;
            ads.Load(placementId, failLoads);
        }
    }

    public class SAInterstitialAd
    {
        public static bool failLoads;
        static readonly SAPlacements ads = new SAPlacements("SuperAwesome interstitial");

        public static void enableTestMode() { }
        public static void setOrientationLandscape() { }
        public static void setCallback(Action<int, SAEvent> value) => ads.callback = value;
        public static void load(int placementId) => ads.Load(placementId, failLoads);
        public static void play(int placementId) => ads.Play(placementId, true);
    }

    public class SAVideoAd
    {
        public static bool failLoads;
        static readonly SAPlacements ads = new SAPlacements("SuperAwesome video");

        public static void enableTestMode() { }
        public static void setOrientationLandscape() { }
        public static void enableCloseButton() { }
        public static void setCallback(Action<int, SAEvent> value) => ads.callback = value;
        public static void load(int placementId) => ads.Load(placementId, failLoads);
        public static void play(int placementId) => ads.Play(placementId, true);
    }
}
