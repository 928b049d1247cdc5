/*
 * Drives the cover scene and the broadcast station it leads to through EngineHost, building by
 * hand the objects each scene reads. Each test first sets player state (episode, cleared flag,
 * tickets, owned items, Scene_bcst's static boyIdx and story). Only then does it build the station
 * with Station and tick the engine, so the scene's first tick sees that state. Station lays out
 * panels, labels, the bust and the voice grids, and Row gives each grid row the child layout that
 * the tests later walk by index. Shown reads a panel's visibility from its child 0, and
 * OwnedBcstVoices filters the voice table down to ids in PDataBase.items.
 */
using System.Linq;
using FenbeNia;
using UnityEngine;
using Xunit;

// The broadcast station: on-air episode, previous broadcasts, special voices (jobs 15-17).
public class BroadcastTests
{
    /// <summary>
    /// Station gives every named panel a single child called panel, so child 0's activeSelf is the
    /// panel's visibility.
    /// </summary>
    static bool Shown(string panel)
    {
        return GameObject.Find(panel).transform.GetChild(0).gameObject.activeSelf;
    }

    /// <summary>
    /// Keeps table order and matches type and boyIdx as plain ints. For example, OwnedBcstVoices(3,
    /// 4) gives {520} once the on-air voice of boy 3 at episode 8 has been granted.
    /// </summary>
    static int[] OwnedBcstVoices(int boy, int type)
    {
        return XMLTable.TableBase.GetTable<XMLTable.VoiceTable>(Enums.Table.voice)
            .Where(t => t.type == type && t.boyIdx == boy && PDataBase.items.Contains(t.id)).Select(t => t.id).ToArray();
    }

    // The broadcast scene as its scene file holds it: panels switched by child 0, the player
    // labels, the boy's bust and the voice grids (rows built by the panel that opens).
    static Scene_bcst Station(GameObject root, int rows = 0)
    {
        // All six panels start hidden, so any panel found shown afterwards was switched on by the
        // scene itself.
        foreach (string panel in new[] { "Panel_top", "Panel_lobby", "Panel_bcst", "Panel_onAir", "Panel_prevStory", "Panel_special" })
            SceneKitE.Make(SceneKitE.Make(root, panel), "panel").SetActive(false);
        SceneKitE.InfoPopup(root, "Panel_puBuyVoice");
        SceneKitE.InfoPopup(root, "Panel_puBuyItem");
        SceneKitE.Add<UISprite>(root, "spPlayerBoy");
        SceneKitE.Add<UI2DSprite>(root, "spOnAir");
        ChrBcst chr = SceneKitE.Add<ChrBcst>(root, "ChrBcst");
        // The bust has five UI2DSprite parts; part 1 also gets an animation whose four frame slots
        // stay null.
        chr.sp2d = Enumerable.Range(0, 5).Select(i => SceneKitE.Add<UI2DSprite>(chr.gameObject, "part" + i)).ToArray();
        chr.sp2d[1].gameObject.AddComponent<UI2DSpriteAnimation>().frames = new Sprite[4];

        Scene_bcst bcst = SceneKitE.Make(root, "bcst").AddComponent<Scene_bcst>();
        bcst.lblPlayerTime = SceneKitE.Add<UILabel>(root, "lblPlayerTime");
        bcst.lblOnAirScript = SceneKitE.Make(root, "lblOnAirScript", typeof(UILabel), typeof(Animator)).GetComponent<UILabel>();
        bcst.lblPlayerTitle = SceneKitE.Add<UILabel>(root, "lblPlayerTitle");
        bcst.lblPlayerLength = SceneKitE.Add<UILabel>(root, "lblPlayerLength");
        bcst.slider = SceneKitE.Add<UISlider>(root, "slider");
        bcst.playBtn = SceneKitE.Make(root, "play", typeof(UISprite), typeof(UISpriteAnimation));
        bcst.panelLobbyNameObj = SceneKitE.Make(root, "lobbyName", typeof(UILabel), typeof(TypewriterEffect));
        bcst.scriptBtns = new GameObject[0];
        // Two separate objects share the name checkAll; the scene holds them by array position,
        // not by name.
        bcst.checkAllObj = new[] { Check(root, "checkAll"), Check(root, "checkAll") };
        bcst.onAirGrid = SceneKitE.Make(SceneKitE.Make(root, "onAirScroll", typeof(UIScrollView)), "onAirGrid");
        bcst.prevScrollView = SceneKitE.Make(root, "prevScroll");
        bcst.prevStoryGrid = SceneKitE.Make(bcst.prevScrollView, "prevGrid");
        bcst.prevScriptGrid = SceneKitE.Make(root, "prevScript");
        bcst.specialScrollView = SceneKitE.Make(root, "specialScroll");
        bcst.specialStoryGrid = SceneKitE.Make(bcst.specialScrollView, "specialGrid");
        bcst.specialScriptGrid = SceneKitE.Make(root, "specialScript");
        // Each pass adds one row to both grids, so rows = 6 gives six rows in each. Rows are made
        // with the name row, and the scene renames them after their voice, e.g. bcstVoiceItem513
        // at index 1 of boy 2's previous broadcasts.
        for (int i = 0; i < rows; i++)
        {
            Row(bcst.prevStoryGrid);
            Row(bcst.specialStoryGrid);
        }
        return bcst;
    }

