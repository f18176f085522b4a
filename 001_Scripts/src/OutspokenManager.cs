using System.Collections.Generic;
using DG.Outspoken.Core;
using DG.Outspoken.Core.DeStringParser;
using DG.Outspoken.Core.Logging;
using UnityEngine;
using Object = UnityEngine.Object;

// ================================================================================================
// :: MAIN CLASS
// ================================================================================================

namespace DG.Outspoken
{
    /// <summary>
    /// Created by its own static constructor, not placed in a scene. C# runs that constructor
    /// before the first access to any static member, so touching any static member starts
    /// Outspoken.
    /// </summary>
    public class OutspokenManager : MonoBehaviour
    {
        #region Constants

        /// <summary>Oustpoken version used by the Editor project you are building.<para/>
        /// Overrides/defaults_to [*]</summary>
        public const string Version = "1.2.660"; // [*]

        #endregion

        #region Statics

        /// <summary>
        /// Stays null in editor preview mode and when data failed to load.
        /// </summary>
        internal static OutspokenManager component { get; private set; }

        #endregion

        #region public region

        // =================== 
        // PUBLIC
        // =================== 

        /// <summary> To be used internally only </summary>
        public int refresh;

        /// <summary> The currently loaded project </summary>
        public static DialogueProject currProject { get { return FileManager.currProject; } }
        /// <summary> The currently loaded language </summary>
        public static string currLanguage { get { return FileManager.currProjectLanguage; } }
        /// <summary> Access to all Global Variables created in the DialogueProject </summary>
        public static OutspokenVars currVars { get { return OutspokenData.I.vars; } }
        /// <summary> <inheritdoc cref="OutspokenData.maxChoicesToReturn"/><para/>
        /// Will return 0 if data couldn't be loaded</summary>
        public static int maxChoicesReturned { get { return OutspokenData.I == null ? 0 : OutspokenData.I.maxChoicesToReturn; } }
        
        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Init

        static OutspokenManager()
        {
            // Preview mode only needs the parser, so no GameObject is created.
            if (OutspokenData.isEditorPreviewMode) {
            // We are in editor preview mode, so there's no need for an Outspoken manager
                SPParser.Init();
                return;
            }

            // On failure nothing further runs, including SPParser.Init, so the manager stays
            // unusable.
            if (!OutspokenData.Init()) {
            // Data couldn't be loaded: exit
                Outlogger.IntLogError("OutspokenManager", "Exit with startup error. Beware, nothing will work", false);
                return;
            }

            component = new GameObject("[Outspoken]").AddComponent<OutspokenManager>();
            // Places the manager first among the scene's root objects.
            component.transform.SetAsFirstSibling();
            component.refresh = 0;
            // Passing the component makes Unity keep its whole GameObject across scene loads.
            Object.DontDestroyOnLoad(component);

            SPParser.Init();
            // Logger settings are read from the options once, at startup.
            Outlogger.logLevel = OutspokenData.I.options.logLevel;
            Outlogger.logFlowIfVerbose = OutspokenData.I.options.logFlowIfVerbose;
            Outlogger.logWebRequestsIfVerbose = OutspokenData.I.options.logWebRequestsIfVerbose;
            Outlogger.stripHtmlTags = OutspokenData.I.options.stripHtmlTagsFromBuildLogs;
            // The console opens only when the option is enabled.
            if (OutspokenData.I.options.showConsole) OutspokenConsole.OutConsole.Open();
        }

        /// <summary>
        /// Initializes and references the <see cref="OutspokenManager"/>if you are accessing it for the first time
        /// without directly referencing something else (like <see cref="currVars"/>)
        /// </summary>
        public static void Init() {}

        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Manager

        /// <summary>
        /// Resets the current flow (deletes the current node step history). Only needed when flow is broken.
        /// </summary>
        public static void ResetFlow()
        {
            Flow.Reset();
        }

        /// <summary>
        /// Controls how many Texts (the ones that are handled by Outspoken itself rather than Tween) can exist at once.<para/>
        /// Only to be used at startup: it should rarely be needed since other Texts would be handled by your GUI's Text pooling.
        /// </summary>
        public static void SetPooling(int poolLimit = 20)
        {
            FileManager.poolLimit = poolLimit;
        }

        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Loading

