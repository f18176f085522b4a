using System;
using System.Collections;
using System.Collections.Generic;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using static DG.Outspoken.Core.LocalDataStore;
using UnityEngine;

namespace DG.Outspoken {
    /// <summary>
    /// Holds all the contents of a specific collection,
    /// accessible by searching via OutspokenManager.FindCollection
    /// </summary>
    public class DialogueCollection
    {
        /// <summary>
        /// Dispatched only for Dialogues belonging to this collection
        /// </summary>
        public event Action<DialogueNodeStepType, Dialogue, DialogueNode> OnDialogueStep;
        void DispatchOnDialogueStep( DialogueNodeStepType stepType, Dialogue dialogue, DialogueNode node )
        {
            // Invoking an event with no subscribers throws NullReferenceException, so it is raised
            // only when someone listens.
            if (OnDialogueStep != null) OnDialogueStep(stepType, dialogue, node);
        }


        public readonly string guid;
        public readonly string name;
        public readonly CollectionType type;
        public readonly Color color;

        /// <summary>
        /// Filled only by CO_LoadAllDialogues. GetDialogueByGuid, GetDialogueByName and the node
        /// lookups search only this list, so they return null until loading has run.
        /// </summary>
        public readonly List<Dialogue> loadedDialogues = new List<Dialogue>();

        /// <summary>
        /// Index entries from the project, available without loading anything;
        /// GetDialogueGuidByName and the loader read them.
        /// </summary>
        readonly DialogueIndex[] _dialogueIndexes;
        /// <summary>
        /// Non-null while a load is running; LoadAllDialogues uses it to refuse overlapping loads.
        /// </summary>
        IEnumerator _coLoadAllDialogues;

        internal DialogueCollection(CollectionIndex collectionIndex)
        {
            guid = collectionIndex.guid;
            name = collectionIndex.name;
            type = collectionIndex.type;
            color = collectionIndex.color;
            _dialogueIndexes = collectionIndex.dialogues;

            // Subscribes to a static event, which holds a reference to this instance until Dispose
            // unsubscribes it.
            OutspokenNotifier.OnDialogueStep += DialogueStepCallback;
        }

        #region Public Methods

        /// <summary>
        /// Returns the collection with the given GUID (found in the currently loaded project) or NULL if none is found
        /// </summary>
        public static DialogueCollection ByGuid(string collectionGuid)
        {
            if (OutspokenManager.currProject == null) {
                Outlogger.IntLogWarning("DialogueCollection.ByGuid", "No project loaded");
                return null;
            }

            // Linear scan; returns the first match in project order.
            foreach (DialogueCollection collection in OutspokenManager.currProject.collections) {
                if (collection.guid == collectionGuid) return collection;
            }

            return null;
        }

        /// <summary>
        /// Returns the collection with the given NAME (found in the currently loaded project) or NULL if none is found
        /// </summary>
        public static DialogueCollection ByName(string collectionName)
        {
            if (OutspokenManager.currProject == null) {
                Outlogger.IntLogWarning("DialogueCollection.ByGuid", "No project loaded");
                return null;
            }

            foreach (DialogueCollection collection in OutspokenManager.currProject.collections) {
                // If several collections share a name, the first in project order is returned.
                if (collection.name == collectionName) return collection;
            }

            return null;
        }

