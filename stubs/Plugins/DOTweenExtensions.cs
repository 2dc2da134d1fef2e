// Stand-in for DOTween's shortcut and settings extensions (DG.Tweening) that the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale,
                t => target.localScale = Lerp(from, endValue, t));
        }

        /// <summary>
        /// snapping is ignored here, unlike DOTween, which rounds the tweened values to whole
        /// numbers when snapping is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localPosition,
                t => target.localPosition = Lerp(from, endValue, t));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                // Only Fast changes the target here. WorldAxisAdd and LocalAxisAdd still tween to
                // endValue as absolute angles, whereas DOTween adds endValue to the current
                // rotation in those modes.
                if (mode == RotateMode.Fast)
                {
                    to = new Vector3(from.x + Shortest(endValue.x - from.x), from.y + Shortest(endValue.y - from.y), from.z + Shortest(endValue.z - from.z));
                }
            }, t => target.eulerAngles = Lerp(from, to, t));
        }

        /// <summary>
        /// Moves along the path that starts at the current local position and runs through every
        /// waypoint (Catmull-Rom curve or straight lines), at an even pace per unit of chord length.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            List<Vector3> points = new List<Vector3>();
            // resolution and gizmoColor are ignored in this stub. DOTween uses resolution to
            // divide each curved segment and gizmoColor to draw the path gizmo in the editor.
            return new Tweener(target, duration, () =>
            {
                points.Add(target.localPosition);
                points.AddRange(path);
            }, t => target.localPosition = PathPoint(points, pathType, t));
        }

        static Vector3 PathPoint(List<Vector3> p, PathType pathType, float t)
        {
            if (p.Count == 1) return p[0];
            float total = 0;
            for (int i = 1; i < p.Count; i++) total += Vector3.Distance(p[i - 1], p[i]);
            float d = t * total;
            for (int i = 1; i < p.Count; i++)
            {
                float len = Vector3.Distance(p[i - 1], p[i]);
                if (d > len && i < p.Count - 1) { d -= len; continue; }
                float u = len <= 0 ? 1 : Mathf.Clamp01(d / len);
                if (pathType == PathType.Linear) return Lerp(p[i - 1], p[i], u);
                Vector3 p0 = p[i > 1 ? i - 2 : 0], p1 = p[i - 1], p2 = p[i], p3 = p[i < p.Count - 1 ? i + 1 : i];
                return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (3f * p1 - p0 - 3f * p2 + p3) * u * u * u);
            }
            return p[p.Count - 1];
        }

        static float Shortest(float diff)
        {
            diff %= 360;
            if (diff > 180) diff -= 360;
            if (diff < -180) diff += 360;
            return diff;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddItem(t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddItem(callback);
            return s;
        }
    }
}
