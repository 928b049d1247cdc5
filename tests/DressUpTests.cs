using System;
using System.Collections.Generic;
using System.Linq;
using FenbeNia;
using UnityEngine;
using XMLTable;
using Xunit;

// Lobby dress-up and voice list (jobs 19-21), through Scene_lobby's clicks: a part, a set card or a
// boy's item opens the buy popup, whose "buyItem" buys it.
public class DressUpTests
{
    static BoyItemTable BoyItem(int id)
    {
        return ItemTable.GetTableFromId<BoyItemTable>(Enums.Table.boyItem, id);
    }

    // A click on the object of that name the lobby shows (a grid row it named), else on a button.
    static void Click(Scene_lobby lobby, string button)
    {
        lobby.SendMessage("OnClick", GameObject.Find(button) ?? new GameObject(button));
    }

    static void Buy(Scene_lobby lobby, string item)
    {
        Click(lobby, item);
        Assert.True(UIManager.IsPuName("Panel_puBuyItem"));
        Click(lobby, "buyItem");
    }

    // The body sprite of the player's avatar or of the boy.
    static string Body(Scene_lobby lobby, bool boy = false)
    {
        Transform figure = boy ? lobby.boyObj.transform.GetChild(0) : lobby.containerPlayer.transform.GetChild(0).GetChild(0);
        return figure.GetComponent<UI2DSprite>().sprite2D.name;
    }

    // CP and GP stop at their maximum (150, 500); every boy gains the CP as affection.
    [Fact]
    public void BuyingTheFourPartsOfASetWearsThemAndCompletesTheSet()
    {
        Scene_lobby lobby = SceneKitE.Lobby(-1);
        PDataBase.wealth[2].SetValue(4000);
        PData.CP = 130;
        PData.GP = 490;
        Click(lobby, "itemPlayerSet9");

        foreach (int id in new[] { 5, 6, 7, 8 })
        {
            Assert.DoesNotContain(9, PDataBase.items);
            Buy(lobby, "itemLobby" + id);
        }

        Assert.Contains(9, PDataBase.items);
        Assert.Equal(new[] { 5, 8, 6, 7 }, PDataBase.parts.Take(4));
        Assert.Equal("p_dress_5", Body(lobby));
        Assert.Equal(0UL, PDataBase.wealth[2].Value);
        Assert.Equal(150, PData.CP);
        Assert.Equal(500, PData.GP);
        Assert.All(PData.boy, b => Assert.Equal(40, b.Fp));
        TestWorld.NoErrors();
    }

