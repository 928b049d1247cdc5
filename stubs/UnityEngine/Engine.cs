// Stand-in for the Unity engine's player loop: lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines, Invoke, Destroy, Instantiate and object
// lookup, driven frame by frame by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's handle on the engine: reset, frames, input and pause.
    public static class EngineHost
    {
        static string[] buildScenes = new string[0];

        // Scene names in build order; Scene.buildIndex is the index here, else -1.
        public static string[] BuildScenes
        {
            get { return buildScenes; }
            set { buildScenes = value ?? new string[0]; }
        }

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // Destroys every object and scene, clears the engine's static state (events included),
        // reloads PlayerPrefs from disk and sets the time back to 0. BuildScenes is kept.
        public static void Reset()
        {
            Engine.Reset();
        }

        // One frame.
        public static void Tick(float deltaTime = 1f / 30f)
        {
            Engine.Tick(deltaTime);
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Engine.Tick(deltaTime);
            }
        }

        // Ticks until done() is true or maxSeconds of game time have passed; returns done().
        // While a WWW is pending it also waits a little real time for the answer.
        public static bool RunUntil(Func<bool> done, float maxSeconds = 10f, float deltaTime = 1f / 30f)
        {
            double end = Engine.time + maxSeconds - 1e-4;
            while (!done())
            {
                if (Engine.time >= end)
                {
                    return false;
                }
                Engine.WaitForPendingWww(20);
                Engine.Tick(deltaTime);
            }
            return true;
        }

        // Sends OnApplicationPause(paused) to the behaviours on active objects.
        public static void Pause(bool paused)
        {
            foreach (Component c in Engine.ActiveComponents())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    Engine.CallMessage(c, "OnApplicationPause", paused);
                }
            }
        }

        // The key reads as pressed (Input.GetKeyDown) during the next frame.
        public static void PressKey(KeyCode key)
        {
            Engine.pendingKeys.Add(key);
        }

        // Moves the mouse to position (screen pixels) and presses the button during the next frame.
        public static void PressMouse(int button, Vector3 position)
        {
            Input.mousePositionField = position;
            Engine.pendingMouseButtons.Add(button);
        }

        // The OnGUI button with this text reads as clicked (GUI.Button returns true once) during the next frame.
        public static void PressButton(string text)
        {
            Engine.pendingButtons.Add(text);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal bool finished;
        internal object waitFor;
        internal int waitFrame;
        internal double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }

        internal bool Done { get { return finished || stopped; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action work;

        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps straight from 0 to 1 when the queued work runs at the start of the next
        /// frame, whereas Unity's value passes through values in between while a scene loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static class Engine
    {
        public static double time;
        public static float deltaTime;
        public static int frameCount;

        public static readonly List<SceneData> scenes = new List<SceneData>();
        public static SceneData activeScene;
        public static SceneData dontDestroyScene;

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<AsyncOperation> pendingOperations = new List<AsyncOperation>();
        public static readonly List<WWW> pendingWww = new List<WWW>();

        public static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        public static readonly HashSet<int> pendingMouseButtons = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<string> pendingButtons = new HashSet<string>();
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float repeatRate;
        }

        // ---- Frame loop ----

        public static void Tick(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;

            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            mouseButtonsDown.Clear();
            mouseButtonsDown.UnionWith(pendingMouseButtons);
            pendingMouseButtons.Clear();
            buttonsDown.Clear();
            buttonsDown.UnionWith(pendingButtons);
            pendingButtons.Clear();

            // Scene loads and unloads asked for before this frame.
            AsyncOperation[] ops = pendingOperations.ToArray();
            pendingOperations.Clear();
            foreach (AsyncOperation op in ops)
            {
                op.work();
                op.isDone = true;
            }

            RunStarts();

            foreach (Component c in ActiveComponents())
            {
                if (c.started && IsRunning(c))
                {
                    CallMessage(c, "Update");
                }
            }

            RunInvokes();
            RunCoroutines(false);

            foreach (Component c in ActiveComponents())
            {
                if (c.started && IsRunning(c))
                {
                    CallMessage(c, "LateUpdate");
                }
            }
            // OnGUI is called once per frame here, whereas Unity calls it once for each GUI event,
            // so at least twice in a frame (layout and repaint).
            foreach (Component c in ActiveComponents())
            {
                if (c.started && IsRunning(c))
                {
                    CallMessage(c, "OnGUI");
                }
            }

            RunCoroutines(true);

            RunDestroys();

            keysDown.Clear();
            mouseButtonsDown.Clear();
            buttonsDown.Clear();
        }

        // A script that gets Update and the other frame messages.
        static bool IsRunning(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            return b != null && !c.destroyed && b.enabledField && c.gameObjectField.activeInHierarchy;
        }

        static void RunStarts()
        {
            foreach (Component c in ActiveComponents())
            {
                if (!c.started && c.awoken && IsRunning(c))
                {
                    c.started = true;
                    object result = CallMessage(c, "Start");
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine((MonoBehaviour)c, routine, null);
                    }
                }
            }
        }

        public static void Reset()
        {
            foreach (SceneData s in AllScenes())
            {
                foreach (GameObject go in s.roots.ToArray())
                {
                    DestroyNow(go);
                }
            }
            // Whatever OnDestroy created meanwhile goes too, without further messages.
            foreach (SceneData s in AllScenes())
            {
                foreach (GameObject go in s.roots)
                {
                    MarkDestroyed(go);
                }
                s.roots.Clear();
                s.isLoaded = false;
            }
            scenes.Clear();
            activeScene = null;
            dontDestroyScene = null;
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingOperations.Clear();
            pendingWww.Clear();
            pendingKeys.Clear();
            pendingMouseButtons.Clear();
            pendingButtons.Clear();
            keysDown.Clear();
            mouseButtonsDown.Clear();
            buttonsDown.Clear();
            Input.mousePositionField = Vector3.zero;
            time = 0;
            deltaTime = 0f;
            frameCount = 0;
            EngineHost.QuitRequested = false;
            SceneManager.ClearEvents();
            Application.ClearEvents();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        // ---- Scenes ----

        public static IEnumerable<SceneData> AllScenes()
        {
            foreach (SceneData s in scenes.ToArray())
            {
                yield return s;
            }
            if (dontDestroyScene != null)
            {
                yield return dontDestroyScene;
            }
        }

        public static SceneData SceneForNewObject()
        {
            if (activeScene == null)
            {
                SceneManager.CreateScene("Untitled");
            }
            return activeScene;
        }

        public static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.sceneData == null)
            {
                return;
            }
            if (dontDestroyScene == null)
            {
                dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            }
            root.sceneData.roots.Remove(root);
            root.sceneData = dontDestroyScene;
            dontDestroyScene.roots.Add(root);
        }

        public static void QueueOperation(AsyncOperation op)
        {
            pendingOperations.Add(op);
        }

        // ---- Walking the loaded objects ----

        public static IEnumerable<GameObject> ActiveGameObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (SceneData s in AllScenes())
            {
                foreach (GameObject root in s.roots)
                {
                    CollectActive(root, result);
                }
            }
            return result;
        }

        static void CollectActive(GameObject go, List<GameObject> result)
        {
            if (!go.activeSelfField || go.destroyed)
            {
                return;
            }
            result.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectActive(child.gameObjectField, result);
            }
        }

        public static List<Component> ActiveComponents()
        {
            List<Component> result = new List<Component>();
            foreach (GameObject go in ActiveGameObjects())
            {
                result.AddRange(go.components);
            }
            return result;
        }

        public static List<Object> FindObjects(Type type)
        {
            List<Object> result = new List<Object>();
            bool wantsGameObject = type.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject go in ActiveGameObjects())
            {
                if (wantsGameObject)
                {
                    result.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        public static GameObject FindGameObject(string path)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (SceneData s in AllScenes())
            {
                foreach (GameObject root in s.roots)
                {
                    if (!root.activeSelfField)
                    {
                        continue;
                    }
                    GameObject found = fromRoot ? MatchPath(root, parts, 0) : FindInTree(root, parts);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        static GameObject FindInTree(GameObject go, string[] parts)
        {
            GameObject found = MatchPath(go, parts, 0);
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObjectField.activeSelfField)
                {
                    found = FindInTree(child.gameObjectField, parts);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        static GameObject MatchPath(GameObject go, string[] parts, int index)
        {
            if (go.destroyed || !go.activeSelfField || go.name != parts[index])
            {
                return null;
            }
            if (index == parts.Length - 1)
            {
                return go;
            }
            foreach (Transform child in go.transform.children)
            {
                GameObject found = MatchPath(child.gameObjectField, parts, index + 1);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ---- Lifecycle ----

        // A component on an object that is active in the hierarchy: Awake (and OnApplicationPause(false)),
        // then OnEnable.
        public static void Activate(Component c)
        {
            if (c.destroyed || !c.gameObjectField.activeInHierarchy)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour)
                {
                    CallMessage(c, "Awake");
                    // As Unity does while it initialises a behaviour: the app is not paused.
                    if (!c.destroyed)
                    {
                        CallMessage(c, "OnApplicationPause", false);
                    }
                }
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabledField && !c.destroyed && c.gameObjectField.activeInHierarchy)
            {
                NotifyEnable(b);
            }
        }

        public static void NotifyEnable(Behaviour b)
        {
            if (b.enableNotified)
            {
                return;
            }
            b.enableNotified = true;
            if (b is MonoBehaviour)
            {
                CallMessage(b, "OnEnable");
            }
        }

        public static void NotifyDisable(Behaviour b)
        {
            if (!b.enableNotified)
            {
                return;
            }
            b.enableNotified = false;
            if (b is MonoBehaviour)
            {
                CallMessage(b, "OnDisable");
            }
        }

        // go (and the children that are active themselves) became active or inactive in the hierarchy.
        public static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                foreach (Component c in go.components.ToArray())
                {
                    Activate(c);
                }
            }
            else
            {
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        NotifyDisable(b);
                    }
                }
                // Coroutines stop when their object is deactivated.
                foreach (Coroutine co in coroutines)
                {
                    if (co.owner.gameObjectField == go)
                    {
                        co.stopped = true;
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObjectField.activeSelfField && !child.destroyed)
                {
                    HierarchyActiveChanged(child.gameObjectField, active);
                }
            }
        }

        // ---- Destroy ----

        public static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        static void RunDestroys()
        {
            KeyValuePair<Object, double>[] due = pendingDestroys.ToArray();
            foreach (KeyValuePair<Object, double> entry in due)
            {
                if (entry.Value <= time + 1e-6)
                {
                    pendingDestroys.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        public static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    HierarchyActiveChanged(go, false);
                }
                DestroyTree(go);
                Transform parent = go.transform.parentField;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                else if (go.sceneData != null)
                {
                    go.sceneData.roots.Remove(go);
                }
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    return;
                }
                DestroyComponent(c);
                c.gameObjectField.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObjectField);
            }
        }

        public static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObjectField);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                NotifyDisable(b);
            }
            if (c.awoken && c is MonoBehaviour)
            {
                CallMessage(c, "OnDestroy");
            }
            c.destroyed = true;
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == c)
                {
                    co.stopped = true;
                }
            }
            invokes.RemoveAll(e => ReferenceEquals(e.owner, c));
        }

        // ---- Messages ----

        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            (Type, string) key = (type, name);
            MethodInfo[] found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            // The most derived declaration first; an override is called once through it.
            List<MethodInfo> list = new List<MethodInfo>();
            HashSet<string> seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                    {
                        continue;
                    }
                    string signature = m.GetParameters().Length == 0 ? "" : m.GetParameters()[0].ParameterType.FullName;
                    if (m.GetBaseDefinition() != m && seen.Contains(signature))
                    {
                        continue;
                    }
                    if (seen.Add(signature))
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            methodCache[key] = found;
            return found;
        }

        // Picks the method for a call with an argument (or none): a one-parameter method that takes
        // the value first, else a parameterless one; without a value, the parameterless one first.
        static MethodInfo PickMethod(Type type, string name, object value, bool hasValue, out bool passValue)
        {
            MethodInfo[] methods = MethodsNamed(type, name);
            passValue = false;
            if (hasValue && value != null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        passValue = true;
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    passValue = true;
                    return m;
                }
            }
            return null;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // Calls a lifecycle message by name if the component has it; returns what it returns.
        public static object CallMessage(Component c, string name)
        {
            bool passValue;
            MethodInfo m = PickMethod(c.GetType(), name, null, false, out passValue);
            if (m == null || passValue)
            {
                return null;
            }
            return Invoke(m, c, null);
        }

        public static void CallMessage(Component c, string name, object value)
        {
            bool passValue;
            MethodInfo m = PickMethod(c.GetType(), name, value, true, out passValue);
            if (m != null)
            {
                Invoke(m, c, passValue ? new object[] { value } : null);
            }
        }

        // Every script on the object with a method of that name gets it; none is an error, as in Unity.
        public static void SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                {
                    continue;
                }
                bool passValue;
                MethodInfo m = PickMethod(c.GetType(), name, value, true, out passValue);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    args = new object[] { value };
                }
                Invoke(m, c, args);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        public static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            bool passValue;
            MethodInfo m = PickMethod(mb.GetType(), name, value, value != null, out passValue);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
            return Invoke(m, mb, args) as IEnumerator;
        }

        // ---- Coroutines ----

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObjectField.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        public static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && match(co))
                {
                    co.stopped = true;
                }
            }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine co)
        {
            co.waitFor = null;
            while (!co.stopped)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (co.stopped)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.finished = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = current;
                co.waitFrame = frameCount;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    co.resumeTime = time + seconds.seconds;
                }
                return;
            }
        }

        static bool ReadyToResume(Coroutine co, bool endOfFrame)
        {
            object w = co.waitFor;
            if (w is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || co.waitFrame >= frameCount)
            {
                return false;
            }
            WaitForSeconds seconds = w as WaitForSeconds;
            if (seconds != null)
            {
                return time >= co.resumeTime - 1e-6;
            }
            Coroutine other = w as Coroutine;
            if (other != null)
            {
                return other.Done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            WWW www = w as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.Done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObjectField.activeInHierarchy)
                {
                    co.stopped = true;
                    continue;
                }
                if (ReadyToResume(co, endOfFrame))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.Done);
        }

        public static void WaitForPendingWww(int milliseconds)
        {
            pendingWww.RemoveAll(w => w.isDone);
            if (pendingWww.Count > 0)
            {
                Task.WaitAny(pendingWww.ConvertAll(w => w.task).ToArray(), milliseconds);
            }
        }

        // ---- Invoke ----

        public static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, due = time + delay, repeatRate = repeatRate });
        }

        public static void CancelInvokes(MonoBehaviour owner)
        {
            invokes.RemoveAll(e => ReferenceEquals(e.owner, owner));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.due > time + 1e-6)
                {
                    continue;
                }
                if (e.owner.destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.repeatRate > 0f)
                {
                    e.due += e.repeatRate;
                }
                else
                {
                    invokes.Remove(e);
                }
                CallMessage(e.owner, e.methodName);
            }
        }

        // ---- Instantiate ----

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if (sourceGo == null && original is Component)
            {
                sourceGo = ((Component)original).gameObjectField;
            }
            if (sourceGo == null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject clone = CloneTree(sourceGo, map, sources);
            foreach (Component source in sources)
            {
                Cloner.CopyFields(source, (Component)map[source], map);
            }
            clone.name = sourceGo.name + "(Clone)";

            Transform t = clone.transform;
            if (parent != null)
            {
                Vector3 worldPosition = sourceGo.transform.position;
                Quaternion worldRotation = sourceGo.transform.rotation;
                t.parentField = parent;
                parent.children.Add(t);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (worldPositionStays)
                {
                    t.position = worldPosition;
                    t.rotation = worldRotation;
                }
            }
            else
            {
                SceneData scene = SceneForNewObject();
                clone.sceneData = scene;
                scene.roots.Add(clone);
                if (position.HasValue)
                {
                    t.localPosition = position.Value;
                    t.localRotation = rotation.Value;
                }
            }
            if (clone.activeInHierarchy)
            {
                HierarchyActiveChanged(clone, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name, false);
            go.activeSelfField = source.activeSelfField;
            go.tag = source.tag;
            map[source] = go;
            Transform st = source.transform;
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectField = go;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                go.components.Add(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in st.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CloneTree(child.gameObjectField, map, sources);
                childCopy.transform.parentField = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }
    }
}

