// Stand-in for the Unity engine's services: Time, Input, Screen, Debug, Application, PlayerPrefs,
// Resources, WWW, GUI and AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Game time, advanced only by EngineHost.Tick.
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return Engine.deltaTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    // Presses come from the host (EngineHost.PressKey / PressMouse) and last one frame.
    public static class Input
    {
        internal static Vector3 mousePositionField;

        public static Vector3 mousePosition { get { return mousePositionField; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Engine.mouseButtonsDown.Contains(button);
        }
    }

    // A 720x1280 portrait screen.
    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(Text(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(Text(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(Text(message), Environment.StackTrace, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        static void Write(string condition, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + condition);
            if (type == LogType.Exception)
            {
                Console.WriteLine(stackTrace);
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void ClearEvents()
        {
            logMessageReceived = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        /// <summary>
        /// Always LinuxPlayer here, whatever the host system is, unlike Unity, which reports the
        /// platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        // GAME_DATA_DIR, or game-data in the temp folder; created if missing.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // From the current UI culture; the invariant culture reads as English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                if (culture.Equals(CultureInfo.InvariantCulture))
                {
                    return SystemLanguage.English;
                }
                if (culture.TwoLetterISOLanguageName == "zh")
                {
                    string n = culture.Name;
                    bool traditional = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                CultureInfo neutral = culture.IsNeutralCulture ? culture : culture.Parent;
                SystemLanguage language;
                if (Enum.TryParse(neutral.EnglishName, out language))
                {
                    return language;
                }
                return SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL, where Unity would hand it to the system to open.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only sets a flag for the host to read and the process keeps running, whereas Unity's
            // Quit shuts the player down.
            EngineHost.QuitRequested = true;
        }
    }

    // Kept in PlayerPrefs.json in Application.persistentDataPath; written on every change.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    Reload();
                }
                return store;
            }
        }

        internal static void Reload()
        {
            string path = FilePath;
            store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        static void RemoveKey(string key)
        {
            Data.strings.Remove(key);
            Data.ints.Remove(key);
            Data.floats.Remove(key);
        }

        public static void SetString(string key, string value)
        {
            RemoveKey(key);
            Data.strings[key] = value;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            RemoveKey(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            RemoveKey(key);
            Data.floats[key] = value;
            Save();
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Data.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Data.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return Data.floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.strings.ContainsKey(key) || Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            RemoveKey(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    // A file <AppContext.BaseDirectory>/Resources/<path>.<ext> is a TextAsset; anything else is a
    // blank placeholder named after the last path segment. A GameObject (or a component type) is an
    // inactive-template GameObject kept outside every scene, the same one for every load of a path.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

        // Reset: the loaded assets and templates count as destroyed.
        internal static void ClearCache()
        {
            foreach (Object o in cache.Values)
            {
                o.destroyed = true;
            }
            foreach (GameObject go in templates.Values)
            {
                Engine.MarkDestroyed(go);
            }
            cache.Clear();
            templates.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemType)
        {
            string file = FindFile(path);
            if (file != null && systemType.IsAssignableFrom(typeof(TextAsset)))
            {
                return Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = LastSegment(path) });
            }
            if (systemType == typeof(TextAsset))
            {
                return null;
            }
            if (systemType == typeof(GameObject) || systemType == typeof(Object))
            {
                return Template(path);
            }
            if (typeof(Component).IsAssignableFrom(systemType))
            {
                GameObject template = Template(path);
                // For a component type, the template gets the component added if it lacks one, so
                // the result is never null, where Unity gives null when the prefab has no such
                // component.
                return template.GetComponent(systemType) ?? template.AddComponent(systemType);
            }
            if (systemType == typeof(Texture))
            {
                systemType = typeof(Texture2D);
            }
            if (systemType.IsAbstract || !typeof(Object).IsAssignableFrom(systemType))
            {
                return null;
            }
            Type type = systemType;
            return Cached(path, type, () =>
            {
                Object o = (Object)Activator.CreateInstance(type, true);
                o.name = LastSegment(path);
                Sprite sprite = o as Sprite;
                if (sprite != null)
                {
                    sprite.textureField = new Texture2D(0, 0) { name = sprite.name };
                }
                return o;
            });
        }

        static Object Cached(string path, Type type, Func<Object> make)
        {
            string key = path + "|" + type.FullName;
            Object o;
            if (!cache.TryGetValue(key, out o) || !o)
            {
                o = make();
                cache[key] = o;
            }
            return o;
        }

        static GameObject Template(string path)
        {
            GameObject go;
            if (!templates.TryGetValue(path, out go) || !go)
            {
                go = new GameObject(LastSegment(path), false);
                templates[path] = go;
            }
            return go;
        }

        static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (Path.GetExtension(file) != ".meta" && Path.GetFileNameWithoutExtension(file) == name)
                {
                    return file;
                }
            }
            return null;
        }
    }

    // A real HTTP GET started in the constructor. With GAME_SERVER set, a URL whose host ends in
    // ".example" goes to that base instead, keeping path and query.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        internal readonly Task task;
        volatile bool done;
        byte[] body = new byte[0];
        string errorText;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch(Rewrite(url)));
            Engine.pendingWww.Add(this);
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }

        static string Rewrite(string url)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            Uri uri;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Host.EndsWith(".example"))
            {
                return url;
            }
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(address, cancel.Token).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }

    // Immediate-mode buttons are not drawn; one reads as clicked once when the host pressed its
    // text (EngineHost.PressButton) for this frame.
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            // The position is ignored and buttons match by text only; because Remove consumes the
            // press, only the first Button call with that text in a frame returns true, so two
            // buttons sharing a label cannot both read as clicked.
            return Engine.buttonsDown.Remove(text);
        }
    }

    // Java objects exist only on Android; the constructor just keeps the class name.
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Dispose()
        {
        }
    }
}