        /// <summary>
        /// Returns the dialogue with the given GUID in this collection or NULL if it's not currently loaded
        /// </summary>
        public Dialogue GetDialogueByGuid(string byGuid)
        {
            for (int i = 0; i < loadedDialogues.Count; ++i) {
                if (loadedDialogues[i].guid == byGuid) return loadedDialogues[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the dialogue with the given name in this collection or NULL if none is found (it needs to be currently loaded. If it's not loaded, use GetDialogueGuidByName and then use DialogueCollection.GetDialogueByGuid instead)
        /// </summary>
        public Dialogue GetDialogueByName(string byName)
        {
            for (int i = 0; i < loadedDialogues.Count; ++i) {
                if (loadedDialogues[i].title == byName) return loadedDialogues[i];
            }
            return null;
        }
        /// <summary>
        /// Returns the dialogue guid with the given name in this collection
        /// UNAFFECTED by language (always searches guids in main language files)
        /// </summary>
        public string GetDialogueGuidByName(string byName)
        {
            // Searches the index, not loadedDialogues, so it works before LoadAllDialogues has
            // run.
            for (int i = 0; i < _dialogueIndexes.Length; ++i) {
                if (_dialogueIndexes[i].name == byName) return _dialogueIndexes[i].guid;
            }
            return null;
        }

        /// <summary>
        /// Returns the node with the given GUID in this collection or NULL
        /// </summary>
        /// <param name="byGuid">The GUID to find</param>
        /// <param name="traverseToFirstContentNode">If TRUE and the node with the given guid is not a content node (including accessory and framing nodes), the first encountered content node (going BACK in the list of nodes until the end of the Dialogue is reached) will be returned instead. If FALSE, simply returns the node even if it's not a content node (does not apply to framing nodes)</param>
        public DialogueNode GetNodeByGuid(string byGuid, bool traverseToFirstContentNode = false)
        {
            foreach (Dialogue dialogue in loadedDialogues) {
                foreach (DialogueNode n in dialogue.nodes) {
                    if (n.guid != byGuid) continue;
                    // The search stops at the first guid match; a non-content match is returned as
                    // is unless traversal was requested.
                    if (!traverseToFirstContentNode || n.isContentNode) return n;
                    return dialogue.GetFirstContentNode(n.guid);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the node with the given custom id in this collection or NULL
        /// </summary>
        /// <param name="traverseToFirstContentNode">If TRUE and the node with the given guid is not a content node (including accessory and framing nodes), the first encountered content node (going BACK in the list of nodes until the end of the Dialogue is reached) will be returned instead. If FALSE, simply returns the node even if it's not a content node (does not apply to framing nodes)</param>
        public DialogueNode GetNodeByCustomId(string byCustomId, bool traverseToFirstContentNode = false)
        {
            foreach (Dialogue dialogue in loadedDialogues) {
                foreach (DialogueNode n in dialogue.nodes) {
                    // The first match across loaded dialogues wins; a null byCustomId matches the
                    // first node whose customId is null.
                    if (n.customId != byCustomId) continue;
                    if (!traverseToFirstContentNode || n.isContentNode) return n;
                    return dialogue.GetFirstContentNode(n.guid);
                }
            }
            return null;
        }

        /// <summary>
        /// Loads all dialogues that belong to this collection in the background.
        /// NOTE: Only affects collections of type CollectionType.Standard
        /// </summary>
        /// <returns></returns>
        public YieldInstruction LoadAllDialogues()
        {
            // A second call while loading gets null rather than the running coroutine, so yielding
            // on it does not wait for that load.
            if (_coLoadAllDialogues != null) {
                Outlogger.IntLogWarning("DialogueCollection.LoadAllDialogues", "LoadAllDialogues coroutine is already running, ignoring additional calls");
                return null;
            }
            _coLoadAllDialogues = CO_LoadAllDialogues();
            // This class is not a MonoBehaviour, so the coroutine runs on the manager's component.
            return OutspokenManager.component.StartCoroutine(_coLoadAllDialogues);
        }
        
        #endregion
        
        #region Internal Methods
        
        internal void Dispose()
        {
            // Must be called when the collection is dropped, or the static notifier keeps
            // forwarding steps to it.
            OutspokenNotifier.OnDialogueStep -= DialogueStepCallback;
        }
        
        #endregion
        
        #region Class Methods

        IEnumerator CO_LoadAllDialogues()
        {
            // Cleared first so a repeated load replaces the list instead of appending duplicates.
            loadedDialogues.Clear();
            // All loads are started before any waiting; each Dialogue is added as soon as
            // LoadDialogue returns it, possibly before it has finished loading.
            foreach (var dIndex in _dialogueIndexes) {
                Dialogue d;
                FileManager.LoadDialogue(dIndex.guid, out d);
                loadedDialogues.Add(d);
            }
            foreach (DialogueIndex dIndex in _dialogueIndexes) {
                // Waits a frame at a time until the dialogue is loaded or is no longer listed as
                // being loaded, so a dialogue dropped from that list does not stall the loop.
                while (!FileManager.IsDialogueLoaded(dIndex.guid) && FileManager.DialoguesBeingLoaded.Contains(dIndex.guid)) {
                    yield return null;
                }
            }
            // Cleared so later LoadAllDialogues calls are accepted again.
            _coLoadAllDialogues = null;
        }

        #endregion

        #region Editor EVENTS

        void DialogueStepCallback(DialogueNodeStepType type, Dialogue dialogue, DialogueNode node)
        {
            // The notifier reports steps for every dialogue; only those of this collection are
            // forwarded.
            if (dialogue.collectionGuid != guid) return;
            DispatchOnDialogueStep(type, dialogue, node);
        }

        #endregion
    }
}
