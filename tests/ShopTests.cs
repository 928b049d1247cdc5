/*
 * Exercises purchases and ad rewards. Some tests raise the platform callbacks directly through
 * Day7InappManager.RaisePurchaseSucceeded and Day7OfferwallAds.RaiseOfferwallSuccess. Others send
 * OnClick to UIManager with a GameObject whose name encodes the button. Results are read from the
 * TestWorld.Gold, Draw and Listen totals, from PDataBase's items, packages and daily counters, and
 * from Day7ADLib's ad-free flag. BootWithUi builds the Panel_share hierarchy that package
 * purchases touch, using At to create child-index paths.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeNia;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 27-31: in-app purchases, the gold-to-ticket exchange, the offerwall, rewarded video and
/// the ad-free state.
/// </summary>
public class ShopTests
{
    /// <summary>
    /// Boot, then add the share panel that package purchases open. Also used by RewardTests.
    /// </summary>
    internal static void BootWithUi()
    {
        TestWorld.Boot();

        // Panel_share: child 0 is the share view; view 3/0/0 is the player avatar.
        GameObject share = Node(GameObject.Find("start"), "Panel_share");
        // At creates every index on each path, so later GetChild calls at these positions find an
        // object. Only the listed nodes get components.
        GameObject view = At(share, 0);
        view.SetActive(false);
        At(share, 1, 1);
        At(view, 2).AddComponent<UILabel>();
        At(view, 3, 1);
        At(view, 4);
        At(view, 5, 1, 1, 0, 0).AddComponent<UILabel>();
        GameObject body = At(view, 3, 0, 0, 0);
        // UI_Player goes on the parent of the body sprite. face, hair, acc and eyebrow are named
        // children of the body, and hair gets one more named child.
        body.transform.parent.gameObject.AddComponent<UI_Player>();
        body.AddComponent<UI2DSprite>();
        foreach (string part in new[] { "face", "hair", "acc", "eyebrow" })
            Node(body, part).AddComponent<UI2DSprite>();
        Node(body.transform.Find("hair").gameObject, "extra").AddComponent<UI2DSprite>();
    }

    /// <summary>The object at a child-index path, creating missing children on the way.</summary>
    internal static GameObject At(GameObject go, params int[] path)
    {
        // For each index, adds children named n plus the current child count until that index
        // exists, then steps into it. For example, At(view, 5, 1) on an empty view adds n0 to n5
        // and then n0 and n1 under n5.
        foreach (int i in path)
        {
            while (go.transform.childCount <= i)
                Node(go, "n" + go.transform.childCount);
            go = go.transform.GetChild(i).gameObject;
        }
        return go;
    }

    internal static GameObject Node(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static void Buy(string productId, int giveCash = 0)
    {
        // Every product reports a cost of 1000. giveCash defaults to 0, which the package rows
        // rely on.
        Day7InappManager.RaisePurchaseSucceeded(new Day7InappManager.Product
        {
            product_id = productId,
            product_give_cash = giveCash,
            product_cost = 1000,
        });
    }

    static void Click(string buttonName)
    {
        // SendMessage runs UIManager's OnClick with a new GameObject named after the button.
        UIManager.Instance.SendMessage("OnClick", new GameObject(buttonName));
    }

    [Fact]
    public void PremiumPackageDressesPlayerAndBoysAndTurnsAdsOff()
    {
        BootWithUi();
        // Fp is captured first so that each boy's gain can be checked as before plus 50 plus his
        // acc item's own Fp.
        int[] fpBefore = PData.boy.Select(b => b.Fp).ToArray();

        // Premium gives item 29, wears parts 25, 28, 26 and 27, sets the dress mission to 4, CP to
        // 50 and GP to 30, and grants every premium voice. Each boy also gets his acc item worn in
        // ChrItem slot 1. Ads go off, and buyPkg is saved.
        Buy("thevoice_gold_pk_premium");

        Assert.True(PDataBase.buyPkg[Enums.SKU.thevoice_gold_pk_premium]);
        Assert.Contains(29, PDataBase.items);
        Assert.Equal(new[] { 25, 28, 26, 27 }, PDataBase.parts.Take(4));
        Assert.Equal(4, PDataBase.mission[Enums.MissionType.dress]);
        Assert.Equal(50, PData.CP);
        Assert.Equal(30, PData.GP);
        foreach (int voice in Constants.premiumPackageVoice)
            Assert.Contains(voice, PDataBase.items);
        for (int i = 0; i < PData.boy.Length; i++)
        {
            XMLTable.BoyItemTable acc = PData.boy[i].GetItem(Enums.BoyItemType.acc);
            Assert.Contains(acc.id, PDataBase.items);
            Assert.Equal(acc.id, PData.ChrItem[i][1]);
            Assert.Equal(fpBefore[i] + 50 + acc.Fp, PData.boy[i].Fp);
        }
        Assert.True(PDataBase.IsADFree);
        Assert.True(Day7ADLib.Instance.IsAdFree);
        Assert.True(ES2.Exists(PDataBase.DataKey.ES2ID_pDataBase_buyPkg));
        TestWorld.NoErrors();
    }

    [Fact]
    public void AllDressPackageGivesUniformsHintsAndTheUniformMission()
    {
        BootWithUi();

        // All-dress wears each boy's uniform in ChrItem slot 0, grants hint item i for boy i and
        // item 24, and sets the uniform mission to 1.
        Buy("thevoice_gold_pk_alldress");

        Assert.True(PDataBase.buyPkg[Enums.SKU.thevoice_gold_pk_alldress]);
        Assert.Contains(24, PDataBase.items);
        Assert.Equal(40, PData.CP);
        Assert.Equal(30, PData.GP);
        for (int i = 0; i < PData.boy.Length; i++)
        {
            XMLTable.BoyItemTable uniform = PData.boy[i].GetItem(Enums.BoyItemType.uniform);
            Assert.Equal(uniform.id, PData.ChrItem[i][0]);
            Assert.Contains(XMLTable.ItemTable.GetItemInfo(XMLTable.ItemTable.Type.hint, i).id, PDataBase.items);
        }
        Assert.Equal(1, PDataBase.mission[Enums.MissionType.uniform]);
        Assert.True(Day7ADLib.Instance.IsAdFree);
        TestWorld.NoErrors();
    }

    // Wallet packages and plain gold SKUs; only 10000 and up and the packages remove ads.
    [Theory]
    [InlineData("thevoice_gold_pk_ticket", 0, 80UL, 0UL, true)]
    [InlineData("thevoice_gold_pk_gold", 0, 0UL, 75000UL, true)]
    [InlineData("thevoice_gold_3000", 3000, 0UL, 3000UL, false)]
    [InlineData("thevoice_gold_5000", 5200, 0UL, 5200UL, false)]
    [InlineData("thevoice_gold_10000", 11000, 0UL, 11000UL, true)]
    [InlineData("thevoice_gold_50000", 60000, 0UL, 60000UL, true)]
    public void PurchaseFillsTheWalletAndAdFreeOnlyForBigOnes(string id, int giveCash, ulong draw, ulong gold, bool adFree)
    {
        // Package rows pass no cash and get fixed amounts (80 draw tickets or 75000 gold). Gold
        // rows credit exactly the product's give cash, so thevoice_gold_5000 yields 5200. Ads go
        // off from 10000 up.
        BootWithUi();

        Buy(id, giveCash);

        Assert.Equal(draw, TestWorld.Draw);
        Assert.Equal(gold, TestWorld.Gold);
        Assert.Equal(adFree, Day7ADLib.Instance.IsAdFree);
        TestWorld.NoErrors();
    }

    // Slip 11: a re-delivered purchase or a coupon for an owned package grants again instead of
    // throwing.
    [Fact]
    public void SecondGrantOfAPackageGrantsAgain()
    {
        BootWithUi();
        Buy("thevoice_gold_pk_ticket");
        Buy("thevoice_gold_pk_ticket");
        // Two purchases and a coupon with compIdx 4 make three grants of the ticket package,
        // giving 3 × 80 = 240 draw tickets.
        UIManager.CouponReward(new CouponServerData.Reward { compIdx = 4, compCnt = 1 });
        Assert.Equal(240UL, TestWorld.Draw);
        Assert.True(PDataBase.buyPkg[Enums.SKU.thevoice_gold_pk_ticket]);
        Assert.True(PDataBase.IsADFree);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData("IAB0", "thevoice_gold_3000")]
    [InlineData("IAB5", "thevoice_gold_pk_premium")]
    [InlineData("btnIAB8", "thevoice_gold_pk_ticket")]
    public void BuyButtonAsksBillingForTheSkuOfItsNumber(string button, string sku)
    {
        BootWithUi();
        var log = new List<string>();
        // The log captures the billing request line asserted below.
        Application.logMessageReceived += (msg, stack, type) => log.Add(msg);

        int items = PDataBase.items.Count;

        // The number in the button name picks the SKU: IAB0 is thevoice_gold_3000, IAB5 the
        // premium package, and the btn prefix form IAB8 is the ticket package.
        Click(button);

        Assert.Contains("[Day7InappManager] InappPurchase " + sku + " (not paid)", log);
        // The billing stand-in never pays, so nothing is granted.
        Assert.Equal(0UL, TestWorld.Gold + TestWorld.Draw + TestWorld.Listen);
        Assert.Equal(items, PDataBase.items.Count);
        Assert.Empty(PDataBase.buyPkg);
        Assert.False(PDataBase.IsADFree);
        TestWorld.NoErrors();
    }

    // Job 28: row n of the exchange table sets price, count and bonus.
    [Theory]
    [InlineData("puBuyGacha2", 7500UL, 11UL, 0UL)]
    [InlineData("puBuyGacha0", 750UL, 1UL, 0UL)]
    [InlineData("puBuyListen4", 50000UL, 0UL, 55UL)]
    [InlineData("puBuyListen1", 5000UL, 0UL, 5UL)]
    public void ExchangeSpendsGoldForTickets(string button, ulong price, ulong draw, ulong listen)
    {
        BootWithUi();
        // Gold is seeded 10 above the price so that exactly 10 remains. For example, puBuyGacha2
        // costs 7500 for 11 draw tickets, and puBuyListen4 costs 50000 for 55 listen tickets.
        PDataBase.AddWealth(price + 10, WealthInfo.Type.cash, false);

        Click(button);

        Assert.Equal(10UL, TestWorld.Gold);
        Assert.Equal(draw, TestWorld.Draw);
        Assert.Equal(listen, TestWorld.Listen);
        Assert.True(UIFramework.Instance.isPopup());
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData("puBuyGacha1", 3749UL)]
    [InlineData("puBuyListen0", 999UL)]
    public void ExchangeRefusesWhenGoldIsShort(string button, ulong gold)
    {
        BootWithUi();
        // A balance below the row's price is left untouched, no ticket is added, and the popup
        // text names the missing currency.
        PDataBase.AddWealth(gold, WealthInfo.Type.cash, false);

        Click(button);

        Assert.Equal(gold, TestWorld.Gold);
        Assert.Equal(0UL, TestWorld.Draw + TestWorld.Listen);
        Assert.Equal("Not enough 골드", UIFramework.Instance.label[1].GetComponent<UILabel>().text);
        TestWorld.NoErrors();
    }

    // Job 28: the legacy charge popup marks the tab of each bought package (SKUs 5-8) at its start.
    [Fact]
    public void LegacyChargePopupMarksTheBoughtPackage()
    {
        BootWithUi();
        PDataBase.BuyInappPackage(Enums.SKU.thevoice_gold_pk_gold);
        // Tabs 5 to 8 each get child 1 present and child 0 inactive. After the start, only tab 7,
        // the bought pk_gold, shows child 0 and hides child 1.
        GameObject[] tabs = Enumerable.Range(5, 4).Select(n => new GameObject("puChargeTab0Pkg" + n)).ToArray();
        foreach (GameObject tab in tabs)
        {
            At(tab, 1);
            At(tab, 0).SetActive(false);
        }

        new GameObject("puCharge").AddComponent<UI_puCharge>();
        // One tick lets the new UI_puCharge start.
        EngineHost.Tick();

        Assert.Equal(new[] { false, false, true, false }, tabs.Select(t => At(t, 0).activeSelf));
        Assert.Equal(new[] { true, true, false, true }, tabs.Select(t => At(t, 1).activeSelf));
        TestWorld.NoErrors();
    }

    // Job 29: points plus the 1000 bonus while fewer than 3 offerwall rewards were paid today.
    [Theory]
    [InlineData(0, 1500UL, 1)]
    [InlineData(2, 1500UL, 3)]
    [InlineData(3, 500UL, 3)]
    public void OfferwallPaysPointsAndTheDailyBonusUpToThree(int doneToday, ulong gold, int countAfter)
    {
        BootWithUi();
        for (int i = 0; i < doneToday; i++)
            PDataBase.UpdateDailyMission(Enums.DailyMissionType.free);

        // 500 points plus the 1000 bonus make 1500 while the count is under 3. At 3 only the 500
        // is paid and the count stays 3.
        Day7OfferwallAds.RaiseOfferwallSuccess(500);

        Assert.Equal(gold, TestWorld.Gold);
        Assert.Equal(countAfter, PDataBase.dailyMission[Enums.DailyMissionType.free]);
        TestWorld.NoErrors();
    }

    // Job 30: the video button's index picks the callback; 100 gold while fewer than 5 today.
    [Theory]
    [InlineData("videoAD_2", 0, 100UL, 1)]
    [InlineData("videoAD_3", 4, 100UL, 5)]
    [InlineData("videoAD_4", 5, 0UL, 5)]
    public void VideoAdRunsItsCallbackAndPays100UpToFive(string button, int doneToday, ulong gold, int countAfter)
    {
        BootWithUi();
        for (int i = 0; i < doneToday; i++)
            PDataBase.UpdateDailyMission(Enums.DailyMissionType.video);
        var called = new List<int>();
        // Each callback adds its own index, so the list shows which one the button ran.
        UIManager.sDateVideoAdAct = () => called.Add(2);
        UIManager.bcstPuVideoAdAct = () => called.Add(3);
        UIManager.bcstSVoiceVideoAdAct = () => called.Add(4);

        Click(button);
        EngineHost.Run(1f);

        // The text from index 8 on is the digit after videoAD_, so videoAD_3 expects callback 3.
        // 100 gold and one count step are given while fewer than 5 are done, and nothing at 5.
        Assert.Equal(new[] { int.Parse(button.Substring(8)) }, called);
        Assert.Equal(gold, TestWorld.Gold);
        Assert.Equal(countAfter, PDataBase.dailyMission[Enums.DailyMissionType.video]);
        TestWorld.NoErrors();
    }

    // Job 31: a stored ad-free purchase is applied to the ad SDK again at the next start.
    [Theory]
    [InlineData("thevoice_gold_30000", true)]
    [InlineData("thevoice_gold_3000", false)]
    public void AdFreeIsReappliedAtTheNextStart(string id, bool adFree)
    {
        BootWithUi();
        // Only 1 cash is given, so the ad-free result depends on the SKU and not on the amount:
        // thevoice_gold_30000 is ad-free and thevoice_gold_3000 is not.
        Buy(id, 1);

        // Reset, Init and BootScene.Load rebuild the engine from storage, and the wait for two
        // scenes lets the boot finish before the ad SDK flag is read.
        EngineHost.Reset();
        PDataBase.Init();
        BootScene.Load();
        EngineHost.RunUntil(() => BCSceneManager.Instance.SceneCount() == 2, 5f);

        Assert.Equal(adFree, Day7ADLib.Instance.IsAdFree);
        TestWorld.NoErrors();
    }
}
