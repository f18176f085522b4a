/*
 * Wraps DeAudio calls behind name-based lookups: each method either resolves a name through the
 * AudioConfiguration held by FVManager.I() or takes a DeAudioGroupId directly, then hands the clip
 * or group to DeAudioManager. Fades by name and by group default to 1.5 seconds and pause rather
 * than stop, so a faded track can be resumed later. FVManager must have its Audios assigned before
 * any name-based call.
 */
using DG.DeAudio;
using DG.Debugging;
using System;

namespace FootballDrama
{
    public static class FVAudioManager
    {
        public const DeAudioGroupId _GROUP_AMBIENT = DeAudioGroupId.Ambience;

        public static class AudioGroup
        {
            public const DeAudioGroupId AUDIO_BG = DeAudioGroupId.BACKGROUND;
        }

        public static void Play(string name, bool loop = false)
        {
            // The name is tried through GetAudioByGroup first and only then through
            // GetAudioByName, so a match from the first lookup wins.
            var clipData = FVManager.I().Audios.GetAudioByGroup(name);
            if (clipData == null) clipData = FVManager.I().Audios.GetAudioByName(name);
            // With no clip found, development builds throw so the missing entry surfaces at once,
            // while production only logs and plays nothing.
            if (clipData == null) 
            {
                Delogger.Log("No audio for", name);
                if (!FVManager.I().Production)
                {
                    throw new Exception("No audio for " + name);
                }
                else
                {
                    return;
                }
            }
            DeAudioGroup group = DeAudioManager.GetAudioGroup(clipData.groupId);

            DeAudioManager.Play(clipData, volumeRelativeToGroup: null, pitchMultiplier: null, loop: loop);
        }

        public static void FadeIn(string name)
        {
            DeAudioManager.FadeIn(FVManager.I().Audios.GetAudioByName(name), 1.5f);
        }

        public static void FadeIn(DeAudioGroupId group)
        {
            DeAudioManager.FadeIn(group, 1.5f);
        }

        public static void SetVolume(DeAudioGroupId group, float volume)
        {
            DeAudioManager.SetVolume(group, volume);
        }
    
        public static float GetVolume(DeAudioGroupId group)
        {
            return DeAudioManager.GetAudioGroup(group).volume;
        }

        public static void FadeOutGroup(DeAudioGroupId group)
        {
            FadeOut(group, 1.5f);
        }

        /// <summary>
        /// Overload for onComplete argument.
        /// The callback to fire when the fade out via Action callback
        /// has completed.
        /// Consider disabling the AudioGroup once you are done.
        ///
        /// Compared to the other FadeOut method, the callback is written
        /// in an easier to use manner, i.e. no "new .."
        /// </summary>
        public static void FadeOut(DeAudioGroupId group, float duration, Action callback = null)
        {
            if (callback != null)
            {
                DeAudioManager.FadeOut(group, duration, true, FadeBehaviour.Pause, onComplete: () => callback());
            }
            else
            {
                DeAudioManager.FadeOut(group, duration, true, FadeBehaviour.Pause, onComplete: null);
            }
        }

        /// <summary>
        /// Fades a single clip rather than its whole group over the fixed 1.5 seconds; the name
        /// must resolve through GetAudioByName.
        /// </summary>
        public static void FadeOut(string name, Action callback = null)
        {
            if (callback != null)
            {
                DeAudioManager.FadeOut(FVManager.I().Audios.GetAudioByName(name).clip, 1.5f, true, FadeBehaviour.Pause, onComplete: () => callback());
            }
            else
            {
                DeAudioManager.FadeOut(FVManager.I().Audios.GetAudioByName(name).clip, 1.5f, true, FadeBehaviour.Pause, onComplete: null);
            }
        }

        /// <summary>
        /// Fade out an ambiental track indefinitely (until called back)
        /// </summary>
        /// <param name="group">usually DeAudioGroupId.Ambiental</param>
        /// <param name="duration">duration of fade</param>
        public static void FadeOutAndRestore(DeAudioGroupId group, float duration)
        {
            // The volume is read before the fade starts; once the fade completes the group stays
            // paused but is set back to this level, so resuming it plays at the old volume instead
            // of silence.
            float ambVol = FVAudioManager.GetVolume(group);            
            FadeOut(group, duration, () => SetVolume(group, ambVol));
        }

        public static void Crossfade(string name, bool loop = false, float duration = 1.5f)
        {
            DeAudioClipData clipData = FVManager.I().Audios.GetAudioByName(name);
            // Crossfades within the clip's own group, using the volume stored in its clip data and
            // a pitch of 1.
            DeAudioManager.Crossfade(clipData.groupId, clipData.clip, clipData.volume, 1f, loop, duration, true, FadeBehaviour.Pause);
        }

        public static void Stop(string name)
        {
            DeAudioManager.Stop(FVManager.I().Audios.GetAudioByName(name).clip);
        }
    }
}