        /// <summary>
        /// Loads the given project
        /// </summary>
        /// <param name="adbProjectPath">Adb project path, minus the initial "*/ink"<para/>
        /// <example>Eg: “*/ink/MyProject” → pass “MyProject”<para/>
        /// Or, if you have subdirectories: “*/ink/StoryDialogues/Chapter1/MyProject” → pass “StoryDialogues/Chapter1/MyProject”
        /// </example></param>
        /// <param name="lang">Starting language (pass null to use the first language defined in your DialogueProject)</param>
        public static YieldInstruction LoadProject(string adbProjectPath, SystemLanguage? lang = null)
        {
            // The nullable enum is passed by name, so SystemLanguage.English becomes "English".
            // Null picks the first language of the DialogueProject.
            return FileManager.LoadProject(adbProjectPath, andLoadAllDialogues:false, lang.HasValue ? lang.ToString() : null);
        }
        /// <summary>
        /// Loads the given project and optionally loads and locks all its dialogues, too
        /// </summary>
        /// <param name="adbProjectPath">Adb project path, minus the initial "*/ink"<para/>
        /// <example>Eg: “*/ink/MyProject” → pass “MyProject”<para/>
        /// Or, if you have subdirectories: “*/ink/StoryDialogues/Chapter1/MyProject” → pass “StoryDialogues/Chapter1/MyProject”
        /// </example></param>
        /// <param name="andLoadAllDialogues">If TRUE, all dialogues contained in this project will also be loaded (this could be especially convenient if you have a small number of dialogues)<para/>
        /// When using this option, each dialogues is also automatically locked to avoid them getting unloaded, so
        /// make sure to also unlock the ones you don't need anymore or to manually unload them at some point:
        /// <see cref="UnloadDialogue(string)"/>, <see cref="UnloadProject"/></param>
        /// <param name="lang">Starting language (pass null to use the first language defined in your DialogueProject)</param>
        public static YieldInstruction LoadProject(string adbProjectPath, bool andLoadAllDialogues, SystemLanguage? lang = null)
        {
            return FileManager.LoadProject(adbProjectPath, andLoadAllDialogues, lang.HasValue ? lang.ToString() : null);
        }

        /// <summary>
        /// Loads a given dialogue by searching for its guid.
        /// </summary>
        /// <param name="dialogueGuid">Guid of the dialogue to search</param>
        /// <param name="result">The loaded Dialogue instance</param>
        /// <param name="options">Load options (see <see cref="LoadDialogueOptions"/>)</param>
        /// <param name="fromNodeGuid">If you used <see cref="DialogueReference.LoadOptions.BlockInitOnly"/> when creating a <see cref="DialogueReference"/>
        /// you can use this to set the <see cref="DialogueNode"/> from which you want to start.<para/>
        /// Will do nothing when calling <see cref="LoadDialogueByName"/></param>
        public static YieldInstruction LoadDialogue(string dialogueGuid, out Dialogue result, LoadDialogueOptions options = LoadDialogueOptions.None, string fromNodeGuid = null)
        {
            return FileManager.LoadDialogue(dialogueGuid, out result, options, fromNodeGuid, false, null);
        }
        /// <summary>
        /// Loads a given dialogue by searching for its name across all project collections. Beware: names are not checked for uniqueness, so
        /// if two dialogues have the same name, the first one found will be loaded.
        /// </summary>
        /// <param name="dialogueName">Name of the dialogue to search</param>
        /// <param name="result">The loaded Dialogue instance</param>
        /// <param name="options">Load options (see <see cref="LoadDialogueOptions"/>)</param>
        /// <param name="fromNodeGuid">If you used <see cref="DialogueReference.LoadOptions.BlockInitOnly"/> when creating a <see cref="DialogueReference"/>
        /// you can use this to set the <see cref="DialogueNode"/> from which you want to start.<para/>
        /// Will do nothing when calling <see cref="LoadDialogueByName"/>
        /// </param>
        public static YieldInstruction LoadDialogueByName(string dialogueName, out Dialogue result, LoadDialogueOptions options = LoadDialogueOptions.None, string fromNodeGuid = null)
        {
            return FileManager.LoadDialogueByName(dialogueName, out result, options, fromNodeGuid, false);
        }

        /// <summary>
        /// Loads the given dialogues
        /// </summary>
        /// <param name="lockAll">If TRUE, dialogues will also be locked (normally referenced dialogues are loaded but not locked by default)</param>
        public static YieldInstruction LoadDialogues(IList<DialogueReference> dialogueReferences, bool lockAll = false)
        {
            return FileManager.LoadDialogueReferences(dialogueReferences, lockAll);
        }
        /// <summary>
        /// Loads the given dialogues
        /// </summary>
        /// <param name="dialoguesGuids">The guids of the dialogues that must be loaded</param>
        /// <param name="lockAll">If TRUE, dialogues will also be locked (normally referenced dialogues are loaded but not locked by default)</param>
        public static YieldInstruction LoadDialogues(IList<string> dialoguesGuids, bool lockAll = false)
        {
            return FileManager.LoadDialogues(dialoguesGuids, lockAll);
        }

        /// <summary>
        /// Switches the project's language to the given one
        /// </summary>
        public static YieldInstruction SwitchLanguage(SystemLanguage lang)
        {
            // Passes the enum name, as LoadProject does.
            return FileManager.SwitchLanguage(lang.ToString());
        }

        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Unloading

        /// <summary>Unloads the currently loaded project and clears all loaded dialogues and locale data</summary>
        public static void UnloadProject()
        {
            FileManager.UnloadProject();
        }
        /// <summary>Unloads a dialogue whose guid is given (if it's currently loaded)</summary>
        public static void UnloadDialogue(string dialogueGuid)
        {
            FileManager.UnloadDialogue(dialogueGuid);
        }

        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Checks

