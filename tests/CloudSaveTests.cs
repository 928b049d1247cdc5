using System.IO;
using System.Text.RegularExpressions;
using FenbeNia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CloudSaveTests
{
    [Fact]
    public void LinkedAccountUploadsTheSaveOneSecondAfterTheLastChange()
    {
        TestWorld.Boot();
        SignIn(1);

        PDataBase.SetName("Kim", "Ara");
        EngineHost.Run(0.5f);
        PDataBase.SetName("Lee", "Bora");
        EngineHost.Run(0.7f);

        // The first change's timer has run out, but a later change is still pending.
        Assert.False(File.Exists(CloudSaveManager.SaveFilePath));

        EngineHost.Run(0.5f);

        string saved = File.ReadAllText(CloudSaveManager.SaveFilePath);
        string data = saved.Substring(saved.IndexOf('\n') + 1);
        Assert.Equal(CloudDataManager.Instance.GetCloudAllData(), data);
        Assert.Contains("Bora", data);
        // One value per DataKey field, in declaration order; absent keys are "#null#".
        string[] values = Regex.Split(data, "#dt2#");
        var fields = typeof(PDataBase.DataKey).GetFields();
        Assert.Equal(fields.Length, values.Length);
        int nameAt = System.Array.FindIndex(fields, f => f.Name == "ES2ID_pDataBase_name");
        Assert.Equal(PlayerPrefs.GetString(PDataBase.DataKey.ES2ID_pDataBase_name), values[nameAt]);
        int userAt = System.Array.FindIndex(fields, f => f.Name == "ES2ID_pDataBase_userID");
        Assert.Equal("#null#", values[userAt]);
        TestWorld.NoErrors();
    }

    // An empty first value still takes its place, so the values after it keep theirs.
    [Fact]
    public void AnEmptyFirstValueKeepsTheLaterValuesInPlace()
    {
        TestWorld.Boot();
        SignIn(1);
        PlayerPrefs.SetString(PDataBase.DataKey.ES2ID_pDataBase_bool, "");

        PDataBase.SetName("Kim", "Ara");
        EngineHost.Run(1.5f);

        string saved = File.ReadAllText(CloudSaveManager.SaveFilePath);
        string[] values = Regex.Split(saved.Substring(saved.IndexOf('\n') + 1), "#dt2#");
        var fields = typeof(PDataBase.DataKey).GetFields();
        Assert.Equal(fields.Length, values.Length);
        Assert.Equal("", values[0]);
        int nameAt = System.Array.FindIndex(fields, f => f.Name == "ES2ID_pDataBase_name");
        Assert.Equal(PlayerPrefs.GetString(PDataBase.DataKey.ES2ID_pDataBase_name), values[nameAt]);
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData(0)]
    [InlineData(2)]
    public void NothingIsUploadedUntilTheCloudAccountIsLinked(int loginFlag)
    {
        TestWorld.Boot();
        SignIn(loginFlag);

        PDataBase.SetName("Kim", "Ara");
        EngineHost.Run(1.5f);

        Assert.False(File.Exists(CloudSaveManager.SaveFilePath));
        TestWorld.NoErrors();
    }

    [Fact]
    public void RestoreChoiceReplacesTheSaveLinksTheAccountAndGoesToMain()
    {
        LinkedWithCloudCopy();

        // Local progress made after the cloud copy was taken, on a device not linked yet.
        PDataBase.LoginFlag = 0;
        PDataBase.SetName("Lee", "Bora");
        PDataBase.wealth[2].SetValue(9);
        PDataBase.ClearTutorial(3);
        PDataBase.SetSetting(0, 0.2f);
        PData.LobbyIdx = 4;

        CloudSaveManager.Instance.Login();
        Assert.True(EngineHost.RunUntil(() => UIManager.IsPuName("Panel_puCloudLoad(Clone)"), 1f));
        Popup().CloudLoadData();

        Assert.Equal(new[] { "Kim", "Ara" }, PDataBase.name);
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.False(PDataBase.isClearTutorial[3]);
        Assert.False(PlayerPrefs.HasKey(PDataBase.DataKey.ES2ID_pDataBase_isClearTutorial));
        // Volumes and the lobby index are not part of the cloud copy.
        Assert.Equal(0.2f, PDataBase.setting[0]);
        Assert.Equal(4, PData.LobbyIdx);
        Assert.Equal(1, PDataBase.LoginFlag);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name == "main", 5f));
        TestWorld.NoErrors();
    }

    // A linked player asks for the cloud copy from the settings: it loads, the later-load popup
    // offers it and the spinner goes off.
    [Fact]
    public void LinkedAccountLoginFromTheSettingsOffersTheCloudCopyAndHidesTheSpinner()
    {
        LinkedWithCloudCopy();

        UIManager.Instance.SendMessage("OnClick", new GameObject("settingGoogle"));
        Assert.True(UIManager.Instance.loadingProgress.activeSelf);

        Assert.True(EngineHost.RunUntil(() => !UIManager.Instance.loadingProgress.activeSelf, 1f));
        Assert.True(UIManager.IsPuName("Panel_puLaterCloudLoad(Clone)"));
        TestWorld.NoErrors();
    }

    // The player closes the restore offer and signs in again: the next answer opens it again.
    [Fact]
    public void EachCloudAnswerOfARunOpensItsPopup()
    {
        LinkedWithCloudCopy();
        PDataBase.LoginFlag = 0;

        for (int i = 0; i < 2; i++)
        {
            CloudSaveManager.Instance.Login();
            Assert.True(EngineHost.RunUntil(() => UIManager.IsPuName("Panel_puCloudLoad(Clone)"), 1f));
            Popup().CloseThisPopup();
            Assert.Empty(UIManager.Instance.topPanel);
        }
        TestWorld.NoErrors();
    }

    [Fact]
    public void FirstLoginWithAnEmptyCloudLinksTheAccountAndLeavesTheIntro()
    {
        TestWorld.Boot();
        PDataBase.LoginFlag = 0;
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_REPLACE, UIManager.Scene.intro);
        Assert.True(EngineHost.RunUntil(() => UIManager.IsSceneAtLastIdx(UIManager.Scene.intro), 5f));

        CloudSaveManager.Instance.Login();

        Assert.True(EngineHost.RunUntil(() => PDataBase.LoginFlag == 1, 2f));
        Assert.True(EngineHost.RunUntil(() => UIManager.IsSceneAtLastIdx(UIManager.Scene.main), 5f));
        TestWorld.NoErrors();
    }

    // Signs in as a linked account (so no cloud load starts), then sets the flag under test.
    static void SignIn(int loginFlag)
    {
        PDataBase.LoginFlag = 1;
        CloudSaveManager.Instance.Login();
        EngineHost.Run(0.1f);
        PDataBase.LoginFlag = loginFlag;
    }

    /// <summary>
    /// Boot with the cloud popups' templates as the prefabs hold them (child 0 carries PuCloudLoad
    /// and the text at 1/1), signed in as a linked account whose cloud copy holds the name Kim Ara
    /// and 500 of wallet 2.
    /// </summary>
    void LinkedWithCloudCopy()
    {
        TestWorld.Boot();
        // No settings login is pending, as in a new process.
        CloudDataManager.settingPopupFlag = false;
        foreach (string name in new[] { "Panel_puCloudLoad", "Panel_puLaterCloudLoad" })
        {
            GameObject pu = ShopTests.At(Resources.Load<GameObject>("prefab/" + name), 0);
            pu.AddComponent<PuCloudLoad>();
            ShopTests.At(pu, 1, 1).AddComponent<UILabel>();
        }
        SignIn(1);
        PDataBase.SetName("Kim", "Ara");
        PDataBase.wealth[2].SetValue(500);
        EngineHost.Run(1.5f);
    }

    static PuCloudLoad Popup()
    {
        return ShopTests.At(UIManager.Instance.topPanel.Peek(), 0).GetComponent<PuCloudLoad>();
    }
}
