using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using DG.Outspoken.Core.Logging;
using UnityEngine;

// Necessary to allow other modules (like Editor) to access internal methods
[assembly: InternalsVisibleTo("Assembly-CSharp-Editor")]

namespace DG.Outspoken.Core
{
    /// <summary>
    /// Holds global data.
    /// Resources -> OutspokenData.
    /// See static <see cref="OutspokenVars"/>
    /// </summary>
    public class OutspokenData : ScriptableObject
    {
        // =====================================================================================
        // ENUMS ---------------------------------------------------------------------------------

        public enum InvalidConditionBehaviour
        {
            BreakWithError,
            WarnAndEvaluateAsFalse,
        }

        public enum SaveFileMode
        {
            Minified = 0,
            PrettyPrint = 1,
        }

        public enum DialogueNextBehaviourWithNullNode
        {
            DoNothingAndReturnNull,
            RestartDialogueAndReturnFirstNode,
        }

        // =====================================================================================
        // CLASSES -------------------------------------------------------------------------------

        [Serializable]
        public class OutspokenOptions
        {
            // Main options
            public LogLevel logLevel;
            public InvalidConditionBehaviour invalidConditionBehaviour;
            public SaveFileMode saveFileMode;
            public DialogueNextBehaviourWithNullNode dialogueNextBehaviourWithNullNode;
            public bool isDebug;
            /// <summary>
            /// These foo flags act only through the derived properties below, each of which also
            /// requires isDebug.
            /// </summary>
            public bool fooSimulateLoadingTimes;
            public bool fooConsoleAllowed;
            public bool fooShowConsole;
            public bool forceUseUnityWebRequestInEditor;

            // Optional options (all serialized, but only used in Preview mode)
            public bool logFlowIfVerbose = true;
            public bool logWebRequestsIfVerbose = true;
            public bool stripHtmlTagsFromBuildLogs = true;
            public string charsToRemove = "";
            public float loadingTimePerDialogue = 1;
            public float consoleBGAlpha = 0.9f;

            // Derived options
            public bool simulateLoadingTimes { get { return isDebug && fooSimulateLoadingTimes; } }
            public bool consoleAllowed { get { return isDebug && fooConsoleAllowed; } }
            /// <summary>
            /// showConsole is true only when isDebug, fooConsoleAllowed and fooShowConsole are all
            /// true.
            /// </summary>
            public bool showConsole { get { return consoleAllowed && fooShowConsole; } }
        }

        // =====================================================================================
        // PUBLIC VARS ---------------------------------------------------------------------------

        public const string ResourceId = "-OutspokenData";
        /// <summary>
        /// Set by Init or EDITOR_InitForPreviewMode; null before that, and it stays null when the
        /// resource is missing.
        /// </summary>
        public static OutspokenData I;

        // Save
        public bool isReset = true;

        // References
        public OutspokenOptions options;

        // Dialogue vars
        [NonSerialized] public OutspokenVars vars;

        // Choices
        [NonSerialized] public ChoiceMode choiceMode;
        [NonSerialized] public int maxChoicesToReturn;

        // Random
        [NonSerialized] public RandomBehaviour randomBehaviour;

        // Notes
        [NonSerialized] public NoteNodeBehaviour noteNodeBehaviour;
        [NonSerialized] public NoteNodeEnterCondition noteNodeEnterCondition;
        
        // =====================================================================================
        // INTERNAL VARS -------------------------------------------------------------------------

        // References
        [NonSerialized]
        public List<Actor> actors = new List<Actor>();
        /// <summary>
        /// Filled from actors by RefreshOnProjectLoaded and emptied by Unload; the keys are actor
        /// guids.
        /// </summary>
        internal readonly Dictionary<string, Actor> actorByGuid = new Dictionary<string, Actor>();

        /// <summary>
        /// Set by the first Init call whatever its outcome, so later calls never retry loading.
        /// </summary>
        static bool _initialized;

        // =====================================================================================
        // STATIC VARS ---------------------------------------------------------------------------

        // TRUE while in editor preview mode
        internal static bool isEditorPreviewMode { get; private set; }

        // =====================================================================================
        // STATIC METHODS ------------------------------------------------------------------------

        public static bool Init()
        {
            // Repeat calls only report whether the first load succeeded.
            if (_initialized) return I != null;
            
            _initialized = true;
            I = Resources.Load<OutspokenData>(ResourceId);
            if (I == null) {
                Outlogger.IntLogError("OutspokenData.Init", "No \"" + ResourceId + "\" file present in the \"Outspoken/Resources\" directory");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Also drops the vars reference, so vars must be assigned again before
        /// RefreshOnProjectLoaded can run.
        /// </summary>
        internal void Unload()
        {
            actors.Clear();
            actorByGuid.Clear();
            vars = null;
            OutspokenVars.Unload();
        }

        internal void RefreshOnProjectLoaded()
        {
            foreach (Actor a in actors) {
                // Dictionary.Add throws on a duplicate key, so two actors sharing a guid, or a
                // second call without Unload in between, raises an exception; vars must be
                // non-null for the next line.
                actorByGuid.Add(a.guid, a);
            }
            vars.Init();
        }

        // NEEDED TO AVOID TO UNINTENTIONALLY LOAD OUTSPOKEN IN THE EDITOR
        internal bool HasActors()
        {
            // A null or empty actor list both count as having no actors.
            return actors != null && actors.Count > 0;
        }

        // EDITOR ONLY
        internal static void EDITOR_InitForPreviewMode(OutspokenData data, OutspokenVars globalVars)
        {
            isEditorPreviewMode = true;
            I = data;
            I.vars = globalVars;
            I.vars.Init();
            LocalDataStore.Clear();
        }

        internal static void EDITOR_ExitPreviewMode()
        {
            isEditorPreviewMode = false;
            LocalDataStore.Clear();
        }
    }
}
