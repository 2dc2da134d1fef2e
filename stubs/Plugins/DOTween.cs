// Stand-in for DOTween's core (DG.Tweening): tweens and sequences run on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutElastic }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// A running tween: time passes in Engine.OnFrame (Time.deltaTime); OnComplete runs once at the end.
    /// </summary>
    public abstract class Tween
    {
        public float duration;
        /// <summary>
        /// Tweens start with Linear ease in this stub, unlike DOTween, whose default ease for new
        /// tweens is OutQuad.
        /// </summary>
        public Ease ease = Ease.Linear;
        public TweenCallback onComplete;
        internal float elapsed;
        internal bool isSequenced;
        internal bool killed;
        internal bool completed;

        public bool IsActive() { return !killed && !completed; }
        public bool IsComplete() { return completed; }

        public void Kill(bool complete = false)
        {
            if (killed || completed) return;
            if (complete) { Advance(float.MaxValue); return; }
            killed = true;
        }

        // Moves the tween on by dt (or up to its end) and returns the time it did not use.
        internal float Advance(float dt)
        {
            if (killed || completed) return dt;
            float remaining = Math.Max(0, duration - elapsed);
            float used = Math.Min(dt, remaining);
            elapsed = dt >= remaining ? Math.Max(elapsed, duration) : elapsed + dt;
            if (!Update(dt - used)) return 0;
            completed = true;
            DOTween.Run(onComplete, "OnComplete");
            return dt - used;
        }

        // Applies the state at elapsed; returns true when the tween has reached its end.
        protected abstract bool Update(float leftover);
    }

    /// <summary>
    /// Tweens one value from its start (read when the tween first runs) to an end value.
    /// </summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action begin;
        readonly Action<float> apply;
        bool started;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            DOTween.Add(this);
        }

        protected override bool Update(float leftover)
        {
            if (target == null) { killed = true; return false; }
            if (!started) { started = true; begin(); }
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(DOTween.Evaluate(ease, t));
            return elapsed >= duration;
        }
    }

    /// <summary>
    /// Plays appended tweens and callbacks one after another.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<object> items = new List<object>();
        int index;

        internal Sequence() { DOTween.Add(this); }

        internal void AddItem(object item)
        {
            Tween tween = item as Tween;
            if (tween != null) { tween.isSequenced = true; duration += tween.duration; }
            items.Add(item);
        }

        protected override bool Update(float leftover)
        {
            float dt = elapsed - Done() + leftover;
            while (index < items.Count)
            {
                Tween tween = items[index] as Tween;
                if (tween == null) { DOTween.Run((TweenCallback)items[index], "AppendCallback"); index++; continue; }
                dt = tween.Advance(dt);
                if (tween.IsActive()) return false;
                index++;
            }
            return true;
        }

        // Time taken by the tweens already run or running.
        float Done()
        {
            float t = 0;
            for (int i = 0; i < index && i < items.Count; i++)
            {
                Tween tween = items[i] as Tween;
                if (tween != null) t += tween.duration;
            }
            if (index < items.Count && items[index] is Tween) t += ((Tween)items[index]).elapsed;
            return t;
        }
    }

    /// <summary>
    /// Holds the running tweens; cleared by Engine.Reset.
    /// </summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.OnFrame += Tick;
            Engine.OnReset += () => tweens.Clear();
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static int KillAll(bool complete = false)
        {
            List<Tween> all = new List<Tween>(tweens);
            foreach (Tween tween in all) tween.Kill(complete);
            tweens.Clear();
            return all.Count;
        }

        internal static void Add(Tween tween) { tweens.Add(tween); }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in new List<Tween>(tweens))
            {
                if (tween.isSequenced || !tween.IsActive()) { tweens.Remove(tween); continue; }
                try
                {
                    tween.Advance(dt);
                }
                catch (Exception e)
                {
                    tween.Kill();
                    Debug.LogError("DOTween: tween stopped by an error: " + e);
                }
                if (!tween.IsActive()) tweens.Remove(tween);
            }
        }

        internal static void Run(TweenCallback callback, string what)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween: " + what + " callback error: " + e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease != Ease.OutElastic || t <= 0 || t >= 1) return t;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
        }
    }
}
