/*
 * Drives the main menu, the lobby and the charge shop through their scene scripts by building,
 * under the booted scene, the named objects and components those scripts look up, then running the
 * engine and asserting on game state and on what became active. Boot marks every tutorial cleared,
 * and Enter swaps scenes and waits for the new one. Lobby and OpenMain add the scene script to an
 * inactive holder, set its fields, then activate it, so the script wakes on a complete tree.
 * ChargeShop fills the shared charge popup prefab before any click opens it. Clicks go to
 * UIManager's OnClick with a new object named as the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenbeNia;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 4 (main menu entry), 18 (lobby screen and its scheduled popups) and 26 (charge shop and
/// the charge-induce prompt).
/// </summary>
public class MenuTests
{
    // ---- Job 4: main menu ----

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void MainMenuFetchesTimeSignsInShowsClearedFacesAndGrantsMissingVoices(int loginFlag, bool signedIn)
    {
        Boot();
        PDataBase.LoginFlag = loginFlag;
        // Boy 2 is the cleared boy, so only face 2 shows its child 0 and every other face shows
        // its child 1.
        PData.ClearBoy.SetClearBoyNo(2);
        // Episode 11 is cleared with boy 3 and episode 24 with boy 0; the reward voice table is
        // read by boy, with column 0 for episode 11 and column 1 for episode 24.
        PDataBase.SetDateClear(11, 3);
        PDataBase.SetDateClear(24, 0);
        // The daily popup gets the labels its filling reaches, and its child 0 starts hidden so
        // the later check shows the menu opened it.
        GameObject daily = Path(Enter(UIManager.Scene.main), "Panel_puDaily");
        Label(daily, 0, 1, 1, 1);
        Label(daily, 0, 2, 0);
        At(daily, 0).SetActive(false);

        Scene_main menu = OpenMain(out GameObject[] faces);
        // A server time within a minute of the local clock shows the time request has finished;
        // the wait gives up after five seconds.
        Assert.True(EngineHost.RunUntil(() => PDataBase.serverTime > DateTime.Now.AddMinutes(-1), 5f));

        // Only LoginFlag 1 leads to a login; with 0 the cloud manager reports none.
        Assert.Equal(signedIn, CloudSaveManager.Instance.IsLogin());
        Assert.True(menu.couponBtn.activeSelf);
        Assert.True(AudioController.IsPlaying(Constants.mainBGM));
        for (int i = 0; i < faces.Length; i++)
        {
            Assert.Equal(i == 2, At(faces[i], 0).activeSelf);
            Assert.Equal(i != 2, At(faces[i], 1).activeSelf);
        }
        Assert.True(At(daily, 0).activeSelf);
        // The reward is written with plain ToString, so no thousands separator.
        Assert.Equal(Constants.GoldEventReward.ToString(), At(daily, 0, 1, 1, 1).GetComponent<UILabel>().text);
        // Voices of cleared date stories: boy 3's episode-11 voice, boy 0's episode-24 voice.
        Assert.Contains(Constants.sDateStoryRewardVoice[3, 0], PDataBase.items);
        Assert.Contains(Constants.sDateStoryRewardVoice[0, 1], PDataBase.items);
        // The other two cells of those table rows stay ungranted, so the grant follows both the
        // boy and the episode.
        Assert.DoesNotContain(Constants.sDateStoryRewardVoice[0, 0], PDataBase.items);
        Assert.DoesNotContain(Constants.sDateStoryRewardVoice[3, 1], PDataBase.items);
        // The grant is also written to the ES2 items store, not only to memory.
        Assert.Contains(Constants.sDateStoryRewardVoice[3, 0], ES2.LoadHashSet<int>(PDataBase.DataKey.ES2ID_pDataBase_items));
        TestWorld.NoErrors();
    }

    // ---- Job 18: lobby ----

    [Fact]
    public void LobbyStartShowsBadgesThePackageButtonAndTheReviewPopupAtEpisodeTwo()
    {
        Boot();
        // Episode 2 schedules the review popup; GP 150 and mileage 300 each reach the first tier,
        // so room and gacha both get a badge.
        PData.CurEpisode = 2;
        PData.GP = 150;
        PData.Mileage = 300;

        Scene_lobby lobby = Lobby();
        // After 0.7 seconds the scheduled popup is expected to be open; the episode tests below
        // wait the same.
        EngineHost.Run(0.7f);

        Assert.True(lobby.leftMenu.activeSelf);
        Assert.False(lobby.leftBoyMenu.activeSelf);
        Assert.True(lobby.packageBtn.activeSelf);
        // A badge is any child under the button object, and Lobby builds room and gacha with no
        // children.
        Assert.True(HasBadge("room"));
        Assert.True(HasBadge("gacha"));
        GameObject review = At(GameObject.Find("Panel_puReview"), 0);
        Assert.True(review.activeSelf);
        // The review text is string 0 of the review table, written to the label Lobby built at
        // 3/1/0/0.
        Assert.Equal(XMLTable.StringTable.GetMent(Enums.StringTableType.review, 0), At(review, 3, 1, 0, 0).GetComponent<UILabel>().text);
        Assert.True(UIManager.IsPuName("Panel_puReview"));
        TestWorld.NoErrors();
    }

    // Room: free tickets earned by GP tier (1 from 150 … 4 from 500) against those used; gacha:
    // mileage tiers 300/500 against mileage draws taken; the package button goes only when all
    // four packages are bought.
    [Theory]
    [InlineData(149, 0, false, 299, 0, false, 0, true)]
    [InlineData(150, 1, false, 300, 1, false, 3, true)]
    [InlineData(300, 1, true, 499, 0, true, 4, false)]
    [InlineData(499, 2, true, 500, 1, true, 0, true)]
    [InlineData(500, 3, true, 500, 2, false, 0, true)]
    [InlineData(500, 4, false, 900, 2, false, 0, true)]
    public void LobbyMarksFollowTheTiersAndPackages(int gp, int roomFree, bool roomBadge, int mileage, int mileageGacha, bool gachaBadge, int packages, bool packageShown)
    {
        // Row three traced: GP 300 earns two tickets against one used, so the room gets a badge;
        // mileage 499 earns one draw against none taken, so gacha gets one; four packages hide the
        // button.
        Boot();
        PData.GP = gp;
        PData.RoomFree = roomFree;
        PData.Mileage = mileage;
        PData.MileageGacha = mileageGacha;
        Enums.SKU[] all = { Enums.SKU.thevoice_gold_pk_ticket, Enums.SKU.thevoice_gold_pk_gold, Enums.SKU.thevoice_gold_pk_alldress, Enums.SKU.thevoice_gold_pk_premium };
        // Buys the first n of the four SKUs, so n = 4 is the only row with every package bought.
        foreach (Enums.SKU sku in all.Take(packages))
            PDataBase.BuyInappPackage(sku);

        Scene_lobby lobby = Lobby();

        Assert.Equal(roomBadge, HasBadge("room"));
        Assert.Equal(gachaBadge, HasBadge("gacha"));
        Assert.Equal(packageShown, lobby.packageBtn.activeSelf);
        TestWorld.NoErrors();
    }

    // Review at 2/15 unless done, favor at 10/23, boy choice at 8/17/22; nothing at other episodes.
    [Theory]
    [InlineData(15, false, "Panel_puReview")]
    [InlineData(15, true, null)]
    [InlineData(23, false, "Panel_puFavor")]
    [InlineData(22, false, "Panel_puLobby")]
    [InlineData(3, false, null)]
    public void LobbyOpensTheScheduledPopupOfTheEpisode(int episode, bool reviewDone, string popup)
    {
        Boot();
        PData.CurEpisode = episode;
        // A done review stops the episode-15 review, so that row expects no popup at all.
        PDataBase.IsClearReview = reviewDone;

        Lobby();
        EngineHost.Run(0.7f);

        // Each of the three popups must be open exactly when it is the expected one, so a wrong
        // extra popup fails as well.
        foreach (string name in new[] { "Panel_puReview", "Panel_puFavor", "Panel_puLobby" })
            Assert.Equal(name == popup, At(GameObject.Find(name), 0).activeSelf);
        TestWorld.NoErrors();
    }

    [Fact]
    public void BoyChoicePopupListsTheBoysAndOpensOncePerRun()
    {
        Boot();
        PData.CurEpisode = 17;

        Lobby();
        EngineHost.Run(0.7f);
        Assert.True(At(GameObject.Find("Panel_puLobby"), 0).activeSelf);
        Transform grid = GameObject.Find("GridBoyChoice").transform;
        // Each choice row holds its boy index in grid order.
        for (int i = 0; i < grid.childCount; i++)
            Assert.Equal(i, grid.GetChild(i).GetComponent<ItemBoyChoice>().idx);

        // Leaving for main and entering again with the static flags kept is a second visit in the
        // same run, where the popup must stay shut.
        Enter(UIManager.Scene.main);
        Lobby(false);
        EngineHost.Run(0.7f);
        Assert.False(At(GameObject.Find("Panel_puLobby"), 0).activeSelf);
        TestWorld.NoErrors();
    }

    // Closing the daily premium popup over the episode-15 review popup leaves the review popup,
    // whose own button still closes it.
    [Fact]
    public void ClosingTheTopPopupKeepsTheOneBeneathClosable()
    {
        Boot();
        PData.CurEpisode = 15;
        Scene_lobby lobby = Lobby();
        GameObject review = At(GameObject.Find("Panel_puReview"), 0);
        GameObject premium = At(GameObject.Find("Panel_puPremium"), 0);
        // Both popups get a PrinotoLayer before the premium one opens.
        review.AddComponent<PrinotoLayer>();
        premium.AddComponent<PrinotoLayer>();
        // The premium popup opens after a delay, so once it shows, the episode-15 review popup is
        // already open beneath it.
        Assert.True(EngineHost.RunUntil(() => premium.activeSelf, 5f));

        // This close click goes to UIManager and shuts only the top popup.
        Click(new GameObject("close"));
        Assert.False(premium.activeSelf);
        Assert.True(review.activeSelf);
        // The review close is sent to the lobby script, not to UIManager.
        lobby.SendMessage("OnClick", new GameObject("reviewClose"));
        Assert.False(review.activeSelf);
        // Both closes also leave the topPanel stack, which ends empty.
        Assert.Empty(UIManager.Instance.topPanel);
        TestWorld.NoErrors();
    }

    [Fact]
    public void FavorPopupFillsCharmAndAffectionBarsAndMarksFullBoys()
    {
        Boot();
        PData.CurEpisode = 10;
        PData.CP = 60;
        // Boy 1 at exactly his maximum counts as full; boy 4 at 30 is partway.
        PData.boy[1].Fp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, 1).Value;
        PData.boy[4].Fp = 30;

        Lobby();
        EngineHost.Run(4f);

        float maxCp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxCp).Value;
        // Charm bar value is CP over maxCp, so 60 CP against a maximum of 150 would read 0.4; bars
        // are compared to three decimal places.
        Assert.Equal(60 / maxCp, GameObject.Find("puFavor_slider").GetComponent<UISlider>().value, 3);
        Transform grid = GameObject.Find("puFavorGrid").transform;
        for (int i = 0; i < grid.childCount; i++)
        {
            float maxFp = XMLTable.ConstantsTable.GetTable(XMLTable.ConstantsTable.Type.maxFp, i).Value;
            // Affection bars use TotalFp, not Fp, over each boy's own maxFp.
            Assert.Equal(PData.boy[i].TotalFp / maxFp, grid.GetChild(i).GetComponent<UIProgressBar>().value, 3);
            // Only boy 1's full mark at 1/0 shows.
            Assert.Equal(i == 1, At(grid.GetChild(i).gameObject, 1, 0).activeSelf);
        }
        TestWorld.NoErrors();
    }

    // ---- Job 26: charge shop ----

    [Fact]
    public void ChargeShopFillsItsTabsRowsAndOwnedMarksAndClosingWithoutABuyPrompts()
    {
        ChargeShop();
        // The one package bought here is shown on card 2, where the owned mark replaces the buy
        // button.
        PDataBase.BuyInappPackage(Enums.SKU.thevoice_gold_pk_gold);
        // Four videos watched today, out of a daily five, read as (4/5).
        for (int i = 0; i < 4; i++)
            PDataBase.UpdateDailyMission(Enums.DailyMissionType.video);

        Click(new GameObject("puCharge"));

        GameObject pu = UIManager.Instance.topPanel.Peek();
        Assert.Equal("Panel_puCharge(Clone)", pu.name);
        // The shop is opened under the current scene's root.
        Assert.Same(BCSceneManager.Instance.CurrentScene().scene.transform, pu.transform.parent);
        // Opened by a plain click, the shop selects its first tab.
        Assert.Equal(new[] { true, false, false, false }, pu.GetComponent<PuCharge>().tabs.Select(t => t.value));
        Assert.Equal("closePuCharge", At(pu, 1).name);
        GameObject pages = At(pu, 2, 0, 1);
        for (int c = 0; c < 4; c++)
        {
            // Cards 0 and 1 hold their buy button at child 4, cards 2 and 3 at child 5, each with
            // the owned mark right after it; the buttons are named IAB5 to IAB8.
            int b = c < 2 ? 4 : 5;
            GameObject card = At(pages, 0, 0, c);
            Assert.Equal("IAB" + (5 + c), At(card, b).name);
            // N0 groups thousands with the current culture's separator and drops decimals.
            Assert.Equal(Constants.puPremiumPrice[c].ToString("N0"), At(card, b, 0).GetComponent<UILabel>().text);
            Assert.Equal(c != 2, At(card, b).activeSelf);
            Assert.Equal(c == 2, At(card, b + 1).activeSelf);
        }
        for (int r = 0; r < 5; r++)
        {
            // Each page's five rows carry their buy button at child 3, named by page and row
            // index.
            Assert.Equal("IAB" + r, At(pages, 1, r, 3).name);
            Assert.Equal("puBuyGacha" + r, At(pages, 2, r, 3).name);
            Assert.Equal("puBuyListen" + r, At(pages, 3, r, 3).name);
            // Gold prices take a won sign before the third column of puChargeGoldData.
            Assert.Equal(string.Format("￦{0:N0}", Constants.puChargeGoldData[r, 2]), At(pages, 1, r, 2, 0).GetComponent<UILabel>().text);
            Assert.Equal(Constants.puChargeListenData[r, 2].ToString("N0"), At(pages, 3, r, 2, 1).GetComponent<UILabel>().text);
            for (int g = 1; g <= 3; g++)
                Assert.Equal(r >= 2, At(pages, g, r, 1, 0).activeSelf);
        }
        Assert.EndsWith("(4/5)", At(pu, 2, 1, 2, 1).GetComponent<UILabel>().text);

        // Closing with no buy button pressed opens the prompt; the Tick lets the close finish
        // before the checks.
        Click(At(pu, 1));
        EngineHost.Tick();

        GameObject prompt = UIFramework.Instance.chargeInducePopup;
        Assert.True(prompt.activeSelf);
        Assert.Empty(UIManager.Instance.topPanel);
        // Unity's == reports a destroyed object as null, so this shows the popup was destroyed,
        // not just hidden.
        Assert.True(pu == null);
        // The prompt's own counter and play button: the watched video pays 100 and closes it.
        Assert.Equal("Play ([81E6CD]4[-]/5)", At(prompt, 1, 2, 3, 1).GetComponent<UILabel>().text);
        // Gold is taken before the video so the reward is checked as a difference of 100.
        ulong gold = TestWorld.Gold;
        Click(At(prompt, 1, 2, 3));
        EngineHost.Run(1f);
        Assert.Equal(gold + 100, TestWorld.Gold);
        // The watch counts as the fifth video of the day.
        Assert.Equal(5, PDataBase.dailyMission[Enums.DailyMissionType.video]);
        Assert.False(prompt.activeSelf);

        // Five videos today is the daily limit: in the shop and the prompt the play row gives way
        // to the done state, and the prompt's cancel button closes it.
        Click(new GameObject("puCharge"));
        // In the new shop the video row is 2/1/2: its counter label at 1 and the done object at 3.
        GameObject video = At(UIManager.Instance.topPanel.Peek(), 2, 1, 2);
        Assert.EndsWith("(5/5)", At(video, 1).GetComponent<UILabel>().text);
        Assert.False(At(video, 1).activeSelf);
        Assert.True(At(video, 3).activeSelf);
        // Opens the prompt directly; with five videos done it shows the object at 1/2/4.
        UIFramework.Instance.OpenChargeInducePopup(true);
        Assert.True(At(prompt, 1, 2, 4).activeSelf);
        // The cancel button is found by name under the prompt and handled by UIFramework's own
        // click.
        UIFramework.Instance.SendMessage("OnClick", prompt.transform.Find("PRINOTO_PopupChargeCancel").gameObject);
        Assert.False(prompt.activeSelf);
        TestWorld.NoErrors();
    }

    // A buy button pressed in the shop spares the prompt on that close only.
    [Theory]
    [InlineData("IAB0")]
    [InlineData("puBuyGacha0")]
    public void ClosingAfterABuyButtonSkipsThePromptOnce(string button)
    {
        ChargeShop();
        PDataBase.AddWealth(1000, WealthInfo.Type.cash, false);

        Click(new GameObject("puCharge"));
        GameObject pu = UIManager.Instance.topPanel.Peek();
        // The button is found by name among the popup's active descendants, since
        // GetComponentsInChildren skips inactive ones by default.
        Click(pu.GetComponentsInChildren<Transform>().First(t => t.name == button).gameObject);
        UIFramework.Instance.popup.SetActive(false);
        Click(At(pu, 1));
        EngineHost.Tick();
        Assert.False(UIFramework.Instance.chargeInducePopup.activeSelf);

        // A second open and close with no press brings the prompt back, so the press spares one
        // close only.
        Click(new GameObject("puCharge"));
        Click(At(UIManager.Instance.topPanel.Peek(), 1));
        Assert.True(UIFramework.Instance.chargeInducePopup.activeSelf);
        TestWorld.NoErrors();
    }

    // The failure callback of a wallet check opens the shop on its tab, or switches the open one.
    [Fact]
    public void ShortWalletOpensTheShopOnItsTabOrSwitchesTheOpenOne()
    {
        ChargeShop();

        // The listen state selects the last of the four tabs.
        UIManager.OpenChargePuCallback(PuCharge.PuChargeState.listen);
        PuCharge shop = UIManager.Instance.topPanel.Peek().GetComponent<PuCharge>();
        Assert.Equal(new[] { false, false, false, true }, shop.tabs.Select(t => t.value));

        // With the shop already open, the callback switches its tabs in place instead of stacking
        // a second shop.
        UIManager.OpenChargePuCallback(PuCharge.PuChargeState.gacha);
        Assert.Single(UIManager.Instance.topPanel);
        Assert.Equal(new[] { false, false, true, false }, shop.tabs.Select(t => t.value));
        // After this switch the shared static view state reads premium, not gacha.
        Assert.Equal(PuCharge.PuChargeState.premium, PuCharge.mViewState);
        TestWorld.NoErrors();
    }

    // The player cancels the short-wallet notice: the fade that ends later does not open the
    // shop it offered.
    [Fact]
    public void CancelledShortWalletNoticeDoesNotOpenTheShopLater()
    {
        ChargeShop();

        // This draw-ticket buy opens the short-wallet notice.
        Click(new GameObject("puBuyGacha0"));
        Assert.True(UIFramework.Instance.isPopup());
        UIFramework.Instance.OnClick(new GameObject("PRINOTO_PopupCancel"));
        // Calls the fade's end action directly, as the fade would when it finishes.
        UIFramework.Instance.AniFadeAction();

        Assert.False(UIFramework.Instance.isPopup());
        Assert.Empty(UIManager.Instance.topPanel);
        TestWorld.NoErrors();
    }

    // ---- Helpers ----

    void Boot()
    {
        // Boots with the UI, then marks every tutorial cleared.
        ShopTests.BootWithUi();
        for (int i = 0; i < PDataBase.isClearTutorial.Length; i++)
            PDataBase.ClearTutorial(i);
    }

    static GameObject Enter(UIManager.Scene scene)
    {
        // Replaces the current scene, fails the test if the new one is not current within five
        // seconds, and returns its root object.
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, scene);
        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == scene.ToString(), 5f));
        return BCSceneManager.Instance.CurrentScene().scene;
    }

    static void Click(GameObject button)
    {
        // SendMessage calls UIManager's OnClick with the object, whose name tells it which button
        // was pressed.
        UIManager.Instance.SendMessage("OnClick", button);
    }

    static GameObject At(GameObject go, params int[] path)
    {
        return ShopTests.At(go, path);
    }

    static UILabel Label(GameObject go, params int[] path)
    {
        GameObject node = At(go, path);
        return node.GetComponent<UILabel>() ?? node.AddComponent<UILabel>();
    }

    /// <summary>The object at a path of names under root, creating missing ones.</summary>
    static GameObject Path(GameObject root, string path)
    {
        // Walks one name at a time, reusing an existing child or making it; "balloon/ment" finds
        // or makes balloon, then ment under it.
        foreach (string name in path.Split('/'))
        {
            Transform child = root.transform.Find(name);
            root = child != null ? child.gameObject : ShopTests.Node(root, name);
        }
        return root;
    }

    /// <summary>Objects by "name/name:Component,Component" under root.</summary>
    static void Build(GameObject root, params string[] specs)
    {
        // Type names are looked up in the assembly holding UILabel first, then the game's; First
        // throws if neither has the name.
        Assembly[] assemblies = { typeof(UILabel).Assembly, typeof(Scene_lobby).Assembly };
        foreach (string spec in specs)
        {
            // The text before the first colon is the path and the rest is comma-separated
            // component names, so "balloon/eq:UISprite,UISpriteAnimation" adds two components to
            // eq.
            string[] parts = spec.Split(':');
            GameObject go = Path(root, parts[0]);
            foreach (string type in parts.Skip(1).SelectMany(p => p.Split(',')))
                go.AddComponent(assemblies.Select(a => a.GetType(type)).First(t => t != null));
        }
    }

    /// <summary>The menu script on the current scene, woken with its fields set.</summary>
    static Scene_main OpenMain(out GameObject[] faces)
    {
        GameObject holder = Path(BCSceneManager.Instance.CurrentScene().scene, "Scene_main");
        // The holder is inactive before AddComponent, so Scene_main wakes only once its fields are
        // set.
        holder.SetActive(false);
        Scene_main menu = holder.AddComponent<Scene_main>();
        menu.couponBtn = Path(holder, "couponBtn");
        // The coupon button starts hidden so the test shows the menu turning it on.
        menu.couponBtn.SetActive(false);
        faces = new GameObject[6];
        for (int i = 0; i < faces.Length; i++)
        {
            faces[i] = Path(holder, "face" + i);
            // Each face's child 0 starts hidden and its child 1 is reached, for the menu to switch
            // between them.
            At(faces[i], 0).SetActive(false);
            At(faces[i], 1);
        }
        menu.boyFaces = faces;
        holder.SetActive(true);
        // Activation wakes the script and the Tick runs its first frame.
        EngineHost.Tick();
        return menu;
    }

    static bool HasBadge(string button)
    {
        return GameObject.Find(button).transform.childCount > 0;
    }

    /// <summary>
    /// Enters the lobby with what its Start reaches for the player lobby (LobbyIdx -1), the
    /// scheduled popups and the prefabs it instantiates, and runs its Start.
    /// </summary>
    static Scene_lobby Lobby(bool newRun = true)
    {
        // The once-per-run popup flags start cleared, as in a new process.
        if (newRun)
        {
            // Clears every private static bool of Scene_lobby by reflection; newRun false keeps
            // them, as for a later visit in the same run.
            foreach (FieldInfo f in typeof(Scene_lobby).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(bool)))
                f.SetValue(null, false);
        }
        GameObject root = Enter(UIManager.Scene.lobby);
        // The ep prefab and the avatar prefab get the components and parts the lobby instantiates
        // and UI_Player draws.
        Resources.Load<GameObject>("prefab/ep").AddComponent<UI2DSprite>();
        GameObject player = Resources.Load<GameObject>("prefab/char/player");
        player.AddComponent<UI_Player>();
        Build(player, "body:UI2DSprite", "body/face:UI2DSprite", "body/hair:UI2DSprite", "body/hair/extra:UI2DSprite",
            "body/acc:UI2DSprite", "body/eyebrow:UI2DSprite");
        // Room and gacha are built with no children, so HasBadge sees only what the lobby adds
        // under them.
        Build(root, "room", "gacha", "onair:UIButton", "onair/label:UILabel", "lblCurEpisode:UILabel", "lblStoryBtn:UILabel",
            "nextEpisode:UIButton", "nextEpisode/0", "nextEpisode/1", "nextEpisode/2", "spNextEpisode:UISprite", "sliderCp:UISlider",
            "setScroll:UIScrollView", "setScroll/GridPlayerSet:UIGrid", "Panel_puPremium/pu", "Panel_puFavor/pu",
            "puFavor_slider:UISlider", "puFavorGrid", "Panel_puLobby/pu", "GridBoyChoice");
        // The review label sits where the review test reads its text.
        Label(Path(root, "Panel_puReview"), 0, 3, 1, 0, 0);
        // Six boys: each favor bar gets a progress bar and a full mark at 1/0, each choice row a
        // toggle, sprite and two labels.
        for (int i = 0; i < 6; i++)
        {
            At(Path(root, "puFavorGrid"), i).AddComponent<UIProgressBar>();
            At(Path(root, "puFavorGrid"), i, 1, 0);
            GameObject choice = At(Path(root, "GridBoyChoice"), i);
            // NGUI toggles sharing a nonzero group act as one radio group.
            choice.AddComponent<UIToggle>().group = 1;
            ItemBoyChoice item = choice.AddComponent<ItemBoyChoice>();
            item.sp2d = At(choice, 0).AddComponent<UI2DSprite>();
            item.lbl = new[] { Label(choice, 1), Label(choice, 2) };
        }
        // All four scheduled popups start with child 0 hidden, so any one open afterwards was
        // opened by the lobby.
        foreach (string pu in new[] { "Panel_puReview", "Panel_puPremium", "Panel_puFavor", "Panel_puLobby" })
            At(Path(root, pu), 0).SetActive(false);

        GameObject holder = Path(root, "Scene_lobby");
        // Inactive for the same reason as in OpenMain: the fields are set before Scene_lobby
        // wakes.
        holder.SetActive(false);
        Build(holder, "leftMenu", "leftBoyMenu", "package", "containerPlayer", "center:UICenterOnChild",
            "balloon/eq:UISprite,UISpriteAnimation", "balloon/ment:UILabel", "balloon/play:UISprite");
        Scene_lobby lobby = holder.AddComponent<Scene_lobby>();
        lobby.leftMenu = Path(holder, "leftMenu");
        lobby.leftBoyMenu = Path(holder, "leftBoyMenu");
        lobby.packageBtn = Path(holder, "package");
        lobby.containerPlayer = Path(holder, "containerPlayer");
        lobby.centerOnChild = Path(holder, "center").GetComponent<UICenterOnChild>();
        lobby.boyMentBalloon = Path(holder, "balloon/ment").GetComponent<UILabel>();
        holder.SetActive(true);
        // One frame runs the lobby's Start.
        EngineHost.Tick();
        return lobby;
    }

    /// <summary>
    /// Boot into an empty lobby and give the "prefab/Panel_puCharge" template what the prefab
    /// holds: the PuCharge script with four tabs (0), the close button (1) and the content (2):
    /// pages 2/0/1/{premium cards, gold, draw-ticket and listening rows} and the video row 2/1/2.
    /// </summary>
    void ChargeShop()
    {
        Boot();
        // A new run starts with no buy button pressed.
        UIManager.isClickBtn = false;
        // The shop opens over the lobby scene.
        Enter(UIManager.Scene.lobby);
        GameObject p = Resources.Load<GameObject>("prefab/Panel_puCharge");
        PuCharge shop = p.AddComponent<PuCharge>();
        // The layer's destroy flag is set; the close check expects the clone to be destroyed.
        p.AddComponent<PrinotoLayer>().destroy = true;
        shop.tabs = Enumerable.Range(0, 4).Select(i => At(p, 0, i).AddComponent<UIToggle>()).ToArray();
        // Empty ad-free lists leave the script nothing to switch for them.
        shop.adFreeObjs = new GameObject[0];
        shop.goldAdFreeObjs = new GameObject[0];
        At(p, 1);
        GameObject pages = At(p, 2, 0, 1);
        for (int c = 0; c < 4; c++)
        {
            // Cards 0-1: two labels, boy list 2/0, buy button 4, owned mark 5; cards 2-3: five
            // labels, buy button 5, owned mark 6.
            GameObject card = At(pages, 0, 0, c);
            int buy = c < 2 ? 4 : 5;
            for (int l = 0; l < buy; l++)
                if (c >= 2 || l < 2)
                    Label(card, l);
            if (c < 2)
                At(card, 2, 0);
            // The price label under the buy button, and the owned mark right after it.
            Label(card, buy, 0);
            At(card, buy + 1);
        }
        // Pages 1 to 3 are the gold, draw-ticket and listening grids, five rows each, with labels
        // at 1, 1/0/0, 1/1, 2/0 and 2/1 and the buy button at 3.
        for (int g = 1; g <= 3; g++)
        {
            At(pages, g).AddComponent<UIGrid>();
            for (int r = 0; r < 5; r++)
            {
                GameObject row = At(pages, g, r);
                foreach (int[] path in new[] { new[] { 1 }, new[] { 1, 0, 0 }, new[] { 1, 1 }, new[] { 2, 0 }, new[] { 2, 1 } })
                    Label(row, path);
                At(row, 3);
            }
        }
        // The video row's counter label at 1, a label at 2/1 and a node at 5.
        Label(p, 2, 1, 2, 1);
        Label(p, 2, 1, 2, 2, 1);
        At(p, 2, 1, 2, 5);
        At(p, 2, 2);
    }
}
