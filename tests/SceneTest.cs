using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.ootii.Messages;
using GoogleMobileAds.Api;
using tv.superawesome.sdk.publisher;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test makes its own config server folder (served as file://) and game data folder, then builds the
// example's scene over them.
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// A new temp folder per instance, so saved data and ads.json never carry over between tests.
    /// </summary>
    protected readonly string dir = Directory.CreateTempSubdirectory("kidsgame").FullName;
    protected GameScene scene;
    readonly List<(string, MessageHandler)> listeners = new List<(string, MessageHandler)>();

    protected SceneTest()
    {
        EngineHost.Clear();
        Application.persistentDataPath = Path.Combine(dir, "data");
        Application.platform = RuntimePlatform.Android;
        // All five ad types load successfully unless a test sets a flag.
        BannerView.failLoads = InterstitialAd.failLoads = SABannerAd.failLoads = SAInterstitialAd.failLoads = SAVideoAd.failLoads = false;
    }

    /// <summary>
    /// The trailing slash makes relative names such as ads.json resolve inside the folder.
    /// </summary>
    protected string Server => new Uri(dir + "/").AbsoluteUri;

    /// <summary>
    /// WriteAds(1, 2, 3) writes
    /// {"update":"1","interstitial":{"admob":1,"saIntertitial":2,"saVideo":3},"banners":{"admobBanner":true,"saBanner":false}};
    /// exactly one banner is true.
    /// </summary>
    protected void WriteAds(int admob, int saIntertitial, int saVideo, bool saBanner = false, string update = "1") =>
        File.WriteAllText(Path.Combine(dir, "ads.json"), "{\"update\":\"" + update + "\",\"interstitial\":{\"admob\":" + admob + ",\"saIntertitial\":" + saIntertitial
            + ",\"saVideo\":" + saVideo + "},\"banners\":{\"admobBanner\":" + (!saBanner + "").ToLower() + ",\"saBanner\":" + (saBanner + "").ToLower() + "}}");

    protected GameScene Build(int level = 3) => scene = new GameScene(Server, level);

    /// <summary>
    /// Fails the test if the condition is not met within the time.
    /// </summary>
    protected static void Run(Func<bool> condition, float seconds = 6) => Assert.True(EngineHost.RunUntil(condition, seconds));

    // Runs frames for a while, for what must not happen
    protected static void Settle(float seconds = 1.5f) => EngineHost.RunUntil(() => false, seconds);

    protected static bool Logged(string text) => EngineHost.log.Any(line => line.Contains(text));

    protected static string LastLog(string text) => EngineHost.log.LastOrDefault(line => line.Contains(text));

    protected static void Send(string type, object data) => MessageDispatcher.SendMessage(null, type, data, 0);

    /// <summary>
    /// GameObject.Find only finds active objects, so this is false for hidden ones.
    /// </summary>
    protected static bool Active(string name) => GameObject.Find(name) != null;

    // The data of every message of that type from now on
    protected List<object> Heard(string type)
    {
        var heard = new List<object>();
        // The handler is kept so Dispose can remove that exact delegate.
        MessageHandler handler = message => heard.Add(message.Data);
        MessageDispatcher.AddListener(type, handler);
        listeners.Add((type, handler));
        return heard;
    }

    /// <summary>
    /// The default year passes the gate.
    /// </summary>
    protected void PassGate(string year = "1980")
    {
        scene.parentLock.textInput.text = year;
        scene.parentLock.checkYearBirth();
    }

    public void Dispose()
    {
        listeners.ForEach(l => MessageDispatcher.RemoveListener(l.Item1, l.Item2));
        EngineHost.Clear();
    }
}
