/*
 * Asset that holds lists of textures and audio clips, each wrapped with a generated guid so other
 * data can refer to them by string. The internal lookups return the asset for a guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Outspoken.Core
{
    /// <summary>
    /// Holds serializable references to textures and audioclips present in the project.
    /// </summary>
    public class ProjectReferences : ScriptableObject
    {
        [Serializable]
        public class Texture2DReference
        {
            public string guid;
            public Texture2D texture;

            public Texture2DReference(Texture2D texture)
            {
                this.texture = texture;
                // Each wrapper gets a new random guid, so wrapping the same texture twice gives
                // two different guids.
                guid = Guid.NewGuid().ToString();
            }
        }

        [Serializable]
        public class AudioClipReference
        {
            public string guid;
            public AudioClip audioClip;

            public AudioClipReference(AudioClip audioClip)
            {
                this.audioClip = audioClip;
                guid = Guid.NewGuid().ToString();
            }
        }

        public List<Texture2DReference> texture2Ds = new List<Texture2DReference>();
        public List<AudioClipReference> audioClips = new List<AudioClipReference>();

        internal Texture2D Texture2DByGuid(string guid)
        {
            // A null guid returns null at once; otherwise a linear scan returns the first match,
            // or null if none matches.
            if (guid == null) return null;
            for (int i = 0; i < texture2Ds.Count; ++i) {
                if (texture2Ds[i].guid == guid) return texture2Ds[i].texture;
            }
            return null;
        }

        internal AudioClip AudioClipByGuid(string guid)
        {
            // Same rule as Texture2DByGuid: a null guid or no match gives null.
            if (guid == null) return null;
            for (int i = 0; i < audioClips.Count; ++i) {
                if (audioClips[i].guid == guid) return audioClips[i].audioClip;
            }
            return null;
        }
    }
}
