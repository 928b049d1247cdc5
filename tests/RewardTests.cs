/*
 * Tests for coupon redemption, server time events, follow events, Twitter shares and the review
 * button. Small helpers build just enough UI for each flow. Clicks are simulated by sending
 * OnClick to a receiver with a GameObject named after the button. Results are read back from the
 * wallet totals on TestWorld, PDataBase flags, the ES2 save, the notice or popup labels, and
 * captured log output.
 */
using System.Collections.Generic;
using FenbeNia;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 34-38: coupons, server time events, social follow events, Twitter shares and the review
/// prompt.
/// </summary>
public class RewardTests
{
    /// <summary>
    /// Returns the label text of the notice only while the notice is active, otherwise null, so a
    /// test can tell "no notice" apart from an empty message.
    /// </summary>
    static string Notice
    {
        get
        {
            GameObject notice = UIFramework.Instance.notice;
            return notice.activeSelf ? notice.GetComponentInChildren<UILabel>().text : null;
        }
    }

    /// <summary>
    /// Reads the popup label at index puType only while a popup is open, otherwise null.
    /// </summary>
    static string PopupText(int puType)
    {
        return UIFramework.Instance.isPopup() ? UIFramework.Instance.label[puType].GetComponent<UILabel>().text : null;
    }

    static void Click(string buttonName)
    {
        // The receiver gets a fresh GameObject named after the button, which is how these tests
        // choose which button was pressed.
        UIManager.Instance.SendMessage("OnClick", new GameObject(buttonName));
    }

    static List<string> CaptureLog()
    {
        // Collects every message logged after this call, so tests can check that a step did or did
        // not log something.
        var log = new List<string>();
        Application.logMessageReceived += (msg, stack, type) => log.Add(msg);
        return log;
    }

    /// <summary>The main scene's coupon popup (input and PuCoupon) and its click receiver.</summary>
    static Scene_mainClickEvent CouponPopup()
    {
        // The coupon view starts inactive and is wired to a PuCoupon with an input and a label,
        // and the GUI@main receiver is given that PuCoupon before the "puCoupon" click opens the
        // popup.
        GameObject panel = new GameObject("Panel_puCoupon");
        GameObject view = ShopTests.At(panel, 0);
        view.SetActive(false);
        PuCoupon coupon = view.AddComponent<PuCoupon>();
        coupon.mInputText = ShopTests.Node(view, "input").AddComponent<UIInput>();
        coupon.mInputText.gameObject.AddComponent<UILabel>();
        Scene_mainClickEvent receiver = new GameObject("GUI@main").AddComponent<Scene_mainClickEvent>();
        receiver.puCoupon = coupon;
        UIManager.Instance.SendMessage("OnClick", new GameObject("puCoupon"));
        return receiver;
    }

    static void EnterCoupon(Scene_mainClickEvent receiver, string code)
    {
        receiver.puCoupon.mInputText.value = code;
        receiver.SendMessage("OnClick", new GameObject("coupon"));
        // Runs the engine for 0.2 seconds so the server round trip and its reward or notice
        // complete before the test asserts.
        EngineHost.Run(0.2f);
    }

    // Job 34: the code is upper-cased and regrouped before the server sees it.
    [Fact]
    public void CouponTypedLooselyIsRedeemedAndPaysItsReward()
    {
        ShopTests.BootWithUi();
        Scene_mainClickEvent receiver = CouponPopup();

        // Typed in lower case with a single hyphen, yet redeemed as the grouped code: 1000 gold,
        // the ad-free flag, and a cleared input box.
        EnterCoupon(receiver, "gold1000-2020");

        Assert.Equal(1000UL, TestWorld.Gold);
        Assert.True(PDataBase.IsADFree);
        Assert.Equal(string.Empty, receiver.puCoupon.mInputText.value);
        TestWorld.NoErrors();
    }

