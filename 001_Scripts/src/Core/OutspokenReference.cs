using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Serialization;

namespace DG.Outspoken.Core
{
    /// <summary>
    /// Base class for dialogue and node references
    /// </summary>
    [Serializable]
    public abstract class OutspokenReference
    {
        /// <summary>
        /// Loads the project this reference belongs to.
        /// Convenience method for <see cref="FileManager.LoadProject"/> + <see cref="projectPath"/>
        /// </summary>
        public YieldInstruction LoadProject(SystemLanguage? language = null)
        { return FileManager.LoadProject(projectPath, false, language.ToString()); }

        /// <summary>
        /// Loads the project this reference belongs to.
        /// Convenience method for <see cref="FileManager.LoadProject"/> + <see cref="projectPath"/>
        /// </summary>
        /// <param name="andLoadAllDialogues">Set to TRUE to load all dialogues too</param>
        public YieldInstruction LoadProject(bool andLoadAllDialogues, SystemLanguage? language = null)
        { return FileManager.LoadProject(projectPath, andLoadAllDialogues, language.ToString()); }

        /// <summary>
        /// Returns TRUE if the project this references belongs to is loaded
        /// </summary>
        public bool IsProjectLoaded()
        { return FileManager.IsProjectLoaded(projectPath); }

        // __________________________________________________
        // INSPECTOR -----------------------------------------

        public ReferenceMode mode;
        /// <summary>
        /// Unity loads data saved under the field name "dialogueGuid" into this field. Removing the
        /// attribute loses those stored values.
        /// </summary>
        [FormerlySerializedAs("dialogueGuid")] public string guid;
        /// <summary>
        /// Same as guid: data saved as "dialogueName" is loaded here. Keep it while any asset may
        /// still hold that name.
        /// </summary>
        [FormerlySerializedAs("dialogueName")] public string name;

        // __________________________________________________
        // PROGRAM -------------------------------------------

        public string projectPath;
        public string editorProjectPathGuid;
    }
}
