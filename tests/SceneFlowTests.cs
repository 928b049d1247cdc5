/*
 * Drives the start-up scenes and BCSceneManager's scene stack through UIManager.LoadLevel,
 * advancing time with EngineHost.Run, RunUntil and Tick. Each scene's MonoBehaviour is built by
 * hand under the current root with only the fields it uses. Clicks are sent as OnClick messages
 * carrying a GameObject whose name picks the button. Every outcome is checked by AssertStack,
 * which requires three things to agree: SceneManager's loaded scene names, the BCSceneManager
 * stack, and UIManager.IsSceneAtLastIdx. StackUp and Replace set up the stack, and each waits for
 * the new top scene before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using A = BCSceneManager.ACTION;

/// <summary>
/// Start-up scenes (logo, intro, main menu behind the bundle gate), the scene stack's rules and the
/// server time fetch.
/// </summary>
public class SceneFlowTests
{
    // ---- Jobs 1, 2, 4-5: logo, intro, main menu ----

    // A first launch asks for the permission on its own scene; the next launch finds it granted.
    [Fact]
    public void LogoGoesThroughThePermissionSceneOnTheFirstLaunchAndStraightToIntroAfter()
    {
        TestWorld.Boot();
        // The logo's go child starts inactive. After 1.5 seconds it is active and the stack is
        // still start,logo.
        Scene_logo logo = BuildLogo();

        EngineHost.Run(1.5f);
        Assert.True(logo.go.activeSelf);
        AssertStack("start,logo");

        // On the first launch the logo scene is replaced by permission, and its object is
        // destroyed, which Unity's overloaded == reports as null.
        Assert.True(EngineHost.RunUntil(() => Top() == "permission", 5f));
        AssertStack("start,permission");
        Assert.True(logo == null);
        // NextScene is called directly on a hand-built permission script to move on to intro.
        Child(Root(), "Scene_permission").AddComponent<Scene_permission>().NextScene();
        Assert.True(EngineHost.RunUntil(() => Top() == "intro", 3f));
        AssertStack("start,intro");

        TestWorld.NoErrors();

        TestWorld.Relaunch();
        BuildLogo();
        Assert.True(EngineHost.RunUntil(() => Top() == "intro", 6f));
        AssertStack("start,intro");
        TestWorld.NoErrors();
    }

    [Fact]
    public void IntroGuestChoiceSavesTheGuestLoginAndReplacesIntroWithMain()
    {
        TestWorld.Boot();
        // LoginFlag 0 is the state with no login chosen, so intro shows its login panel.
        PDataBase.LoginFlag = 0;
        Replace("intro");
        Scene_intro intro = BuildIntro();
        Assert.True(EngineHost.RunUntil(() => intro.loginPanel.activeSelf, 10f));

        // guest swaps the login panel for the guest alert and reveals its child 1 of child 2,
        // which is goGuest as BuildIntro lays it out, created inactive.
        intro.gameObject.SendMessage("OnClick", new GameObject("guest"));
        Assert.False(intro.loginPanel.activeSelf);
        Assert.True(intro.guestAlertPanel.activeSelf);
        Assert.True(intro.guestAlertPanel.transform.GetChild(2).GetChild(1).gameObject.activeSelf);

        // goGuest stores LoginFlag 2, saved to ES2 as the string "2", and replaces intro with
        // main.
        intro.gameObject.SendMessage("OnClick", new GameObject("goGuest"));
        Assert.Equal(2, PDataBase.LoginFlag);
        Assert.Equal("2", ES2.Load<string>(PDataBase.ES2ID_pDataBase_login));
        Assert.True(EngineHost.RunUntil(() => Top() == "main", 3f));
        AssertStack("start,main");
        TestWorld.NoErrors();
    }

    // Any login choice made before (1 cloud, 2 guest) skips the login panel.
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void IntroGoesStraightToMainOnceALoginIsChosen(int flag)
    {
        TestWorld.Boot();
        PDataBase.LoginFlag = flag;
        Replace("intro");
        Scene_intro intro = BuildIntro();
        bool panelShown = false;

        Assert.True(EngineHost.RunUntil(() =>
        {
            // Records whether the login panel was active on any frame until main is on top. Intro
            // is destroyed by then, hence the null check.
            panelShown |= intro != null && intro.loginPanel.activeSelf;
            return Top() == "main";
        }, 10f));
        Assert.False(panelShown);
        // Half a second more shows that no further scene change follows.
        EngineHost.Run(0.5f);
        AssertStack("start,main");
        TestWorld.NoErrors();
    }

    [Fact]
    public void AirBeforeThePrologueOpensTheProloguePopupInsteadOfLeavingMain()
    {
        TestWorld.Boot();
        Replace("main");
        Scene_main main = BuildMain();
        PDataBase.IsClearProlog = false;
        // startType is static, so it is reset here to make the unchanged value below meaningful.
        Scene_main.startType = Enums.StartType.none;

        main.gameObject.SendMessage("OnClick", new GameObject("air"));
        EngineHost.Run(1f);

        GameObject popup = GameObject.Find("Panel_puPrologue");
        Assert.True(popup.transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(popup, UIManager.Instance.topPanel.Peek());
        Assert.Equal(Enums.StartType.none, Scene_main.startType);
        AssertStack("start,main");
        TestWorld.NoErrors();
    }

    [Fact]
    public void AirPushesTheDownloadSceneWhileTheBundlesAreNotCached()
    {
        TestWorld.Boot();
        Replace("main");
        Scene_main main = BuildMain();
        // With the prologue cleared but no bundle files in the cache folder, air sets startType to
        // 방송시작 and pushes download over main.
        PDataBase.IsClearProlog = true;

        main.gameObject.SendMessage("OnClick", new GameObject("air"));

        Assert.Equal(Enums.StartType.방송시작, Scene_main.startType);
        Assert.True(EngineHost.RunUntil(() => Top() == "download", 3f));
        AssertStack("start,main,download");
        TestWorld.NoErrors();
    }

    [Theory]
    [InlineData("air", "lobby")]
    [InlineData("room", "room")]
    [InlineData("album", "album")]
    public void MenuButtonsWithTheBundlesCachedOpenTheirSceneOverMain(string button, string scene)
    {
        TestWorld.Boot();
        Replace("main");
        Scene_main main = BuildMain();
        PDataBase.IsClearProlog = true;
        // With the default bundle files written, air goes straight to lobby, and room and album go
        // to their own scenes, each pushed over main.
        CacheDefaultBundles();

        main.gameObject.SendMessage("OnClick", new GameObject(button));

        Assert.True(EngineHost.RunUntil(() => Top() == scene, 3f));
        EngineHost.Run(0.5f);
        AssertStack("start,main," + scene);
        TestWorld.NoErrors();
    }

    // The download scene's Next (and a cached request) end in onABDownloadComplete.
    [Theory]
    [InlineData(Enums.StartType.방송시작, "main,download", "start,logo,main,lobby")]
    [InlineData(Enums.StartType.프롤로그, "main,download", "start,logo,main,prologue")]
    [InlineData(Enums.StartType.로비방송, "lobby", "start,logo,lobby,bcst")]
    [InlineData(Enums.StartType.커버방송, "lobby", "start,logo,lobby,bcst")]
    [InlineData(Enums.StartType.커버방송, "lobby,cover", "start,logo,lobby,bcst")]
    [InlineData(Enums.StartType.커버방송, "main", "start,logo,main")]
    public void DownloadCompletionRoutesByTheStartMode(Enums.StartType idx, string stack, string expected)
    {
        // onABDownloadComplete(true) picks the next change from startType and the current top. For
        // example, 로비방송 on start,logo,lobby pushes bcst. 커버방송 with cover on top ends at
        // start,logo,lobby,bcst with cover gone. 커버방송 with main on top changes nothing.
        StackUp(stack.Split(','));
        Scene_main.startType = idx;

        UIManager.onABDownloadComplete(true);
        EngineHost.Run(1f);

        AssertStack(expected);
        TestWorld.NoErrors();
    }

    // A failed download does not go on: Next requests the missing bundles again, and goes on once
    // they all arrived.
    [Fact]
    public void DownloadSceneGoesOnOnlyOnceEveryBundleArrived()
    {
        // StackUp boots first, so the stack here is start,logo,main.
        StackUp("main");
        try
        {
            Scene_main.startType = Enums.StartType.방송시작;
            // Port 9 on the loopback address makes the bundle requests fail. The finally block
            // restores TestWorld.Server even if an assertion throws.
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9/");
            UIManager.LoadLevel(A.ACTION_PUSH, UIManager.Scene.download);
            Assert.True(EngineHost.RunUntil(() => Top() == "download", 3f));
            // The holder stays inactive until every field below is set, so the script's Unity
            // start-up methods only run once the fields are filled.
            GameObject holder = Child(Root(), "Scene_download", false);
            Scene_download download = holder.AddComponent<Scene_download>();
            download.bar = Child(holder, "bar");
            download.bar.AddComponent<UISlider>();
            download.goNext = Child(holder, "goNext", false);
            // All five labels share one UILabel, and the test reads none of them.
            download.boyName = download.boyPosition = download.boyVoiceActor = download.bundleCount = download.tipMent = holder.AddComponent<UILabel>();
            holder.SetActive(true);

            Assert.True(EngineHost.RunUntil(() => download.goNext.activeSelf, 10f));
            Environment.SetEnvironmentVariable("GAME_SERVER", TestWorld.Server);
            // With the server restored, Next hides goNext and asks again for the missing bundles.
            // goNext reappears once they arrive, while the stack stays where it was.
            download.OnClick(download.goNext);
            Assert.False(download.goNext.activeSelf);
            Assert.True(EngineHost.RunUntil(() => download.goNext.activeSelf, 10f));
            AssertStack("start,logo,main,download");

            // The second Next finds every bundle and, with 방송시작, replaces download by lobby.
            download.OnClick(download.goNext);
            Assert.True(EngineHost.RunUntil(() => Top() == "lobby", 3f));
            AssertStack("start,logo,main,lobby");
            TestWorld.NoErrors();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", TestWorld.Server);
        }
    }

    // ---- The scene stack under every job ----

    [Theory]
    [InlineData(A.ACTION_PUSH, "story", null, "start,logo,main,lobby,story")]
    [InlineData(A.ACTION_REPLACE, "story", null, "start,logo,main,story")]
    [InlineData(A.ACTION_POP, null, null, "start,logo,main")]
    [InlineData(A.ACTION_POPFORNAME, "logo", null, "start,logo")]
    [InlineData(A.ACTION_POPFORNAME, "cover", null, "start,logo,main,lobby")]
    [InlineData(A.ACTION_INSERT, "story", "logo", "start,logo,story")]
    [InlineData(A.ACTION_INSERT, "story", "cover", "start,logo,main,lobby,story")]
    public void LoadLevelActionsKeepTheStackAndTheLoadedScenesInStep(A action, string scene, string old, string expected)
    {
        // Every row starts from start,logo,main,lobby and expects one start event and one end
        // event naming the final top, even when the stack does not change. POPFORNAME cover and
        // INSERT at cover name a scene that is not on the stack: the first changes nothing, and
        // the second simply pushes story. INSERT at logo drops what was above logo and places
        // story there.
        StackUp("main", "lobby");
        List<string> starts = new List<string>();
        List<string> ends = new List<string>();
        BCSceneManager.Instance.SceneChangeStart += starts.Add;
        BCSceneManager.Instance.SceneChangeEnd += ends.Add;

        UIManager.LoadLevel(action, Parse(scene), Parse(old));

        // Waiting on the end event instead of the top name also covers the rows whose top stays
        // the same.
        Assert.True(EngineHost.RunUntil(() => ends.Count == 1, 3f));
        AssertStack(expected);
        string top = expected.Split(',').Last();
        Assert.Equal(new[] { top }, starts);
        Assert.Equal(new[] { top }, ends);
        TestWorld.NoErrors();
    }

    [Fact]
    public void ASecondChangeIsDroppedWhileOneIsQueuedOrRunning()
    {
        TestWorld.Boot();

        // main goes through. lobby, asked for before any tick, and room, asked for one tick later,
        // are both dropped. Once main has finished, a new push of lobby is accepted.
        UIManager.LoadLevel(A.ACTION_PUSH, UIManager.Scene.main);
        UIManager.LoadLevel(A.ACTION_PUSH, UIManager.Scene.lobby);
        EngineHost.Tick();
        UIManager.LoadLevel(A.ACTION_PUSH, UIManager.Scene.room);
        EngineHost.Run(1f);
        AssertStack("start,logo,main");

        UIManager.LoadLevel(A.ACTION_PUSH, UIManager.Scene.lobby);
        EngineHost.Run(1f);
        AssertStack("start,logo,main,lobby");
        TestWorld.NoErrors();
    }

    // Back closes the top layer when it allows it, else pops the scene; the boot scene stays.
    [Theory]
    [InlineData("none", "start", "start")]
    [InlineData("closable", "start,logo", "start")]
    [InlineData("locked", "start,logo", "start,logo")]
    [InlineData("hidden", "start", "start")]
    public void BackKeyClosesTheTopLayerOrPopsTheScene(string layer, string afterFirst, string afterSecond)
    {
        TestWorld.Boot();
        // The panel is created inactive, so the none row has only a plain hidden object. There
        // back pops logo, and a second back keeps the boot scene.
        GameObject popup = Child(Root(), "Panel_puTest", false);
        if (layer != "none")
        {
            // backKeyEnable is false only for locked. closable's first back closes the popup and
            // its second pops logo. locked keeps both the popup and the stack. hidden activates
            // and then deactivates the layer, so back ignores it and pops logo.
            popup.AddComponent<PrinotoLayer>().backKeyEnable = layer != "locked";
            popup.SetActive(true);
            if (layer == "hidden")
                popup.SetActive(false);
        }

        UIManager.LoadLevel(A.ACTION_BACKKEY);
        EngineHost.Run(1f);
        AssertStack(afterFirst);
        if (layer == "closable" || layer == "locked")
            Assert.Equal(layer == "locked", popup.activeSelf);

        UIManager.LoadLevel(A.ACTION_BACKKEY);
        EngineHost.Run(1f);
        AssertStack(afterSecond);
        TestWorld.NoErrors();
    }

    // ---- Job 44: server time (UIManager.GetServerTimer, called on resume) ----

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void ResumingRefetchesTheServerTimeButPausingDoesNot(bool paused, bool fetched)
    {
        TestWorld.Boot();
        // The boot's own fetch (the engine's start-up OnApplicationPause(false)) lands first.
        Assert.True(EngineHost.RunUntil(() => PDataBase.serverTime != DateTime.MinValue, 3f));
        // The boot's value is cleared so that any later value must come from the pause event.
        PDataBase.serverTime = DateTime.MinValue;

        EngineHost.Pause(paused);
        // Pause(false) is a resume and should refetch within 3 seconds. With Pause(true) this wait
        // times out and its false result is ignored on purpose.
        EngineHost.RunUntil(() => PDataBase.serverTime != DateTime.MinValue, 3f);

        Assert.Equal(fetched, PDataBase.serverTime != DateTime.MinValue);
        if (fetched)
            Assert.InRange(PDataBase.serverTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        TestWorld.NoErrors();
    }

    // ---- Helpers ----

    static GameObject Root()
    {
        return BCSceneManager.Instance.CurrentScene().scene;
    }

    static string Top()
    {
        // Name of the scene on top of the stack.
        return BCSceneManager.Instance.CurrentScene().name;
    }

    static UIManager.Scene Parse(string name)
    {
        // null maps to Scene.none, which the LoadLevel rows without a scene or an old scene use.
        // Other names go through Enum.Parse, which is case-sensitive.
        return name == null ? UIManager.Scene.none : (UIManager.Scene)Enum.Parse(typeof(UIManager.Scene), name);
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        // active false lets a test fill a component's fields before the object's start-up methods
        // run.
        go.SetActive(active);
        return go;
    }

    // The stack, SceneManager's loaded scenes and IsSceneAtLastIdx all agree on expected.
    static void AssertStack(string expected)
    {
        string[] names = expected.Split(',');
        // The loaded scene names in SceneManager's index order, joined the same way as expected.
        string loaded = string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        Assert.Equal(expected, loaded);
        Assert.Equal(names.Length, BCSceneManager.Instance.SceneCount());
        Assert.Equal(names.Last(), Top());
        Assert.True(UIManager.IsSceneAtLastIdx(Parse(names.Last())));
    }

    static void Replace(string scene)
    {
        UIManager.LoadLevel(A.ACTION_REPLACE, Parse(scene));
        Assert.True(EngineHost.RunUntil(() => Top() == scene, 3f));
    }

    // Boot (start, logo), then the scenes pushed in order.
    static void StackUp(params string[] scenes)
    {
        TestWorld.Boot();
        foreach (string scene in scenes)
        {
            UIManager.LoadLevel(A.ACTION_PUSH, Parse(scene));
            Assert.True(EngineHost.RunUntil(() => Top() == scene, 3f));
        }
    }

    static Scene_logo BuildLogo()
    {
        GameObject holder = Child(Root(), "Scene_logo");
        Scene_logo logo = holder.AddComponent<Scene_logo>();
        // go starts inactive so the test can watch the logo turn it on.
        logo.go = Child(holder, "go", false);
        return logo;
    }

    static Scene_intro BuildIntro()
    {
        GameObject holder = Child(Root(), "Scene_intro", false);
        Scene_intro intro = holder.AddComponent<Scene_intro>();
        intro.loginPanel = Child(holder, "loginPanel", false);
        // google starts hidden and apple shown. Under guestAlertPanel the children bg, text and
        // buttons put goGuest at child 1 of child 2.
        intro.loginBtns = new[] { Child(intro.loginPanel, "google", false), Child(intro.loginPanel, "apple") };
        intro.guestAlertPanel = Child(holder, "guestAlertPanel", false);
        Child(intro.guestAlertPanel, "bg");
        Child(intro.guestAlertPanel, "text");
        GameObject buttons = Child(intro.guestAlertPanel, "buttons");
        Child(buttons, "back");
        Child(buttons, "goGuest", false);
        holder.SetActive(true);
        return intro;
    }

    // The menu as the main scene holds it; server time unset so Start opens no daily reward.
    static Scene_main BuildMain()
    {
        PDataBase.serverTime = DateTime.MinValue;
        GameObject holder = Child(Root(), "Scene_main", false);
        Scene_main main = holder.AddComponent<Scene_main>();
        main.couponBtn = Child(holder, "couponBtn");
        main.boyFaces = new GameObject[0];
        Child(Child(Root(), "Panel_puPrologue"), "view", false);
        holder.SetActive(true);
        // One tick lets Scene_main start before the test clicks.
        EngineHost.Tick();
        return main;
    }

    // The 18 default bundles as a finished first download leaves them.
    static void CacheDefaultBundles()
    {
        // URL i is written as a one-byte file at AssetBundleManager.CachePath for version i, so
        // the two arrays are read in step.
        string[] urls = Constants.GetABDefaultUrls();
        int[] versions = Constants.GetABDefaultVersion();
        Directory.CreateDirectory(AssetBundleManager.CacheFolder);
        for (int i = 0; i < urls.Length; i++)
            File.WriteAllBytes(AssetBundleManager.CachePath(urls[i], versions[i]), new byte[1]);
    }
}
