// Stand-in for the Unity engine's asset database and prefab instantiation (prefabs are JSON files here); the engine does not run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Prefab JSON under the assets root is parsed once per path and built into a cached template
    /// tree, and BuildLive builds a fresh suspended copy from the same spec. Nodes and components
    /// are created first, while field values and onClick bindings are queued in the BuildState and
    /// run only once the whole tree exists, so paths like "A/B" can reach nodes declared later.
    /// Component and onClick types are found by reflection, loading Game and Plugins on a miss, and
    /// cached by name. Cloner also works in two passes, remapping references into the copied tree.
    /// </summary>
    internal sealed class PrefabSource
    {
        public string path;
        public JsonElement spec;
    }

    // Reads the prefab JSON files under AssetsRoot and the text assets, and hands out blank placeholders for art.
    internal static class PrefabLoader
    {
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, JsonElement> specs = new Dictionary<string, JsonElement>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        sealed class BuildState
        {
            public bool template;
            public readonly List<Action> deferred = new List<Action>();
        }

        internal static void ClearCache()
        {
            templates.Clear();
            specs.Clear();
            placeholders.Clear();
        }

        internal static string FullPath(string rel)
        {
            string root = Engine.AssetsRoot ?? Path.Combine(Directory.GetCurrentDirectory(), "002_DragonBones", "Assets");
            return Path.Combine(root, rel);
        }

        static string Normalize(string assetPath)
        {
            string rel = assetPath.Replace('\\', '/').TrimStart('/');
            if (rel.StartsWith("Assets/", StringComparison.Ordinal)) rel = rel.Substring("Assets/".Length);
            return rel;
        }

        // sprites, textures, clips and other non-scene asset types
        internal static bool IsArtType(Type type)
        {
            return type != null && typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(GameObject)
                && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type);
        }

        internal static Object LoadAsset(string assetPath, Type type)
        {
            if (string.IsNullOrEmpty(assetPath))
            {
                Debug.LogError("LoadAsset: empty path");
                return null;
            }
            string rel = Normalize(assetPath);
            if (IsArtType(type)) return Placeholder(rel, type);
            string ext = Path.GetExtension(rel).ToLowerInvariant();
            if (ext == ".prefab")
            {
                GameObject template = GetTemplate(rel);
                if (template == null) return null;
                if (type.IsAssignableFrom(typeof(GameObject))) return template;
                Debug.LogError("LoadAsset: " + rel + " is a prefab, not a " + type.Name);
                return null;
            }
            if (type == typeof(TextAsset))
            {
                string full = FullPath(rel);
                if (!File.Exists(full))
                {
                    Debug.LogError("LoadAsset: file not found: " + full);
                    return null;
                }
                return new TextAsset(File.ReadAllBytes(full)) { name = Path.GetFileNameWithoutExtension(rel) };
            }
            Debug.LogError("LoadAsset: cannot load " + rel + " as " + type.Name);
            return null;
        }

        // a blank asset named after the path, the same one for the same path and type
        static Object Placeholder(string rel, Type type)
        {
            string key = type.FullName + "|" + rel;
            Object o;
            if (placeholders.TryGetValue(key, out o)) return o;
            if (type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(2, 2) { name = rel };
                o = Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture))
            {
                o = new Texture2D(2, 2);
            }
            else
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            o.name = rel;
            placeholders[key] = o;
            return o;
        }

        static GameObject GetTemplate(string rel)
        {
            GameObject template;
            if (templates.TryGetValue(rel, out template)) return template;
            JsonElement? spec = LoadSpec(rel);
            if (spec == null) return null;
            BuildState st = new BuildState { template = true };
            template = BuildNode(spec.Value, null, st, rel, null, null);
            foreach (Action a in st.deferred) a();
            template.prefabSource = new PrefabSource { path = rel, spec = spec.Value };
            templates[rel] = template;
            return template;
        }

        static JsonElement? LoadSpec(string rel)
        {
            JsonElement spec;
            if (specs.TryGetValue(rel, out spec)) return spec;
            string full = FullPath(rel);
            if (!File.Exists(full))
            {
                Debug.LogError("LoadAsset: prefab not found: " + full);
                return null;
            }
            try
            {
                spec = JsonDocument.Parse(File.ReadAllText(full)).RootElement;
            }
            catch (Exception e)
            {
                Debug.LogError("LoadAsset: bad prefab JSON in " + full + ": " + e.Message);
                return null;
            }
            specs[rel] = spec;
            return spec;
        }

        // a live copy: a suspended root (inactive until Instantiate places it) with every field set
        internal static GameObject BuildLive(PrefabSource source)
        {
            BuildState st = new BuildState { template = false };
            GameObject root = BuildNode(source.spec, null, st, source.path, null, null);
            foreach (Action a in st.deferred) a();
            return root;
        }

        static string Str(JsonElement spec, string key)
        {
            JsonElement v;
            if (spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String) return v.GetString();
            return null;
        }

        static bool? Bool(JsonElement spec, string key)
        {
            JsonElement v;
            if (spec.ValueKind == JsonValueKind.Object && spec.TryGetProperty(key, out v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False))
                return v.GetBoolean();
            return null;
        }

        static GameObject BuildNode(JsonElement spec, Transform parent, BuildState st, string path, GameObject ctxRoot, string nameOverride)
        {
            string nested = Str(spec, "prefab");
            if (nested != null)
            {
                string nestedPath = Normalize(nested);
                return BuildNode(LoadSpec(nestedPath).Value, parent, st, nestedPath, null, Str(spec, "name"));
            }

            string name = nameOverride ?? Str(spec, "name") ?? "GameObject";
            GameObject go = new GameObject(name, true, st.template);
            go.activeSelfField = Bool(spec, "active") ?? true;
            if (parent != null)
            {
                go.transformField.parentField = parent;
                parent.children.Add(go.transformField);
            }
            else if (!st.template)
            {
                go.suspended = true;
            }
            AddContent(spec, go, st, path, ctxRoot ?? go);
            return go;
        }

        static void AddContent(JsonElement spec, GameObject go, BuildState st, string path, GameObject ctxRoot)
        {
            JsonElement list;
            if (spec.TryGetProperty("components", out list) && list.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement entry in list.EnumerateArray())
                {
                    string typeName = Str(entry, "type");
                    Component target;
                    if (typeName == "RectTransform")
                    {
                        target = go.transformField;
                    }
                    else
                    {
                        Type t = ResolveType(typeName, true);
                        if (t == null)
                        {
                            Debug.LogError("Prefab " + path + ": component type '" + typeName + "' not found (on '" + go.name + "')");
                            continue;
                        }
                        target = Engine.AddComponent(go, t, false);
                    }
                    JsonElement fields;
                    if (entry.TryGetProperty("fields", out fields) && fields.ValueKind == JsonValueKind.Object)
                    {
                        st.deferred.Add(() => SetMembers(target, fields, ctxRoot, path));
                    }
                    JsonElement onClick;
                    if (entry.TryGetProperty("onClick", out onClick) && onClick.ValueKind == JsonValueKind.Array)
                    {
                        Button button = (Button)target;
                        st.deferred.Add(() => BindOnClick(button, onClick, path));
                    }
                }
            }
            if (spec.TryGetProperty("children", out list) && list.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement child in list.EnumerateArray()) BuildNode(child, go.transformField, st, path, ctxRoot, null);
            }
        }

        // ------------------------------------------------------------ types

        // a simple name prefers the global namespace, then UnityEngine/TMPro
        internal static Type ResolveType(string name, bool component)
        {
            string key = (component ? "c|" : "t|") + name;
            Type found;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(key, out found)) return found;
            }
            found = Search(name, component);
            if (found == null)
            {
                TryLoad("Game");
                TryLoad("Plugins");
                found = Search(name, component);
            }
            if (found != null)
            {
                lock (typeCache) typeCache[key] = found;
            }
            return found;
        }

        static bool IsLoaded(string assemblyName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == assemblyName) return true;
            }
            return false;
        }

        static void TryLoad(string assemblyName)
        {
            if (IsLoaded(assemblyName)) return;
            try { Assembly.Load(assemblyName); } catch (Exception) { }
        }

        static Type Search(string name, bool component)
        {
            List<Type> candidates = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type exact = a.GetType(name, false);
                if (exact != null && (!component || typeof(Component).IsAssignableFrom(exact))) return exact;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                catch (Exception) { continue; }
                foreach (Type t in types)
                {
                    if (t == null || t.Name != name) continue;
                    if (component && !typeof(Component).IsAssignableFrom(t)) continue;
                    candidates.Add(t);
                }
            }
            if (candidates.Count == 0) return null;
            foreach (Type t in candidates)
            {
                if (string.IsNullOrEmpty(t.Namespace)) return t;
            }
            foreach (Type t in candidates)
            {
                if (t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) || t.Namespace == "TMPro") return t;
            }
            return candidates[0];
        }

        // ------------------------------------------------------------ fields

        static void SetMembers(object target, JsonElement fields, GameObject ctxRoot, string path)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                MemberInfo member = FindMember(target.GetType(), p.Name);
                if (member == null)
                {
                    Debug.LogError("Prefab " + path + ": " + target.GetType().Name + " has no field or settable property '" + p.Name + "'");
                    continue;
                }
                Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
                object value;
                try
                {
                    value = Convert(p.Value, memberType, ctxRoot, path);
                }
                catch (Exception e)
                {
                    Debug.LogError("Prefab " + path + ": " + target.GetType().Name + "." + p.Name + ": " + e.Message);
                    continue;
                }
                if (member is FieldInfo) ((FieldInfo)member).SetValue(target, value);
                else ((PropertyInfo)member).GetSetMethod(true).Invoke(target, new[] { value });
            }
        }

        static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.Name == name && !f.IsInitOnly) return f;
                }
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    if (p.Name == name && p.GetSetMethod(true) != null && p.GetIndexParameters().Length == 0) return p;
                }
            }
            return null;
        }

        static object Convert(JsonElement v, Type t, GameObject ctxRoot, string path)
        {
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3))
            {
                float[] n = Numbers(v);
                return t == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n[2]);
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                Type et = t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, et, ctxRoot, path));
                return list;
            }
            if (v.ValueKind == JsonValueKind.String)
            {
                string s = v.GetString();
                if (IsArtType(t)) return Placeholder(s, t);
                GameObject node = ResolvePath(ctxRoot, s, path);
                if (node == null) return null;
                if (t.IsAssignableFrom(typeof(GameObject))) return node;
                Component c = node.GetComponent(t);
                if (c == null) Debug.LogError("Prefab " + path + ": node '" + s + "' has no " + t.Name);
                return c;
            }
            object o = Activator.CreateInstance(t);
            SetMembers(o, v, ctxRoot, path);
            return o;
        }

        static float[] Numbers(JsonElement v)
        {
            float[] n = new float[v.GetArrayLength()];
            int i = 0;
            foreach (JsonElement e in v.EnumerateArray()) n[i++] = e.GetSingle();
            return n;
        }

        // "" = the prefab's root, "A/B" = child A then its child B (inactive ones too)
        static GameObject ResolvePath(GameObject ctxRoot, string rel, string path)
        {
            GameObject found = Walk(ctxRoot, rel);
            if (found == null) Debug.LogError("Prefab " + path + ": no node '" + rel + "' under '" + ctxRoot.name + "'");
            return found;
        }

        static GameObject Walk(GameObject root, string rel)
        {
            Transform t = root.transformField;
            if (rel.Length == 0) return root;
            foreach (string part in rel.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t.gameObject;
        }

        // "Type.method"; target = that component on the button's node or its ancestors
        static void BindOnClick(Button button, JsonElement calls, string path)
        {
            foreach (JsonElement item in calls.EnumerateArray())
            {
                string s = item.GetString();
                int dot = s.LastIndexOf('.');
                string typeName = s.Substring(0, dot);
                string methodName = s.Substring(dot + 1);
                Type t = ResolveType(typeName, false);
                if (t == null)
                {
                    Debug.LogError("Prefab " + path + ": onClick type '" + typeName + "' not found");
                    continue;
                }
                Component target = button.gameObject.GetComponentInParent(t);
                if (target == null)
                {
                    Debug.LogError("Prefab " + path + ": onClick target " + typeName + " not found for '" + button.name + "'");
                    continue;
                }
                MethodInfo m = FindCallable(target.GetType(), methodName);
                if (m == null)
                {
                    Debug.LogError("Prefab " + path + ": " + typeName + " has no method " + methodName + " taking no argument");
                    continue;
                }
                button.onClick.AddPersistent(target, m);
            }
        }

        /// <summary>
        /// Only methods taking no parameters are found; Unity's persistent onClick calls can also
        /// take one int, float, string, bool or Object argument.
        /// </summary>
        static MethodInfo FindCallable(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
                }
            }
            return null;
        }
    }

    // Instantiate of a live object: copies public and [SerializeField] fields (all fields of engine
    // components), pointing references inside the copied tree at the copies.
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneNode(src, null, map, pairs);
            root.suspended = true;
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }

        static GameObject CloneNode(GameObject s, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject g = new GameObject(s.name, s.transformField is RectTransform, false);
            g.activeSelfField = s.activeSelfField;
            g.tag = s.tag;
            g.layer = s.layer;
            if (parent != null)
            {
                g.transformField.parentField = parent;
                parent.children.Add(g.transformField);
            }
            else
            {
                g.suspended = true;
            }
            map[s] = g;
            map[s.transformField] = g.transformField;
            pairs.Add(new KeyValuePair<Component, Component>(s.transformField, g.transformField));
            foreach (Component c in s.components.ToArray())
            {
                if (c is Transform || c.isDestroyed) continue;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.attached) continue;
                Component copy = Engine.AddComponent(g, c.GetType(), false);
                if (copy == null) continue;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in s.transformField.children.ToArray())
            {
                if (!child.isDestroyed) CloneNode(child.gameObject, g.transformField, map, pairs);
            }
            return g;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (t == typeof(Transform) && (f.Name == "parentField")) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = CopyValue(f.GetValue(src), map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type vt = v.GetType();
            // Any value type is returned as it is, including structs without [Serializable], which
            // Unity does not serialize and so does not carry over to an Instantiate copy.
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal || vt.IsValueType) return v;
            if (depth > 8 || v is Delegate) return Skip;
            UnityEventBase ev = v as UnityEventBase;
            if (ev != null)
            {
                UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(vt, true);
                foreach (PersistentCall pc in ev.persistentCalls)
                {
                    Object target;
                    if (!map.TryGetValue(pc.target, out target)) target = pc.target;
                    copy.AddPersistent(target, pc.method);
                }
                return copy;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopyValue(arr.GetValue(i), map, depth + 1);
                    if (e != Skip) copy.SetValue(e, i);
                }
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v)
                {
                    object c = CopyValue(e, map, depth + 1);
                    list.Add(c == Skip ? null : c);
                }
                return list;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !(v is IDictionary))
            {
                object copy;
                try { copy = Activator.CreateInstance(vt, true); }
                catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt); }
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        object fv = CopyValue(f.GetValue(v), map, depth + 1);
                        if (fv != Skip) f.SetValue(copy, fv);
                    }
                }
                return copy;
            }
            return Skip;
        }
    }
}