namespace UnityEngine
{
    // Copies the state of a component into its clone for Instantiate. Engine components copy all
    // their fields; scripts copy what Unity serializes: public fields, [SerializeField] fields and
    // (for stand-in scripts) public auto-properties. Arrays, List<T> and plain class objects are
    // copied, not shared; references to objects inside the cloned tree point to the clones. Other
    // fields (dictionaries, delegates, private state) keep the value the clone's constructor gave.
    internal static class Cloner
    {
        static readonly object Skip = new object();

        public static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
                CopyDeclaredFields(t, source, target, map, engineType, 0);
            }
        }

        static void CopyDeclaredFields(Type t, object source, object target, Dictionary<Object, Object> map, bool allFields, int depth)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                if (!allFields && !IsSerialized(t, f))
                {
                    continue;
                }
                object value = CopyValue(f.GetValue(source), map, depth);
                if (value != Skip)
                {
                    f.SetValue(target, value);
                }
            }
        }

        static bool IsSerialized(Type t, FieldInfo f)
        {
            // Public readonly fields pass this test and are copied into the clone here, though
            // Unity's serializer skips readonly fields.
            if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            {
                return true;
            }
            if (f.Name.StartsWith("<") && f.Name.EndsWith(">k__BackingField"))
            {
                string propertyName = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
                PropertyInfo p = t.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                return p != null && p.GetSetMethod(true) != null;
            }
            return false;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a plain class type stays null in the clone here, whereas Unity's
            // serializer gives such a field of a serializable class a new default instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (depth > 10)
            {
                return Skip;
            }
            Type type = value.GetType();
            Array array = value as Array;
            if (array != null)
            {
                if (array.Rank != 1)
                {
                    // A multidimensional array is copied shallowly here, so its elements and
                    // object references are shared with the source and not remapped; Unity does
                    // not serialize multidimensional arrays at all.
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    // Inner arrays and lists are copied element by element too, whereas Unity
                    // serializes neither arrays of arrays nor lists of lists.
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element = CopyValue(item, map, depth + 1);
                    list.Add(element == Skip ? null : element);
                }
                return list;
            }
            // Any class outside the System namespaces is copied field by field here, with or
            // without [Serializable], and keeps its runtime type; Unity copies only [Serializable]
            // classes and, without SerializeReference, copies them as the field's declared type.
            if (type.IsClass && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    CopyDeclaredFields(t, value, copy, map, false, depth + 1);
                }
                return copy;
            }
            return Skip;
        }
    }
}
