// Stand-in for DG.DeAudio.DeAudioManager (Demigiant DeAudio): the audio groups, their volumes and what plays in them,
// with fades run as tweens; no sound. The first manager stays across scenes (a later scene's copy removes itself);
// destroying it stops everything and forgets the groups.
using System.Collections.Generic;
using DG.DeAudio.LowLevel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace DG.DeAudio
{
    public class DeAudioManager : MonoBehaviour
    {
        static readonly Dictionary<DeAudioGroupId, DeAudioGroup> groups = new Dictionary<DeAudioGroupId, DeAudioGroup>();
        static AudioMixer mixer;
        static float _globalVolume = 1;

        /// <summary>The volume (0 to 1) multiplying every group's</summary>
        public static float globalVolume
        {
            get { return _globalVolume; }
            set { _globalVolume = Mathf.Clamp01(value); }
        }

        static DeAudioManager()
        {
            EngineLoop.Resetting += Forget;
        }

        static DeAudioManager instance;

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                Forget();
            }
        }

        static void Forget()
        {
            foreach (DeAudioGroup group in groups.Values) group.Stop();
            groups.Clear();
            _globalVolume = 1;
        }

        /// <summary>The groups asked for so far, with what plays in them</summary>
        public static IEnumerable<DeAudioGroup> audioGroups
        {
            get { return groups.Values; }
        }

        public static DeAudioGroup GetAudioGroup(DeAudioGroupId groupId)
        {
            if (!groups.TryGetValue(groupId, out DeAudioGroup group))
            {
                if (mixer == null) mixer = ScriptableObject.CreateInstance<AudioMixer>();
                group = groups[groupId] = new DeAudioGroup(groupId, new AudioMixerGroup(mixer));
            }
            return group;
        }

        public static AudioMixerGroup GetMixerGroup(DeAudioGroupId groupId)
        {
            return GetAudioGroup(groupId).mixerGroup;
        }

        /// <summary>Plays the clip in its group; null arguments take the clip data's own settings</summary>
        public static DeAudioSource Play(DeAudioClipData clipData, float? volumeRelativeToGroup = null, float? pitchMultiplier = null, bool? loop = null)
        {
            return GetAudioGroup(clipData.groupId).Play(clipData.clip, volumeRelativeToGroup ?? clipData.volume, clipData.pitch * (pitchMultiplier ?? 1), loop ?? clipData.loop);
        }

        public static void SetVolume(DeAudioGroupId groupId, float volume)
        {
            GetAudioGroup(groupId).volume = volume;
        }

        /// <summary>Fades the group's volume</summary>
        public static void FadeTo(DeAudioGroupId groupId, float to, float duration, bool ignoreTimeScale = true)
        {
            GetAudioGroup(groupId).FadeTo(to, duration, ignoreTimeScale);
        }

        /// <summary>Plays the clip from silence up to its volume</summary>
        public static DeAudioSource FadeIn(DeAudioClipData clipData, float duration, bool ignoreTimeScale = true)
        {
            DeAudioSource source = Play(clipData);
            source.volume = 0;
            source.FadeIn(duration, ignoreTimeScale);
            return source;
        }

        /// <summary>Resumes the group's paused sources and fades them back to their volumes</summary>
        public static void FadeIn(DeAudioGroupId groupId, float duration, bool ignoreTimeScale = true)
        {
            GetAudioGroup(groupId).FadeIn(duration, ignoreTimeScale);
        }

        /// <summary>Fades out every source of every group</summary>
        public static void FadeOut(float duration, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop)
        {
            foreach (DeAudioGroup group in new List<DeAudioGroup>(groups.Values)) group.FadeOut(duration, ignoreTimeScale, onCompleteBehaviour);
        }

        /// <summary>Fades out the group's sources; onComplete fires when the fade time has passed</summary>
        public static void FadeOut(DeAudioGroupId groupId, float duration, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            GetAudioGroup(groupId).FadeOut(duration, ignoreTimeScale, onCompleteBehaviour);
            if (onComplete != null) DOVirtual.DelayedCall(duration, onComplete, ignoreTimeScale);
        }

        /// <summary>Fades out the sources playing the clip, in any group</summary>
        public static void FadeOut(AudioClip clip, float duration, bool ignoreTimeScale = true, FadeBehaviour onCompleteBehaviour = FadeBehaviour.Stop, TweenCallback onComplete = null)
        {
            foreach (DeAudioGroup group in new List<DeAudioGroup>(groups.Values)) group.FadeOut(clip, duration, ignoreTimeScale, onCompleteBehaviour);
            if (onComplete != null) DOVirtual.DelayedCall(duration, onComplete, ignoreTimeScale);
        }

        /// <summary>Fades out what plays in the group while the clip fades in</summary>
        public static DeAudioSource Crossfade(DeAudioGroupId groupId, AudioClip clip, float volume = 1, float pitch = 1, bool loop = false, float fadeDuration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onfadeOutBehaviour = FadeBehaviour.Stop)
        {
            DeAudioGroup group = GetAudioGroup(groupId);
            group.FadeOut(fadeDuration, ignoreTimeScale, onfadeOutBehaviour);
            DeAudioSource source = group.Play(clip, volume, pitch, loop);
            source.volume = 0;
            source.FadeIn(fadeDuration, ignoreTimeScale);
            return source;
        }

        public static DeAudioSource Crossfade(DeAudioClipData clipData, float fadeDuration = 1.5f, bool ignoreTimeScale = true, FadeBehaviour onfadeOutBehaviour = FadeBehaviour.Stop)
        {
            return Crossfade(clipData.groupId, clipData.clip, clipData.volume, clipData.pitch, clipData.loop, fadeDuration, ignoreTimeScale, onfadeOutBehaviour);
        }

        public static void Stop(DeAudioGroupId groupId)
        {
            GetAudioGroup(groupId).Stop();
        }

        /// <summary>Stops the sources playing the clip, in any group</summary>
        public static void Stop(AudioClip clip)
        {
            foreach (DeAudioGroup group in new List<DeAudioGroup>(groups.Values)) group.Stop(clip);
        }
    }
}
