using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene stack. The boot scene (the one active when the manager starts) is the bottom entry;
/// every other scene is loaded additively on top of it and unloaded when popped, so the stack and
/// SceneManager's list of loaded scenes keep the same order. Action only queues a change; Update
/// runs it as a coroutine.
/// </summary>
public class BCSceneManager : MonoBehaviour
{
    public enum ACTION
    {
        ACTION_BACKKEY,
        ACTION_PUSH,
        ACTION_INSERT,
        ACTION_REPLACE,
        ACTION_POP,
        ACTION_POPFORNAME,
    }

    public class SceneInfo
    {
        /// <summary>
        /// The scene's root GameObject, which carries its BCScene.
        /// </summary>
        public GameObject scene;
        public string name;
    }

    class Request
    {
        public ACTION action;
        public string oldSceneName;
        public string sceneName;
    }

    static BCSceneManager instance;
    public static BCSceneManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BCSceneManager>();
                if (instance == null)
                    instance = new GameObject("BCSceneManager").AddComponent<BCSceneManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Raised with the name of the scene that will be on top, before a change.
    /// </summary>
    public event System.Action<string> SceneChangeStart;

    /// <summary>
    /// Raised with the name of the scene now on top, after a change.
    /// </summary>
    public event System.Action<string> SceneChangeEnd;

    List<SceneInfo> scenes = new List<SceneInfo>();
    Request request;
    bool changing;

    void Awake()
    {
        if (instance == null)
            instance = this;

        RecordRoot();
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Queues a change: PUSH, REPLACE and POPFORNAME take sceneName; POP and BACKKEY need none.
    /// False while another change is queued or running. datas is accepted for the callers; no
    /// scene reads it.
    /// </summary>
    public bool Action(ACTION action, string sceneName = null, Dictionary<string, object> datas = null)
    {
        return Action(action, null, sceneName, datas);
    }

    /// <summary>
    /// INSERT: pops down to oldSceneName, then pushes sceneName on it.
    /// </summary>
    public bool Action(ACTION action, string oldSceneName, string sceneName, Dictionary<string, object> datas = null)
    {
        if (changing || request != null)
            return false;

        request = new Request();
        request.action = action;
        request.oldSceneName = oldSceneName;
        request.sceneName = sceneName;
        return true;
    }

    public SceneInfo CurrentScene()
    {
        RecordRoot();
        return scenes[scenes.Count - 1];
    }

    /// <summary>
    /// Scenes on the stack, the boot scene included.
    /// </summary>
    public int SceneCount()
    {
        RecordRoot();
        return scenes.Count;
    }

    public void AddLayerForCurrentScene(BCLayer layer)
    {
        CurrentScene().scene.GetComponent<BCScene>().AddLayer(layer);
    }

    void Update()
    {
        if (changing || request == null)
            return;

        Request r = request;
        request = null;

        if (r.action == ACTION.ACTION_BACKKEY)
        {
            CurrentScene().scene.GetComponent<BCScene>().BackPressed();
            return;
        }

        changing = true;
        StartCoroutine(Change(r));
    }

    IEnumerator Change(Request r)
    {
        int popCount = 0;
        bool push = false;

        switch (r.action)
        {
            case ACTION.ACTION_PUSH:
                push = true;
                break;
            case ACTION.ACTION_REPLACE:
                popCount = 1;
                push = true;
                break;
            case ACTION.ACTION_POP:
                popCount = 1;
                break;
            case ACTION.ACTION_POPFORNAME:
                popCount = CountAbove(r.sceneName);
                break;
            case ACTION.ACTION_INSERT:
                popCount = CountAbove(r.oldSceneName);
                push = true;
                break;
        }

        // The boot scene is never popped.
        if (popCount > scenes.Count - 1)
            popCount = scenes.Count - 1;

        string target = push ? r.sceneName : scenes[scenes.Count - 1 - popCount].name;

        if (SceneChangeStart != null)
            SceneChangeStart(target);

        for (int i = 0; i < popCount; i++)
        {
            SceneInfo top = scenes[scenes.Count - 1];
            scenes.RemoveAt(scenes.Count - 1);
            yield return SceneManager.UnloadSceneAsync(top.scene.scene);
        }

        if (push)
        {
            yield return SceneManager.LoadSceneAsync(r.sceneName, LoadSceneMode.Additive);

            Scene loaded = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
            SceneInfo info = new SceneInfo();
            info.scene = SceneRoot(loaded);
            info.name = r.sceneName;
            scenes.Add(info);
        }

        SceneManager.SetActiveScene(CurrentScene().scene.scene);

        changing = false;

        if (SceneChangeEnd != null)
            SceneChangeEnd(target);
    }

    /// <summary>
    /// How many scenes lie above the last one named so; 0 when none is.
    /// </summary>
    int CountAbove(string sceneName)
    {
        int idx = scenes.FindLastIndex(s => s.name == sceneName);
        return idx < 0 ? 0 : scenes.Count - 1 - idx;
    }

    /// <summary>
    /// The boot scene becomes the bottom entry the first time the stack is needed.
    /// </summary>
    void RecordRoot()
    {
        if (scenes.Count > 0)
            return;

        Scene active = SceneManager.GetActiveScene();
        SceneInfo info = new SceneInfo();
        info.scene = SceneRoot(active);
        info.name = active.name;
        scenes.Add(info);
    }

    /// <summary>
    /// The scene's root GameObject carrying a BCScene. A scene without one gets a root named
    /// after the scene; the scene becomes the active one either way.
    /// </summary>
    GameObject SceneRoot(Scene scene)
    {
        SceneManager.SetActiveScene(scene);

        foreach (GameObject go in scene.GetRootGameObjects())
        {
            if (go.GetComponent<BCScene>() != null)
                return go;
        }

        GameObject root = new GameObject(scene.name);
        root.AddComponent<BCScene>();
        return root;
    }

    /// <summary>
    /// Gives a scene this manager loads its root as soon as it is loaded, before the load
    /// finishes for the change.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (changing)
            SceneRoot(scene);
    }
}
