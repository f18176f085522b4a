/*
 * Holds each dialogue's local data in memory, keyed by dialogue guid, and moves it to and from a
 * list of SDDialogueLocalData save records. LocalVars keeps one OutspokenLocalVars object per
 * dialogue. NodeLocalData keeps, per node, a visit count and the selected states of its texts.
 * Each store keeps its own StoredDialogueGuids list, and SaveAllTo merges the two lists so it
 * writes one record per dialogue. NodeLocalData is kept sparse: zero counts and unselected texts
 * are not stored, and emptied maps are removed. A guid leaves its list only when both node maps
 * lose it.
 */
using System.Collections.Generic;
using DG.Outspoken.Core.SaveSystem;
using UnityEngine;

namespace DG.Outspoken.Core
{
    // Stores local data.
    // ALWAYS use this class instead of the social classes (LocalVars and SocialCounts) directly when reading/writing local data
    internal static class LocalDataStore
    {
        /// <summary>
        /// Scratch list reused by SaveAllTo to merge the guids of both stores without duplicates.
        /// It is emptied at the end of each call.
        /// </summary>
        static readonly List<string> _DialogueGuidsToSave = new List<string>();

        // #################################################################################
        // CLASSES -----------------------------------------------------------------------

        [System.Serializable]
        public struct TextSelectedState
        {
            /// <summary>
            /// Index of the text within its node, not a position in the list.
            /// </summary>
            public int txtIndex;
            public bool selected;

            /// <summary>
            /// A struct, so an entry read from a list is a copy. Changing an entry means writing a
            /// new value back into the list.
            /// </summary>
            public TextSelectedState(int txtIndex, bool selected)
            {
                this.txtIndex = txtIndex;
                this.selected = selected;
            }
        }

        /// <summary>
        /// Holds one OutspokenLocalVars per dialogue guid, created lazily by Get or by loading.
        /// StoredDialogueGuids lists the dictionary's keys in the order they were created.
        /// </summary>
        public static class LocalVars
        {
            public static readonly List<string> StoredDialogueGuids = new List<string>();
            static readonly Dictionary<string, OutspokenLocalVars> _DialogueGuidToLocalVars = new Dictionary<string, OutspokenLocalVars>();
        
            public static void Clear()
            {
                StoredDialogueGuids.Clear();
                _DialogueGuidToLocalVars.Clear();
            }

            // Converts all stored data to default state
            public static void ResetAllToDefault()
            {
                // Clears the contents of each vars object but keeps its entry and guid, so these
                // dialogues are still written by SaveAllTo.
                foreach (string dlgGuid in StoredDialogueGuids) ResetToDefault(dlgGuid);
            }

            // Converts a specific dialogue's stored data to default state
            public static void ResetToDefault(string dialogueGuid)
            {
                // An unknown guid has nothing to reset, and no entry is created for it.
                if (!_DialogueGuidToLocalVars.ContainsKey(dialogueGuid)) return;
                _DialogueGuidToLocalVars[dialogueGuid].Clear();
            }

            public static OutspokenLocalVars Get(string dialogueGuid)
            {
                // Never returns null. The first call for a guid creates an empty object and
                // registers the guid, so that dialogue is saved later even if nothing is written
                // into it.
                if (!_DialogueGuidToLocalVars.ContainsKey(dialogueGuid)) {
                    // Create new objects
                    StoredDialogueGuids.Add(dialogueGuid);
                    _DialogueGuidToLocalVars.Add(dialogueGuid, new OutspokenLocalVars(false));
                }

                return _DialogueGuidToLocalVars[dialogueGuid];
            }

            public static void SaveDialogueDataTo(string dialogueGuid, SDDialogueLocalData dialogueData)
            {
                // A dialogue without vars leaves dialogueData.vars as it was. Otherwise a new
                // SDLocalVars is built from the live object.
                if (!_DialogueGuidToLocalVars.ContainsKey(dialogueGuid)) return;

                dialogueData.vars = new SDLocalVars(_DialogueGuidToLocalVars[dialogueGuid]);
            }
        