        /// <param name="adbProjectPath">Project path, minus the initial "*/ink"<para/>
        /// <example>Eg: “*/ink/MyProject” → pass “MyProject”<para/>
        /// Or, if you have subdirectories: “*/ink/StoryDialogues/Chapter1/MyProject” → pass “StoryDialogues/Chapter1/MyProject”</example></param>
        /// <returns>TRUE if the requested project is currently loaded</returns>
        public static bool IsProjectLoaded(string adbProjectPath)
        {
            return FileManager.IsProjectLoaded(adbProjectPath);
        }
        /// <returns>TRUE if any project is currently loaded</returns>
        public static bool IsAnyProjectLoaded()
        {
            return FileManager.IsAnyProjectLoaded();
        }

        /// <returns>The loaded dialogue with the given guid, or NULL if that dialogue hasn't been loaded</returns>
        public static Dialogue GetLoadedDialogueByGuid(string dialogueGuid)
        {
            // Returns null for dialogues that are not currently loaded.
            return FileManager.GetLoadedDialogueByGuid(dialogueGuid);
        }

        /// <param name="fromDialogue">The dialogue instance used to look for the next one by order in the ProjectIndex</param>
        /// <param name="withinSameCollection">If TRUE, only will return dialogues in the same ProjectIndex collection (otherwise goes across different collections)</param>
        /// <returns>The guid for the dialogue that comes after the given one, or null if there are no more dialogues in the project index</returns>
        public static string GetNextDialogueGuid(Dialogue fromDialogue, bool withinSameCollection = false)
        {
            // Returns null when no project index is loaded, instead of throwing.
            return FileManager.currProjectIndex == null ? null : FileManager.currProjectIndex.GetNextDialogueGuid(fromDialogue, withinSameCollection);
        }

        /// <param name="fromDialogue">The dialogue instance used to look for the previous one by order in the ProjectIndex</param>
        /// <param name="withinSameCollection">If TRUE, only will return dialogues in the same ProjectIndex collection (otherwise goes across different collections)</param>
        /// <returns>The guid for the dialogue that comes before the given one, or null if the given one is the first one or if there are no dialogues in the project index</returns>
        public static string GetPrevDialogueGuid(Dialogue fromDialogue, bool withinSameCollection = false)
        {
            return FileManager.currProjectIndex == null ? null : FileManager.currProjectIndex.GetPrevDialogueGuid(fromDialogue, withinSameCollection);
        }

        // ▄▄▄▄▄▄▄▄▄▄▄▄▄ Data

        /// <param name="byGuid">Guid of the node to find</param>
        /// <param name="traverseToFirstContentNode">If TRUE, and if the found node is not a content node,
        /// automatically returns the first connected child content node. Useful when looking for button actions that
        /// reference a route node and you need to get the real content node</param>
        /// <returns>The DialogueNode with the given guid, among all loaded dialogues</returns>
        public static DialogueNode GetNodeByGuid(string byGuid, bool traverseToFirstContentNode = false)
        {
            foreach (Dialogue otherDiag in FileManager.LoadedDialogues) {
                foreach (DialogueNode node in otherDiag.nodes) {
                    // Returns on the first match, and a non-content match is not looked for again
                    // in later dialogues.
                    if (node.guid != byGuid) continue;
                    return traverseToFirstContentNode && !node.isContentNode
                        ? otherDiag.GetFirstContentNode(node.guid)
                        : node;
                }
            }
            return null;
        }
        /// <param name="byCustomId">Custom id of the node to find</param>
        /// <param name="traverseToFirstContentNode">If TRUE, and if the found node is not a content node,
        /// automatically returns the first connected child content node. Useful when looking for button actions that
        /// reference a route node and you need to get the real content node</param>
        /// <returns>The first DialogueNode with the given custom id, among all loaded dialogues</returns>
        public static DialogueNode GetNodeByCustomId(string byCustomId, bool traverseToFirstContentNode = false)
        {
            foreach (Dialogue otherDiag in FileManager.LoadedDialogues) {
                foreach (DialogueNode node in otherDiag.nodes) {
                    if (node.customId != byCustomId) continue;
                    return traverseToFirstContentNode && !node.isContentNode
                        ? otherDiag.GetFirstContentNode(node.guid)
                        : node;
                }
            }
            return null;
        }

        /// <returns>A list of the names of all dialogues contained in the currently loaded project, or NULL if there isn't any loaded project</returns>
        public static List<string> GetProjectDialogueNames()
        {
            // Null means no project is loaded. A loaded project with no dialogues gives an empty
            // list.
            if (FileManager.currProjectIndex == null) return null;

            List<string> result = new List<string>();
            foreach (CollectionIndex collection in FileManager.currProjectIndex.collections) {
                // Duplicate names are kept, in collection order.
                foreach (DialogueIndex d in collection.dialogues) result.Add(d.name);
            }
            return result;
        }

        #endregion
    }
}
