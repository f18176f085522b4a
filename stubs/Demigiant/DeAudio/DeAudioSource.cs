// Stand-in for DG.DeAudio.LowLevel.DeAudioSource (Demigiant DeAudio): one clip playing in a group, with its own volume and fades; no sound.
using DG.Tweening;
using UnityEngine;

namespace DG.DeAudio.LowLevel
{
    public class DeAudioSource
    {
        public readonly DeAudioGroup group;
        public readonly AudioClip clip;
        /// <summary>The volume the clip was played with, which a fade in goes back to</summary>
        public readonly float targetVolume;
        public float volume;
        public bool isPaused { get; private set; }
        public bool isStopped { get; private set; }
        public bool isPlaying { get { return !isStopped && !isPaused; } }
        public bool isFading { get { return fadeTween.IsActive(); } }

        Tween fadeTween;
        Tween endCall;

        internal DeAudioSource(DeAudioGroup group, AudioClip clip, float volume, float pitch, bool loop)
        {
            this.group = group;
            this.clip = clip;
            this.volume = targetVolume = volume;
            // A clip that doesn't loop ends after its length (placeholder clips are silent and end at once)
            if (!loop) endCall = DOVirtual.DelayedCall(clip == null ? 0 : clip.length / Mathf.Max(pitch, 0.01f), Stop, false);
        }

        public void Stop()
        {
            fadeTween.Kill();
            endCall.Kill();
            isStopped = true;
            isPaused = false;
            group.sources.Remove(this);
        }

        public void Pause()
        {
            if (!isStopped) isPaused = true;
        }

        public void Resume()
        {
            isPaused = false;
        }

        public void FadeTo(float to, float duration, bool ignoreTimeScale, TweenCallback onComplete = null)
        {
            fadeTween.Kill();
            fadeTween = DOTween.To(() => volume, v => volume = v, to, duration).SetEase(Ease.Linear).SetUpdate(ignoreTimeScale).OnComplete(onComplete);
        }

        /// <summary>Resumes the source if paused and fades it back to its volume</summary>
        public void FadeIn(float duration, bool ignoreTimeScale, TweenCallback onComplete = null)
        {
            Resume();
            FadeTo(targetVolume, duration, ignoreTimeScale, onComplete);
        }

        public void FadeOut(float duration, bool ignoreTimeScale, FadeBehaviour behaviour, TweenCallback onComplete = null)
        {
            FadeTo(0, duration, ignoreTimeScale, () =>
            {
                if (behaviour == FadeBehaviour.Stop) Stop();
                else Pause();
                onComplete?.Invoke();
            });
        }
    }
}
