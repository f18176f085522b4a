// Stand-in for DG.Tweening.DOTween (DOTween): keeps the running tweens and advances them once a frame on the engine loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Global speed of every tween</summary>
        public static float timeScale = 1;

        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        /// <summary>Tweens a float through a getter and a setter</summary>
        public static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return To(getter, setter, endValue, duration, Lerp, null);
        }

        /// <summary>Kills the tweens with this id or target and returns how many</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween tween in found) tween.Kill(complete);
            return found.Count;
        }

        public static int KillAll(bool complete = false)
        {
            return Kill(null, complete);
        }

        /// <summary>Sends the tweens with this id or target to their end and returns how many</summary>
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween tween in found) tween.Complete();
            return found.Count;
        }

        internal static TweenerCore<T> To<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> evaluate, object target)
        {
            var tween = new TweenerCore<T>(getter, setter, endValue, evaluate) { duration = duration, target = target };
            Add(tween);
            return tween;
        }

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.AfterUpdate += Update;
                EngineLoop.Resetting += () => tweens.Clear();
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }

        internal static Vector2 Lerp(Vector2 from, Vector2 to, float t)
        {
            return new Vector2(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t));
        }

        internal static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));
        }

        internal static Color Lerp(Color from, Color to, float t)
        {
            return new Color(Lerp(from.r, to.r, t), Lerp(from.g, to.g, t), Lerp(from.b, to.b, t), Lerp(from.a, to.a, t));
        }

        /// <summary>Null finds every tween</summary>
        static List<Tween> Find(object targetOrId)
        {
            return tweens.FindAll(tween => targetOrId == null || Equals(tween.id, targetOrId) || Equals(tween.target, targetOrId));
        }

        static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active) continue;
                try
                {
                    tween.Update((tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
                }
                catch (Exception e)
                {
                    // An error in a callback is logged and doesn't stop the other tweens
                    Debug.LogException(e);
                    if (tween.isComplete) tween.Kill(false);
                }
            }
        }
    }
}