            public static void LoadDialogueDataFrom(SDDialogueLocalData dialogueData)
            {
                OutspokenLocalVars vars;
                // Reuses the existing object when there is one. LoadAllFrom resets vars without
                // removing them, so reloads normally take this branch and LoadFrom fills the same
                // object.
                if (_DialogueGuidToLocalVars.ContainsKey(dialogueData.dialogueGuid)) {
                    vars = _DialogueGuidToLocalVars[dialogueData.dialogueGuid];
                } else {
                    vars = new OutspokenLocalVars(false);
                    _DialogueGuidToLocalVars.Add(dialogueData.dialogueGuid, vars);
                    StoredDialogueGuids.Add(dialogueData.dialogueGuid);
                }
                vars.LoadFrom(dialogueData.vars);
            }
        }
        
        /// <summary>
        /// Two nested maps, dialogueGuid → nodeGuid → value: one holds counts and one holds lists
        /// of text states. A dialogue's guid is in StoredDialogueGuids while either map has an
        /// entry for it.
        /// </summary>
        public static class NodeLocalData
        {
            public static readonly List<string> StoredDialogueGuids = new List<string>();
            // Count
            static readonly Dictionary<string, Dictionary<string, int>> _DialogueGuidToNodeGuidToCountDict = new Dictionary<string, Dictionary<string, int>>();
            // TextSelectedState
            static readonly Dictionary<string, Dictionary<string, List<TextSelectedState>>> _DialogueGuidToNodeGuidToTextsSelectedStates = new Dictionary<string, Dictionary<string, List<TextSelectedState>>>();

            public static void Clear()
            {
                StoredDialogueGuids.Clear();
                _DialogueGuidToNodeGuidToCountDict.Clear();
                _DialogueGuidToNodeGuidToTextsSelectedStates.Clear();
            }

            public static void ClearDialogue(string dialogueGuid)
            {
                // The guid is removed from StoredDialogueGuids only if one of the maps actually
                // held the dialogue.
                bool cleared = false;
                if (_DialogueGuidToNodeGuidToCountDict.ContainsKey(dialogueGuid)) {
                    cleared = true;
                    _DialogueGuidToNodeGuidToCountDict.Remove(dialogueGuid);
                }
                if (_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) {
                    cleared = true;
                    _DialogueGuidToNodeGuidToTextsSelectedStates.Remove(dialogueGuid);
                }
                if (cleared) StoredDialogueGuids.Remove(dialogueGuid);
            }

            public static void SaveDialogueDataTo(string dialogueGuid, SDDialogueLocalData dialogueData)
            {
                // Unlisted dialogues leave dialogueData.nodesData untouched. Otherwise both maps
                // are merged into the parallel lists nodesGuids and nodeData, with one shared
                // index per node.
                if (!StoredDialogueGuids.Contains(dialogueGuid)) return;

                SDDialogueNodesLocalData nodesData = null;
                if (_DialogueGuidToNodeGuidToCountDict.ContainsKey(dialogueGuid)) {
                    Dictionary<string, int> nodeGuidToCountDict = _DialogueGuidToNodeGuidToCountDict[dialogueGuid];
                    nodesData = new SDDialogueNodesLocalData();
                    dialogueData.nodesData = nodesData;
                    foreach (var kvp in nodeGuidToCountDict) {
                        nodesData.nodesGuids.Add(kvp.Key);
                        nodesData.nodeData.Add(new SDNodeData(kvp.Value));
                    }
                }
                if (_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) {
                    Dictionary<string, List<TextSelectedState>> nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                    if (nodesData == null) {
                        nodesData = new SDDialogueNodesLocalData();
                        dialogueData.nodesData = nodesData;
                    }
                    foreach (var kvp in nodeGuidToTextsSelectedStates) {
                        // A node that has both a count and text states shares one record. For
                        // example, node A with count 2 is added first, then its states are found
                        // at that same index and attached to it. States are cloned so the saved
                        // record does not share a list with the live store.
                        int index = nodesData.nodesGuids.IndexOf(kvp.Key);
                        if (index == -1) {
                            nodesData.nodesGuids.Add(kvp.Key);
                            nodesData.nodeData.Add(new SDNodeData(Clone(kvp.Value)));
                        } else {
                            nodesData.nodeData[index].textsSelectedStates = Clone(kvp.Value);
                        }
                    }
                }
                dialogueData.nodesData = nodesData;
            }