    // A voice row: check box, then equaliser, lock, price, title (with three labels), play mark
    // and the ad-preview button.
    static void Row(GameObject grid)
    {
        // Child order is relied on. In the row, child 0 is the check box and child 1 the body. In
        // the body, eq is 0, lock 1, price 2, title 3, playing 4 and previewVideoAD 5, so
        // GetChild(1).GetChild(1) reaches the lock.
        GameObject row = SceneKitE.Make(grid, "row");
        Check(row, "check");
        GameObject body = SceneKitE.Make(row, "body");
        SceneKitE.Make(body, "eq", typeof(UISprite), typeof(UISpriteAnimation));
        SceneKitE.Make(body, "lock");
        GameObject price = SceneKitE.Make(body, "price");
        GameObject title = SceneKitE.Make(body, "title", typeof(UISprite), typeof(UILabel));
        // The price and the title each get their own label0, label1 and label2.
        for (int i = 0; i < 3; i++)
        {
            SceneKitE.Add<UILabel>(price, "label" + i);
            SceneKitE.Add<UILabel>(title, "label" + i);
        }
        SceneKitE.Make(body, "playing");
        SceneKitE.Make(body, "previewVideoAD");
    }

    // A check box, unchecked.
    static GameObject Check(GameObject parent, string name)
    {
        GameObject check = SceneKitE.Make(parent, name, typeof(UISprite), typeof(UIButton));
        check.GetComponent<UIButton>().normalSprite = "voice_check1_off";
        return check;
    }

    // The singer slider of Panel_puChoiceBcst, wired to PuChoiceBcst as in the prefab.
    static UISlider SingerSlider(GameObject root)
    {
        // lbl holds the name label first and the frequency label second, and boy holds six
        // sprites, one per singer.
        PuChoiceBcst choice = SceneKitE.Make(root, "Panel_puChoiceBcst").AddComponent<PuChoiceBcst>();
        choice.profileImg = SceneKitE.Make(root, "profile", typeof(UISprite));
        choice.lbl = new[] { SceneKitE.Add<UILabel>(root, "name"), SceneKitE.Add<UILabel>(root, "freq") };
        choice.boy = Enumerable.Range(0, 6).Select(i => SceneKitE.Add<UISprite>(root, "boy" + i)).ToArray();
        choice.slider = SceneKitE.Add<UISlider>(root, "singers");
        // Without this delegate, assigning slider.value would never reach PuChoiceBcst, and
        // Scene_bcst.boyIdx would keep whatever the test set.
        choice.slider.onChange.Add(new EventDelegate(choice, "OnValueChange"));
        return choice.slider;
    }

