// The start: does the Unity player's part for the game's scripts. It starts the local server
// stand-in, loads the boot scene (build index 0) with the objects the code looks up there, and
// runs frames for the seconds given on the command line, printing each scene change and the log.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using FenbeNia;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 6f;

        Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Start());
        Console.WriteLine("data: " + Application.persistentDataPath);

        BootScene.Load();
        BCSceneManager.Instance.SceneChangeEnd += name => Console.WriteLine("scene: " + name);

        EngineHost.Run(seconds);

        GameServer.Stop();
        return 0;
    }
}

// The boot scene of the build: the root "start" with UIManager, UIFramework, BCSceneManager and
// CloudDataManager, and the children they find by name.
public static class BootScene
{
    public static void Load()
    {
        EngineHost.BuildScenes = Enum.GetNames(typeof(UIManager.Scene));
        SceneManager.LoadScene(UIManager.Scene.start.ToString());

        // Built inactive and activated at the end, so the fields are set before Awake, as a scene
        // file's are.
        GameObject start = new GameObject("start");
        start.SetActive(false);

        UIFramework framework = Child(start, "UIFramework").AddComponent<UIFramework>();
        Child(framework.gameObject, "bgBanner");
        framework.bgBlackFade = new GameObject[3];
        for (int i = 0; i < framework.bgBlackFade.Length; i++)
        {
            framework.bgBlackFade[i] = Child(framework.gameObject, "bgBlackFade" + i);
            framework.bgBlackFade[i].AddComponent<UISprite>();
            framework.bgBlackFade[i].AddComponent<TweenAlpha>();
            framework.bgBlackFade[i].SetActive(false);
        }
        // The framework's popup: a title and sprite, two layouts (label and one- or two-button
        // sets), registered as a layer when shown.
        framework.popup = Child(framework.gameObject, "popup");
        framework.popup.AddComponent<Layer_PrinotoPopup>();
        framework.title = Child(framework.popup, "title").AddComponent<UILabel>();
        framework.popupSprite = Child(framework.popup, "sprite").AddComponent<UISprite>();
        framework.popupType = new GameObject[2];
        framework.label = new GameObject[2];
        framework.btn1 = new GameObject[2];
        framework.btn2 = new GameObject[2];
        for (int t = 0; t < 2; t++)
        {
            framework.popupType[t] = Child(framework.popup, "type" + t);
            framework.label[t] = Child(framework.popupType[t], "label");
            framework.label[t].AddComponent<UILabel>();
            GameObject[] buttons = t == 0 ? framework.btn1 : framework.btn2;
            for (int b = 0; b < buttons.Length; b++)
                buttons[b] = Child(framework.popupType[t], "btn" + (t + 1) + "_" + b);
        }
        framework.popup.SetActive(false);
        // The charge-induce prompt, child 0 of "ChargeInduce" (the broadcast's back key looks there):
        // its layer closes it on "PRINOTO_PopupChargeCancel"; PuChargeInduce writes the free-video
        // counter into the label at 1/2/3/1 and shows the done state 1/2/4 at the daily limit.
        // UIManager.OnClick takes "free0" (offerwall) and "videoAD_0" (the play button).
        framework.chargeInducePopup = Child(Child(framework.gameObject, "ChargeInduce"), "chargeInducePopup");
        framework.chargeInducePopup.AddComponent<PuChargeInduce>();
        framework.chargeInducePopup.AddComponent<Layer_PrinotoChargePopup>();
        Child(framework.chargeInducePopup, "PRINOTO_PopupChargeCancel");
        GameObject window = Child(framework.chargeInducePopup, "window");
        Child(window, "title");
        Child(window, "label");
        GameObject free = Child(window, "free");
        Child(free, "free0");
        for (int i = 1; i < 3; i++)
            Child(free, "item" + i);
        GameObject video = Child(free, "videoAD_0");
        Child(video, "icon");
        Child(video, "count").AddComponent<UILabel>();
        Child(free, "videoDone");
        framework.chargeInducePopup.SetActive(false);

        framework.toast = Child(framework.gameObject, "toast");
        Child(framework.toast, "label").AddComponent<UILabel>();
        framework.toast.SetActive(false);
        framework.notice = Child(framework.gameObject, "notice");
        Child(framework.notice, "label").AddComponent<UILabel>();
        framework.notice.SetActive(false);

        UIManager manager = Child(start, "UIManager").AddComponent<UIManager>();
        manager.mTouchParticleCamera = Child(start, "Camera").AddComponent<Camera>();
        manager.mTouchParticleCamera.gameObject.AddComponent<screenShot>();
        manager.mTouchParticleObj = new GameObject("touchParticle");
        manager.mTouchParticleObj.SetActive(false);
        manager.loadingProgress = Child(start, "loadingProgress");
        Child(Child(manager.loadingProgress, "bg"), "fill").AddComponent<UI2DSprite>();
        manager.loadingProgress.SetActive(false);
        manager.sliderOptions = new UISlider[3];
        string[] sliderNames = { "bgm", "sfx", "voice" };
        for (int i = 0; i < sliderNames.Length; i++)
            manager.sliderOptions[i] = Child(start, sliderNames[i]).AddComponent<UISlider>();

        Child(start, "BCSceneManager").AddComponent<BCSceneManager>();
        Child(start, "CloudDataManager").AddComponent<CloudDataManager>();

        start.SetActive(true);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }
}
