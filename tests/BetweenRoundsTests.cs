/*
 * Drives whole game scenes through the screens between rounds and checks what is shown and what
 * lands in PlayerPrefs. A scene comes from Launch or from Dead, whose arrange step sets prefs and
 * gold before a death. Tests then press buttons on GameManager, Notice, Gift, PrizeMachine and
 * CarSelection, and step the engine so animations and delayed changes finish. Timer and
 * MinutesLeft write and read timers as DateTime ticks, Drag feeds pointer moves, and ad and store
 * outcomes are chosen through ResultForTests and PaysForTests before the click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// Jobs 6 to 11: the notice after a death, the gift, earning by an ad, the prize machine, car
// selection and the store. Timers are DateTime ticks in PlayerPrefs, as the game keeps them.
public class BetweenRoundsTests
{
    /// <summary>
    /// Object names of the five skins, as used in the CAR_SKIN_&lt;name&gt;_UNLOCKED keys;
    /// unlocking all of them leaves no locked skin.
    /// </summary>
    static readonly string[] AllSkins = { "SmartCar", "IceCreamTruck", "Cop", "PizzaCar", "Delorean" };

    /// <summary>Sets a timer key to now plus the given minutes (negative: already passed).</summary>
    internal static void Timer(string key, double minutes)
    {
        // For example minutes = -1 puts the timer a minute in the past, so its offer is already
        // due.
        PlayerPrefs.SetString(key, (DateTime.Now + TimeSpan.FromMinutes(minutes)).Ticks.ToString());
    }

    /// <summary>Minutes from now until the timer key, rounded.</summary>
    internal static int MinutesLeft(string key)
    {
        // Rounding absorbs the time passed since the timer was set: a one minute wait read a
        // moment later is 0.99 minutes and gives 1.
        return (int)Math.Round((new DateTime(long.Parse(PlayerPrefs.GetString(key, "0"))) - DateTime.Now).TotalMinutes);
    }

    /// <summary>Home screen, then whatever the test arranges, then a death and the notice's panels slid in.</summary>
    internal static Scene Dead(Action<Scene> arrange = null, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Scene scene = Launch.ToHomeScreen(platform);
        // The arrange step runs on the home screen before the death, so the notice is built from
        // the prefs and gold it sets.
        arrange?.Invoke(scene);
        scene.gm.player.DoDeath();
        // 125 frames let the notice's panels slide in. The first test checks that the gift panel
        // has its full height and its inner panel sits within 5 units of its place.
        Engine.Step(125);
        return scene;
    }

    /// <summary>Clicks the gift, opens it with continue, lets it burst and closes it; returns the gold it gave.</summary>
    internal static int OpenGift(Scene scene)
    {
        GameManager gm = scene.gm;
        // Gold is read first, so the result is the gift's gold alone. The first continue opens the
        // gift, 160 frames cover the shrink, shake and burst, and the second continue closes it.
        int before = gm.player.goldAmount;
        gm.notice.BtnGiftClick();
        Engine.Step(2);
        gm.BtnContinueClick();
        Engine.Step(160);
        gm.BtnContinueClick();
        Engine.Step(2);
        // Each call must end back on the notice so that OpenGift can be repeated.
        Assert.False(gm.gift.gameObject.activeSelf);
        return gm.player.goldAmount - before;
    }

    /// <summary>
    /// Names are joined in the fixed order earn, gift, prize, and an empty string means no offer,
    /// as in the theory's rows.
    /// </summary>
    static string Offers(Notice notice)
    {
        List<string> shown = new List<string>();
        if (notice.panEarnNotice.activeSelf) shown.Add("earn");
        if (notice.panGiftNotice.activeSelf) shown.Add("gift");
        if (notice.panPrizeNotice.activeSelf) shown.Add("prize");
        return string.Join(" ", shown);
    }

    /// <summary>Drags the pointer across the screen while held, a step at each point.</summary>
    internal static void Drag(float y, params float[] xs)
    {
        // Each point is held for two frames, then the release and one more frame end the drag.
        // Drag(1000, 540, 400) moves 140 pixels left at height 1000, stepping the selection one
        // car on.
        foreach (float x in xs)
        {
            Input.Press(x, y);
            Engine.Step(2);
        }
        Input.Release();
        Engine.Step(1);
    }

    static string Selected(CarSelection selection)
    {
        return selection.selectedCar.GetComponentInChildren<CarSkin>().PrettyName;
    }

    [Fact]
    public void NoticeAfterADeathOffersEarnAndGiftThenContinueBringsANewHomeScreen()
    {
        Scene scene = Dead();
        GameManager gm = scene.gm;
        Notice notice = gm.notice;

        Assert.True(notice.gameObject.activeSelf);
        // A new player has no gold, so the prize is missing. The gift is due, so its wait text is
        // hidden.
        Assert.Equal("earn gift", Offers(notice));
        Assert.False(notice.txtNextGiftTime.gameObject.activeSelf);
        Assert.True(gm.imgContinue.activeSelf);
        Assert.Equal(1, notice.panGiftNotice.transform.localScale.y, 2);
        Assert.InRange(notice.panGiftNotice.transform.Find("Inner").GetComponent<RectTransform>().anchoredPosition.x, -5, 0);

        // Continue leaves the notice at once; the home screen then takes 250 frames to load.
        gm.BtnContinueClick();
        Engine.Step(1);
        Assert.False(notice.gameObject.activeSelf);
        Assert.False(gm.imgContinue.activeSelf);
        Assert.Equal(GameManager.GAME_MODE.LOADING_HOME_SCREEN, gm.mode);
        Engine.Step(250);
        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
        Assert.Equal(PlayerController.PlayerMode.WAITING, gm.player.mode);
        Assert.Same(gm.spawnZone.gameObject, gm.lanes[0]);
        Assert.True(gm.buttonContainer.activeSelf);
    }

    /// <summary>
    /// Each row gives the earn and gift timers in minutes from now (negative means due) and the
    /// gold. Earn and gift show when due and the prize from 100 gold, so 99 drops it. The wait text
    /// shows only while the gift waits and some offer is up. In row four, 1.5 minutes prints as the
    /// singular 1 MINUTE.
    /// </summary>
    [Theory]
    [InlineData(-1, -1, 100, "earn gift prize", null)]
    [InlineData(5, -1, 99, "gift", null)]
    [InlineData(-1, 30.5, 0, "earn", "NEXT GIFT IN 30 MINUTES")]
    [InlineData(5, 1.5, 100, "prize", "NEXT GIFT IN 1 MINUTE")]
    [InlineData(5, 5, 99, "", null)]
    public void EachOfferShowsOnlyWhenItsConditionHolds(double earnIn, double giftIn, int gold, string offers, string nextGift)
    {
        Scene scene = Dead(s =>
        {
            Timer("next earn time", earnIn);
            Timer("next gift time", giftIn);
            s.gm.player.SetGoldAmount(gold);
        });
        Notice notice = scene.gm.notice;

        Assert.Equal(offers, Offers(notice));
        // activeInHierarchy is used because with no offer the whole notice is off.
        Assert.Equal(nextGift != null, notice.txtNextGiftTime.gameObject.activeInHierarchy);
        if (nextGift != null)
        {
            Assert.Equal(nextGift, notice.txtNextGiftTime.text);
        }
        // With no offer the screen closes by itself to the home screen.
        Assert.Equal(offers != "", notice.gameObject.activeSelf);
        // While an offer shows, the mode stays RUNNING.
        Assert.Equal(offers != "" ? GameManager.GAME_MODE.RUNNING : GameManager.GAME_MODE.LOADING_HOME_SCREEN, scene.gm.mode);
    }

    [Fact]
    public void WithNoLockedSkinLeftGiftAndPrizeGiveWayToThePhoneAdOnce()
    {
        // Every skin is owned and earn is waiting. The gift is due and 150 gold would pay for the
        // prize, yet neither is offered.
        Scene scene = Dead(s =>
        {
            foreach (string skin in AllSkins)
            {
                PlayerPrefs.SetInt("CAR_SKIN_" + skin + "_UNLOCKED", 1);
            }
            Timer("next earn time", 5);
            s.gm.player.SetGoldAmount(150);
        });
        GameManager gm = scene.gm;

        Assert.Equal("", Offers(gm.notice));
        Assert.False(gm.notice.txtNextGiftTime.gameObject.activeSelf);
        // The phone ad panel shows in place of any offer, with no continue button, and closing it
        // is the way out.
        Assert.True(gm.panelMobileAd.activeSelf);
        Assert.False(gm.imgContinue.activeSelf);
        gm.BtnPhoneCloseClick();
        Engine.Step(2);
        Assert.False(gm.notice.gameObject.activeSelf);
        Engine.Step(250);

        // A second death shows neither the ad panel nor the notice and goes straight to loading
        // the home screen, so the ad panel comes only once.
        gm.player.DoDeath();
        Engine.Step(125);
        Assert.False(gm.panelMobileAd.activeSelf);
        Assert.False(gm.notice.gameObject.activeSelf);
        Assert.Equal(GameManager.GAME_MODE.LOADING_HOME_SCREEN, gm.mode);
    }

    [Fact]
    public void GiftShrinksShakesBurstsIntoAHundredGoldFirstThenWaitsAMinute()
    {
        Scene scene = Dead();
        GameManager gm = scene.gm;
        Gift gift = gm.gift;

        // After ten frames the gift has grown to 1.1 and has replaced the notice's inner panel.
        gm.notice.BtnGiftClick();
        Engine.Step(10);
        Assert.True(gift.gameObject.activeSelf);
        Assert.False(gm.notice.inner.activeSelf);
        Assert.True(gm.imgContinue.activeSelf);
        Assert.Equal(1.1f, gift.transform.localScale.x, 3);

        // After continue the gift shrinks to about 0.8 over 50 frames, then rises 0.5 to 1 unit in
        // 25 more, with no gold given yet.
        gm.BtnContinueClick();
        Engine.Step(50);
        Assert.False(gm.imgContinue.activeSelf);
        Assert.InRange(gift.transform.localScale.x, 0.75f, 0.85f);
        float y = gift.transform.position.y;
        Engine.Step(25);
        Assert.InRange(gift.transform.position.y - y, 0.5f, 1f);
        Assert.Equal(0, gm.player.goldAmount);

        // The burst gives the first gift's 100 gold, saved to the gold prefs and shown on the
        // gift, and the gift stays open until continue.
        Engine.Step(40);
        Assert.Equal(100, gm.player.goldAmount);
        Assert.Equal(100, PlayerPrefs.GetInt("gold amount"));
        Assert.Equal("100", gift.txtGoldAmount.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(gift.goldGiftContainer.activeSelf);
        Assert.False(gift.giftInner.activeSelf);
        Engine.Step(100);
        Assert.True(gift.gameObject.activeSelf);

        gm.BtnContinueClick();
        Engine.Step(2);
        Assert.False(gift.gameObject.activeSelf);
        Assert.True(gm.notice.inner.activeSelf);
        // The 100 gold now unlocks the prize, and the gift waits one minute with its count at 1.
        Assert.Equal("earn prize", Offers(gm.notice));
        Assert.Equal("NEXT GIFT IN 1 MINUTE", gm.notice.txtNextGiftTime.text);
        Assert.Equal(1, MinutesLeft("next gift time"));
        Assert.Equal(1, PlayerPrefs.GetInt("gift count"));
    }

    [Fact]
    public void LaterGiftsGiveFiftyToNinetyNineAndOffAndroidAlwaysWaitOneMinute()
    {
        // Setting first gift and a count of 7 skips the first gift's fixed 100. Off Android every
        // later wait is one minute, against Android's 1, 1, 1, 1, 10, 60.
        Scene scene = Dead(s =>
        {
            PlayerPrefs.SetInt("first gift", 1);
            PlayerPrefs.SetInt("gift count", 7);
        });

        for (int i = 0; i < 3; i++)
        {
            Assert.InRange(OpenGift(scene), 50, 99);
            Assert.Equal(1, MinutesLeft("next gift time"));
        }
        // Three gifts raise the count from 7 to 10.
        Assert.Equal(10, PlayerPrefs.GetInt("gift count"));
    }

    [Fact]
    public void EarnByAFinishedAdOpensTheGiftByItselfAndWaitsAMinute()
    {
        Scene scene = Dead();
        GameManager gm = scene.gm;

        // With the ad finished, one frame grants 100 gold, opens the gift and sets the earn timer
        // a minute ahead; the gift timer stays unset.
        gm.notice.BtnEarnClick();
        Engine.Step(1);
        Assert.True(gm.gift.gameObject.activeSelf);
        Assert.False(gm.notice.inner.activeSelf);
        Assert.Equal(100, gm.player.goldAmount);
        Assert.Equal(1, MinutesLeft("next earn time"));
        Assert.Equal("unset", PlayerPrefs.GetString("next gift time", "unset"));

        Engine.Step(60);
        gm.BtnContinueClick();
        Engine.Step(2);
        Assert.False(gm.gift.gameObject.activeSelf);
        // Earn is gone, the gift is still due, and the 100 gold brings the prize.
        Assert.Equal("gift prize", Offers(gm.notice));
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void ASkippedOrFailedAdGrantsNothingAndRebuildsTheNotice(ShowResult result)
    {
        Scene scene = Dead();
        GameManager gm = scene.gm;
        // Set before the click, this result makes the ad skip or fail. Nothing is granted, the
        // earn timer stays unset, and the notice returns with its two offers.
        Advertisement.ResultForTests = result;

        gm.notice.BtnEarnClick();
        Engine.Step(60);
        Assert.False(gm.gift.gameObject.activeSelf);
        Assert.Equal(0, gm.player.goldAmount);
        Assert.Equal("unset", PlayerPrefs.GetString("next earn time", "unset"));
        Assert.True(gm.notice.inner.activeSelf);
        Assert.Equal("earn gift", Offers(gm.notice));
        Assert.True(gm.imgContinue.activeSelf);
    }

    [Fact]
    public void PrizeMachineTakesAHundredAndPutsANewlyUnlockedSkinOnTheCar()
    {
        // 250 gold leaves 150 after one play, still enough for a second.
        Scene scene = Dead(s => s.gm.player.SetGoldAmount(250));
        GameManager gm = scene.gm;
        PrizeMachine machine = gm.machine;
        Assert.Equal("earn gift prize", Offers(gm.notice));

        gm.notice.BtnPrizeClick();
        Engine.Step(20);
        Assert.True(machine.imgPlayMachine.activeSelf);
        Assert.False(gm.notice.inner.activeSelf);
        // Opening the machine costs nothing; the 100 is taken only when it is played.
        Assert.Equal(250, gm.player.goldAmount);

        machine.BtnPlayMachineClick();
        Engine.Step(1);
        Assert.Equal(150, gm.player.goldAmount);
        Assert.False(machine.imgPlayMachine.activeSelf);
        Transform prize = machine.transform.Find("PrizeMachineInner/PrizeContainer").GetChild(0);
        Vector3 rest = prize.localPosition;
        Engine.Step(150);
        // The first prize in the container moves during the 150 frames after play.
        Assert.NotEqual(rest, prize.localPosition);

        Engine.Step(300);
        Assert.True(machine.txtNewMessage.activeSelf);
        string won = machine.txtItemName.GetComponent<UnityEngine.UI.Text>().text;
        CarSkin skin = gm.skins.Find(s => s.PrettyName == won);
        // SMART CAR is owned from the start, so the win is a skin not yet unlocked. The unlock key
        // uses the skin object's name with (Clone) removed.
        Assert.NotEqual("SMART CAR", won);
        Assert.Equal(1, PlayerPrefs.GetInt("CAR_SKIN_" + skin.name.Replace("(Clone)", "") + "_UNLOCKED"));
        Assert.Equal(won, gm.player.GetSkin().PrettyName);
        Assert.Contains(gm.confettiContainer.GetComponentsInChildren<Transform>(), t => t.gameObject.activeSelf && t.name.StartsWith("confetti"));

        gm.BtnContinueClick();
        Engine.Step(2);
        Assert.False(machine.gameObject.activeSelf);
        Assert.False(machine.txtItemName.activeSelf);
        Assert.True(gm.notice.inner.activeSelf);
        Assert.Equal("earn gift prize", Offers(gm.notice));

        gm.notice.BtnPrizeClick();
        Engine.Step(20);
        machine.BtnPlayMachineClick();
        // 451 frames match the 1 + 150 + 300 of the first play. The second win differs from the
        // first, which is now owned.
        Engine.Step(451);
        Assert.NotEqual(won, machine.txtItemName.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains(gm.confettiContainer.GetComponentsInChildren<Transform>(), t => t.gameObject.activeSelf && t.name.StartsWith("confetti"));
    }

    [Fact]
    public void CarSelectionListsOwnedSkinsFirstDragsBetweenThemAndConfirmPutsOneOn()
    {
        Scene scene = Launch.Start();
        // Cop is unlocked after Start but before the 350 frames run, so the selection counts it as
        // owned.
        PlayerPrefs.SetInt("CAR_SKIN_Cop_UNLOCKED", 1);
        Engine.Step(350);
        GameManager gm = scene.gm;
        CarSelection selection = gm.carSelection;

        gm.BtnSelectCarClick();
        Engine.Step(1);
        Assert.Equal(GameManager.GAME_MODE.CAR_SELECTION, gm.mode);
        List<string> row = new List<string>();
        foreach (Transform wrapper in selection.carContainer.transform)
        {
            row.Add(wrapper.GetComponentInChildren<CarSkin>().PrettyName);
        }
        // Owned skins come first, then the locked ones. The selection opens on the worn SMART CAR,
        // second in the row.
        Assert.Equal(new[] { "COP", "SMART CAR", "ICE CREAM TRUCK", "PIZZA CAR", "DELOREAN" }, row);
        Assert.Equal("SMART CAR", selection.txtItemName.text);
        Assert.False(selection.imgLock.activeSelf);
        Assert.False(gm.buttonContainer.activeSelf);

        Drag(1000, 540, 400);
        Assert.Equal("ICE CREAM TRUCK", Selected(selection));
        Assert.Equal("ICE CREAM TRUCK", selection.txtItemName.text);
        // A locked skin shows the lock and hides confirm; off Android the buy button stays hidden
        // too.
        Assert.True(selection.imgLock.activeSelf);
        Assert.False(selection.imgCarConfirm.gameObject.activeSelf);
        Assert.False(selection.imgBuy.gameObject.activeSelf);

        // A 240 pixel drag right over three moves steps back two cars, past SMART CAR to COP.
        Drag(1000, 540, 500, 660, 780);
        Assert.Equal("COP", Selected(selection));
        Assert.False(selection.imgLock.activeSelf);
        Assert.True(selection.imgCarConfirm.gameObject.activeSelf);

        selection.BtnConfirmClick();
        Assert.Equal("COP", gm.player.GetSkin().PrettyName);
        // The prefs keep the skin's object name, Cop, not its pretty name.
        Assert.Equal("Cop", PlayerPrefs.GetString("last car skin"));
        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
        Assert.False(selection.gameObject.activeSelf);
        // Confirm also empties the row of cars built for the selection.
        Assert.Equal(0, selection.carContainer.transform.childCount);
        Assert.True(gm.buttonContainer.activeSelf);
    }

    [Fact]
    public void ConfirmAndContinueRefuseALockedSkinWhileBackAndContinueOnAnOwnedOneReturnHome()
    {
        Scene scene = Launch.ToHomeScreen();
        GameManager gm = scene.gm;
        CarSelection selection = gm.carSelection;

        gm.BtnSelectCarClick();
        Engine.Step(1);
        Drag(1000, 540, 400);
        selection.BtnConfirmClick();
        gm.BtnContinueClick();
        Engine.Step(1);
        // On a locked skin both confirm and continue are refused: continue is not queued and the
        // mode stays CAR_SELECTION.
        Assert.False(gm.continueQueued);
        Assert.Equal(GameManager.GAME_MODE.CAR_SELECTION, gm.mode);
        Assert.Equal("SMART CAR", gm.player.GetSkin().PrettyName);

        // Back returns home and keeps the worn skin.
        selection.BtnBackClick();
        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
        Assert.False(selection.gameObject.activeSelf);
        Assert.Equal("SMART CAR", gm.player.GetSkin().PrettyName);

        gm.BtnSelectCarClick();
        Engine.Step(1);
        // On an owned skin, continue also returns home.
        gm.BtnContinueClick();
        Engine.Step(1);
        Assert.Equal(GameManager.GAME_MODE.HOME_SCREEN, gm.mode);
        Assert.False(selection.gameObject.activeSelf);
        Assert.Equal("SMART CAR", gm.player.GetSkin().PrettyName);
    }

    // On Android, where the buy button shows on locked skins. A reloaded scene finds the store
    // that the first one initialized.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void BuyingALockedSkinFailsUnpaidAndUnlocksItWhenTheStorePays(bool paid, bool reloaded)
    {
        Scene scene = Launch.ToHomeScreen(RuntimePlatform.Android);
        if (reloaded)
        {
            // The reloaded scene gets 350 frames to reach the home screen before the store is
            // used.
            scene = Scene.Load(RuntimePlatform.Android);
            Engine.Step(350);
        }
        GameManager gm = scene.gm;
        CarSelection selection = gm.carSelection;
        gm.BtnSelectCarClick();
        Engine.Step(1);
        // On the halved Android screen these coordinates are half those of the drags used off
        // Android.
        Drag(500, 270, 200);
        Assert.Equal("ICE CREAM TRUCK", Selected(selection));
        Assert.True(selection.imgBuy.gameObject.activeSelf);

        // Results are checked with no frame stepped, so the purchase outcome is in place when
        // BtnBuyClick returns.
        UnityPurchasing.PaysForTests = paid;
        selection.BtnBuyClick();

        // Only an unpaid purchase logs the failure, naming the skin's product id. A paid one
        // unlocks the skin, hides lock and buy, and offers confirm.
        Assert.Equal(!paid, Launch.Logged("OnPurchaseFailed: FAIL. Product: 'buy_car_ice_cream_truck', PurchaseFailureReason: PaymentDeclined"));
        Assert.Equal(paid ? 1 : 0, PlayerPrefs.GetInt("CAR_SKIN_IceCreamTruck_UNLOCKED"));
        Assert.Equal(!paid, selection.imgLock.activeSelf);
        Assert.Equal(!paid, selection.imgBuy.gameObject.activeSelf);
        Assert.Equal(paid, selection.imgCarConfirm.gameObject.activeSelf);
        // Confirm then puts on the bought skin, or leaves SMART CAR when unpaid.
        selection.BtnConfirmClick();
        Assert.Equal(paid ? "ICE CREAM TRUCK" : "SMART CAR", gm.player.GetSkin().PrettyName);
    }

    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, "RestorePurchases continuing: True")]
    [InlineData(RuntimePlatform.OSXPlayer, "RestorePurchases continuing: True")]
    [InlineData(RuntimePlatform.LinuxPlayer, "RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer")]
    [InlineData(RuntimePlatform.Android, "RestorePurchases FAIL. Not supported on this platform. Current = Android")]
    public void RestorePurchasesRunsOnApplePlatformsAndIsRefusedElsewhere(RuntimePlatform platform, string logged)
    {
        // One frame after Start, RestorePurchases continues on iPhone and macOS and logs a refusal
        // naming the platform elsewhere.
        Scene scene = Launch.Start(platform);
        Engine.Step(1);
        scene.gm.pm.RestorePurchases();
        Assert.True(Launch.Logged(logged));
        // No skin in the default set logs a missing product id.
        Assert.False(Launch.Logged("does not have a product id"));
    }

    [Fact]
    public void ASkinWithoutAProductIdIsLoggedAtStart()
    {
        Scene scene = Launch.Start();
        // A skin added under the skin assets before the first frame is found by the start-up
        // check, which logs its object name.
        GameObject skin = new GameObject("Hovercraft");
        skin.AddComponent<CarSkin>().PrettyName = "HOVERCRAFT";
        skin.transform.parent = scene.gm.skinAssetsContainer.transform;
        Engine.Step(1);
        Assert.True(Launch.Logged("ERROR: Car \"Hovercraft\" does not have a product id."));
    }
}
