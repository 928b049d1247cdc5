// Stand-in for Unity's UnityEngine.SceneManagement: scenes hold root objects only, since the
// engine's scene files do not exist here; a scene loaded by name starts empty and the host fills
// it from the sceneLoaded event.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name { get { return data != null ? data.name : null; } }
        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return data != null ? data.roots.ToArray() : new GameObject[0];
        }

        public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.data, b.data); }
        public static bool operator !=(Scene a, Scene b) { return !ReferenceEquals(a.data, b.data); }

        public override bool Equals(object other) { return other is Scene s && this == s; }
        public override int GetHashCode() { return data != null ? data.GetHashCode() : 0; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void ClearEvents()
        {
            sceneLoaded = null;
        }

        public static int sceneCount { get { return Engine.scenes.Count; } }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= Engine.scenes.Count)
            {
                throw new ArgumentException("The scene index is out of range");
            }
            return new Scene(Engine.scenes[index]);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded || scene.data == Engine.dontDestroyScene)
            {
                return false;
            }
            Engine.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Engine.scenes)
            {
                if (s.name == name)
                {
                    return new Scene(s);
                }
            }
            return new Scene(null);
        }

        // A new empty scene, loaded additively; it becomes active only if none is.
        public static Scene CreateScene(string sceneName)
        {
            SceneData data = new SceneData { name = sceneName, buildIndex = -1, isLoaded = true };
            Engine.scenes.Add(data);
            if (Engine.activeScene == null)
            {
                Engine.activeScene = data;
            }
            return new Scene(data);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        // Loads at once (Unity finishes on the next frame): Single unloads the other scenes and
        // makes the new one active; then sceneLoaded is raised.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadNow(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        // The load happens at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.work = () => LoadNow(sceneName, mode);
            Engine.QueueOperation(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        // Destroys the scene's root objects on the next frame; null if the scene is not loaded.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = scene.data;
            // Unlike Unity, which will not unload the last loaded scene, this stub lets it go; the
            // active scene then becomes null, and GetActiveScene gives an invalid scene.
            if (data == null || !data.isLoaded || !Engine.scenes.Contains(data))
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.work = () => UnloadNow(data);
            Engine.QueueOperation(op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object, an invalid scene or an object in no scene is silently ignored here,
            // where Unity reports an error instead.
            if (go.transform.parent != null || scene.data == null || go.sceneData == null)
            {
                return;
            }
            go.sceneData.roots.Remove(go);
            go.sceneData = scene.data;
            scene.data.roots.Add(go);
        }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in Engine.scenes.ToArray())
                {
                    UnloadNow(s);
                }
            }
            SceneData data = new SceneData
            {
                name = sceneName,
                buildIndex = Array.IndexOf(EngineHost.BuildScenes, sceneName),
                isLoaded = true
            };
            Engine.scenes.Add(data);
            if (mode == LoadSceneMode.Single || Engine.activeScene == null)
            {
                Engine.activeScene = data;
            }
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                handler(new Scene(data), mode);
            }
        }

        static void UnloadNow(SceneData data)
        {
            if (!Engine.scenes.Contains(data))
            {
                return;
            }
            foreach (GameObject go in data.roots.ToArray())
            {
                Engine.DestroyNow(go);
            }
            data.isLoaded = false;
            Engine.scenes.Remove(data);
            if (Engine.activeScene == data)
            {
                Engine.activeScene = Engine.scenes.Count > 0 ? Engine.scenes[0] : null;
            }
        }
    }
}
