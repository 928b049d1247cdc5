/*
 * Checks that player state survives a restart. Each test starts from TestWorld.Fresh or
 * TestWorld.Boot and changes state through the game's own static APIs on PDataBase, PData,
 * WealthInfo and the UI classes. A restart is then simulated by calling PDataBase.Init and then
 * PData.InitES2, and the reloaded values are asserted. The wallet tests also follow the tagged
 * labels and the shortfall popup that CheckWealth drives through UIFramework. Child, Input and
 * SceneRoot build bare GameObjects under the current scene's root so that components can be
 * attached without prefabs.
 */
using System;
using FenbeNia;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void FirstRunStartsFromDefaultsAndSavedChangesReloadAfterRestart()
    {
        // The checks right after Fresh pin the first-run defaults: two empty name parts, five
        // settings starting 0.5, 0.5, 1, -1, -1, every mission counter at zero, episode 0, lobby
        // -1 and six boys with six item rows.
        TestWorld.Fresh();

        Assert.Equal(new[] { "", "" }, PDataBase.name);
        Assert.Equal(new float[] { 0.5f, 0.5f, 1, -1, -1 }, PDataBase.setting);
        Assert.All(PDataBase.mission.Values, v => Assert.Equal(0, v));
        Assert.Equal(0, PData.CurEpisode);
        Assert.Equal(-1, PData.LobbyIdx);
        Assert.Equal(6, PData.boy.Length);
        Assert.Equal(6, PData.ChrItem.Count);

        // One change through each storage shape: string[], dictionary, hash set, 2D and 3D arrays,
        // string scalar, unhashed int, the boy array and the unhashed settings.
        PDataBase.SetName("Kim", "Ara");
        PDataBase.ChangeInteger(Enums.PDataIntegerKey.storyStartIdx, 42);
        PDataBase.AddBoolKey(Enums.PDataBoolKey.tipOnAir);
        // The clear is set for (11, 2) and later checked against (11, 1), so the stored data must
        // keep the second index apart and not only record the first.
        PDataBase.SetDateClear(11, 2);
        // Share flags live in a three-index array of share entry, network and a third index; after
        // the reload only the facebook slot at third index 0 is expected to be set.
        PDataBase.ShareSNS(Enums.SNSShareList.nDate_0_1, Enums.SNSType.facebook);
        PData.CurEpisode = 7;
        PData.LobbyIdx = 3;
        PData.boy[1].Fp = 25;
        PData.Item.GetItem(101);
        PDataBase.SetSetting(2, 0.3f);

        // A restart reloads everything from storage.
        PDataBase.Init();
        // Init reloads the PDataBase side and InitES2 reloads the PData side, and the assertions
        // below read both.
        PData.InitES2();

        Assert.Equal(new[] { "Kim", "Ara" }, PDataBase.name);
        Assert.Equal(42, PDataBase.GetInteger(Enums.PDataIntegerKey.storyStartIdx));
        Assert.Contains(Enums.PDataBoolKey.tipOnAir, PDataBase.boolKey);
        Assert.True(PDataBase.ContainsDateClear(11, 2));
        Assert.False(PDataBase.ContainsDateClear(11, 1));
        Assert.True(PDataBase.isSNSShare[(int)Enums.SNSShareList.nDate_0_1, (int)Enums.SNSType.facebook, 0]);
        Assert.False(PDataBase.isSNSShare[(int)Enums.SNSShareList.nDate_0_1, (int)Enums.SNSType.twitter, 0]);
        Assert.Equal(7, PData.CurEpisode);
        Assert.Equal(3, PData.LobbyIdx);
        Assert.Equal(25, PData.boy[1].Fp);
        Assert.Contains(101, PDataBase.items);
        Assert.Equal(0.3f, PDataBase.setting[2]);
        // Setting index 2 must come back both as a stored number and as the live volume of the
        // voice category, so the reload applies the value as well as reading it.
        Assert.Equal(0.3f, AudioController.GetCategoryVolume("voice"));
        TestWorld.NoErrors();
    }

    [Fact]
    public void CheckWealthDeductsWhenEnoughAndRefreshesTaggedLabels()
    {
        // Boot gives a current scene whose root can hold the label.
        TestWorld.Boot();
        UILabel label = Child(SceneRoot(), "goldLabel").AddComponent<UILabel>();
        // The tag's trailing number matches wallet index 2, which the cash CheckWealth call below
        // also reaches, so this label follows that wallet.
        label.gameObject.tag = "Wealth Info Value Label Type : 2";
        bool refused = false;

        PDataBase.wealth[2].SetValue(1500);
        // SetValue alone refreshes the tagged label, formatted with n0 group separators in the
        // current culture.
        Assert.Equal(1500.ToString("n0"), label.text);

        // Taking 300 from 1500 leaves 1200. The callback is the one that a refusal popup would
        // run, so it must stay uncalled when the check succeeds.
        WealthInfo.ErrorCode code = WealthInfo.CheckWealth(new WealthInfo(WealthInfo.Type.cash, 300), true, o => refused = true);

        Assert.Equal(WealthInfo.ErrorCode.S_OK, code);
        Assert.Equal(1200UL, PDataBase.wealth[2].Value);
        Assert.Equal(1200.ToString("n0"), label.text);
        Assert.False(refused);
        // A restart builds the wallet with amount 0, which loads the saved balance.
        Assert.Equal(1200UL, new WealthInfo(WealthInfo.Type.cash, 0L).Value);
        TestWorld.NoErrors();
    }

    /// <summary>
    /// Every row holds 2 and asks for 5. The check fails with that type's own error code, leaves
    /// the balance at 2, and opens the two-button popup with the type's sprite and a message naming
    /// the type.
    /// </summary>
    [Theory]
    [InlineData(WealthInfo.Type.gacha, WealthInfo.ErrorCode.E_NoWealth0, "ticket1_2", PuCharge.PuChargeState.gacha)]
    [InlineData(WealthInfo.Type.voice, WealthInfo.ErrorCode.E_NoWealth1, "ticket2_2", PuCharge.PuChargeState.listen)]
    [InlineData(WealthInfo.Type.cash, WealthInfo.ErrorCode.E_NoCash, "gold_2", PuCharge.PuChargeState.gold)]
    public void CheckWealthRefusesWhenShortAndItsPopupLeadsToTheMatchingChargeTab(
        WealthInfo.Type type, WealthInfo.ErrorCode expected, string sprite, PuCharge.PuChargeState tab)
    {
        TestWorld.Boot();
        // UIFramework.OnClick receives this object below as the popup's OK button.
        GameObject ok = new GameObject("PRINOTO_PopupOk");
        PDataBase.wealth[(int)type].SetValue(2);
        object chosenTab = null;

        WealthInfo.ErrorCode code = WealthInfo.CheckWealth(new WealthInfo(type, 5), true, o => chosenTab = o);

        Assert.Equal(expected, code);
        Assert.Equal(2UL, PDataBase.wealth[(int)type].Value);
        UIFramework fw = UIFramework.Instance;
        Assert.True(fw.popup.activeSelf);
        // popupType 1 is the variant shown for a shortfall, and popupType 0 stays hidden.
        Assert.True(fw.popupType[1].activeSelf);
        Assert.False(fw.popupType[0].activeSelf);
        Assert.Equal(sprite, fw.popupSprite.spriteName);
        // The message name comes from casting the wallet type to TypeKor, so the two enums must
        // match value for value.
        Assert.Contains(((WealthInfo.TypeKor)type).ToString(), fw.label[1].GetComponent<UILabel>().text);

        fw.OnClick(ok);

        Assert.False(fw.popup.activeSelf);
        // OK closes the popup and hands the callback the PuChargeState of the tab that sells the
        // missing wallet.
        Assert.Equal(tab, chosenTab);
        TestWorld.NoErrors();
    }

    [Fact]
    public void AddValueSaturatesAtTheLargestBalance()
    {
        TestWorld.Fresh();
        // Five below the maximum plus 10 would wrap around to 4. The balance must stop at
        // ulong.MaxValue instead, and the saved string must hold the same clamped number.
        PDataBase.wealth[1].SetValue(ulong.MaxValue - 5);

        PDataBase.wealth[1].AddValue(10);

        Assert.Equal(ulong.MaxValue, PDataBase.wealth[1].Value);
        // The balance is stored as a string under its own per-wallet key and is read here straight
        // from ES2.
        Assert.Equal(ulong.MaxValue.ToString(), ES2.Load<string>(PDataBase.DataKey.ES2ID_wealthInfo_value_1));
        TestWorld.NoErrors();
    }

    [Fact]
    public void NewGameResetsTheRunButKeepsItemsWalletsAndClearFlags()
    {
        // The state set before NewGame covers what must reset (prologue flag, episode, lobby, bool
        // keys, integers, story choices, boy Fp2) and what must survive (the clear-game flag,
        // items and wallets).
        TestWorld.Fresh();
        PDataBase.IsClearGame = true;
        PDataBase.IsClearProlog = true;
        PData.CurEpisode = 25;
        PData.LobbyIdx = 2;
        PDataBase.AddBoolKey(Enums.PDataBoolKey.bcstEpisode);
        PDataBase.ChangeInteger(Enums.PDataIntegerKey.storyStartIdx, 40);
        PData.StoryChoice.SetStoryChoice(0, 15);
        PData.boy[0].Fp2 = 50;
        PData.Item.GetItem(101);
        PDataBase.wealth[2].SetValue(1000);

        PData.NewGame();

        Assert.False(PDataBase.IsClearProlog);
        Assert.Equal(0, PData.CurEpisode);
        Assert.Equal(-1, PData.LobbyIdx);
        Assert.Empty(PDataBase.boolKey);
        Assert.Empty(PDataBase.integer);
        Assert.Empty(PDataBase.storyChoice);
        Assert.All(PData.boy, b => Assert.Equal(0, b.Fp2));
        Assert.True(PDataBase.IsClearGame);
        Assert.Contains(101, PDataBase.items);
        Assert.Equal(1000UL, PDataBase.wealth[2].Value);

        // The next run writes only its own state back.
        PDataBase.AddBoolKey(Enums.PDataBoolKey.EPRoom);
        PData.StoryChoice.SetStoryChoice(0, 5);
        // After the reload, the old bool key, the old integer and the old Fp2 stay gone, so
        // NewGame cleared storage as well as memory.
        PDataBase.Init();
        PData.InitES2();
        Assert.Equal(new[] { Enums.PDataBoolKey.EPRoom }, PDataBase.boolKey);
        Assert.Equal(5, PDataBase.storyChoice[0]);
        Assert.False(PDataBase.integer.ContainsKey(Enums.PDataIntegerKey.storyStartIdx));
        Assert.Equal(0, PData.boy[0].Fp2);
        Assert.False(PDataBase.IsClearProlog);
        TestWorld.NoErrors();
    }

    [Fact]
    public void SettingsPopupSavesTheNameOnlyWhenBothPartsAreFilled()
    {
        TestWorld.Boot();
        PDataBase.SetName("", "");
        // LoginFlag 2 makes the popup hide the first login button and show the second.
        PDataBase.LoginFlag = 2;
        GameObject panel = Child(SceneRoot(), "Panel_puSetting");
        GameObject view = Child(panel, "view");
        // The view starts inactive and carries a PrinotoLayer, so opening the popup is what
        // activates it.
        view.SetActive(false);
        view.AddComponent<PrinotoLayer>();
        PuSetting setting = view.AddComponent<PuSetting>();
        setting.lastName = Input(view, "lastName");
        setting.firstName = Input(view, "firstName");
        setting.loginBtns = new[] { Child(view, "login0"), Child(view, "login1") };
        setting.puResDownBtns = new[] { Child(view, "resDown0"), Child(view, "resDown1") };

        // A click on an object named puSetting makes UIManager open the settings view under
        // Panel_puSetting.
        UIManager.Instance.OnClick(new GameObject("puSetting"));

        Assert.True(view.activeSelf);
        Assert.False(setting.loginBtns[0].activeSelf);
        Assert.True(setting.loginBtns[1].activeSelf);

        setting.lastName.GetComponent<UIInput>().value = "Kim";
        // With only the last name filled, closing keeps the popup open, leaves the stored name
        // empty and shows a toast.
        setting.ClosePopup();

        Assert.True(view.activeSelf);
        Assert.Equal(new[] { "", "" }, PDataBase.name);
        Assert.True(UIFramework.Instance.toast.activeSelf);

        setting.firstName.GetComponent<UIInput>().value = "Ara";
        // With both parts filled the popup closes and the name is saved, as the Init reload below
        // confirms.
        setting.ClosePopup();

        Assert.False(view.activeSelf);
        PDataBase.Init();
        Assert.Equal(new[] { "Kim", "Ara" }, PDataBase.name);
        TestWorld.NoErrors();
    }

    [Fact]
    public void VolumeSlidersSetAndSaveEachCategoryAndTheToggleMutes()
    {
        TestWorld.Boot();
        UISlider[] sliders = new UISlider[3];
        string[] names = { "bgm", "sfx", "voice" };
        for (int i = 0; i < 3; i++)
            sliders[i] = Child(SceneRoot(), names[i]).AddComponent<UISlider>();

        // InitSoundSlider loads the stored settings into the sliders (0.5 by default for the
        // first). It also wires each slider so that a change sets its audio category and saves the
        // value.
        UIManager.Instance.InitSoundSlider(sliders);
        Assert.Equal(0.5f, sliders[0].value);

        sliders[0].value = 0.2f;
        sliders[1].value = 0.7f;
        sliders[2].value = 0.4f;

        // Slider order bgm, sfx, voice maps to the categories music, sound, voice and to settings
        // 0, 1 and 2.
        Assert.Equal(0.2f, AudioController.GetCategoryVolume("music"));
        Assert.Equal(0.7f, AudioController.GetCategoryVolume("sound"));
        Assert.Equal(0.4f, AudioController.GetCategoryVolume("voice"));
        PDataBase.Init();
        Assert.Equal(new float[] { 0.2f, 0.7f, 0.4f }, new[] { PDataBase.setting[0], PDataBase.setting[1], PDataBase.setting[2] });

        // toggleOn mutes and toggleOff unmutes. Music and voice are sampled after the mute, and
        // sound after the unmute.
        UIManager.Instance.OnClick(new GameObject("toggleOn"));
        Assert.True(AudioController.IsCategoryMuted("music"));
        Assert.True(AudioController.IsCategoryMuted("voice"));
        UIManager.Instance.OnClick(new GameObject("toggleOff"));
        Assert.False(AudioController.IsCategoryMuted("sound"));
        TestWorld.NoErrors();
    }

    static GameObject SceneRoot()
    {
        // Root object of the scene on top of BCSceneManager's stack, where the tests hang their
        // objects.
        return BCSceneManager.Instance.CurrentScene().scene;
    }

    static GameObject Child(GameObject parent, string name)
    {
        // A new, active GameObject parented under the given one.
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Input(GameObject parent, string name)
    {
        // A child holding a UILabel and then a UIInput, the shape PuSetting's name fields are
        // given.
        GameObject go = Child(parent, name);
        go.AddComponent<UILabel>();
        go.AddComponent<UIInput>();
        return go;
    }
}
