// Stand-in for Unity's rendering components (Unity engine): Camera, Canvas, CanvasGroup, SpriteRenderer, Animator, ParticleSystem keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        /// <summary>Viewport rectangle, 0..1 of the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public float scaleFactor = 1f;
        /// <summary>The whole screen for a screen-space canvas.</summary>
        public Rect pixelRect { get { return renderMode != RenderMode.WorldSpace ? new Rect(0f, 0f, Screen.width, Screen.height) : ((RectTransform)transform).rect; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;

        /// <summary>The sprite's rectangle in world units (pixels / pixelsPerUnit), placed by its pivot and the transform.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                float ppu = sprite.pixelsPerUnit;
                Rect r = sprite.rect;
                Vector3 center = transform.TransformPoint(new Vector3((r.width / 2f - sprite.pivot.x) / ppu, (r.height / 2f - sprite.pivot.y) / ppu, 0f));
                Vector3 scale = transform.lossyScale;
                return new Bounds(center, new Vector3(Math.Abs(scale.x) * r.width / ppu, Math.Abs(scale.y) * r.height / ppu, 0f));
            }
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    /// <summary>Keeps the parameters and the state last played; the animations themselves do not run.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        public float speed = 1f;
        public string currentState { get; private set; }

        T Get<T>(string name) { return _parameters.TryGetValue(name, out object v) && v is T t ? t : default; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }
        /// <summary>An empty state name replays the current state.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { if (!string.IsNullOrEmpty(stateName)) currentState = stateName; }
    }

    public sealed class ParticleSystem : Component
    {
        bool _playing = true;
        float _simulationSpeed = 1f;
        int _maxParticles = 1000;
        MinMaxGradient _colorOverLifetime = new MinMaxGradient(Color.white);
        bool _colorOverLifetimeEnabled, _emissionEnabled = true;

        /// <summary>Playing on awake by default; only while its object is active.</summary>
        public bool isPlaying { get { return _playing && gameObject.activeInHierarchy; } }
        public bool isStopped { get { return !isPlaying; } }
        public void Play(bool withChildren = true) { ForEach(withChildren, p => p._playing = true); }
        public void Stop(bool withChildren = true) { ForEach(withChildren, p => p._playing = false); }
        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) action(p);
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
            public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _system;
            internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system._colorOverLifetimeEnabled; } set { _system._colorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return _system._colorOverLifetime; } set { _system._colorOverLifetime = value; } }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
        }
    }
}