    // Server error codes map to their message rows (CUA: single-use code taken, CUBU: already
    // redeemed by this player).
    [Theory]
    [InlineData("", null, 6)]
    [InlineData("ab-c", null, 4)]
    [InlineData("zzzz-zzzz-zz", null, 0)]
    [InlineData("OLDG-OLD5-0000", null, 3)]
    [InlineData("TICK-ETS5-0001", "TICK-ETS5-0001", 2)]
    [InlineData("GOLD-1000-2020", "GOLD-1000-2020", 1)]
    public void RefusedCouponShowsTheMessageOfItsErrorCode(string code, string redeemedBefore, int row)
    {
        ShopTests.BootWithUi();
        Scene_mainClickEvent receiver = CouponPopup();
        if (redeemedBefore != null)
            EnterCoupon(receiver, redeemedBefore);
        // Hides any notice left from the earlier redemption, so the assertion reads only the
        // notice for the refused code.
        UIFramework.Instance.notice.SetActive(false);
        // The sum of the three wallets must be unchanged after a refusal; a partial payout would
        // change it.
        ulong wallet = TestWorld.Gold + TestWorld.Draw + TestWorld.Listen;

        EnterCoupon(receiver, code);

        // Trace: an empty code gives row 6, "ab-c" gives row 4, an unknown code gives row 0, and
        // entering a code a second time gives row 2 or row 1, depending on the code.
        Assert.Equal(XMLTable.StringTable.GetMent(Enums.StringTableType.coupon_fail_message, row), Notice);
        Assert.Equal(wallet, TestWorld.Gold + TestWorld.Draw + TestWorld.Listen);
        TestWorld.NoErrors();
    }

    // Every compIdx kind; packages (2-5) also switch the ad SDK off, any coupon sets the flag.
    [Theory]
    [InlineData(0, 0, 0UL, 0UL, 1200UL, false, "Panel_puGetReservation")]
    [InlineData(1, 700, 0UL, 0UL, 700UL, false, null)]
    [InlineData(4, 1, 80UL, 0UL, 0UL, true, null)]
    [InlineData(5, 1, 0UL, 0UL, 75000UL, true, null)]
    [InlineData(6, 5, 5UL, 0UL, 0UL, false, null)]
    [InlineData(7, 9, 0UL, 9UL, 0UL, false, null)]
    [InlineData(8, 1, 4UL, 0UL, 1500UL, false, "Panel_puGetCouponEvent")]
    public void CouponRewardPaysByItsKind(int compIdx, int compCnt, ulong draw, ulong listen, ulong gold, bool sdkAdFree, string panel)
    {
        ShopTests.BootWithUi();
        // When a kind opens a popup panel, its view is created inactive so the assertion can show
        // that the reward turned it on.
        GameObject view = panel == null ? null : ShopTests.At(new GameObject(panel), 0);
        if (view != null)
            view.SetActive(false);

        UIManager.CouponReward(new CouponServerData.Reward { compIdx = compIdx, compCnt = compCnt });

        Assert.Equal(draw, TestWorld.Draw);
        Assert.Equal(listen, TestWorld.Listen);
        Assert.Equal(gold, TestWorld.Gold);
        // Every kind sets the ad-free flag, while only rows 4 and 5 also expect the ad SDK to
        // switch to ad-free.
        Assert.True(PDataBase.IsADFree);
        Assert.Equal(sdkAdFree, Day7ADLib.Instance.IsAdFree);
        if (view != null)
            Assert.True(view.activeSelf);
        if (compIdx == 0)
            Assert.Subset(PDataBase.items, new HashSet<int>(Constants.reserveRewardVoice));
        TestWorld.NoErrors();
    }

    [Fact]
    public void PackageCouponsGiveThePackageContents()
    {
        ShopTests.BootWithUi();

        // Kinds 2 and 3 mark their package SKUs as bought and add their contents, including items
        // 29 and 24, and the ad SDK ends ad-free.
        UIManager.CouponReward(new CouponServerData.Reward { compIdx = 2, compCnt = 1 });
        UIManager.CouponReward(new CouponServerData.Reward { compIdx = 3, compCnt = 1 });

        Assert.True(PDataBase.buyPkg[Enums.SKU.thevoice_gold_pk_premium]);
        Assert.True(PDataBase.buyPkg[Enums.SKU.thevoice_gold_pk_alldress]);
        Assert.Contains(29, PDataBase.items);
        Assert.Contains(24, PDataBase.items);
        Assert.True(Day7ADLib.Instance.IsAdFree);
        TestWorld.NoErrors();
    }

