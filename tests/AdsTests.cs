/*
 * Runs the scene against an ads config written by WriteAds and checks how AdManager picks, loads
 * and shows AdMob and SuperAwesome ads. Each test builds the scene, lets frames run until a
 * condition holds, and then checks fields, PlayerPrefs, kept files and log lines. Static failLoads
 * flags on the ad classes make chosen loads fail. EngineHost.Clear separates a second start of the
 * scene within the same test.
 */
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using tv.superawesome.sdk.publisher;
using UnityEngine;
using Xunit;

public class AdsTests : SceneTest
{
    AudioSource Music => scene.music.gameObject.GetComponent<AudioSource>();

    [Fact]
    public void TheAdsConfigIsFetchedKeptAndApplied()
    {
        // Weights 10/20/70 with the SuperAwesome banner picked, under config version 7.
        WriteAds(10, 20, 70, saBanner: true, update: "7");
        Build();
        Run(() => Logged("SuperAwesome banner shown") && scene.admob.admobInterstitualReceived);
        Assert.Equal((10, 20, 70), (scene.adManager.AdmobWeight, scene.adManager.SuperAIntertitialWeight, scene.adManager.SuperAVideoWeight));
        // Picking the SuperAwesome banner turns the AdMob banner off.
        Assert.False(scene.adManager.admobBanner);
        Assert.Equal("7", PlayerPrefs.GetString("jsonversion"));
        Assert.Contains("\"saVideo\":70", File.ReadAllText(Path.Combine(Application.persistentDataPath, "JsonFile.json")));

        // a second start with the same version reads the kept file
        EngineHost.Clear();
        WriteAds(90, 5, 5, update: "7");
        Build();
        Run(() => Logged("Admob Weight"));
        Assert.Equal(10, scene.adManager.AdmobWeight);
    }