            public static void LoadDialogueDataFrom(SDDialogueLocalData dialogueData)
            {
                // Dictionary.Add throws if the guid is already present, so this needs an empty
                // store for the dialogue. LoadAllFrom clears NodeLocalData before loading.
                // nodesData must also be non-null here.
                if (dialogueData.nodesData.HasCounts()) {
                    StoredDialogueGuids.Add(dialogueData.dialogueGuid);
                    Dictionary<string, int> nodeGuidToCountDict = new Dictionary<string, int>();
                    _DialogueGuidToNodeGuidToCountDict.Add(dialogueData.dialogueGuid, nodeGuidToCountDict);
                    for (int i = 0; i < dialogueData.nodesData.nodesGuids.Count; ++i) {
                        int count = dialogueData.nodesData.nodeData[i].count;
                        // Zero counts are skipped, because an absent node already reads as zero.
                        if (count == 0) continue;
                        nodeGuidToCountDict.Add(dialogueData.nodesData.nodesGuids[i], count);
                    }
                }
                if (dialogueData.nodesData.HasTextsSelectedState()) {
                    if (!StoredDialogueGuids.Contains(dialogueData.dialogueGuid)) {
                        StoredDialogueGuids.Add(dialogueData.dialogueGuid);
                    }
                    Dictionary<string, List<TextSelectedState>> nodeGuidToTextsSelectedStates = new Dictionary<string, List<TextSelectedState>>();
                    _DialogueGuidToNodeGuidToTextsSelectedStates.Add(dialogueData.dialogueGuid, nodeGuidToTextsSelectedStates);
                    for (int i = 0; i < dialogueData.nodesData.nodesGuids.Count; ++i) {
                        List<TextSelectedState> textsSelectedStates = dialogueData.nodesData.nodeData[i].textsSelectedStates;
                        // A null list means the node was saved only for its count.
                        if (textsSelectedStates == null) continue;
                        nodeGuidToTextsSelectedStates.Add(dialogueData.nodesData.nodesGuids[i], Clone(textsSelectedStates));
                    }
                }
            }

            #region Count

            public static int GetCount(string dialogueGuid, string nodeGuid)
            {
                // A missing dialogue or node reads as 0, which matches SetCount never storing
                // zero.
                if (!_DialogueGuidToNodeGuidToCountDict.ContainsKey(dialogueGuid)) return 0;
                var countDict = _DialogueGuidToNodeGuidToCountDict[dialogueGuid];
                if (!countDict.ContainsKey(nodeGuid)) return 0;
                return countDict[nodeGuid];
            }
            
            public static void SetCount(string dialogueGuid, string nodeGuid, int count)
            {
                // Setting zero deletes the entry. For example, SetCount(d, n, 3) followed by
                // SetCount(d, n, 0) removes n. If n was d's last node, d's count map is dropped,
                // and d leaves StoredDialogueGuids unless it still has text states.
                if (!_DialogueGuidToNodeGuidToCountDict.ContainsKey(dialogueGuid)) {
                    if (count == 0) return;
                    _DialogueGuidToNodeGuidToCountDict.Add(dialogueGuid, new Dictionary<string, int> { { nodeGuid, count } });
                    if (!StoredDialogueGuids.Contains(dialogueGuid)) StoredDialogueGuids.Add(dialogueGuid);
                    return;
                }
                var countDict = _DialogueGuidToNodeGuidToCountDict[dialogueGuid];
                if (!countDict.ContainsKey(nodeGuid)) {
                    if (count == 0) return;
                    countDict.Add(nodeGuid, count);
                    return;
                }
                if (count != 0) {
                    countDict[nodeGuid] = count;
                    return;
                }
                countDict.Remove(nodeGuid);
                if (countDict.Count == 0) {
                    _DialogueGuidToNodeGuidToCountDict.Remove(dialogueGuid);
                    if (!_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) StoredDialogueGuids.Remove(dialogueGuid);
                }
            }
            #endregion

            #region Texts

            public static void ResetAllSelectedStatesForNode(string dialogueGuid, string nodeGuid)
            {
                // Removing the node's list makes every one of its texts read as not selected.
                if (!_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) return;
                var nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                if (!nodeGuidToTextsSelectedStates.ContainsKey(nodeGuid)) return;
                nodeGuidToTextsSelectedStates.Remove(nodeGuid);
            }

        
            public static bool GetSelectedState(string dialogueGuid, string nodeGuid, int textIndex)
            {
                // A missing dialogue, node or text reads as not selected.
                if (!_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) return false;
                var nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                if (!nodeGuidToTextsSelectedStates.ContainsKey(nodeGuid)) return false;
                return GetStateByTxtIndex(nodeGuidToTextsSelectedStates[nodeGuid], textIndex);
            }