    // Job 35: the main menu asks for events at start and pays each open one (events.json:
    // welcome_tickets = 3 draw tickets + 500 gold; launch_2018 is over).
    [Fact]
    public void MainMenuPaysTheOpenTimeEvent()
    {
        ShopTests.BootWithUi();
        // The main scene needs three option sliders and the daily panel labels before it starts,
        // so they are created first.
        UIManager.Instance.sliderOptions = new UISlider[3];
        string[] sliders = { "bgm", "sfx", "voice" };
        for (int i = 0; i < 3; i++)
            UIManager.Instance.sliderOptions[i] = new GameObject(sliders[i]).AddComponent<UISlider>();
        GameObject daily = new GameObject("Panel_puDaily");
        ShopTests.At(daily, 0, 1, 1, 1).AddComponent<UILabel>();
        ShopTests.At(daily, 0, 2, 0).AddComponent<UILabel>();
        GameObject main = new GameObject("main");
        // The scene object is built inactive and switched on only after its fields are set, so its
        // start-up code sees couponBtn and boyFaces in place.
        main.SetActive(false);
        Scene_main scene = main.AddComponent<Scene_main>();
        scene.couponBtn = ShopTests.Node(main, "couponBtn");
        scene.boyFaces = new GameObject[0];

        main.SetActive(true);
        // Waits up to 3 seconds for the draw tickets, then 0.2 seconds more so the rest of the
        // event payout and its popup can finish.
        EngineHost.RunUntil(() => TestWorld.Draw > 0, 3f);
        EngineHost.Run(0.2f);

        Assert.Equal(3UL, TestWorld.Draw);
        Assert.Equal(500UL, TestWorld.Gold);
        Assert.Equal(0UL, TestWorld.Listen);
        Assert.True(UIFramework.Instance.isPopup());
        TestWorld.NoErrors();
    }

    // compIdx 0/1/2 = draw/listening/gold.
    [Theory]
    [InlineData(0, 7UL, 0UL, 0UL)]
    [InlineData(1, 0UL, 7UL, 0UL)]
    [InlineData(2, 0UL, 0UL, 7UL)]
    public void TimeEventRewardAddsToTheWalletOfItsKind(int compIdx, ulong draw, ulong listen, ulong gold)
    {
        ShopTests.BootWithUi();

        // The same count of 7 is used for every row, so only the wallet chosen by compIdx changes.
        UIManager.TimeEventReward(new DataServerEvent.Reward { compIdx = compIdx, compCnt = 7 });

        Assert.Equal(draw, TestWorld.Draw);
        Assert.Equal(listen, TestWorld.Listen);
        Assert.Equal(gold, TestWorld.Gold);
        Assert.True(UIFramework.Instance.isPopup());
        TestWorld.NoErrors();
    }

    // Job 36: each follow event (3 = Twitter compose, 4-9 = follow pages) pays 300 gold once.
    [Theory]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    [InlineData(7)]
    [InlineData(8)]
    [InlineData(9)]
    public void FollowEventPays300Once(int idx)
    {
        ShopTests.BootWithUi();

        Click("evt" + idx);
        EngineHost.Run(0.2f);
        Assert.Equal(300UL, TestWorld.Gold);
        Assert.True(PDataBase.isClearWealthEvent[idx]);

        // A second click on the same event leaves the gold at 300, because the cleared flag blocks
        // a repeat payout.
        Click("evt" + idx);
        EngineHost.Run(0.2f);
        Assert.Equal(300UL, TestWorld.Gold);
        TestWorld.NoErrors();
    }