    [Fact]
    public void BuyingASetCardBuysAndWearsAllItsParts()
    {
        Scene_lobby lobby = SceneKitE.Lobby(-1);
        PDataBase.wealth[2].SetValue(4000);

        Buy(lobby, "itemPlayerSet9/buySet");

        Assert.Subset(PDataBase.items, new HashSet<int> { 5, 6, 7, 8, 9 });
        Assert.Equal(new[] { 5, 8, 6, 7 }, PDataBase.parts.Take(4));
        Assert.Equal("p_dress_5", Body(lobby));
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.Equal(40, PData.CP);
        Assert.Equal(20, PData.GP);
        Assert.False(GameObject.Find("itemPlayerSet9/buySet").GetComponent<BoxCollider>().enabled);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(5, 0, 0)]
    [InlineData(8, 1, 3)]
    [InlineData(6, 2, 1)]
    [InlineData(7, 3, 2)]
    public void ChoosingTheWornPartAgainPutsBackTheDefault(int id, int slot, int defaultId)
    {
        TestWorld.Fresh();
        PData.Item.BuyPartsItem(id);
        Assert.Equal(id, PDataBase.parts[slot]);

        PData.Item.SetPartsItem(id);

        Assert.Equal(defaultId, PDataBase.parts[slot]);
        Assert.Equal(defaultId, ES2.LoadArray<int>(PDataBase.DataKey.ES2ID_pDataBase_parts)[slot]);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    [InlineData(5)]
    public void ABoysOutfitIsBoughtWornAndTakenOffBackToHisBasicOne(int boy)
    {
        Scene_lobby lobby = SceneKitE.Lobby(boy);
        PDataBase.wealth[2].SetValue(2500);
        BoyItemTable outfit = PData.boy[boy].GetItem(Enums.BoyItemType.dress0);
        BoyItemTable accessory = PData.boy[boy].GetItem(Enums.BoyItemType.acc);

        Buy(lobby, "itemLobby" + outfit.id);

        Assert.Contains(outfit.id, PDataBase.items);
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.Equal(outfit.Fp, PData.boy[boy].Fp);
        Assert.Equal(outfit.Gp, PData.GP);
        Assert.Equal(outfit.id, PData.ChrItem[boy][0]);
        Assert.Equal(outfit.imgBody, Body(lobby, true));

        Click(lobby, "itemLobby" + outfit.id);
        Assert.Equal(PData.boy[boy].GetItem(Enums.BoyItemType.basic).id, PData.ChrItem[boy][0]);

        // The accessory, once owned (it comes with a package), toggles.
        PDataBase.items.Add(accessory.id);
        Click(lobby, "itemPremium");
        Assert.Equal(accessory.id, PData.ChrItem[boy][1]);
        Click(lobby, "itemPremium");
        Assert.Equal(-1, PData.ChrItem[boy][1]);
        TestWorld.NoErrors();
    }

    [Fact]
    public void BuyingACoupleLookDressesTheBoyAndThePlayerInIt()
    {
        Scene_lobby lobby = SceneKitE.Lobby(0);
        PDataBase.wealth[2].SetValue(3000);

        Buy(lobby, "itemCouple0");

        Assert.Contains(105, PDataBase.items);
        Assert.Equal(0UL, PDataBase.wealth[2].Value);
        Assert.Equal(105, PData.ChrItem[0][0]);
        Assert.Equal(105, PDataBase.parts[0]);
        Assert.Equal("p_couple_105", Body(lobby));
        Assert.Equal(BoyItem(105).imgBody, Body(lobby, true));
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(105, Enums.ChrList.김해성)]
    [InlineData(126, Enums.ChrList.최석영)]
    [InlineData(141, Enums.ChrList.서아인)]
    public void ACoupleLookDressesTheBoyAndThePlayerAlike(int id, Enums.ChrList boy)
    {
        SceneKitE.Open(UIManager.Scene.lobby);

        PData.Item.SetCouple(BoyItem(id));

        Assert.Equal(id, PData.ChrItem[(int)boy][0]);
        Assert.Equal(id, PDataBase.parts[0]);
        Assert.True(PData.Item.IsCoupleLook());
        Assert.Equal(boy, PData.Item.CoupleLookBoyNo());
        TestWorld.NoErrors();
    }

    [Fact]
    public void OnlyTheBoysOwnedVoicesCanBePickedAndPlayedInTheLobby()
    {
        Scene_lobby lobby = SceneKitE.Lobby(0);
        ItemLobbyVoice[] rows = lobby.gridVoiceItem.GetComponentsInChildren<ItemLobbyVoice>();
        ItemLobbyVoice owned = rows.Single(v => v.tbl.id == 200);
        ItemLobbyVoice locked = rows.Single(v => v.tbl.id == 201);
        UISprite play = lobby.boyMentBalloon.transform.parent.GetChild(2).GetComponent<UISprite>();

        Assert.True(owned.transform.Find("check").GetComponent<BoxCollider>().enabled);
        Assert.False(locked.transform.Find("check").GetComponent<BoxCollider>().enabled);
        Assert.True(locked.transform.GetChild(1).Find("lock").gameObject.activeSelf);

        owned.ToggleVoice();
        Click(lobby, "playVoice");
        Assert.Contains(200, PData.boy[0].selectedVoice);
        Assert.True(AudioController.IsPlaying(owned.tbl.fName));
        Assert.Equal("image_p4_stop", play.spriteName);
        // The playlist ends with its one line: the button offers play again.
        EngineHost.Run(AudioController.GetItemLength(owned.tbl.fName) + 0.5f);
        Assert.False(AudioController.IsPlaying(owned.tbl.fName));
        Assert.Equal("image_p4_play", play.spriteName);

        lobby.SendMessage("OnClick", locked.gameObject);
        Assert.False(AudioController.IsPlaying(locked.tbl.fName));
        Assert.Equal(locked.tbl.cond, UIFramework.Instance.notice.GetComponentInChildren<UILabel>().text);
        TestWorld.NoErrors();
    }
}

/// <summary>
/// Scene building shared by BroadcastTests, DressUpTests and SideSceneTests: the boot scene, one
/// scene on top of it, and the named objects the scene scripts look up.
/// </summary>
static class SceneKitE
{
    /// <summary>Boots, replaces the logo scene with the given one and returns its root.</summary>
    public static GameObject Open(UIManager.Scene scene)
    {
        return Open(scene, TestWorld.Boot);
    }

