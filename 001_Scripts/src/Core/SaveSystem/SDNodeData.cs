/*
 * Serializable per-node record whose two constructors each set one field: one sets a count, the
 * other a text-selection list, leaving the other field at zero or null.
 */
using System;
using System.Collections.Generic;

namespace DG.Outspoken.Core.SaveSystem
{
    /// <summary>
    /// Used to save DialogueNodeLocalData's NodeData
    /// </summary>
    [Serializable]
    internal class SDNodeData
    {
        public int count;
        public List<LocalDataStore.TextSelectedState> textsSelectedStates;

        public SDNodeData(int count)
        {
            this.count = count;
        }

        public SDNodeData(List<LocalDataStore.TextSelectedState> textsSelectedStates)
        {
            this.textsSelectedStates = textsSelectedStates;
        }
    }
}
