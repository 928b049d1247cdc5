using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine, the save data and the tables are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test: an empty engine, a temporary data folder with no save, the local
/// server stand-in behind GAME_SERVER, and the save data reloaded from its first-run defaults.
/// </summary>
public static class TestWorld
{
    static TestWorld()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
    }

    /// <summary>Empty engine and first-run save data.</summary>
    public static void Fresh()
    {
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        foreach (string f in Directory.GetFiles(Application.persistentDataPath))
            File.Delete(f);
        foreach (string d in Directory.GetDirectories(Application.persistentDataPath))
            Directory.Delete(d, true);
        for (int i = 0; i < PDataBase.wealth.Length; i++)
            PDataBase.wealth[i].SetValue(0);
        PlayerPrefs.DeleteAll();
        PDataBase.Init();
        PData.InitES2();
    }

    /// <summary>Fresh save data, then the boot scene as the player loads it, run to the logo.</summary>
    public static void Boot()
    {
        Fresh();
        BootScene.Load();
        EngineHost.RunUntil(() => BCSceneManager.Instance.SceneCount() == 2, 5f);
    }
}
