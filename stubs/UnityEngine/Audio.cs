// Stand-in for UnityEngine.AudioSource and UnityEngine.Audio (Unity engine): play state on the simulated clock, mixer parameters and snapshots; no sound is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Plays silently: isPlaying until the clip's length has passed (or until Stop when looping).</summary>
    public class AudioSource : Behaviour
    {
        float _startedAt = -1f;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;

        public bool isPlaying { get { return _startedAt >= 0f && clip != null && (loop || Time.time - _startedAt < clip.length / System.Math.Max(pitch, 0.01f)); } }
        public void Play() { _startedAt = Time.time; }
        public void Stop() { _startedAt = -1f; }

        /// <summary>A temporary "One shot audio" object that plays the clip and is destroyed when it ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0f);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : ScriptableObject
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        /// <summary>False when the parameter has no value set.</summary>
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return _values.Remove(name); }
        /// <summary>The snapshot of that name, made at its first request.</summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!_snapshots.TryGetValue(name, out AudioMixerSnapshot snapshot)) _snapshots[name] = snapshot = new AudioMixerSnapshot(this) { name = name };
            return snapshot;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }
        public AudioMixer audioMixer { get; }
        /// <summary>Becomes the mixer's current snapshot (at once: the transition time is not simulated).</summary>
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; }
        public AudioMixer audioMixer { get; }
    }
}
