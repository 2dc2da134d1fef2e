// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour); the engine does not run here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        static int nextId;
        int instanceId = System.Threading.Interlocked.Increment(ref nextId);

        // set when the engine has really destroyed the object; it then compares equal to null
        internal bool isDestroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // Instantiate of a plain asset (material, sprite ...): a shallow copy
        internal Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.instanceId = System.Threading.Interlocked.Increment(ref nextId);
            return o;
        }

        internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a);
            bool bAlive = IsAlive(b);
            if (!aAlive || !bAlive) return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive(this);
            Object o = other as Object;
            if (ReferenceEquals(o, null)) return false;
            return this == o;
        }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, false, null, null); }

        // removed at the end of the frame (or after t seconds of game time)
        public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
            if (!IsAlive(go)) return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform transformField;
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        // template objects are loaded prefabs: never active, never in the scene
        internal bool isTemplate;
        // a root under construction by Instantiate: inactive until all its fields are set
        internal bool suspended;
        internal bool dontDestroyOnLoad;
        internal PrefabSource prefabSource;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            base.name = name;
            transformField = new Transform();
            transformField.gameObjectField = this;
            components.Add(transformField);
            Engine.AddRoot(this);
        }

        // construction without scene registration (prefab templates and clones under construction)
        internal GameObject(string name, bool rect, bool template)
        {
            base.name = name;
            isTemplate = template;
            transformField = rect ? new RectTransform() : new Transform();
            transformField.gameObjectField = this;
            components.Add(transformField);
        }

        public Transform transform { get { return transformField; } }
        public bool activeSelf { get { return activeSelfField; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || isTemplate || suspended || !activeSelfField) return false;
                Transform p = transformField.parentField;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (isDestroyed) throw new MissingReferenceException("SetActive on a destroyed GameObject");
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.Reconcile(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
            }
            return null;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isTemplate) return null;
            Component own = GetComponent(type);
            if (own != null) return own;
            foreach (Transform child in transformField.children)
            {
                if (!includeInactive && !child.gameObject.activeSelfField) continue;
                Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public Component GetComponentInParent(Type type)
        {
            // Inactive objects are searched too in this stub. Unity's overload without
            // includeInactive skips components on inactive GameObjects.
            for (Transform t = transformField; t != null; t = t.parentField)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField == null ? null : gameObjectField.transformField; } }

        public override string name
        {
            get { return gameObjectField == null ? base.name : gameObjectField.name; }
            set { if (gameObjectField == null) base.name = value; else gameObjectField.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        // life-cycle state kept by the engine
        internal bool awoken;
        internal bool started;
        internal bool lifeOn;
        internal bool registered;
        internal bool attached;

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }

        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // what the routine waits for
        internal int resumeFrame;
        internal object waitOn;
    }

    public class AsyncOperation
    {
        internal bool done;

        public bool isDone { get { return done; } }

        internal void Complete() { done = true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
