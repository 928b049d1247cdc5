using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FenbeNia;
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
        Environment.SetEnvironmentVariable("GAME_SERVER", Server);
    }

    /// <summary>The local server stand-in's base URL; a test that points GAME_SERVER elsewhere puts this back.</summary>
    public static readonly string Server = GameServer.Start();

    /// <summary>What scripts threw since the engine was reset (the engine logs it and goes on).</summary>
    public static readonly List<string> Errors = new List<string>();

    /// <summary>The wallet: gold, draw tickets and listening tickets.</summary>
    public static ulong Gold { get { return PDataBase.wealth[(int)WealthInfo.Type.cash].Value; } }
    public static ulong Draw { get { return PDataBase.wealth[(int)WealthInfo.Type.gacha].Value; } }
    public static ulong Listen { get { return PDataBase.wealth[(int)WealthInfo.Type.voice].Value; } }

    /// <summary>Empty engine and first-run save data.</summary>
    public static void Fresh()
    {
        Reset();
        PlayerPrefs.DeleteAll();
        foreach (string f in Directory.GetFiles(Application.persistentDataPath))
            File.Delete(f);
        foreach (string d in Directory.GetDirectories(Application.persistentDataPath))
            Directory.Delete(d, true);
        for (int i = 0; i < PDataBase.wealth.Length; i++)
            PDataBase.wealth[i].SetValue(0);
        PlayerPrefs.DeleteAll();
        ResetFlags();
        PDataBase.Init();
        PData.InitES2();
    }

    /// <summary>
    /// PDataBase.Init only loads a flag whose key exists, so the flags go back to their initial
    /// values here, as in a new process.
    /// </summary>
    static void ResetFlags()
    {
        foreach (Type t in new[] { typeof(PDataBase), typeof(PData) })
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(bool))
                    f.SetValue(null, false);
                else if (f.FieldType == typeof(DateTime))
                    f.SetValue(null, DateTime.MinValue);
            }
        }
        typeof(PDataBase).GetField("loginFlag", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "0");
        foreach (string name in new[] { "dailyReward", "dailyPackage", "freeGachaTime" })
            typeof(PDataBase).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, DateTime.MinValue.ToString());
    }

    /// <summary>Fresh save data, then the boot scene as the player loads it, run to the logo.</summary>
    public static void Boot()
    {
        Fresh();
        Launch();
    }

    /// <summary>The boot scene on the data left by an earlier launch, run to the logo.</summary>
    public static void Relaunch()
    {
        Reset();
        Launch();
    }

    public static void NoErrors()
    {
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }

    static void Launch()
    {
        BootScene.Load();
        EngineHost.RunUntil(() => BCSceneManager.Instance.SceneCount() == 2, 5f);
    }

    static void Reset()
    {
        EngineHost.Reset();
        Errors.Clear();
        Application.logMessageReceived += (text, trace, type) =>
        {
            if (type == LogType.Exception)
                Errors.Add(text + "\n" + trace);
        };
    }
}
