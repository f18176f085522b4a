// Stand-in for Unity's rendering components (Unity engine): Camera, Canvas, CanvasGroup, SpriteRenderer, Animator, ParticleSystem keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>Viewport rectangle, 0..1 of the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        /// <summary>The whole screen (a screen-space canvas).</summary>
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingOrder;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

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
                // The size ignores rotation. In Unity, a renderer's bounds are the world
                // axis-aligned box that encloses the rotated sprite.
                return new Bounds(center, new Vector3(Math.Abs(scale.x) * r.width / ppu, Math.Abs(scale.y) * r.height / ppu, 0f));
            }
        }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    /// <summary>Keeps the parameters and the state last played; the animations themselves do not run.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        public float speed = 1f;
        public string currentState { get; private set; }

        public void SetInteger(string name, int value) { _integers[name] = value; }
        public int GetInteger(string name) { return _integers.TryGetValue(name, out int value) ? value : 0; }
        /// <summary>An empty state name replays the current state.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { if (!string.IsNullOrEmpty(stateName)) currentState = stateName; }
    }

    public sealed class ParticleSystem : Component
    {
        bool _playing = true;
        float _simulationSpeed = 1f;
        int _maxParticles = 1000;
        MinMaxGradient _colorOverLifetime = new MinMaxGradient(Color.white);
        bool _colorOverLifetimeEnabled;

        /// <summary>Playing on awake by default; only while its object is active.</summary>
        public bool isPlaying { get { return _playing && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Play and Stop only flip a flag here; nothing is emitted or simulated as it would be in
        /// Unity.
        /// </summary>
        public void Play(bool withChildren = true) { ForEach(withChildren, p => p._playing = true); }
        public void Stop(bool withChildren = true) { ForEach(withChildren, p => p._playing = false); }
        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) action(p);
        }

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public float simulationSpeed { get { return _system._simulationSpeed; } set { _system._simulationSpeed = value; } }
            public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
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