    // Job 37: reward tier by share key range; the reward flag is set and saved.
    [Theory]
    [InlineData(Enums.SNSShareList.nDate_0_0, 100UL)]
    [InlineData(Enums.SNSShareList.nEnding, 100UL)]
    [InlineData(Enums.SNSShareList.pDress_0_0, 30UL)]
    [InlineData(Enums.SNSShareList.pDress_2_3, 30UL)]
    [InlineData(Enums.SNSShareList.pDress_set_0, 150UL)]
    [InlineData(Enums.SNSShareList.bDress_5_1, 30UL)]
    [InlineData(Enums.SNSShareList.pDress_special, 150UL)]
    [InlineData(Enums.SNSShareList.pDress_unity, 150UL)]
    [InlineData(Enums.SNSShareList.coupleDress_5_1, 100UL)]
    public void ShareRewardFollowsTheShareKeyRange(Enums.SNSShareList idx, ulong gold)
    {
        ShopTests.BootWithUi();

        // Trace: a date key pays 100, a single dress piece pays 30, sets and special dresses pay
        // 150, and couple dresses pay 100.
        PDataBase.ShareSNS(idx, Enums.SNSType.twitter, Enums.SNSShareState.reward);

        Assert.Equal(gold, TestWorld.Gold);
        Assert.True(PDataBase.isSNSShare[(int)idx, (int)Enums.SNSType.twitter, (int)Enums.SNSShareState.reward]);
        // Reloading the flag array from ES2 shows that the flag was written to the save, not only
        // set in memory.
        Assert.True(ES2.Load3DArray<bool>(PDataBase.DataKey.ES2ID_pDataBase_isSNSShare)[(int)idx, 0, 1]);
        TestWorld.NoErrors();
    }

    // "shareTW" signs in, posts once signed in, and the post pays the share reward (slip 3).
    [Fact]
    public void SharingAnIllustrationOnTwitterPaysItsReward()
    {
        ShopTests.BootWithUi();
        // The share target is set before the click, because "shareTW" posts whatever snsShareInfo
        // holds.
        UIManager.snsShareInfo = new SNSShareInfo(Enums.SNSShareList.nDate_0_0, null, "share");

        Click("shareTW");
        EngineHost.Run(0.5f);

        Assert.Equal(100UL, TestWorld.Gold);
        Assert.True(PDataBase.isSNSShare[0, (int)Enums.SNSType.twitter, (int)Enums.SNSShareState.reward]);
        TestWorld.NoErrors();
    }

    // A target already rewarded is refused with the "shareFail" popup; index 71 is the last key.
    [Theory]
    [InlineData(Enums.SNSShareList.sDate_0_0)]
    [InlineData(Enums.SNSShareList.coupleDress_5_1)]
    public void ShareOfAnAlreadyRewardedTargetIsRefused(Enums.SNSShareList idx)
    {
        ShopTests.BootWithUi();
        // Adds the screenShot component the share flow expects, and marks the target as already
        // rewarded before the share is tried.
        new GameObject("screenShot").AddComponent<screenShot>();
        PDataBase.ShareSNS(idx, Enums.SNSType.twitter, Enums.SNSShareState.reward);
        UIManager.snsShareInfo = new SNSShareInfo(idx, null, "share");
        List<string> log = CaptureLog();

        Click("shareTW");
        EngineHost.Run(0.5f);

        Assert.Equal(XMLTable.StringTable.GetMent(Enums.StringTableType.shareFail, 0), PopupText(0));
        // No Twitter manager log lines means the refusal came before any post was attempted.
        Assert.DoesNotContain(log, m => m.StartsWith("[AndroidTwitterManager]"));
        TestWorld.NoErrors();
    }

    // Job 38: the review button opens the store page once and remembers it.
    [Fact]
    public void ReviewOpensTheStoreOnlyOnce()
    {
        ShopTests.BootWithUi();
        List<string> log = CaptureLog();

        Click("review");
        Click("review");

        // Two clicks log the store URL only once, and the saved flag shows the state that stops a
        // second open.
        Assert.Single(log, m => m == "OpenURL: " + Constants.storeURL[0]);
        Assert.True(ES2.Load<bool>(PDataBase.DataKey.ES2ID_pDataBase_isClearReview));
        TestWorld.NoErrors();
    }
}