    [Fact]
    public void AFailedFetchStartsTheAdmobBannerWithTheDefaults()
    {
        // No config is written, so the fetch fails and the 50 set in GameScene stays.
        Build();
        Run(() => Logged("AdMob banner shown"));
        Assert.Equal(50, scene.adManager.AdmobWeight);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "JsonFile.json")));
    }

    [Fact]
    public void BoughtFetchesLoadsAndShowsNothing()
    {
        WriteAds(100, 0, 0);
        // A saved RemoveAds of 1 counts as bought, so nothing is fetched, loaded or shown.
        ES2.Save(1, "RemoveAds");
        Build();
        Settle();
        Assert.True(scene.adManager.IAPIsBought);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "JsonFile.json")));
        Assert.DoesNotContain(EngineHost.log, line => line.Contains("shown") || line.Contains("Ad loaded") || line.Contains("loading"));
    }

    [Fact]
    public void ActivitiesEarnAnInterstitialThatHoldsTheGameUntilItCloses()
    {
        WriteAds(100, 0, 0);
        Build();
        Run(() => scene.admob.admobInterstitualReceived && Logged("yes net"));
        Music.Play();
        // A count of 2 stays under numberOfActivitiesBetweenAds of 3, so no ad is ready yet; 2
        // followed by 1 reaches it.
        Send("QUESTIONOVER", 2f);
        Assert.False(scene.adManager.isAdsReady);
        Send("QUESTIONOVER", 1f);
        // The next game decision shows the interstitial first; the banner is hidden and the music
        // paused while it is up.
        Send("GameDecider", 1);
        Assert.True(Logged("AdMob interstitial shown"));
        Assert.EndsWith("hidden", LastLog("AdMob banner"));
        Assert.False(Music.isPlaying || Active("MissingNumGame"));
        // The game starts only after the interstitial closes, on a later frame, and the banner and
        // music then come back.
        Run(() => Active("MissingNumGame"));
        Assert.True(Music.isPlaying);
        Assert.EndsWith("shown", LastLog("AdMob banner"));
    }

    [Fact]
    public void AnEndedSceneShowsTheSuperAwesomeInterstitialThenDecidesAgain()
    {
        WriteAds(0, 100, 0);
        Build();
        Run(() => scene.superAwesome.canShowAds && Logged("yes net"));
        // With numberOfScenesBetweenAds at 2, only the second ended scene shows the interstitial.
        Send("OnSceneOver", 1f);
        Assert.False(Logged("interstitial shown"));
        Send("OnSceneOver", 1f);
        Assert.True(Logged("SuperAwesome interstitial shown"));
        Run(() => EngineHost.log.Count(line => line == "not to ads") == 2);
    }

    [Fact]
    public void WithoutALoadedAdOrANetworkTheGameGoesOn()
    {
        WriteAds(100, 0, 0);
        // Every AdMob interstitial load fails, yet the game still starts, and exactly one more
        // load is tried.
        InterstitialAd.failLoads = true;
        Build();
        Run(() => Logged("Interstitial Failed to load") && Logged("yes net"));
        int loads = EngineHost.log.Count(line => line == "loading AdmobInterstitual");
        Send("QUESTIONOVER", 3f);
        Send("GameDecider", 1);
        Assert.True(Active("MissingNumGame"));
        Assert.Equal(loads + 1, EngineHost.log.Count(line => line == "loading AdmobInterstitual"));

        EngineHost.Clear();
        InterstitialAd.failLoads = false;
        Build();
        // Pointing the check at an absent file makes it report no network, so the loaded ad is not
        // shown and the game goes straight on.
        scene.netCheck.url = Server + "missing.json";
        Run(() => scene.admob.admobInterstitualReceived && Logged("no net"));
        Send("QUESTIONOVER", 3f);
        Send("GameDecider", 1);
        Assert.True(Active("MissingNumGame"));
        Assert.False(Logged("interstitial shown"));
    }

    [Fact]
    public void AdmobShowsItsInterstitialAndReloadsItThreeSecondsLater()
    {
        WriteAds(100, 0, 0);
        // Heard collects every ADMOBINTERSTITIALSHOWN message, so Single proves it was sent once.
        var shown = Heard("ADMOBINTERSTITIALSHOWN");
        Build();
        Run(() => scene.admob.admobInterstitualReceived && Logged("banner Ad Loaded") && Logged("yes net"));
        Assert.EndsWith("shown", LastLog("AdMob banner"));
        Music.Play();
        scene.adManager.chooseNetwork();
        Assert.Single(shown);
        Assert.False(Music.isPlaying || scene.admob.admobInterstitualReceived);
        float at = Time.time;
        Run(() => scene.admob.admobInterstitualReceived);
        // The reload comes no sooner than three seconds of game time after the show.
        Assert.True(Time.time - at >= 3);
    }

    [Fact]
    public void AdmobFailuresTurnToSuperAwesome()
    {
        WriteAds(100, 0, 0);
        // With both AdMob formats failing, a 100% AdMob weight still ends in SuperAwesome's banner
        // and video.
        BannerView.failLoads = InterstitialAd.failLoads = true;
        Build();
        Run(() => Logged("SuperAwesome banner shown") && scene.superAwesome.canShowVideo && Logged("yes net"));
        scene.adManager.chooseNetwork();
        Assert.True(Logged("No Ad Loaded") && Logged("SuperAwesome video shown"));
    }

    [Fact]
    public void SuperAwesomeBannerAndVideoPlayAndTheClosedVideoResumesTheGame()
    {
        WriteAds(0, 0, 100, saBanner: true);
        Build();
        Run(() => Logged("SuperAwesome banner shown") && scene.superAwesome.canShowVideo && Logged("yes net"));
        Send("QUESTIONOVER", 3f);
        Send("GameDecider", 1);
        Assert.True(Logged("SuperAwesome video shown"));
        // The SuperAwesome banner is closed while the video plays and shown again once the video
        // closes and the game resumes.
        Assert.EndsWith("closed", LastLog("SuperAwesome banner"));
        Run(() => Logged("Ads Closed") && Active("MissingNumGame"));
        Run(() => LastLog("SuperAwesome banner").EndsWith("shown"));
    }

    [Fact]
    public void SuperAwesomeReportsFailedShowsAndReloadsFailedLoads()
    {
        WriteAds(0, 0, 100);
        SAVideoAd.failLoads = true;
        Build();
        Run(() => scene.superAwesome.canShowAds && Logged("yes net"));
        // a video asked for while only the interstitial is loaded: the interstitial plays instead
        scene.adManager.chooseNetwork();
        Run(() => Logged("SuperAwesome interstitial shown") && Logged("Ads Closed"));
        Assert.False(Logged("SuperAwesome video failed to show"));
        // Failed video loads are retried, so the failure line keeps reappearing.
        Run(() => EngineHost.log.Count(line => line == "adFailedToLoad for 0") > 2);

        EngineHost.Clear();
        // A new version is needed for the weights 0/100/0 to replace the kept config, as the first
        // test shows that the same version reuses the kept file.
        WriteAds(0, 100, 0, update: "2");
        SAVideoAd.failLoads = false;
        SAInterstitialAd.failLoads = true;
        Build();
        Run(() => scene.superAwesome.canShowVideo && Logged("yes net"));
        // the interstitial is not loaded: nothing plays and the loaded video stays ready
        scene.adManager.chooseNetwork();
        Settle(0.5f);
        Assert.False(Logged("interstitial failed to show"));
        Assert.True(scene.superAwesome.canShowVideo);

        // an interstitial said to be loaded that fails to show tells AdManager
        scene.superAwesome.canShowAds = true;
        scene.adManager.chooseNetwork();
        Run(() => Logged("SuperAwesome interstitial failed to show") && Logged("Ads Closed"));
    }
}
