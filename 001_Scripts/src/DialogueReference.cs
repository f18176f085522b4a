using System;
using DG.DeExtensions;
using DG.Outspoken.Core;
using JetBrains.Annotations;
using UnityEngine;

namespace DG.Outspoken
{
    [Serializable]
    public class DialogueReference : OutspokenReference
    {
        public string nodeGuid;
        /// <summary>
        /// Checks only the stored guid, so a ByName reference reads false until its guid has been
        /// resolved.
        /// </summary>
        public bool isLoaded => FileManager.IsDialogueLoaded(guid);

        /// <summary>Loads the <see cref="Dialogue"/> targeted by this reference and passes possible loading options</summary>
        public YieldInstruction LoadDialogue(out Dialogue result, LoadDialogueOptions options = LoadDialogueOptions.None)
        {
            switch (mode) {
            case ReferenceMode.Direct:
            // Any unrecognized mode falls back to loading by guid.
            default:
                return FileManager.LoadDialogue(guid, out result, options, nodeGuid);
            case ReferenceMode.ByName:
                // In ByName mode the guid is re-resolved from the name on every load and stored,
                // so later Start, GetLoadedDialogue and GetNode calls can use it directly.
                guid = FileManager.DialogueNameToDialogueGuid(name);
                return FileManager.LoadDialogueByName(name, out result, options, nodeGuid);
            }
        }

        /// <summary>Loads the <see cref="Dialogue"/> targeted by this reference and passes possible loading options</summary>
        public YieldInstruction LoadDialogue(LoadDialogueOptions options = LoadDialogueOptions.None)
        {
            return LoadDialogue(out _, options);
        }

        /// <summary>Starts the dialogue from the defined start node (or the dialogue's original start node)</summary>
        [CanBeNull]
        public DialogueNode Start(string fromNodeGuid = null)
        {
            // Resolves the guid from the name only once, and only in ByName mode. In Direct mode
            // an empty guid stays empty and the method returns null.
            if (guid.IsNullOrEmpty() && mode == ReferenceMode.ByName) {
                guid = FileManager.DialogueNameToDialogueGuid(name);
            }
            if (guid.IsNullOrEmpty()) return null;
            
            Dialogue dialogue = FileManager.GetLoadedDialogueByGuid(guid);
            return dialogue != null
                ? dialogue.Start(fromNodeGuid)
                : null;
        }

        /// <summary>Returns the loaded <see cref="Dialogue"/> targeted by this reference (null
        /// if such a dialogue is not loaded)</summary>
        [CanBeNull]
        public Dialogue GetLoadedDialogue()
        {
            if (guid.IsNullOrEmpty() && mode == ReferenceMode.ByName) {
                guid = FileManager.DialogueNameToDialogueGuid(name);
            }
            return FileManager.GetLoadedDialogueByGuid(guid);
        }

        /// <summary>Returns the <see cref="DialogueNode"/> targeted in the loaded <see cref="Dialogue"/> by this reference
        /// (null if the dialogue is not loaded or the node doesn't exist)</summary>
        [CanBeNull]
        public DialogueNode GetNode()
        {
            if (guid.IsNullOrEmpty() && mode == ReferenceMode.ByName) {
                guid = FileManager.DialogueNameToDialogueGuid(name);
            }
            if (guid.IsNullOrEmpty()) return null;
            
            Dialogue dialogue = GetLoadedDialogue();
            if (dialogue == null) return null;
            
            // When no node guid is set but a name is, the node guid is looked up from that name in
            // the loaded dialogue and cached. Without a name, the dialogue's first content node is
            // used.
            if (nodeGuid.IsNullOrEmpty() && !name.IsNullOrEmpty()) nodeGuid = FileManager.DialogueNameToNodeGuid(dialogue, name);
            return nodeGuid.IsNullOrEmpty()
                ? dialogue.GetFirstContentNode()
                : dialogue.GetNodeByGuid(nodeGuid);
        }

        /// <summary>Returns the text of the
        /// <see cref="DialogueNode"/> targeted in the loaded <see cref="Dialogue"/> by this reference
        /// (null if the dialogue is not loaded or the node doesn't exist)</summary>
        /// <param name="parseMode">How to parse the text</param>
        /// <param name="increaseCount">Passed on to the node when getting its text</param>
        [CanBeNull]
        public string GetNodeText(StringParserMode parseMode = StringParserMode.IgnoreAssignments, bool increaseCount = false)
        {
            DialogueNode node = GetNode();
            return node != null ? node.GetText(parseMode, increaseCount) : null;
        }
    }
}
