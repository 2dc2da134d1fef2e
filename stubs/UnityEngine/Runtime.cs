// Stand-in for the Unity engine's runtime services (Debug, Time, Application, Input, PlayerPrefs, Resources, assets, SceneManager); the engine does not run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Log = 3, Exception = 4 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    // one line per message on standard output; errors start with "ERROR: "
    public static class Debug
    {
        static readonly object gate = new object();

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Error || type == LogType.Exception ? "ERROR: " : "";
            lock (gate)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    // game time advances only through Engine.Step
    public static class Time
    {
        internal static double now;

        public static float time { get { return (float)now; } }
        public static double timeAsDouble { get { return now; } }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Unity's log hook: every Debug message is raised here too
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type)
        {
            LogCallback a = logMessageReceived;
            // The stackTrace argument is always empty in this stub, whereas Unity passes the stack
            // trace of the logged message.
            if (a != null) a(text, "", type);
        }

        /// <summary>
        /// Always LinuxPlayer in this stub, unlike Unity, which reports the platform actually
        /// running, so code behind Android checks is never reached here.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    // the pointer is where Engine.Click / Engine.Drag put it
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    // saved as JSON in $FARM_PREFS_DIR (default ~/.farm/prefs)/prefs.json on every change
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        static Dictionary<string, string> strings = new Dictionary<string, string>();
        static readonly object gate = new object();

        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("FARM_PREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".farm", "prefs");
                return dir;
            }
        }

        static string FilePath { get { return Path.Combine(Folder, "prefs.json"); } }

        class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        static void Load()
        {
            string path = FilePath;
            if (path == loadedFrom) return;
            loadedFrom = path;
            ints = new Dictionary<string, int>();
            strings = new Dictionary<string, string>();
            if (!File.Exists(path)) return;
            try
            {
                Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                if (s != null)
                {
                    if (s.ints != null) ints = s.ints;
                    if (s.strings != null) strings = s.strings;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Load();
                Directory.CreateDirectory(Folder);
                Store s = new Store { ints = ints, strings = strings };
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, FilePath, true);
            }
        }

        static void Remove(string key)
        {
            ints.Remove(key);
            strings.Remove(key);
        }

        /// <summary>
        /// Every Set and Delete writes the file at once in this stub, while Unity keeps changes in
        /// memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { lock (gate) { Load(); Remove(key); ints[key] = value; } Save(); }
        public static void SetString(string key, string value) { lock (gate) { Load(); Remove(key); strings[key] = value ?? ""; } Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            lock (gate) { Load(); int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            lock (gate) { Load(); string v; return strings.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static bool HasKey(string key)
        {
            lock (gate) { Load(); return ints.ContainsKey(key) || strings.ContainsKey(key); }
        }

        public static void DeleteKey(string key) { lock (gate) { Load(); Remove(key); } Save(); }

        public static void DeleteAll()
        {
            lock (gate) { Load(); ints.Clear(); strings.Clear(); }
            Save();
        }
    }

    // Resources.Load(path) reads Assets/Resources/<path>.prefab|.json|.txt|.bytes; art types get a placeholder
    public static class Resources
    {
        static readonly string[] extensions = { ".prefab", ".json", ".txt", ".bytes" };

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (PrefabLoader.IsArtType(systemTypeInstance))
                return Engine.LoadAsset("Resources/" + path, systemTypeInstance);
            foreach (string ext in extensions)
            {
                if (systemTypeInstance == typeof(TextAsset) && ext == ".prefab") continue;
                if (systemTypeInstance == typeof(GameObject) && ext != ".prefab") continue;
                string rel = "Resources/" + path + ext;
                if (File.Exists(PrefabLoader.FullPath(rel))) return Engine.LoadAsset(rel, systemTypeInstance);
            }
            // This stub logs an error for a missing resource, whereas Unity's Resources.Load just
            // returns null without logging.
            Debug.LogError("Resources.Load: nothing at Resources/" + path + " (" + systemTypeInstance.Name + ")");
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        internal TextAsset(byte[] bytes)
        {
            content = new System.Text.UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    // art is not shipped: textures, sprites and clips are blank placeholders
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data)
        {
            // PNG header: width and height in the IHDR chunk
            if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            // Any other non-empty data counts as loaded here and leaves the size unchanged, unlike
            // Unity, which decodes PNG or JPG data and returns false for data it cannot decode.
            return data != null && data.Length > 0;
        }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored and the texture is not kept, unlike Unity, whose sprite
            // shows that area of the texture around that pivot.
            return new Sprite { name = texture == null ? "" : texture.name };
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AnimationClip : Object
    {
    }

    // the code only reaches these on Android, which this never is
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android (" + className + ")");
        }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    // scenes are not written: loading one destroys every root that is not DontDestroyOnLoad
    // (at the end of the current frame, as in Unity) and records the scene's name
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeSceneName }; }

        public static void LoadScene(string sceneName) { Engine.RequestSceneLoad(sceneName); }

        internal static void RaiseLoaded(Scene scene)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> a = sceneLoaded;
            if (a != null) a(scene, LoadSceneMode.Single);
        }
    }
}
