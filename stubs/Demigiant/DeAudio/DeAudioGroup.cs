// Stand-in for DG.DeAudio.DeAudioGroup (Demigiant DeAudio): a group's volume and the sources playing in it.
using System.Collections.Generic;
using DG.DeAudio.LowLevel;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace DG.DeAudio
{
    public class DeAudioGroup
    {
        public readonly DeAudioGroupId id;
        public readonly AudioMixerGroup mixerGroup;
        public readonly List<DeAudioSource> sources = new List<DeAudioSource>();

        float _volume = 1;
        Tween fadeTween;

        internal DeAudioGroup(DeAudioGroupId id, AudioMixerGroup mixerGroup)
        {
            this.id = id;
            this.mixerGroup = mixerGroup;
        }

        /// <summary>The group's own volume (0 to 1), which multiplies its sources' volumes</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        /// <summary>Fades the group's volume</summary>
        public void FadeTo(float to, float duration, bool ignoreTimeScale = true, TweenCallback onComplete = null)
        {
            fadeTween.Kill();
            fadeTween = DOTween.To(() => volume, v => volume = v, to, duration).SetEase(Ease.Linear).SetUpdate(ignoreTimeScale).OnComplete(onComplete);
        }

        internal DeAudioSource Play(AudioClip clip, float volume, float pitch, bool loop)
        {
            var source = new DeAudioSource(this, clip, volume, pitch, loop);
            sources.Add(source);
            return source;
        }

        internal void Stop()
        {
            foreach (DeAudioSource source in sources.ToArray()) source.Stop();
        }

        internal void Stop(AudioClip clip)
        {
            foreach (DeAudioSource source in sources.FindAll(source => source.clip == clip)) source.Stop();
        }

        internal void FadeIn(float duration, bool ignoreTimeScale)
        {
            foreach (DeAudioSource source in sources.ToArray()) source.FadeIn(duration, ignoreTimeScale);
        }

        internal void FadeOut(float duration, bool ignoreTimeScale, FadeBehaviour behaviour)
        {
            foreach (DeAudioSource source in sources.ToArray()) source.FadeOut(duration, ignoreTimeScale, behaviour);
        }

        internal void FadeOut(AudioClip clip, float duration, bool ignoreTimeScale, FadeBehaviour behaviour)
        {
            foreach (DeAudioSource source in sources.FindAll(source => source.clip == clip)) source.FadeOut(duration, ignoreTimeScale, behaviour);
        }
    }
}
