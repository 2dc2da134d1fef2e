// Stand-in for the vp_Timer plugin (UFPS): delayed callbacks on game time, fired from the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer
{
    public delegate void Callback();

    /// <summary>
    /// Names one scheduled event; In() with a handle that is still active replaces its event.
    /// </summary>
    public class Handle
    {
        internal Event ev;

        public void Cancel()
        {
            if (ev != null) ev.done = true;
        }
    }

    internal class Event
    {
        public float dueTime;
        public Callback callback;
        public bool done;
    }

    static readonly List<Event> events = new List<Event>();

    static vp_Timer()
    {
        Engine.OnFrame += Tick;
        Engine.OnReset += () => events.Clear();
    }

    /// <summary>
    /// Runs callback once, on the first frame at least delay seconds of game time from now.
    /// </summary>
    public static void In(float delay, Callback callback, Handle timerHandle = null)
    {
        if (callback == null) return;
        Event ev = new Event { dueTime = Time.time + Math.Max(0, delay), callback = callback };
        if (timerHandle != null)
        {
            timerHandle.Cancel();
            timerHandle.ev = ev;
        }
        events.Add(ev);
    }

    static void Tick()
    {
        foreach (Event ev in events.ToArray())
        {
            if (ev.done || ev.dueTime > Time.time) continue;
            ev.done = true;
            try
            {
                ev.callback();
            }
            catch (Exception e)
            {
                Debug.LogError("vp_Timer: callback error: " + e);
            }
        }
        events.RemoveAll(ev => ev.done);
    }
}
