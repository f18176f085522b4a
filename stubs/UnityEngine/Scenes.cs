// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are built by code the host registers per scene name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
        /// <summary>
        /// True only for the active scene here; in Unity any scene that finished loading, additive
        /// ones too, reports true.
        /// </summary>
        public bool isLoaded { get { return name == SceneManager.activeName; } }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static string _pending;
        static bool _loading;
        internal static string activeName = "";

        /// <summary>Host entry point: the code that creates the scene's objects and components when the scene loads.</summary>
        public static void RegisterBuilder(string sceneName, Action build) { _builders[sceneName] = build; }

        public static Scene GetActiveScene() { return new Scene(activeName); }

        /// <summary>At the end of the current frame (at once outside a frame): destroys the scene's objects but the DontDestroyOnLoad ones,
        /// then runs the builder; Awake/OnEnable run when it returns, after empty references got their child objects.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!_builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because no builder is registered for it.");
                return;
            }
            if (EngineLoop.inFrame || _loading) { _pending = sceneName; return; }
            _loading = true;
            try
            {
                EngineLoop.DestroyDue();
                foreach (Transform root in Transform.roots.ToArray())
                    if (!root.gameObject.dontDestroy) Lifecycle.DestroyNow(root.gameObject);
                activeName = sceneName;
                Lifecycle.Build(build);
            }
            finally { _loading = false; }
            LoadPending();
        }

        internal static void LoadPending()
        {
            if (_pending == null) return;
            string next = _pending;
            _pending = null;
            LoadScene(next);
        }

        /// <summary>Forgets the active scene and any pending load (builders stay registered).</summary>
        internal static void Forget() { _pending = null; activeName = ""; }
    }
}
