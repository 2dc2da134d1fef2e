// Stand-in for the Unity engine's runtime services (Debug, Time, Application, Input, Screen, PlayerPrefs, Resources, assets, SceneManager); the engine does not run here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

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
            string prefix = type == LogType.Error || type == LogType.Exception || type == LogType.Assert ? "ERROR: "
                : type == LogType.Warning ? "WARNING: " : "";
            lock (gate)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
        public static bool isDebugBuild { get { return true; } }
    }

    // game time advances only through Engine.Step
    public static class Time
    {
        internal static double now;
        static readonly System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();

        public static float time { get { return (float)now; } }
        public static double timeAsDouble { get { return now; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)now; } }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad { get { return (float)(now - Engine.sceneLoadTime); } }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)real.Elapsed.TotalSeconds; } }
        internal static double realNow { get { return real.Elapsed.TotalSeconds; } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, Unknown = 42 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Unity's log hook: every Debug message is raised here too
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string text, LogType type)
        {
            LogCallback a = logMessageReceived;
            if (a != null) a(text, "", type);
            LogCallback b = logMessageReceivedThreaded;
            if (b != null) b(text, "", type);
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.farm.game"; } }
        public static string productName { get { return "Farm"; } }
        public static string companyName { get { return "Farm"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.ChineseSimplified; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string dataPath { get { return Engine.AssetsRoot; } }
        public static string streamingAssetsPath { get { return Path.Combine(Engine.AssetsRoot ?? "", "StreamingAssets"); } }
        public static string persistentDataPath { get { return PlayerPrefs.Folder; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static void Quit() { Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class SystemInfo
    {
        static string deviceId;

        // stable for this machine and user
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string seed = Environment.MachineName + "|" + Environment.UserName;
                    try { if (File.Exists("/etc/machine-id")) seed += "|" + File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
                    byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(seed));
                    deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return deviceId;
            }
        }

        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // the pointer is where Engine.Click / Engine.Drag put it
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        internal static bool mouseDown;

        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return false; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return new Touch(); }
        public static bool multiTouchEnabled { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get { return 320; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    // saved as JSON in $FARM_PREFS_DIR (default ~/.farm/prefs)/prefs.json on every change
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        static Dictionary<string, float> floats = new Dictionary<string, float>();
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
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        static void Load()
        {
            string path = FilePath;
            if (path == loadedFrom) return;
            loadedFrom = path;
            ints = new Dictionary<string, int>();
            floats = new Dictionary<string, float>();
            strings = new Dictionary<string, string>();
            if (!File.Exists(path)) return;
            try
            {
                Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                if (s != null)
                {
                    if (s.ints != null) ints = s.ints;
                    if (s.floats != null) floats = s.floats;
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
                Store s = new Store { ints = ints, floats = floats, strings = strings };
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(tmp, FilePath, true);
            }
        }

        static void Remove(string key)
        {
            ints.Remove(key);
            floats.Remove(key);
            strings.Remove(key);
        }

        public static void SetInt(string key, int value) { lock (gate) { Load(); Remove(key); ints[key] = value; } Save(); }
        public static void SetFloat(string key, float value) { lock (gate) { Load(); Remove(key); floats[key] = value; } Save(); }
        public static void SetString(string key, string value) { lock (gate) { Load(); Remove(key); strings[key] = value ?? ""; } Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            lock (gate) { Load(); int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static float GetFloat(string key) { return GetFloat(key, 0); }
        public static float GetFloat(string key, float defaultValue)
        {
            lock (gate) { Load(); float v; return floats.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            lock (gate) { Load(); string v; return strings.TryGetValue(key, out v) ? v : defaultValue; }
        }

        public static bool HasKey(string key)
        {
            lock (gate) { Load(); return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key); }
        }

        public static void DeleteKey(string key) { lock (gate) { Load(); Remove(key); } Save(); }

        public static void DeleteAll()
        {
            lock (gate) { Load(); ints.Clear(); floats.Clear(); strings.Clear(); }
            Save();
        }
    }

    // Resources.Load(path) reads Assets/Resources/<path>.prefab|.json|.txt|.bytes; art types get a placeholder
    public static class Resources
    {
        static readonly string[] extensions = { ".prefab", ".json", ".txt", ".bytes" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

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
            Debug.LogError("Resources.Load: nothing at Resources/" + path + " (" + systemTypeInstance.Name + ")");
            return null;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object asset) { }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        readonly string content;

        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes)
        {
            data = bytes;
            content = new System.Text.UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return content; } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return content; }
    }

    // art is not shipped: textures, sprites and clips are blank placeholders
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGB24 = 3 }

    public sealed class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            // PNG header: width and height in the IHDR chunk
            if (data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            return data != null && data.Length > 0;
        }

        public void Apply() { }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) { return Color.white; }
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
        public int samples { get { return 0; } }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class Material : Object
    {
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetColor(string property, Color value) { if (property == "_Color") color = value; }
        public void SetFloat(string property, float value) { }
        public void SetTexture(string property, Texture value) { mainTexture = value; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public void Clear() { }
        public void CombineMeshes(CombineInstance[] combine) { }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
        public void RecalculateBounds() { }
    }

    public sealed class Font : Object { }

    // the code only reaches these on Android, which this never is
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android (" + className + ")");
        }

        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return name != null; }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>(Engine.Roots);
            return list.ToArray();
        }
    }

    // scenes are not written: loading one destroys every root that is not DontDestroyOnLoad
    // (at the end of the current frame, as in Unity) and records the scene's name
    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeSceneName, buildIndex = Engine.activeSceneIndex }; }

        public static int sceneCount { get { return 1; } }

        public static void LoadScene(string sceneName) { Engine.RequestSceneLoad(sceneName, -1, null); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestSceneLoad(sceneName, -1, null); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestSceneLoad(sceneBuildIndex.ToString(), sceneBuildIndex, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestSceneLoad(sceneName, -1, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestSceneLoad(sceneBuildIndex.ToString(), sceneBuildIndex, op);
            return op;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> a = sceneLoaded;
            if (a != null) a(scene, LoadSceneMode.Single);
        }
    }
}
