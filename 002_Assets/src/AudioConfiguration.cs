/*
 * Holds named audio clips in six inspector lists and resolves them by exact name or by group.
 * Every lookup goes through All, which joins the lists into a fresh list on each call, so name
 * search runs in the order Match, Dialogues, IntroAndTheme, PostMatch, UI, Story. Setup registers
 * each entry's name with FVManager's AudioPlayed tracker in shuffled order. GetAudioByGroup asks
 * that same tracker to pick one name from a group, then resolves the name through GetAudioByName.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using OL;
using DG.DeAudio;
using DG.DeInspektor.Attributes;
using System.Linq;


namespace FootballDrama {
    public class AudioConfiguration : ScriptableObject {

        [DeHeader("UI")]
        public List<AudioEntry> UI;

        [DeHeader("Story")]
        public List<AudioEntry> Story;

        [DeHeader("Match")]
        public List<AudioEntry> Match;

        [DeHeader("Dialogues OLD")]
        public List<AudioEntry> Dialogues;

        [DeHeader("IntroAndTheme OLD")]
        public List<AudioEntry> IntroAndTheme;

        [DeHeader("PostMatch OLD")]
        public List<AudioEntry> PostMatch;


        public void Setup() {

            List<AudioEntry> all = All();

            TT.Shuffle(all);
            foreach (AudioEntry ae in all) {
                FVManager.I().AudioPlayed.AddEpisode(ae.Name);
            }
        }


        /// <summary>
        /// Builds a new list on each call, so a caller can reorder the result, as Setup does,
        /// without touching the serialized lists.
        /// </summary>
        List<AudioEntry> All() {
            var a = new List<AudioEntry>();

            a.AddRange(Match);
            a.AddRange(Dialogues);
            a.AddRange(IntroAndTheme);
            a.AddRange(PostMatch);
            a.AddRange(UI);
            a.AddRange(Story);

            return a;
        }


        public DeAudioClipData GetAudioByGroup(string groupId) {

            List<AudioEntry> all = All();
            List<string> groupAll = new List<string>();

            foreach(AudioEntry entry in all) {
                if(entry.GroupID == groupId) {
                    groupAll.Add(entry.Name);
                }
            }

            if(groupAll.Count > 0) {
                // The tracker returns only a name, which is resolved by name again. If names are
                // duplicated, the first entry in All order supplies the clip, even if that entry
                // is in another group.
                string selected = FVManager.I().AudioPlayed.GetMostFresh(groupAll, true);
                return GetAudioByName(selected);
            }

            // Returns null when no entry has this GroupID, so callers must handle a missing group.
            return null;
        }



        public DeAudioClipData GetAudioByName(string name) {

            var all = All();

            foreach (AudioEntry d in all) {

                // Uses an exact, case-sensitive comparison, and the first match wins.
                if (d.Name == name) { return d.Audio; }

            }

            // An unknown name throws instead of returning null, unlike GetAudioByGroup.
            throw new System.Exception("no AudioEntry for " + name);
        }


        [Serializable] 
        public class AudioEntry {
            public string Name;
            public string GroupID;
            public DeAudioClipData Audio;
        }

    }
}