            public static void SetSelectedState(string dialogueGuid, string nodeGuid, int textIndex, bool selected)
            {
                // Only selected entries are ever created; passing false removes an entry. Removals
                // cascade like SetCount: an empty node list is dropped, then an empty dialogue
                // map, then the guid if there are no counts either.
                if (!_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) {
                    if (!selected) return;
                    List<TextSelectedState> list = new List<TextSelectedState>{ new TextSelectedState(textIndex, true) };
                    _DialogueGuidToNodeGuidToTextsSelectedStates.Add(dialogueGuid, new Dictionary<string, List<TextSelectedState>> {{ nodeGuid, list }});
                    if (!StoredDialogueGuids.Contains(dialogueGuid)) StoredDialogueGuids.Add(dialogueGuid);
                    return;
                }
                var nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                if (!nodeGuidToTextsSelectedStates.ContainsKey(nodeGuid)) {
                    if (!selected) return;
                    List<TextSelectedState> list = new List<TextSelectedState> { new TextSelectedState(textIndex, true) };
                    nodeGuidToTextsSelectedStates.Add(nodeGuid, list);
                    return;
                }
                var li = nodeGuidToTextsSelectedStates[nodeGuid];
                // This is the entry's position in the list, looked up by txtIndex.
                int index = GetTextSelectedStateIndexByTxtIndex(li, textIndex);
                if (index == -1 && !selected) return;
                if (selected) {
                    if (index == -1) {
                        li.Add(new TextSelectedState(textIndex, true));
                    } else {
                        // The entry is replaced in place, so it keeps its position in the list,
                        // which GetLastSelectedState depends on.
                        li[index] = new TextSelectedState(textIndex, true);
                    }
                    return;
                }
                if (index == -1) return;
                li.RemoveAt(index);
                if (li.Count == 0) {
                    nodeGuidToTextsSelectedStates.Remove(nodeGuid);
                    if (nodeGuidToTextsSelectedStates.Count == 0) {
                        _DialogueGuidToNodeGuidToTextsSelectedStates.Remove(dialogueGuid);
                        if (!_DialogueGuidToNodeGuidToCountDict.ContainsKey(dialogueGuid)) StoredDialogueGuids.Remove(dialogueGuid);
                    }
                }
            }

            // Returns a random TextSelectedState index which stores a TextSelectedState that is "selected: FALSE" (can be repeated if all the last it's selected is FALSE), or a random new value, if any null
            // @set: sets the returned index to selected via saved params, if set to TRUE
            public static int GetSetSmartRandomTextIndex(string dialogueGuid, string nodeGuid, int totElements, bool set = false)
            {
                // With 0 or 1 texts the result is always 0, and nothing is recorded even when set
                // is true.
                if (totElements < 2) return 0;
 
                int index = OutspokenUtils.Random.Range(0, totElements);
                if (_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) {
                    var nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                    if (nodeGuidToTextsSelectedStates.ContainsKey(nodeGuid)) {
                        // A list as long as totElements counts as every text having been used. The
                        // last recorded txtIndex is read before the list is cleared, then the roll
                        // repeats until it differs. For example, with 3 texts used in the order 2,
                        // 0, 1, the last is 1, so the next pick is 0 or 2. Otherwise the roll
                        // repeats until it lands on a text that is not selected.
                        if (nodeGuidToTextsSelectedStates[nodeGuid].Count == totElements) {
                            // All are in the list: do a full reroll
                            int lastSelectedIndex = GetLastSelectedState(dialogueGuid, nodeGuid);
                            // This must come after GetLastSelectedState, because it removes the
                            // list that call reads.
                            ResetAllSelectedStatesForNode(dialogueGuid, nodeGuid);
                            for (; index == lastSelectedIndex; index = OutspokenUtils.Random.Range(0, totElements)) {
                                // Keep rerolling while random number matches last selected one
                            }
                        } else {
                            // Reroll until index is not stored in the list
                            while (GetStateByTxtIndex(nodeGuidToTextsSelectedStates[nodeGuid], index)) index = OutspokenUtils.Random.Range(0, totElements);
                        }
                    }
                }

                // Records the pick so later calls avoid it. After a full reset, it becomes the
                // only entry.
                if (set) SetSelectedState(dialogueGuid, nodeGuid, index, true);

                return index;
            }
            
