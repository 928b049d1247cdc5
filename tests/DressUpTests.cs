using System;
using System.Collections.Generic;
using System.Linq;
using FenbeNia;
using UnityEngine;
using XMLTable;
using Xunit;

// Lobby dress-up and voice list (jobs 19-21). Scene_lobby's buy needs the player avatar prefab and
// the share panel, so the purchases go through the calls its BuyItem makes, in its order.
public class DressUpTests
{
    readonly List<string> errors = new List<string>();

    static PlayerPartsTable Part(int id)
    {
        return ItemTable.GetTableFromId<PlayerPartsTable>(Enums.Table.playerItem, id);
    }

    static BoyItemTable BoyItem(int id)
    {
        return ItemTable.GetTableFromId<BoyItemTable>(Enums.Table.boyItem, id);
    }

    [Fact]
    public void BuyingTheFourPartsOfASetWearsThemAndCompletesTheSet()
    {
        SceneKitE.Open(UIManager.Scene.lobby, errors);
        PDataBase.wealth[2].SetValue(4000);

        foreach (int id in new[] { 5, 6, 7, 8 })
        {
            Assert.DoesNotContain(9, PDataBase.items);
            PlayerPartsTable tbl = Part(id);
            Assert.Equal(WealthInfo.ErrorCode.S_OK, WealthInfo.CheckWealth(tbl.Price, true, UIManager.OpenChargePuCallback));
            PData.Item.BuyPartsItem(tbl);
            PData.CP += tbl.Cp;
            PData.GP += tbl.Gp;
            foreach (GameData.Boy boy in PData.boy)
                boy.Fp += tbl.Cp;
        }

        Assert.Contains(9, PDataBase.items);
        Assert.Equal(new[] { 5, 8, 6, 7 }, PDataBase.parts.Take(4));
        Assert.Equal(0UL, PDataBase.wealth[2].Value);
        Assert.Equal(40, PData.CP);
        Assert.Equal(20, PData.GP);
        Assert.All(PData.boy, b => Assert.Equal(40, b.Fp));
        SceneKitE.NoErrors(errors);
    }

