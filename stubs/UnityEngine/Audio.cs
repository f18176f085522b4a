// Stand-in for UnityEngine.AudioSource and UnityEngine.Audio (Unity engine): one-shot sources on the simulated clock, mixer parameters and snapshots; no sound is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A source holding its clip and volume; silent.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        /// <summary>A temporary "One shot audio" object that holds the clip and is destroyed when the clip has played.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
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

        public void SetFloat(string name, float value) { _values[name] = value; }
        /// <summary>False when the parameter had no value set.</summary>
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
