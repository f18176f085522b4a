// Stand-in for Unity's player loop (Unity engine): EngineLoop (host entry point), Time, the MonoBehaviour message calls and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<(Object target, float time)> _pendingDestroy = new List<(Object, float)>();

        /// <summary>Once per frame after Update and coroutines, before LateUpdate (DOTween ticks here).</summary>
        public static event Action AfterUpdate;
        /// <summary>Raised at the start of Reset, so other stand-ins drop their running work.</summary>
        public static event Action Resetting;
        internal static bool inFrame;

        /// <summary>One frame: Time advances, then Start, Update, coroutines, AfterUpdate, LateUpdate, pending Destroy and scene loads.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            // Only the variable-rate frame is simulated. Unlike Unity's player loop, no
            // FixedUpdate or physics step runs, and deltaTime is not capped by
            // Time.maximumDeltaTime.
            Time.Advance(deltaTime);
            inFrame = true;
            try
            {
                foreach (Component c in Lifecycle.Behaviours()) if (c.on && !c.started) { c.started = true; Lifecycle.Call(c, "Start"); }
                foreach (Component c in Lifecycle.Behaviours()) if (c.on && c.started) Lifecycle.Call(c, "Update");
                Coroutine.RunAll();
                try { AfterUpdate?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                foreach (Component c in Lifecycle.Behaviours()) if (c.on && c.started) Lifecycle.Call(c, "LateUpdate");
                DestroyDue();
            }
            finally { inFrame = false; }
            SceneManagement.SceneManager.LoadPending();
        }

        /// <summary>Destroys the objects whose Destroy time has come (at the end of a frame, and before a scene loads outside a frame).</summary>
        internal static void DestroyDue()
        {
            for (int i = 0; i < _pendingDestroy.Count; i++)
            {
                if (_pendingDestroy[i].time > Time.time) continue;
                Object target = _pendingDestroy[i].target;
                _pendingDestroy.RemoveAt(i--);
                Lifecycle.DestroyNow(target);
            }
        }

        /// <summary>Steps frames of 1/30 s until that much unscaled time has passed.</summary>
        public static void Advance(float seconds)
        {
            float end = Time.unscaledTime + seconds - 0.0001f;
            while (Time.unscaledTime < end) Step(Math.Min(1f / 30f, Math.Max(end + 0.0001f - Time.unscaledTime, 0.0001f)));
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and loaded asset, forgets the active scene (builders stay registered), sets Time back to 0.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (Transform root in Transform.roots.ToArray()) Lifecycle.DestroyNow(root.gameObject);
            foreach (ScriptableObject so in ScriptableObject.live.ToArray()) so.isDestroyed = true;
            ScriptableObject.live.Clear();
            GameObject.live.Clear();
            Transform.roots.Clear();
            Lifecycle.all.Clear();
            _pendingDestroy.Clear();
            Coroutine.running.Clear();
            Resources.UnloadAll();
            SceneManagement.SceneManager.Forget();
            Time.ResetClock();
        }

        internal static void ScheduleDestroy(Object target, float delay) { _pendingDestroy.Add((target, Time.time + delay)); }
    }

    public static class Time
    {
        static float _timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is the simulated unscaled clock, so it only moves when a frame steps. In Unity it
        /// is real time since startup and also advances during a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * _timeScale;
            time += deltaTime;
        }
        internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; frameCount = 0; _timeScale = 1f; }
    }

    /// <summary>Calls the MonoBehaviour messages (found by reflection, private ones too) and keeps the enabled/awake state of components.</summary>
    static class Lifecycle
    {
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Component> deferred = new List<Component>();
        internal static int suspended;
        static int _order;
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<Component> Behaviours() { return all.ToArray().Where(c => !c.isDestroyed); }

        internal static void Added(Component c)
        {
            c.order = ++_order;
            if (c.gameObject.isAsset) return;
            if (c is MonoBehaviour) all.Add(c);
            if (suspended > 0) deferred.Add(c);
            else Refresh(c);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (suspended > 0 || go.isAsset) return;
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void Refresh(Component c)
        {
            if (c.isDestroyed || suspended > 0 || c.gameObject.isAsset || !(c is MonoBehaviour)) return;
            if (!c.gameObject.activeInHierarchy)
            {
                if (c.on) { c.on = false; Call(c, "OnDisable"); }
                Coroutine.Stop((MonoBehaviour)c, r => true);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c.isDestroyed || !c.gameObject.activeInHierarchy) return;
            }
            bool shouldBeOn = ((Behaviour)c).enabled;
            if (shouldBeOn && !c.on) { c.on = true; Call(c, "OnEnable"); }
            else if (!shouldBeOn && c.on) { c.on = false; Call(c, "OnDisable"); }
        }

        internal static void Call(Object target, string message)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return _methods[(type, name)] = found;
        }

        internal static void DestroyNow(Object target)
        {
            if ((object)target == null || target.isDestroyed) return;
            if (target is GameObject go)
            {
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.Siblings.Remove(go.transform);
                go.transform.isDestroyed = true;
                GameObject.live.Remove(go);
            }
            else if (target is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                Call(target, "OnDestroy");
                if (target is ScriptableObject so) ScriptableObject.live.Remove(so);
            }
            target.isDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Transform || c.isDestroyed) return;
            if (c.on) { c.on = false; Call(c, "OnDisable"); }
            if (c is MonoBehaviour mb) Coroutine.Stop(mb, r => true);
            if (c.awoken) Call(c, "OnDestroy");
            c.isDestroyed = true;
            all.Remove(c);
        }

        /// <summary>Runs a scene builder: no Awake/OnEnable while it runs, then its components' empty references get child objects, then Awake/OnEnable in creation order.</summary>
        internal static void Build(Action build)
        {
            deferred.Clear();
            suspended++;
            try
            {
                build();
                Dictionary<Component, int> depth = new Dictionary<Component, int>();
                for (int i = 0; i < deferred.Count; i++)
                {
                    Component c = deferred[i];
                    int d = depth.TryGetValue(c, out int known) ? known : 0;
                    if (d >= 4 || c.isDestroyed) continue;
                    foreach (Component added in SerializedFields.FillReferences(c)) depth[added] = d + 1;
                }
            }
            finally { suspended--; }
            Component[] created = deferred.ToArray();
            deferred.Clear();
            foreach (Component c in created) Refresh(c);
        }
    }
}
