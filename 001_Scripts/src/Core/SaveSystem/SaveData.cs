/*
 * Serializable snapshot of state for saving: the current dialogue and node guids, all global
 * variables and, optionally, the local data of every dialogue. Everything is captured in the
 * constructors, so a SaveData reflects the values at the moment it is built. Building one needs
 * OutspokenData.I and its vars to be set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 168

namespace DG.Outspoken.Core.SaveSystem
{
    /// <summary>
    /// Contains general save data.
    /// </summary>
    [Serializable]
    class SaveData
    {
        // =====================================================================================
        // MAIN METHODS --------------------------------------------------------------------------

        public SaveData(string dialogueGuid, string nodeGuid, bool saveDialoguesLocalData)
        {
            this.dialogueGuid = dialogueGuid;
            this.nodeGuid = nodeGuid;
            // Creating SDGlobalVars copies the global variables at once through
            // OutspokenData.I.vars.SaveInto.
            globalVars = new SDGlobalVars();
            // When saveDialoguesLocalData is false, dialoguesLocalData stays null rather than
            // empty.
            if (saveDialoguesLocalData) {
                dialoguesLocalData = new List<SDDialogueLocalData>();
                LocalDataStore.SaveAllTo(dialoguesLocalData);
            }
        }

        // =====================================================================================
        // PUBLIC VARS ----------------------------------------------------------------------

        public string dialogueGuid;
        public string nodeGuid;

        public SDGlobalVars globalVars;
        public List<SDDialogueLocalData> dialoguesLocalData;
    }

    [Serializable]
    class SDGlobalVars
    {
        // =====================================================================================
        // MAIN METHODS ----------------------------------------------------------------------

        public SDGlobalVars()
        { OutspokenData.I.vars.SaveInto(this); }

        // =====================================================================================
        // PUBLIC VARS ----------------------------------------------------------------------

        public List<string> ids = new List<string>();
        /// <summary>
        /// Field initializers run before the constructor body, so SaveInto receives these lists
        /// already created and empty.
        /// </summary>
        public List<DialogueVarType> types = new List<DialogueVarType>();
        public List<int> indexInTypeList = new List<int>();
        public List<bool> boolVals = new List<bool>();
        public List<string> stringVals = new List<string>();
        public List<int> intVals = new List<int>();
        public List<float> floatVals = new List<float>();
    }

    [Serializable]
    class SDDialogueLocalData
    {
        // =====================================================================================
        // MAIN METHODS ----------------------------------------------------------------------

        public SDDialogueLocalData(string dialogueGuid)
        { this.dialogueGuid = dialogueGuid; }

        // =====================================================================================
        // PUBLIC VARS ----------------------------------------------------------------------

        public string dialogueGuid;
        /// <summary>
        /// The constructor sets only dialogueGuid; vars and nodesData stay null until they are
        /// assigned.
        /// </summary>
        public SDLocalVars vars;
        public SDDialogueNodesLocalData nodesData;
    }
}
