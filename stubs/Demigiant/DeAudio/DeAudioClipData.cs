// Stand-in for DG.DeAudio.DeAudioClipData (Demigiant DeAudio): a clip with the group and the settings it plays with.
using System;
using DG.DeAudio.LowLevel;
using UnityEngine;

namespace DG.DeAudio
{
    [Serializable]
    public class DeAudioClipData
    {
        public DeAudioGroupId groupId;
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;

        public DeAudioSource Play()
        {
            return DeAudioManager.Play(this);
        }
    }
}