    static GameObject Open(UIManager.Scene scene, Action boot)
    {
        boot();
        for (int i = 0; i < PDataBase.isClearTutorial.Length; i++)
            PDataBase.ClearTutorial(i);
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, scene);
        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == scene.ToString(), 5f));
        return BCSceneManager.Instance.CurrentScene().scene;
    }

    public static GameObject Make(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent.transform);
        return go;
    }

    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Make(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>An NGUI click, sent to the scene script, on a new button of that name.</summary>
    public static void Click(Component target, string button)
    {
        target.SendMessage("OnClick", new GameObject(button));
    }

    /// <summary>
    /// A popup opened by name (OpenPu type 0): a hidden child 0 with its layer, holding an image
    /// box (1: sprite, price tag) and a text box (2: two labels).
    /// </summary>
    public static GameObject InfoPopup(GameObject root, string name)
    {
        GameObject pu = Make(Make(root, name), "pu", typeof(PrinotoLayer));
        pu.SetActive(false);
        Make(pu, "bg");
        GameObject image = Make(pu, "image");
        GameObject grid = Make(image, "grid", typeof(UISprite));
        for (int i = 0; i < 3; i++)
            Add<UISprite>(grid, "boy" + i);
        GameObject price = Make(image, "price", typeof(UILabel));
        Make(price, "icon");
        Add<UILabel>(price, "value");
        GameObject text = Make(pu, "text");
        Add<UILabel>(text, "title");
        Add<UILabel>(text, "tip");
        return pu;
    }

    /// <summary>A boy drawn by UI_Chr: two heads with face, hair and eyebrow, and the etc slot.</summary>
    public static GameObject Chr(GameObject parent)
    {
        GameObject chr = Make(parent, "chr", typeof(UI2DSprite), typeof(UI_Chr));
        for (int h = 0; h < 2; h++)
        {
            GameObject head = Make(chr, "head" + h);
            foreach (string part in new[] { "face", "hair", "eyebrow", "extra" })
                Add<UI2DSprite>(head, part + h);
        }
        Add<UI2DSprite>(chr, "etc");
        return chr;
    }

    /// <summary>
    /// Boots with the share panel and enters the lobby at LobbyIdx boy (-1: the player's) with what
    /// its Start, clicks and buys look up: the avatar prefab, the balloon (eq, ment, play), the buy
    /// popup, the daily premium popup (it opens at 1 s), two set cards, four part rows and, for a
    /// boy, his figure, item grid (itemUnity, itemPremium, one row), couple items and the voice row
    /// prefab. Runs past the set grid's first half second.
    /// </summary>
    public static Scene_lobby Lobby(int boy)
    {
        GameObject root = Open(UIManager.Scene.lobby, ShopTests.BootWithUi);
        PData.LobbyIdx = boy;
        GameObject share = GameObject.Find("Panel_share").transform.GetChild(0).gameObject;
        Chr(ShopTests.At(share, 3, 1, 0));
        Player(ShopTests.At(share, 4, 0, 0));
        Chr(ShopTests.At(share, 4, 1, 0));
        Player(Resources.Load<GameObject>("prefab/char/player"));
        Resources.Load<UI2DSprite>("prefab/ep");
        GameObject voice = Resources.Load<GameObject>("prefab/itemLobbyVoice");
        voice.AddComponent<ItemLobbyVoice>();
        Make(voice, "check", typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
        GameObject icon = Make(voice, "icon");
        Make(icon, "lock");
        Make(icon, "eq", typeof(UISprite), typeof(UISpriteAnimation));
        Add<UILabel>(voice, "text");

        Add<UILabel>(Make(root, "onair", typeof(UIButton)), "label");
        foreach (string name in new[] { "lblCurEpisode", "lblStoryBtn", "puBuyItem_lbl", "puBuyItem_lblTip" })
            Add<UILabel>(root, name);
        Add<UISlider>(root, "sliderCp");
        Add<UIToggle>(root, "tab0");
        Make(root, "room");
        GameObject sets = Make(Make(root, "setScroll", typeof(UIScrollView)), "GridPlayerSet", typeof(UIGrid));
        for (int i = 0; i < 2; i++)
        {
            // A set card: sprite, name, points, its price tag "buySet", and the two marks it picks from.
            ItemPlayerSet card = Make(sets, "set", typeof(UIButton), typeof(BoxCollider)).AddComponent<ItemPlayerSet>();
            card.sp = new[] { Add<UISprite>(card.gameObject, "sprite") };
            card.lbl = new[] { Add<UILabel>(card.gameObject, "name"), Add<UILabel>(card.gameObject, "points") };
            card.pt = PriceTag(card.gameObject, "buySet");
            Make(card.gameObject, "mark0");
            Make(card.gameObject, "mark1");
        }
        GameObject parts = Make(Make(root, "goPartsParent"), "GridPlayerParts");
        for (int i = 0; i < 4; i++)
            ItemRow(parts);
        InfoPopup(root, "Panel_puBuyItem");
        Make(Make(root, "Panel_puPremium"), "pu").SetActive(false);

        GameObject holder = Make(root, "Scene_lobby");
        holder.SetActive(false);
        Scene_lobby lobby = holder.AddComponent<Scene_lobby>();
        lobby.leftMenu = Make(holder, "leftMenu");
        lobby.leftBoyMenu = Make(holder, "leftBoyMenu");
        lobby.packageBtn = Make(holder, "package");
        lobby.containerPlayer = Make(holder, "containerPlayer");
        lobby.changeWearParticle = Make(holder, "particle");
        lobby.centerOnChild = Add<UICenterOnChild>(holder, "center");
        GameObject balloon = Make(holder, "balloon");
        Make(balloon, "eq", typeof(UISprite), typeof(UISpriteAnimation));
        lobby.boyMentBalloon = Add<UILabel>(balloon, "ment");
        Add<UISprite>(balloon, "play");
        lobby.boyObj = Make(holder, "boy");
        Chr(lobby.boyObj);
        lobby.gridBoyItem = Make(holder, "gridBoyItem");
        foreach (string name in new[] { "itemUnity", "itemPremium" })
            Add<UILabel>(Make(lobby.gridBoyItem, name, typeof(UISprite), typeof(UIButton)), "label");
        ItemRow(lobby.gridBoyItem);
        // Couple items read the boy's table on enable, so they are there only in a boy's room.
        lobby.itemCouple = Enumerable.Range(0, boy < 0 ? 0 : 2).Select(i =>
        {
            ItemCouple couple = Make(holder, "itemCouple" + i, typeof(UIButton), typeof(BoxCollider), typeof(TweenPosition)).AddComponent<ItemCouple>();
            couple.sp2d = Add<UI2DSprite>(couple.gameObject, "sprite");
            couple.lbl = Add<UILabel>(couple.gameObject, "name");
            couple.pt = PriceTag(couple.gameObject, "price");
            return couple;
        }).ToArray();
        lobby.gridVoiceItem = Make(holder, "gridVoiceItem", typeof(UIGrid));
        lobby.btnRandomVoice = Add<UIButton>(holder, "toggleRandom");
        lobby.lblVoiceRate = Add<UILabel>(holder, "voiceRate");
        holder.SetActive(true);
        EngineHost.Run(0.6f);
        return lobby;
    }

    /// <summary>An avatar drawn by UI_Player: a body with face, hair (extra hair under it), acc and eyebrow.</summary>
    static void Player(GameObject go)
    {
        go.AddComponent<UI_Player>();
        GameObject body = Make(go, "body", typeof(UI2DSprite));
        foreach (string part in new[] { "face", "hair", "acc", "eyebrow" })
            Add<UI2DSprite>(body, part);
        Add<UI2DSprite>(body.transform.Find("hair").gameObject, "extra");
    }

    /// <summary>
    /// A grid row of ItemLobby, a button: the item sprite with two points, then the parts the set
    /// shows or hides: price tag, discount mark and package label.
    /// </summary>
    static void ItemRow(GameObject grid)
    {
        GameObject row = Make(grid, "row", typeof(UIButton), typeof(BoxCollider), typeof(TweenPosition));
        ItemLobby item = row.AddComponent<ItemLobby>();
        item.sp = Add<UISprite>(row, "sprite");
        item.spPoint = new[] { Add<UI2DSprite>(item.sp.gameObject, "point0"), Add<UI2DSprite>(item.sp.gameObject, "point1") };
        foreach (UI2DSprite point in item.spPoint)
            Add<UILabel>(point.gameObject, "value");
        item.pt = PriceTag(row, "price");
        Make(row, "discount");
        Add<UILabel>(Make(row, "package"), "label");
    }

    /// <summary>A price tag, a button: currency icon, price and price before the discount.</summary>
    static UI_PriceTag PriceTag(GameObject parent, string name)
    {
        UI_PriceTag tag = Make(parent, name, typeof(UIButton), typeof(BoxCollider)).AddComponent<UI_PriceTag>();
        tag.img = Make(tag.gameObject, "icon");
        tag.lbl = new[] { Add<UILabel>(tag.gameObject, "price"), Add<UILabel>(tag.gameObject, "before") };
        return tag;
    }
}