            // Returns the list index of the TextSelectedState with the given txtIndex, or -1 if none
            static int GetTextSelectedStateIndexByTxtIndex(List<TextSelectedState> inList, int textIndex)
            {
                // Linear scan that returns the first entry whose txtIndex matches.
                for (int i = 0; i < inList.Count; ++i) {
                    if (inList[i].txtIndex == textIndex) return i;
                }
                return -1;
            }
            static bool GetStateByTxtIndex(List<TextSelectedState> inList, int textIndex)
            {
                int index = GetTextSelectedStateIndexByTxtIndex(inList, textIndex);
                // True only when an entry exists and its flag is set. Loaded data may hold entries
                // whose flag is false.
                return index != -1 && inList[index].selected;
            }

            // Gets last txtIndex. Returns -1 if none
            static int GetLastSelectedState(string dialogueGuid, string nodeGuid)
            {
                if (!_DialogueGuidToNodeGuidToTextsSelectedStates.ContainsKey(dialogueGuid)) return -1;
                var nodeGuidToTextsSelectedStates = _DialogueGuidToNodeGuidToTextsSelectedStates[dialogueGuid];
                if (!nodeGuidToTextsSelectedStates.ContainsKey(nodeGuid)) return -1;
                List<TextSelectedState> list = nodeGuidToTextsSelectedStates[nodeGuid];
                // SetSelectedState appends new indices at the end, so the last element is the most
                // recently added text.
                return list[list.Count - 1].txtIndex;
            }
        
            #endregion

            static List<TextSelectedState> Clone(List<TextSelectedState> li)
            {
                // A null list stays null, which marks a node that has only a count.
                if (li == null) return null;
                
                List<TextSelectedState> cl = new List<TextSelectedState>();
                // Elements are structs, so copying them gives a list that is independent of the
                // source.
                for (int i = 0; i < li.Count; ++i) cl.Add(li[i]);

                return cl;
            }
        }
        
        // #################################################################################
        // PUBLIC METHODS ----------------------------------------------------------------

        // Clears all data
        public static void Clear()
        {
            // Drops everything, including the vars objects and their guids.
            LocalVars.Clear();
            NodeLocalData.Clear();
        }

        // Converts all stored data to default state
        public static void ResetAllToDefault()
        {
            // Unlike Clear, this keeps the vars objects (emptied) but drops all node data.
            LocalVars.ResetAllToDefault();
            NodeLocalData.Clear();
        }

        // Converts a specific dialogue's stored data to default state
        public static void ResetToDefault(string dialogueGuid)
        {
            // Resets one dialogue in both stores.
            LocalVars.ResetToDefault(dialogueGuid);
            NodeLocalData.ClearDialogue(dialogueGuid);
        }
        
        // Saves all local data to the SceneSaveData class
        public static void SaveAllTo(List<SDDialogueLocalData> dataList)
        {
            // LocalVars guids come first, followed by node guids that are not already present.
            foreach (string guid in LocalVars.StoredDialogueGuids) _DialogueGuidsToSave.Add(guid);
            foreach (string guid in NodeLocalData.StoredDialogueGuids) {
                if (!_DialogueGuidsToSave.Contains(guid)) _DialogueGuidsToSave.Add(guid);
            }
            
            // Check if there's any data to save
            if (_DialogueGuidsToSave.Count == 0) return;

            foreach (string guid in _DialogueGuidsToSave) {
                // Each store fills only its own part of the record. A store with no data for this
                // guid leaves that field as the record was constructed.
                SDDialogueLocalData data = new SDDialogueLocalData(guid);
                LocalVars.SaveDialogueDataTo(guid, data);
                NodeLocalData.SaveDialogueDataTo(guid, data);
                // dataList is appended to and never cleared here.
                dataList.Add(data);
            }
            
            // Leaves the scratch list empty for the next call.
            _DialogueGuidsToSave.Clear();
        }

        // Loads all local data from the SceneSaveData class
        public static void LoadAllFrom(List<SDDialogueLocalData> dataList)
        {
            // Resets first so the node maps are empty before LoadDialogueDataFrom adds to them.
            // Vars objects are kept and reloaded in place.
            ResetAllToDefault();
            foreach (SDDialogueLocalData data in dataList) {
                // Records without a dialogue guid are skipped.
                if (data.dialogueGuid == null) continue;
                LocalVars.LoadDialogueDataFrom(data);
                NodeLocalData.LoadDialogueDataFrom(data);
            }
        }
    }
}
