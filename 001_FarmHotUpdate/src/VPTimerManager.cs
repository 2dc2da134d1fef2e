/*
 * Lazily created singleton that runs a callback once after a delay through vp_Timer, with a fresh
 * handle for each call.
 */
using UnityEngine;
using System;
namespace FarmHotUpdate
{
    /// <summary>
    /// 简单定时器功能，提供给HybridCLR使用
    /// </summary>
    class VPTimerManager
    {
        private static VPTimerManager instance;
        public static VPTimerManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VPTimerManager();
                }
                return instance;
            }
        }

        private VPTimerManager()
        {
        }

        public void Invoke(Action action, float duration)
        {
            vp_Timer.Handle Timer = new vp_Timer.Handle();
            vp_Timer.In(duration, () =>
            {
                // The handle is cancelled before the action runs, so it is released even if the
                // action throws.
                Timer.Cancel();
                action.Invoke();
            }, Timer);
        }
    }
}
