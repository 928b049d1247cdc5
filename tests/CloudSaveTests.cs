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
    }

    [Fact]
    public void RestoreChoiceReplacesTheSaveLinksTheAccountAndGoesToMain()
    {
        TestWorld.Boot();
        PDataBase.SetName("Kim", "Ara");
        PDataBase.wealth[2].SetValue(500);
        string blob = CloudDataManager.Instance.GetCloudAllData();

        // Local progress made after the cloud copy was taken.
        PDataBase.SetName("Lee", "Bora");
        PDataBase.wealth[2].SetValue(9);
        PDataBase.ClearTutorial(3);
        PDataBase.SetSetting(0, 0.2f);
        PData.LobbyIdx = 4;
        PDataBase.LoginFlag = 0;

        PuCloudLoad choice = new GameObject("Panel_puCloudLoad").AddComponent<PuCloudLoad>();
        choice.SetStringData(blob);
        choice.CloudLoadData();

        Assert.Equal(new[] { "Kim", "Ara" }, PDataBase.name);
        Assert.Equal(500UL, PDataBase.wealth[2].Value);
        Assert.False(PDataBase.isClearTutorial[3]);
        Assert.False(PlayerPrefs.HasKey(PDataBase.DataKey.ES2ID_pDataBase_isClearTutorial));
        // Volumes and the lobby index are not part of the cloud copy.
        Assert.Equal(0.2f, PDataBase.setting[0]);
        Assert.Equal(4, PData.LobbyIdx);
        Assert.Equal(1, PDataBase.LoginFlag);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name == "main", 5f));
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
    }

    // Signs in as a linked account (so no cloud load starts), then sets the flag under test.
    static void SignIn(int loginFlag)
    {
        PDataBase.LoginFlag = 1;
        CloudSaveManager.Instance.Login();
        EngineHost.Run(0.1f);
        PDataBase.LoginFlag = loginFlag;
    }
}
