using System;
using System.Collections.Generic;
using System.Linq;
using FenbeNia;
using UnityEngine;
using XMLTable;
using Xunit;

/// <summary>
/// Story jobs 6-14: prologue, story playback, choices, in-story purchases, episode ends, endings,
/// cover, lobby "next episode" and date selection, through the scene scripts with the few named
/// objects each path looks up.
/// </summary>
public class StoryTests
{
    static readonly List<string> exceptions = new List<string>();

    [Fact]
    public void ProbeStory()
    {
        Start(2);
        Scene_story story = OpenStory(StoryInfoTable.Type.normal);
        Assert.Equal("Episode 3 title", story.storyInfoTable.title);
        EngineHost.Run(0.5f);
        GameObject next = new GameObject("next");
        for (int i = 0; i < 3; i++) { story.SendMessage("OnClick", next); EngineHost.Run(1.5f); }
        Assert.Equal(2, story.curTable.idx);
        System.IO.File.WriteAllText("/tmp/testsD/log.txt", string.Join("\n----\n", exceptions));
        Assert.Empty(exceptions);
    }

    // ---- helpers ----

    /// <summary>Boot to the logo, then the given number of finished episodes.</summary>
    static void Start(int curEpisode)
    {
        TestWorld.Boot();
        exceptions.Clear();
        Application.logMessageReceived += (msg, trace, type) =>
        {
            if (type == LogType.Exception)
                exceptions.Add(msg + trace);
        };
        PData.CurEpisode = curEpisode;
        Scene_story.entryType = Enums.StoryEntryType.none;
        Scene_story.sceneStoryFlagNo = 0;
        Scene_cover.coverFlagNo = 0;
        Scene_cover.endingHBoyNo = -1;
    }

    static void Push(UIManager.Scene scene)
    {
        UIManager.LoadLevel(BCSceneManager.ACTION.ACTION_PUSH, scene);
        Assert.True(EngineHost.RunUntil(() => CurrentScene() == scene.ToString(), 5f));
    }

    static string CurrentScene()
    {
        return BCSceneManager.Instance.CurrentScene().name;
    }

    /// <summary>A named object under parent (the current scene root by default).</summary>
    static GameObject Ui(string name, GameObject parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent((parent ?? BCSceneManager.Instance.CurrentScene().scene).transform);
        return go;
    }

    static T Ui<T>(string name, GameObject parent = null) where T : Component
    {
        return Ui(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>The story scene as its scene file holds it, started on the story set before.</summary>
    static Scene_story OpenStory(StoryInfoTable.Type type, Enums.ChrList chr = Enums.ChrList.김해성, string file = null)
    {
        DialogManager.SetStory(type, chr, 0, file);
        Push(UIManager.Scene.story);
        Ui<UILabel>("lblBack");
        Ui("fx", Ui("flashback")).SetActive(false);
        Ui("Panel_char");
        Ui("content", Ui("Panel_top")).SetActive(false);
        BuildCharacterPrefabs();

        GameObject go = Ui("Scene_story");
        go.SetActive(false);
        Scene_story story = go.AddComponent<Scene_story>();
        story.sp2dScene = Ui<UI2DSprite>("bg");
        story.lblName = Ui<UILabel>("lblName");
        story.lblLine = Ui<UILabel>("lblLine");
        story.goChr = new GameObject[2];
        story.skipBtn = Ui("skipBtn");
        story.choiceAnimation = Ui<Animation>("choiceAnimation");
        go.SetActive(true);
        EngineHost.Tick();
        return story;
    }

    /// <summary>The player and boy prefabs with the child sprites UI_Player and UI_Chr draw on.</summary>
    static void BuildCharacterPrefabs()
    {
        GameObject player = Resources.Load<GameObject>("prefab/char/player");
        player.AddComponent<UI_Player>();
        GameObject body = Ui("body", player, typeof(UI2DSprite));
        foreach (string part in new[] { "face", "hair", "acc", "eyebrow" })
            Ui(part, body, typeof(UI2DSprite));
        Ui("extraHair", body.transform.Find("hair").gameObject, typeof(UI2DSprite));

        GameObject chr = Ui("body", Resources.Load<GameObject>("prefab/char/chr"), typeof(UI_Chr), typeof(UI2DSprite));
        for (int head = 0; head < 2; head++)
        {
            GameObject h = Ui("head" + head, chr);
            foreach (string part in new[] { "face", "hair", "eyebrow", "extra" })
                Ui(part == "extra" ? part : part + head, h, typeof(UI2DSprite));
        }
        Ui("etc", chr, typeof(UI2DSprite));
    }
}
