/*
 * Tests the kids-game scene's remove-ads purchase and restore, the parent gate, the remove-ads
 * buttons, the rating stars and the credits. Each test builds a fresh scene through SceneTest and
 * most run one frame before acting. A test then calls scene methods or dispatches messages, and
 * passes or fails the gate by typing a year. It checks popups by object name, the saved
 * "RemoveAds" value, the data of dispatched messages and log lines. The store answers unpaid
 * unless UnityPurchasing.AnswerNextPaid is called before the buy or restore.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class PurchaseAndGateTests : SceneTest
{
    [Fact]
    public void RemoveAdsGoesThroughTheGateToTheStoreWhichAnswersUnpaid()
    {
        Build();
        EngineHost.Frame();
        // Buying only opens the gate popup; the store is asked after PassGate, and Settle then
        // waits half a second to show nothing gets saved.
        scene.purchaser.BuyRemoveAds();
        Assert.True(Active("ParentGatePopup"));
        PassGate();
        Assert.False(Active("ParentGatePopup"));
        Settle(0.5f);
        Assert.Equal(0, ES2.Load<int>("RemoveAds"));
        Assert.False(scene.adManager.IAPIsBought);
        Assert.True(Active("RemoveAdsButton"));
    }

    [Fact]
    public void APaidRemoveAdsReachesEveryAdScriptAndTheButtons()
    {
        Build();
        EngineHost.Frame();
        // Arms the store to answer the next request as paid, so it must come before the buy; Run
        // then polls frames until the saved flag turns to 1.
        UnityPurchasing.AnswerNextPaid();
        scene.purchaser.BuyRemoveAds();
        PassGate();
        Run(() => ES2.Load<int>("RemoveAds") == 1);
        Assert.True(scene.adManager.IAPIsBought);
        Assert.True(Logged("AdMob banner destroyed") && Logged("SuperAwesome banner closed"));
        Assert.False(Active("RemoveAdsButton") || Active("RestoreAdsButton"));
    }

    [Fact]
    public void RestoreAsksTheStoreOnApplePlatformsOnly()
    {
        Build();
        EngineHost.Frame();
        UnityPurchasing.AnswerNextPaid();
        // The platform is still Android from the SceneTest constructor, so this restore must leave
        // RemoveAds at 0 even with a paid answer armed.
        scene.purchaser.RestorePurchases();
        PassGate();
        Settle(0.5f);
        Assert.Equal(0, ES2.Load<int>("RemoveAds"));

        Application.platform = RuntimePlatform.IPhonePlayer;
        // No new paid answer is armed, yet the test expects 1 here, because the Android restore
        // above never used the armed answer.
        scene.purchaser.RestorePurchases();
        PassGate();
        Run(() => ES2.Load<int>("RemoveAds") == 1);
        Assert.True(scene.adManager.IAPIsBought);
        Assert.False(Active("RemoveAdsButton"));

        // the store answers false: nothing changes
        ES2.Save(0, "RemoveAds");
        scene.purchaser.RestorePurchases();
        PassGate();
        Settle(0.5f);
        Assert.Equal(0, ES2.Load<int>("RemoveAds"));
    }

    [Fact]
    public void AValidYearSendsEachTargetOn()
    {
        Build();
        EngineHost.Frame();
        // Each tuple holds the gate target, the message type expected once the gate passes, and
        // the data that message carries.
        var targets = new (string, string, object)[] { ("FPSITE", "PARENTGATERETURN", "fpsite"), ("RATING", "PARENTGATERETURN", "rateme"),
            ("PRIVACY", "PARENTGATERETURN", "privacy"), ("LIKEUS", "PARENTGATERETURN", "likeus"), ("CONTACTUS", "PARENTGATERETURN", "contactus"),
            ("MOREGAMES", "PARENTGATERETURN", "moregames"), ("REMOVEADS", "OnParentRemoveAds", "removeads"),
            ("RESTOREADS", "OnParentRemoveAds", "restoreads"), ("CROSSPROMO", "OnGoToLink", 0) };
        foreach (var (target, type, data) in targets)
        {
            var heard = Heard(type);
            // Pre-filled so the next checks can show that opening the gate clears the input.
            scene.parentLock.textInput.text = "19";
            Send("PARENTGATE", target);
            Assert.True(Active("ParentGatePopup"));
            Assert.Empty(scene.parentLock.textInput.text);
            Assert.Empty(heard);
            // FPSITE passes with 1900 and the other targets with 2008; the next test shows 1899
            // and 2009 failing for FPSITE.
            PassGate(target == "FPSITE" ? "1900" : "2008");
            Assert.False(Active("ParentGatePopup"));
            // The list comes from Heard in this pass, so it holds exactly the one message sent
            // after the gate.
            Assert.Equal(new[] { data }, heard);
        }
    }

    [Fact]
    public void AnyOtherAnswerShakesThePopupClosedAndSendsNothing()
    {
        Build();
        EngineHost.Frame();
        var heard = Heard("PARENTGATERETURN");
        // An empty answer, letters, a three-digit year and the years just outside the passing
        // range must all fail.
        foreach (string answer in new[] { "", "abcd", "198", "1899", "2009" })
        {
            Send("PARENTGATE", "FPSITE");
            PassGate(answer);
            // A wrong year first moves the panel off x = 0 while the popup stays up; the popup
            // then closes and the panel is back at 0.
            Run(() => scene.parentLock.popUpPanel.transform.position.x != 0);
            Assert.True(Active("ParentGatePopup"));
            Run(() => !Active("ParentGatePopup"));
            Assert.Equal(0, scene.parentLock.popUpPanel.transform.position.x);
        }
        Assert.Empty(heard);

        Send("PARENTGATE", "FPSITE");
        // PARENTGATEHIDE and closeTapped both close the popup without sending anything.
        Send("PARENTGATEHIDE", 0);
        Assert.False(Active("ParentGatePopup"));
        Send("PARENTGATE", "FPSITE");
        scene.parentLock.closeTapped();
        Assert.False(Active("ParentGatePopup"));
        Assert.Empty(heard);

        // with the gate off it goes straight through
        scene.parentLock.AndroidParentGate = false;
        Send("PARENTGATE", "FPSITE");
        Assert.False(Active("ParentGatePopup"));
        Assert.Equal(new object[] { "fpsite" }, heard);

        // on iOS the iOS gate holds
        Application.platform = RuntimePlatform.IPhonePlayer;
        Send("PARENTGATE", "FPSITE");
        Assert.True(Active("ParentGatePopup"));
        // Still only the "fpsite" sent while the gate was off.
        Assert.Single(heard);
    }

    [Fact]
    public void RemoveAdsButtonsFollowThePurchase()
    {
        Build();
        // No frame has run, so the buttons take their state from the saved value while the scene
        // is built.
        Assert.True(Active("RemoveAdsButton"));
        Assert.False(Active("RestoreAdsButton"));
        Send("OnIAPBought", 0f);
        Assert.False(Active("RemoveAdsButton") || Active("RestoreAdsButton"));
        Assert.Equal(1, ES2.Load<int>("RemoveAds"));
        Send("OnIAPBoughtRestore", 0f);
        Assert.True(Active("RemoveAdsButton") && Active("RestoreAdsButton"));
        Assert.Equal(0, ES2.Load<int>("RemoveAds"));

        // Clearing and saving 1 before a new Build shows that the buttons read the saved purchase
        // at build time.
        EngineHost.Clear();
        ES2.Save(1, "RemoveAds");
        Build();
        Assert.False(Active("RemoveAdsButton") || Active("RestoreAdsButton"));
    }

    [Fact]
    public void RatingFillsTheStarsAndSendsOnByTheirNumber()
    {
        Build();
        EngineHost.Frame();
        var sent = Heard("PARENTGATERETURN");
        Send("PARENTGATE", "RATING");
        Assert.False(Active("RateUsPanel"));
        // The RATING gate request alone leaves the panel closed; RATEUSPOPUP opens it, and the
        // gate popup is then not shown.
        Send("RATEUSPOPUP", 0);
        Assert.True(Active("RateUsPanel"));
        Assert.False(Active("ParentGatePopup"));
        // Index 2 fills the first three stars; rating with three stars sends "contactus", and with
        // four (index 3) sends "rateme".
        scene.rate.goRateStar(2);
        var fill = scene.rate.fillStar;
        var empty = scene.rate.emptyStar;
        Assert.Equal(new[] { fill, fill, fill, empty, empty }, scene.rate.stars.Select(star => star.GetComponent<Image>().sprite));
        scene.rate.RateBtn();
        scene.rate.goRateStar(3);
        scene.rate.RateBtn();
        Assert.Equal(new object[] { "contactus", "rateme" }, sent);
    }

    [Fact]
    public void CreditsPopThenOpenTheSiteAfterTheGate()
    {
        Build();
        EngineHost.Frame();
        // The credit event plays a sound and opens the gate; OpenURL is logged only after the gate
        // passes.
        scene.credits.creditEvent(0);
        Assert.True(scene.audioManager.gameObject.GetComponent<AudioSource>().isPlaying);
        Assert.True(Active("ParentGatePopup"));
        Assert.False(Logged("OpenURL"));
        PassGate();
        Assert.Equal("OpenURL http://kidsapps.example", LastLog("OpenURL"));
    }
}
