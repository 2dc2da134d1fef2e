// Stand-in for the Unity engine's built-in components (Transform, RectTransform, Camera, Animation, AudioSource, CanvasGroup); the engine does not run here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField = Vector3.zero;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return parentField; }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentField != null) t = t.parentField;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            if (p != null && (ReferenceEquals(p, this) || p.IsChildOf(this)))
            {
                Debug.LogError("SetParent: a transform cannot become a child of itself or of its children");
                return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (parentField != null) parentField.children.Remove(this);
            else Engine.RemoveRoot(gameObject);
            parentField = p;
            if (p != null) p.children.Add(this);
            else Engine.AddRoot(gameObject);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScaleField = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Engine.Reconcile(gameObject);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentField)
            {
                if (ReferenceEquals(t, p)) return true;
            }
            return false;
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity's SetSiblingIndex on a root
            // object reorders it among the scene's root objects.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(Math.Max(0, Math.Min(index, parentField.children.Count)), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray()) child.SetParent(null, true);
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        /// <summary>
        /// localRotation can only be set in this stub. Unity's property can also be read.
        /// </summary>
        public Quaternion localRotation { set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 localEulerAngles
        {
            get { return localRotationField.eulerAngles; }
            set { localRotationField = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 axis, float angle) { localRotationField = localRotationField * Quaternion.AngleAxis(angle, axis); }
    }

    // anchors and layout are not computed: anchoredPosition is the local x/y, the rest are plain values
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPositionField.x, localPositionField.y); }
            set { localPositionField = new Vector3(value.x, value.y, localPositionField.z); }
        }
    }

    // screen and world coordinates are taken to be the same
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x, worldPoint.y); }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // This always returns true here, while Unity returns false when the screen ray misses
            // the rectangle's plane.
            localPoint = rect == null ? screenPoint : (Vector2)rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect == null ? 0 : rect.position.z);
            return true;
        }
    }

    // screen and world coordinates are taken to be the same
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; } = true;

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public sealed class AnimationState
    {
        public float time;
    }

    // records what plays; clips have no length here
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public string playingClip;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                // An unknown name creates and stores a new state here, whereas Unity's indexer
                // returns null for a clip name the Animation does not hold.
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    states[name] = s;
                }
                return s;
            }
        }

        public bool Play(string animation)
        {
            // This always returns true here. Unity returns false when no clip by that name can be
            // played.
            playingClip = animation;
            return true;
        }

        public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
    }

    // plays for 1 s (clips are placeholders) unless looping; no sound is made
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        bool playing;
        double startTime;

        public bool isPlaying
        {
            get { return playing && (loop || Time.timeAsDouble < startTime + 1); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.timeAsDouble;
        }

        public void Stop() { playing = false; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    /// <summary>
    /// This struct has no fields here, while Unity's CombineInstance carries mesh, subMeshIndex and
    /// transform.
    /// </summary>
    public struct CombineInstance
    {
    }
}
