// Stand-in for the Unity engine's player loop and the host's handle on it (UnityEngine.Engine); the engine does not run here.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        // timers are due this close to their time (game time sums float frame lengths)
        const double Epsilon = 1e-5;
        static string assetsRoot;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly ConcurrentDictionary<string, MethodInfo> methodCache = new ConcurrentDictionary<string, MethodInfo>();
        static bool inStep;
        static string pendingScene;
        internal static string activeSceneName = "";

        sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public double repeat;
        }

        // ---------------------------------------------------------------- host API

        // env FARM_ASSETS, else the 002_DragonBones/Assets found walking up from the binaries or the current directory
        public static string AssetsRoot
        {
            get
            {
                if (assetsRoot != null) return assetsRoot;
                string env = Environment.GetEnvironmentVariable("FARM_ASSETS");
                if (!string.IsNullOrEmpty(env)) return assetsRoot = env;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        string candidate = Path.Combine(dir.FullName, "002_DragonBones", "Assets");
                        if (Directory.Exists(candidate)) return assetsRoot = candidate;
                    }
                }
                return null;
            }
        }

        // once per frame after Update, Invoke, coroutines and web requests; tweens and timers hook here
        public static event Action OnFrame;

        // raised by Reset(); plugins clear their static state here
        public static event Action OnReset;

        // one frame: time, Start, Update, due Invokes, coroutines, LateUpdate, finished web requests, OnFrame, end-of-frame Destroy
        public static void Step(float deltaTime = 0.02f)
        {
            if (inStep) return;
            inStep = true;
            try
            {
                Time.frameCount++;
                // Any frame length is taken as is, so one long step gives one large deltaTime;
                // Unity instead caps Time.deltaTime at Time.maximumDeltaTime.
                Time.deltaTime = deltaTime;
                Time.now += deltaTime;

                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.isDestroyed && mb.lifeOn && !mb.started)
                    {
                        mb.started = true;
                        CallStart(mb);
                    }
                }
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.isDestroyed && mb.lifeOn && mb.started) Send(mb, "Update");
                }
                RunInvokes();
                RunCoroutines();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.isDestroyed && mb.lifeOn && mb.started) Send(mb, "LateUpdate");
                }
                Networking.UnityWebRequest.DeliverCompleted();
                Action frame = OnFrame;
                if (frame != null)
                {
                    foreach (Action a in frame.GetInvocationList()) Safe(a);
                }
                RunDestroys();
                RunSceneLoad();
            }
            finally
            {
                inStep = false;
            }
        }

        // frames of at most `frame` seconds until `seconds` of game time have passed
        public static void Advance(float seconds, float frame = 0.1f)
        {
            double end = Time.now + seconds;
            while (Time.now < end - Epsilon)
            {
                Step((float)Math.Min(frame, end - Time.now));
            }
        }

        // frames of 0.02 s until no web request is in flight or undelivered (bounded in real time), then a few more
        public static void Settle(float maxRealSeconds = 20)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            int quiet = 0;
            while (quiet < 10)
            {
                if (watch.Elapsed.TotalSeconds > maxRealSeconds) break;
                bool busy = Networking.UnityWebRequest.Pending > 0;
                // while waiting, game time runs no faster than real time
                System.Diagnostics.Stopwatch frame = System.Diagnostics.Stopwatch.StartNew();
                while (busy && !Networking.UnityWebRequest.AnyReady && frame.ElapsedMilliseconds < 20) System.Threading.Thread.Sleep(1);
                Step(0.02f);
                quiet = busy || Networking.UnityWebRequest.Pending > 0 ? 0 : quiet + 1;
            }
        }

        // destroys every object (DontDestroyOnLoad ones too), time back to 0, then OnReset
        public static void Reset()
        {
            // OnDestroy may make new objects (singleton getters): those go too
            for (int pass = 0; pass < 5 && roots.Count > 0; pass++)
            {
                foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            }
            roots.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            Networking.UnityWebRequest.ResetAll();
            PrefabLoader.ClearCache();
            Time.now = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            activeSceneName = "";
            Input.mousePosition = Vector3.zero;
            Action reset = OnReset;
            if (reset != null)
            {
                foreach (Action a in reset.GetInvocationList()) Safe(a);
            }
        }

        // first active object whose hierarchy path ends with `path` (whole names, '/'-separated)
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in roots.ToArray())
            {
                GameObject found = FindIn(root.transform, parts);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindIn(Transform t, string[] parts)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            if (PathEndsWith(t, parts)) return t.gameObject;
            foreach (Transform child in t.children.ToArray())
            {
                GameObject found = FindIn(child, parts);
                if (found != null) return found;
            }
            return null;
        }

        static bool PathEndsWith(Transform t, string[] parts)
        {
            Transform cur = t;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (cur == null || cur.name != parts[i]) return false;
                cur = cur.parentField;
            }
            return true;
        }

        public static void Click(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new InvalidOperationException("Engine.Click: no active object at '" + path + "'");
            Click(go);
        }

        // like a touch: pointer down and click handlers (bubbling up to the nearest object that has them),
        // then Button.onClick when the button is interactable
        public static void Click(GameObject go)
        {
            if (!Object.IsAlive(go)) throw new InvalidOperationException("Engine.Click: the object is null or destroyed");
            if (!go.activeInHierarchy) throw new InvalidOperationException("Engine.Click: '" + PathOf(go) + "' is not active");
            Vector2 pos = go.transform.position;
            PointerEventData ev = NewPointer(go);
            Input.mousePosition = pos;
            GameObject down = HandlerTarget<IPointerDownHandler>(go, false);
            GameObject clickTarget = HandlerTarget<IPointerClickHandler>(go, true);
            if (down != null) Execute<IPointerDownHandler>(down, h => h.OnPointerDown(ev));
            if (clickTarget != null && clickTarget.activeInHierarchy)
            {
                Execute<IPointerClickHandler>(clickTarget, h => h.OnPointerClick(ev));
                Button button = clickTarget.GetComponent<Button>();
                if (button != null && button.IsInteractable())
                    Safe(() => button.onClick.Invoke());
            }
        }

        // pointer enter and down, begin drag, five drag moves with a frame after each, end drag, pointer exit
        public static void Drag(GameObject go, Vector2 from, Vector2 to)
        {
            if (!Object.IsAlive(go)) throw new InvalidOperationException("Engine.Drag: the object is null or destroyed");
            if (!go.activeInHierarchy) throw new InvalidOperationException("Engine.Drag: '" + PathOf(go) + "' is not active");
            PointerEventData ev = NewPointer(go);
            Input.mousePosition = from;
            GameObject enter = HandlerTarget<IPointerEnterHandler>(go, false);
            if (enter != null) Execute<IPointerEnterHandler>(enter, h => h.OnPointerEnter(ev));
            GameObject down = HandlerTarget<IPointerDownHandler>(go, false);
            if (down != null) Execute<IPointerDownHandler>(down, h => h.OnPointerDown(ev));
            GameObject drag = HandlerTarget<IDragHandler>(go, false) ?? HandlerTarget<IBeginDragHandler>(go, false);
            if (drag != null) Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(ev));
            const int moves = 5;
            for (int i = 1; i <= moves; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)moves);
                Input.mousePosition = p;
                if (drag != null) Execute<IDragHandler>(drag, h => h.OnDrag(ev));
                Step();
            }
            if (drag != null) Execute<IEndDragHandler>(drag, h => h.OnEndDrag(ev));
            GameObject exit = HandlerTarget<IPointerExitHandler>(go, false);
            if (exit != null) Execute<IPointerExitHandler>(exit, h => h.OnPointerExit(ev));
        }

        static PointerEventData NewPointer(GameObject go)
        {
            return new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        }

        // the object itself or its nearest ancestor with a handler of T (a Button counts as a click handler)
        static GameObject HandlerTarget<T>(GameObject go, bool buttonCounts)
        {
            for (Transform t = go.transform; t != null; t = t.parentField)
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (!IsLiveHandler(c)) continue;
                    if (c is T || (buttonCounts && c is Button)) return t.gameObject;
                }
            }
            return null;
        }

        static bool IsLiveHandler(Component c) { return !c.isDestroyed; }

        static void Execute<T>(GameObject target, Action<T> call) where T : class
        {
            foreach (Component c in target.components.ToArray())
            {
                T h = c as T;
                if (h != null && IsLiveHandler(c)) Safe(() => call(h));
            }
        }

        // active nodes, two spaces per level, with the text of a TMP_Text/Text in quotes
        public static string Tree(string path = null)
        {
            StringBuilder sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in roots.ToArray()) TreeNode(root, 0, sb);
            }
            else
            {
                GameObject go = Find(path);
                if (go == null) return "(no active object at '" + path + "')" + Environment.NewLine;
                TreeNode(go, 0, sb);
            }
            return sb.ToString();
        }

        static void TreeNode(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            string text = null;
            TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
            if (tmp != null) text = tmp.text;
            if (text != null) sb.Append(" \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            sb.Append(Environment.NewLine);
            foreach (Transform child in go.transform.children.ToArray()) TreeNode(child.gameObject, depth + 1, sb);
        }

        // relative to AssetsRoot, with extension; see PrefabLoader
        public static Object LoadAsset(string assetPath, Type type)
        {
            return PrefabLoader.LoadAsset(assetPath, type);
        }

        // ties a component made outside AddComponent to go; the engine sends it no life-cycle messages
        public static void Attach(Component c, GameObject go)
        {
            if (c == null || go == null) throw new ArgumentNullException(c == null ? "c" : "go");
            if (ReferenceEquals(c.gameObjectField, go)) return;
            if (c.gameObjectField != null) c.gameObjectField.components.Remove(c);
            c.gameObjectField = go;
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) mb.attached = true;
        }

        // ---------------------------------------------------------------- scene bookkeeping

        internal static void AddRoot(GameObject go)
        {
            if (go.isTemplate || go.isDestroyed) return;
            if (!roots.Contains(go)) roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { roots.RemoveAll(x => ReferenceEquals(x, go)); }

        internal static string PathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parentField; t != null; t = t.parentField) p = t.name + "/" + p;
            return p;
        }

        internal static void RequestSceneLoad(string name) { pendingScene = name; }

        static void RunSceneLoad()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.dontDestroyOnLoad) DestroyNow(root);
            }
            // A scene change here only destroys the roots not marked DontDestroyOnLoad and renames
            // the active scene, so no objects of the new scene are built; Unity loads the scene's
            // own objects and runs their Awake and OnEnable before sceneLoaded fires.
            activeSceneName = name;
            Safe(() => SceneManagement.SceneManager.RaiseLoaded(SceneManagement.SceneManager.GetActiveScene()));
        }

        // ---------------------------------------------------------------- components and life cycle

        internal static Component AddComponent(GameObject go, Type type, bool lifeCycle)
        {
            if (!Object.IsAlive(go)) throw new MissingReferenceException("AddComponent on a destroyed GameObject");
            if (type == null) throw new ArgumentNullException("type");
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return ToRectTransform(go);
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: " + type.FullName + " is not a component that can be added");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = go;
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.isTemplate)
            {
                mb.registered = true;
                behaviours.Add(mb);
                if (lifeCycle) ReconcileBehaviour(mb);
            }
            return c;
        }

        static RectTransform ToRectTransform(GameObject go)
        {
            RectTransform rt = go.transformField as RectTransform;
            if (rt != null) return rt;
            Transform old = go.transformField;
            rt = new RectTransform();
            rt.gameObjectField = go;
            rt.localPositionField = old.localPositionField;
            rt.localRotationField = old.localRotationField;
            rt.localScaleField = old.localScaleField;
            rt.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = rt;
            foreach (Transform child in old.children)
            {
                child.parentField = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            go.components[go.components.IndexOf(old)] = rt;
            go.transformField = rt;
            old.isDestroyed = true;
            return rt;
        }

        // brings every behaviour under go in line with its active state: Awake, OnEnable, OnDisable
        internal static void Reconcile(GameObject go)
        {
            if (go == null || go.isDestroyed || go.isTemplate) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) ReconcileBehaviour(mb);
            }
            foreach (Transform child in go.transformField.children.ToArray()) Reconcile(child.gameObject);
        }

        internal static void ReconcileBehaviour(MonoBehaviour mb)
        {
            if (!mb.registered || mb.isDestroyed) return;
            GameObject go = mb.gameObjectField;
            if (go.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.isDestroyed) return;
            }
            bool on = mb.awoken && go.activeInHierarchy;
            if (on && !mb.lifeOn)
            {
                mb.lifeOn = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.lifeOn)
            {
                mb.lifeOn = false;
                Send(mb, "OnDisable");
            }
        }

        static void CallStart(MonoBehaviour mb)
        {
            MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
            if (m == null) return;
            object result = null;
            if (!Safe(() => result = m.Invoke(mb, null))) return;
            IEnumerator routine = result as IEnumerator;
            if (routine != null) StartCoroutine(mb, routine);
        }

        // a message method by name: any visibility, declared on the class or a base class
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static bool Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return false;
            Safe(() => m.Invoke(mb, null));
            return true;
        }

        // runs a callback the way the engine does: an exception is logged, not thrown
        internal static bool Safe(Action a)
        {
            try
            {
                a();
                return true;
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
                return false;
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { target = mb, method = method, due = Time.now + Math.Max(0, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(e => ReferenceEquals(e.target, mb) && e.method == method);
        }

        static void RunInvokes()
        {
            List<InvokeEntry> due = invokes.FindAll(e => e.due <= Time.now + Epsilon);
            due.Sort((a, b) => a.due.CompareTo(b.due));
            foreach (InvokeEntry e in due)
            {
                if (!invokes.Contains(e)) continue;
                if (e.target.isDestroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.repeat > 0) e.due += e.repeat;
                else invokes.Remove(e);
                Send(e.target, e.method);
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (mb.gameObject == null ? "?" : mb.name) + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            AdvanceCoroutine(co);
            return co;
        }

        // runs the routine until it yields something to wait for
        static void AdvanceCoroutine(Coroutine co)
        {
            co.waitOn = null;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more = false;
                if (!Safe(() => more = top.MoveNext()))
                {
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // A yielded value that is not an IEnumerator, AsyncOperation or Coroutine always
                // resumes on the next frame, whatever its type; Unity waits on YieldInstruction
                // kinds such as WaitForSeconds or WaitForEndOfFrame by their own rules.
                co.resumeFrame = Time.frameCount + 1;
                if (y is AsyncOperation || y is Coroutine) co.waitOn = y;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.resumeFrame) return false;
            AsyncOperation op = co.waitOn as AsyncOperation;
            if (op != null && !op.isDone) return false;
            Coroutine other = co.waitOn as Coroutine;
            if (other != null && !other.done) return false;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                MonoBehaviour owner = co.owner;
                // A coroutine is stopped only if its object is inactive when this loop reaches it,
                // so deactivating and reactivating the object between frames leaves it running;
                // Unity stops an object's coroutines at the moment it is deactivated.
                if (owner.isDestroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (Ready(co)) AdvanceCoroutine(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- Destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            if (IsAsset(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ")");
                return;
            }
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0, t)));
        }

        static bool IsAsset(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null && obj is Component) go = ((Component)obj).gameObjectField;
            return go != null && go.isTemplate;
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, double>> due = pendingDestroy.FindAll(p => p.Value <= Time.now + Epsilon);
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.now + Epsilon);
                foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            obj.isDestroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> nodes = new List<GameObject>();
            Collect(go, nodes);
            foreach (GameObject node in nodes)
            {
                foreach (Component c in node.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.registered && mb.lifeOn && !mb.isDestroyed)
                    {
                        mb.lifeOn = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject node in nodes)
            {
                foreach (Component c in node.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.registered && mb.awoken && !mb.isDestroyed) Send(mb, "OnDestroy");
                }
            }
            Transform parent = go.transformField.parentField;
            if (parent != null) parent.children.Remove(go.transformField);
            RemoveRoot(go);
            foreach (GameObject node in nodes)
            {
                node.isDestroyed = true;
                foreach (Component c in node.components)
                {
                    c.isDestroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) Forget(mb);
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> nodes)
        {
            nodes.Add(go);
            foreach (Transform child in go.transformField.children.ToArray()) Collect(child.gameObject, nodes);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.registered)
            {
                if (mb.lifeOn)
                {
                    mb.lifeOn = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            if (c.gameObjectField != null) c.gameObjectField.components.Remove(c);
            c.isDestroyed = true;
            if (mb != null) Forget(mb);
        }

        static void Forget(MonoBehaviour mb)
        {
            if (mb.registered) behaviours.RemoveAll(x => ReferenceEquals(x, mb));
            invokes.RemoveAll(e => ReferenceEquals(e.target, mb));
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, mb)) co.done = true;
            }
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component) src = ((Component)original).gameObjectField;
            if (src == null) return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root;
            if (src.isTemplate && src.prefabSource != null)
            {
                root = PrefabLoader.BuildLive(src.prefabSource);
                Correspond(src, root, map);
            }
            else
            {
                root = Cloner.CloneTree(src, map);
            }

            Transform rt = root.transformField;
            Transform srcT = src.transformField;
            if (parent != null)
            {
                rt.parentField = parent;
                parent.children.Add(rt);
                if (worldPositionStays && !src.isTemplate)
                {
                    rt.position = srcT.position;
                    rt.rotation = srcT.rotation;
                }
            }
            else
            {
                if (srcT.parentField != null && !src.isTemplate)
                {
                    rt.localPositionField = srcT.position;
                    rt.localRotationField = srcT.rotation;
                    rt.localScaleField = srcT.lossyScale;
                }
                AddRoot(root);
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;
            root.suspended = false;
            Reconcile(root);

            if (original is GameObject) return root;
            Object copy;
            return map.TryGetValue(original, out copy) ? copy : null;
        }

        // template and live copy come from the same spec: walk both side by side
        static void Correspond(GameObject a, GameObject b, Dictionary<Object, Object> map)
        {
            map[a] = b;
            for (int i = 0; i < a.components.Count && i < b.components.Count; i++) map[a.components[i]] = b.components[i];
            for (int i = 0; i < a.transformField.children.Count && i < b.transformField.children.Count; i++)
                Correspond(a.transformField.children[i].gameObject, b.transformField.children[i].gameObject, map);
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
