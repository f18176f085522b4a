/*
 * Serializable container that keeps node guid strings alongside SDNodeData entries. HasCounts and
 * HasTextsSelectedState scan nodeData for any non-zero count or any non-null text-selection list,
 * and both return false when nodeData is empty.
 */
using System;
using System.Collections.Generic;

namespace DG.Outspoken.Core.SaveSystem
{
    /// <summary>
    /// Used to save and load DialogueNodeLocalData
    /// </summary>
    [Serializable]
    internal class SDDialogueNodesLocalData
    {
        public List<string> nodesGuids = new List<string>();
        public List<SDNodeData> nodeData = new List<SDNodeData>();

        public bool HasCounts()
        {
            foreach (SDNodeData data in nodeData) {
                if (data.count != 0) return true;
            }
            return false;
        }

        public bool HasTextsSelectedState()
        {
            foreach (SDNodeData data in nodeData) {
                if (data.textsSelectedStates != null) return true;
            }
            return false;
        }
    }
}