    /// <summary>
    /// Sets the episode, the bcstEpisode flag and coverFlagNo before anything is built, so the
    /// cover's first tick sees a pending broadcast episode.
    /// </summary>
    Scene_cover Cover(int episode)
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.cover);
        PData.CurEpisode = episode;
        PDataBase.AddBoolKey(Enums.PDataBoolKey.bcstEpisode);
        Scene_cover.coverFlagNo = 0;
        foreach (string label in new[] { "lblTitle", "lblName", "lblMent" })
            SceneKitE.Add<UILabel>(root, label);
        SceneKitE.Make(root, "Panel_player");
        // The labels and Panel_player exist before Scene_cover is added and the engine ticked
        // once.
        Scene_cover cover = SceneKitE.Make(root, "cover").AddComponent<Scene_cover>();
        EngineHost.Tick();
        return cover;
    }

    [Fact]
    public void AcceptingTheBroadcastPutsTheChosenBoyOnAirAndEndingItPlaysTheEndStory()
    {
        Scene_cover cover = Cover(8);
        UISlider singers = SingerSlider(BCSceneManager.Instance.CurrentScene().scene);
        // 0.6 falls in boy 3's band (0.5 gives 3, 0.99 gives 5). That is why the on-air voice
        // checked below is boy 3's 520, the same id the on-air theory gives for boy 3 at episode
        // 8.
        singers.value = 0.6f;

        SceneKitE.Click(cover, "puChoiceBcst_select");
        // RunUntil returns false if the condition has not held within five seconds of engine time,
        // which fails the assertion.
        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == "bcst", 5f));
        Scene_bcst bcst = Station(BCSceneManager.Instance.CurrentScene().scene);
        EngineHost.Tick();

        Assert.True(Shown("Panel_onAir"));
        // Accepting swaps the bool flag for an integer key whose value, 3, equals the chosen boy's
        // index.
        Assert.False(PDataBase.boolKey.Contains(Enums.PDataBoolKey.bcstEpisode));
        Assert.Equal(3, PDataBase.GetInteger(Enums.PDataIntegerKey.bcstEpisode));
        Assert.Equal(new[] { 520 }, OwnedBcstVoices(3, 4));

        // Ending the broadcast clears that integer key, raises bcstEpisodeEnd and opens the story
        // scene with the bcstStoryEnd story type.
        SceneKitE.Click(bcst, "puEndOk");
        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == "story", 5f));
        Assert.False(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.bcstEpisode));
        Assert.Contains(Enums.PDataBoolKey.bcstEpisodeEnd, PDataBase.boolKey);
        Assert.Equal(XMLTable.StoryInfoTable.Type.bcstStoryEnd, DialogManager.storyType);
        TestWorld.NoErrors();
    }

    [Fact]
    public void DecliningTheBroadcastSkipsToTheEndStory()
    {
        Scene_cover cover = Cover(8);

        SceneKitE.Click(cover, "puChoiceBcst_cancel");
        Assert.True(UIFramework.Instance.isPopup());
        // The popup's OK is pressed by handing UIFramework a new object that carries the OK
        // button's name; no object from the scene is involved.
        UIFramework.Instance.OnClick(new GameObject("PRINOTO_PopupOk"));

        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == "story", 5f));
        Assert.False(PDataBase.boolKey.Contains(Enums.PDataBoolKey.bcstEpisode));
        Assert.Contains(Enums.PDataBoolKey.bcstEpisodeEnd, PDataBase.boolKey);
        TestWorld.NoErrors();
    }

    // Bands of the six singers: the first upper limit above the value, the last one up to 1.0.
    [Theory]
    [InlineData(0.1f, 0)]
    [InlineData(0.5f, 3)]
    [InlineData(0.99f, 5)]
    [InlineData(1.0f, 5)]
    public void TheSingerSliderPicksTheBoyOfItsBand(float value, int boy)
    {
        Cover(8);
        UISlider singers = SingerSlider(BCSceneManager.Instance.CurrentScene().scene);
        // boyIdx starts at -1, so a slider change that never reaches the scene fails the check.
        // The move to 0.3 differs from every tested value, so the next assignment is always a real
        // change.
        Scene_bcst.boyIdx = -1;
        singers.value = 0.3f;

        singers.value = value;

        Assert.Equal(boy, Scene_bcst.boyIdx);
        TestWorld.NoErrors();
    }

    // Before the game is cleared the voice of the step reached ({1,4,8,13,18,22}) is given.
    [Theory]
    [InlineData(0, 1, false, 500)]
    [InlineData(3, 8, false, 520)]
    [InlineData(5, 22, false, 535)]
    [InlineData(3, 8, true, 0)]
    public void OnAirTheVoiceOfTheCurrentStepIsGivenOnlyBeforeTheGameIsCleared(int boy, int episode, bool cleared, int voice)
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        PData.CurEpisode = episode;
        PDataBase.IsClearGame = cleared;
        Scene_bcst.boyIdx = boy;
        // With story true, the station opens on the on-air panel, as the back test also checks.
        Scene_bcst.story = true;
        Station(root);
        EngineHost.Tick();

        // A voice of 0 in the data means nothing is granted, so the expected list is empty.
        Assert.Equal(voice == 0 ? new int[0] : new[] { voice }, OwnedBcstVoices(boy, 4));
        TestWorld.NoErrors();
    }

    // Back closes the charge-induce prompt before anything under it.
    [Fact]
    public void BackInTheStationClosesTheChargePromptFirst()
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        Scene_bcst.story = true;
        Scene_bcst bcst = Station(root);
        EngineHost.Tick();
        // The charge prompt is opened on top of the on-air panel after the scene's first tick.
        UIFramework.Instance.OpenChargeInducePopup(true);

        SceneKitE.Click(bcst, "back");

        Assert.False(UIFramework.Instance.chargeInducePopup.activeSelf);
        Assert.True(Shown("Panel_onAir"));
        TestWorld.NoErrors();
    }

    /// <summary>
    /// wealth[1] holds the tickets these tests spend. The station is built with six rows in each
    /// grid, ticked, and switched to the previous-broadcast panel by clicking prev.
    /// </summary>
    Scene_bcst PrevPanel(int boy, int episode, bool cleared, ulong tickets)
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        PData.CurEpisode = episode;
        PDataBase.IsClearGame = cleared;
        PDataBase.wealth[1].SetValue(tickets);
        Scene_bcst.boyIdx = boy;
        Scene_bcst.story = false;
        Scene_bcst bcst = Station(root, 6);
        EngineHost.Tick();
        SceneKitE.Click(bcst, "prev");
        return bcst;
    }

    // An unowned previous broadcast is sold (3 listening tickets) after the game is cleared, and
    // before that only up to the steps reached; too few tickets lead to the ticket shop.
    [Theory]
    [InlineData(false, 8, 514, 3, "Panel_puBuyVoice")]
    [InlineData(false, 8, 515, 3, null)]
    [InlineData(false, 0, 512, 3, null)]
    [InlineData(true, 0, 517, 3, "Panel_puBuyVoice")]
    [InlineData(false, 8, 512, 2, "Panel_puBuyItem")]
    public void APreviousBroadcastIsOfferedOnlyOnceItsStepIsReached(bool cleared, int episode, int voice, int tickets, string popup)
    {
        // All cases use boy 2. At episode 8, before clearing, 514 is offered and 515 only raises
        // the notice, so the offer stops between those ids; at episode 0 even 512 is refused. Once
        // cleared, 517 is offered at episode 0. With 2 tickets, 512 leads to the item shop
        // instead.
        Scene_bcst bcst = PrevPanel(2, episode, cleared, (ulong)tickets);

        SceneKitE.Click(bcst, "bcstVoiceItem" + voice);

        Assert.Equal(popup == "Panel_puBuyVoice", Shown("Panel_puBuyVoice"));
        Assert.Equal(popup == "Panel_puBuyItem", Shown("Panel_puBuyItem"));
        // The notice shows exactly when no popup is expected, i.e. when the voice is refused
        // outright.
        Assert.Equal(popup == null, UIFramework.Instance.notice.activeSelf);
        TestWorld.NoErrors();
    }

    [Fact]
    public void BuyingAPreviousBroadcastSpendsThreeTicketsAndThenItPlays()
    {
        Scene_bcst bcst = PrevPanel(2, 8, false, 4);
        GameObject row = bcst.prevStoryGrid.transform.GetChild(1).gameObject;
        Assert.Equal("bcstVoiceItem513", row.name);

        // The first click on an unowned row opens the buy popup, and buyVoice confirms it. Four
        // tickets minus three leaves one.
        bcst.SendMessage("OnClick", row);
        SceneKitE.Click(bcst, "buyVoice");

        Assert.Contains(513, PDataBase.items);
        Assert.Equal(1UL, PDataBase.wealth[1].Value);
        // Body child 1 is the lock, hidden once the voice is owned.
        Assert.False(row.transform.GetChild(1).GetChild(1).gameObject.activeSelf);

        // Once owned, the same row plays instead of offering a sale, and after one second the
        // on-air clip is sounding.
        bcst.SendMessage("OnClick", row);
        EngineHost.Run(1f);
        Assert.True(AudioController.IsPlaying("bcst_onair"));
        TestWorld.NoErrors();
    }

    [Fact]
    public void AnAdPreviewOfASpecialVoicePlaysThirtySecondsOnly()
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        Scene_bcst.boyIdx = 0;
        Scene_bcst.story = false;
        Scene_bcst bcst = Station(root, 2);
        EngineHost.Tick();
        // A 120-second clip ensures the stop checked later comes from the preview limit, not from
        // the clip ending.
        AudioController.SetItemLength("bcst_special", 120f);
        SceneKitE.Click(bcst, "special");
        GameObject row = bcst.specialStoryGrid.transform.GetChild(0).gameObject;
        GameObject preview = row.transform.GetChild(1).Find("previewVideoAD").gameObject;

        bcst.SendMessage("OnClick", preview);
        Assert.True(EngineHost.RunUntil(() => AudioController.IsPlaying("bcst_special"), 3f));
        // A second tap while the preview plays only shows the limit-time message.
        bcst.SendMessage("OnClick", preview);
        Assert.Equal(XMLTable.StringTable.GetMent(Enums.StringTableType.limitTimeMessage, 0), UIFramework.Instance.notice.GetComponentInChildren<UILabel>().text);

        // RunUntil has already used some time, so 29 more seconds is still inside the 30-second
        // limit, and 3 more passes it.
        EngineHost.Run(29f);
        Assert.True(AudioController.IsPlaying("bcst_special"));
        EngineHost.Run(3f);
        Assert.False(AudioController.IsPlaying("bcst_special"));
        // Row 0 of boy 0's specials is 206; previewing it does not grant ownership.
        Assert.DoesNotContain(206, PDataBase.items);
        TestWorld.NoErrors();
    }

    [Fact]
    public void TappingALockedSpecialVoiceLeavesTheOwnedOnesPlayable()
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        // Only 207 is owned, so row 0 (206) is locked and row 1 (207) is playable.
        PData.Item.GetItem(207);
        Scene_bcst.boyIdx = 0;
        Scene_bcst.story = false;
        Scene_bcst bcst = Station(root, 2);
        EngineHost.Tick();
        SceneKitE.Click(bcst, "special");

        bcst.SendMessage("OnClick", bcst.specialStoryGrid.transform.GetChild(0).gameObject);
        bcst.SendMessage("OnClick", bcst.specialStoryGrid.transform.GetChild(1).gameObject);
        EngineHost.Run(1f);

        Assert.True(AudioController.IsPlaying("bcst_special"));
        // The player shows 207's title, so tapping the locked row first did not block the owned
        // one.
        Assert.Equal(XMLTable.VoiceTable.GetTableVoice(XMLTable.VoiceTable.Type.bcstSpecial, 0, 207).text, bcst.lblPlayerTitle.text);
        TestWorld.NoErrors();
    }

    // Play-all of the checked rows: a second press while it runs is ignored and the chain goes on;
    // once it has ended, play-all starts it again.
    [Theory]
    [InlineData("prev", "play_0", 2, 512, 513)]
    [InlineData("special", "play_1", 0, 206, 207)]
    public void PlayAllPlaysTheCheckedRowsAndCanBePressedAgainOnceItEnds(string panel, string playAll, int boy, int first, int second)
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.bcst);
        PData.Item.GetItem(first);
        PData.Item.GetItem(second);
        Scene_bcst.boyIdx = boy;
        Scene_bcst.story = false;
        Scene_bcst bcst = Station(root, 2);
        EngineHost.Tick();
        SceneKitE.Click(bcst, panel);
        GameObject grid = panel == "prev" ? bcst.prevStoryGrid : bcst.specialStoryGrid;
        XMLTable.VoiceTable.Type type = panel == "prev" ? XMLTable.VoiceTable.Type.bcstStory : XMLTable.VoiceTable.Type.bcstSpecial;
        // The first clip lasts one second, so the chain reaches the second row well within the
        // waits below.
        AudioController.SetItemLength(XMLTable.VoiceTable.GetTableVoice(type, boy, first).fName, 1f);
        // GetChild(0).GetChild(0) is each row's check box, so both rows are checked for play-all.
        bcst.SendMessage("OnClick", grid.transform.GetChild(0).GetChild(0).gameObject);
        bcst.SendMessage("OnClick", grid.transform.GetChild(1).GetChild(0).gameObject);

        SceneKitE.Click(bcst, playAll);
        EngineHost.Run(0.5f);
        // This press comes 0.5 s into the first clip; the chain must ignore it and still move on
        // to the second row.
        SceneKitE.Click(bcst, playAll);
        Assert.True(EngineHost.RunUntil(() => bcst.lblPlayerTitle.text == XMLTable.VoiceTable.GetTableVoice(type, boy, second).text, 3f));
        // An empty title means the chain has ended.
        Assert.True(EngineHost.RunUntil(() => bcst.lblPlayerTitle.text == string.Empty, 3f));

        // After the end, a press starts again from the first checked row, whose title shows at
        // once.
        SceneKitE.Click(bcst, playAll);
        Assert.Equal(XMLTable.VoiceTable.GetTableVoice(type, boy, first).text, bcst.lblPlayerTitle.text);
        TestWorld.NoErrors();
    }
}