    [Theory]
    [InlineData("cp", 100, 20, 120)]
    [InlineData("cp", 140, 20, 150)]
    [InlineData("gp", 490, 20, 500)]
    public void CharmAndGrowthPointsStopAtTheirMaximum(string stat, int start, int add, int expected)
    {
        TestWorld.Fresh();
        if (stat == "cp")
        {
            PData.CP = start;
            PData.CP += add;
        }
        else
        {
            PData.GP = start;
            PData.GP += add;
        }

        Assert.Equal(expected, stat == "cp" ? PData.CP : PData.GP);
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
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    [InlineData(5)]
    public void ABoysOutfitIsBoughtWornAndTakenOffBackToHisBasicOne(int boy)
    {
        SceneKitE.Open(UIManager.Scene.lobby, errors);
        PDataBase.wealth[2].SetValue(2500);
        BoyItemTable outfit = PData.boy[boy].GetItem(Enums.BoyItemType.dress0);
        BoyItemTable accessory = PData.boy[boy].GetItem(Enums.BoyItemType.acc);

        Assert.Equal(WealthInfo.ErrorCode.S_OK, WealthInfo.CheckWealth(outfit.Price, true, UIManager.OpenChargePuCallback));
        PData.Item.BuyItem(outfit.id);
        PData.GP += outfit.Gp;
        PData.boy[boy].Fp += outfit.Fp;
        PData.Item.SetChrItem(outfit);

        Assert.Contains(outfit.id, PDataBase.items);
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.Equal(outfit.Fp, PData.boy[boy].Fp);
        Assert.Equal(outfit.id, PData.ChrItem[boy][0]);

        PData.Item.SetChrItem(outfit);
        Assert.Equal(PData.boy[boy].GetItem(Enums.BoyItemType.basic).id, PData.ChrItem[boy][0]);

        // The accessory slot toggles.
        PData.Item.SetChrItem(accessory);
        Assert.Equal(accessory.id, PData.ChrItem[boy][1]);
        PData.Item.SetChrItem(accessory);
        Assert.Equal(-1, PData.ChrItem[boy][1]);
        SceneKitE.NoErrors(errors);
    }

    [Theory]
    [InlineData(105, Enums.ChrList.김해성)]
    [InlineData(126, Enums.ChrList.최석영)]
    [InlineData(141, Enums.ChrList.서아인)]
    public void ACoupleLookDressesTheBoyAndThePlayerAlike(int id, Enums.ChrList boy)
    {
        SceneKitE.Open(UIManager.Scene.lobby, errors);

        PData.Item.SetCouple(BoyItem(id));

        Assert.Equal(id, PData.ChrItem[(int)boy][0]);
        Assert.Equal(id, PDataBase.parts[0]);
        Assert.True(PData.Item.IsCoupleLook());
        Assert.Equal(boy, PData.Item.CoupleLookBoyNo());
        SceneKitE.NoErrors(errors);
    }

    // A row of the lobby voice list: check box, lock/equaliser icon and the line's text.
    static ItemLobbyVoice VoiceRow(GameObject root, int voiceId)
    {
        ItemLobbyVoice row = SceneKitE.Make(root, "itemLobbyVoice" + voiceId).AddComponent<ItemLobbyVoice>();
        SceneKitE.Make(row.gameObject, "check", typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
        GameObject icon = SceneKitE.Make(row.gameObject, "icon");
        SceneKitE.Make(icon, "lock");
        SceneKitE.Make(icon, "eq", typeof(UISprite), typeof(UISpriteAnimation));
        SceneKitE.Add<UILabel>(row.gameObject, "text");
        row.InitUi(TableBase.GetTable<VoiceTable>(Enums.Table.voice).Single(t => t.id == voiceId));
        return row;
    }

    [Fact]
    public void OnlyTheBoysOwnedVoicesCanBePickedAndPlayedInTheLobby()
    {
        GameObject root = SceneKitE.Open(UIManager.Scene.lobby, errors);
        ItemLobbyVoice owned = VoiceRow(root, 200);
        ItemLobbyVoice locked = VoiceRow(root, 201);

        Assert.True(owned.transform.Find("check").GetComponent<BoxCollider>().enabled);
        Assert.False(locked.transform.Find("check").GetComponent<BoxCollider>().enabled);
        Assert.True(locked.transform.GetChild(1).Find("lock").gameObject.activeSelf);

        owned.ToggleVoice();
        owned.PlayVoice();
        Assert.Contains(200, PData.boy[0].selectedVoice);
        Assert.True(AudioController.IsPlaying(owned.tbl.fName));

        locked.PlayVoice();
        Assert.False(AudioController.IsPlaying(locked.tbl.fName));
        Assert.Equal(locked.tbl.cond, UIFramework.Instance.notice.GetComponentInChildren<UILabel>().text);
        SceneKitE.NoErrors(errors);
    }
}

/// <summary>
/// Scene building shared by BroadcastTests, DressUpTests and SideSceneTests: the boot scene, one
/// scene on top of it, and the named objects the scene scripts look up.
/// </summary>
static class SceneKitE
{
    /// <summary>Boots, replaces the logo scene with the given one and returns its root.</summary>
    public static GameObject Open(UIManager.Scene scene, List<string> errors)
    {
        TestWorld.Boot();
        Application.logMessageReceived += (text, trace, type) =>
        {
            if (type == LogType.Exception)
                errors.Add(text + "\n" + trace);
        };
        for (int i = 0; i < PDataBase.isClearTutorial.Length; i++)
            PDataBase.ClearTutorial(i);
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, scene);
        Assert.True(EngineHost.RunUntil(() => BCSceneManager.Instance.CurrentScene().name == scene.ToString(), 5f));
        return BCSceneManager.Instance.CurrentScene().scene;
    }

    /// <summary>No script threw (the engine logs what scripts throw and goes on).</summary>
    public static void NoErrors(List<string> errors)
    {
        Assert.True(errors.Count == 0, string.Join("\n", errors));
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
}
