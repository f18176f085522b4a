// Stand-in for OL.Memory (the studio's framework OL): remembered episodes; a new episode is fully remembered, the others fade by the decay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OL
{
    [Serializable]
    public class Memory
    {
        [Serializable]
        public class Episode
        {
            public string Name;
            public float Strength;
        }

        public float Decay;
        public List<Episode> Episodes = new List<Episode>();

        public Memory(float decay)
        {
            Decay = decay;
        }

        /// <summary>Remembers the episode at full strength; every other episode fades by the decay</summary>
        public void AddEpisode(string name)
        {
            Episode added = null;
            foreach (Episode episode in Episodes)
            {
                if (episode.Name == name)
                {
                    added = episode;
                }
                else
                {
                    episode.Strength = Mathf.Max(0f, episode.Strength - Decay);
                }
            }
            if (added == null)
            {
                added = new Episode { Name = name };
                Episodes.Add(added);
            }
            added.Strength = 1f;
        }

        /// <summary>How much the episode is remembered, 0 (never or forgotten) to 1 (just happened)</summary>
        public float EpisodeCurrentMemory(string name)
        {
            foreach (Episode episode in Episodes)
            {
                if (episode.Name == name)
                {
                    return episode.Strength;
                }
            }
            return 0f;
        }

        /// <summary>The freshest candidate, that is the least remembered (a random one among equals)</summary>
        public string GetMostFresh(List<string> candidates, bool addChosenAsEpisode = false)
        {
            List<string> freshest = new List<string>();
            float lowest = float.MaxValue;
            foreach (string candidate in candidates)
            {
                float strength = EpisodeCurrentMemory(candidate);
                if (strength < lowest)
                {
                    lowest = strength;
                    freshest.Clear();
                }
                if (strength == lowest)
                {
                    freshest.Add(candidate);
                }
            }
            if (freshest.Count == 0)
            {
                return null;
            }
            string chosen = freshest[UnityEngine.Random.Range(0, freshest.Count)];
            if (addChosenAsEpisode)
            {
                AddEpisode(chosen);
            }
            return chosen;
        }
    }
}
