using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.DeExtensions;
using DG.Outspoken.Core.Logging;
using UnityEngine;

namespace DG.Outspoken.Core
{
/// <summary>
/// Static loader for one current project at a time: its index, vars, actors and dialogues, with
/// optional pooling of loaded dialogues.
/// </summary>
public class FileManager
{
    #region Const/Readonly/Static

    internal static string currProjectName = null;
    internal static string currProjectLanguage = null;
    internal static LocalizationFormat currProjectLocalizationFormat;
    internal static ProjectIndex currProjectIndex = null;
    internal static DialogueProject currProject = null;
    internal static ProjectReferences projectRefs = null;

    /// <summary>
    /// A value of 0 or below disables pooling.
    /// </summary>
    internal static int poolLimit = -1; // If above 0, when loading a Dialogue with LoadedDialogue, unloaded non-locked and non-flow dialogues over the limit

    private static string _currProjectSAPath = null; // Relative path to StreamingAssets folder
    private static string _currProjectLangSAPath = null; // Relative path to StreamingAssets folder
    private static bool _currProjectHasLoaded = false; // Set only after loading everything precedent (useful for static members so other scripts can determine right away if other members are realiable)

    internal static readonly List<Dialogue> LoadedDialogues = new List<Dialogue>();
    internal static readonly List<string> DialoguesBeingLoaded = new List<string>();

    private static IEnumerator _coLoadProject;

    #region Encodings

    // https://stackoverflow.com/questions/2628962/is-utf-8-text-encoding-what-i-think-it-is-in-c-sharp

    static readonly Encoding _POEncoding;
    static readonly Encoding _CSVEncoding; // UTF-16 LE with BOM
    public static readonly Encoding DefaultEncoding = Encoding.UTF8;

    static FileManager()
    {
        _POEncoding = DefaultEncoding;
        _CSVEncoding = Encoding.Unicode; // UTF-16 LE with BOM
    }

    public static Encoding GetLocaleEncoding(LocalizationFormat format)
    {
        // CSV locales are read as UTF-16 and every other format as UTF-8.
        return format == LocalizationFormat.CSV ? _CSVEncoding : _POEncoding;
    }

    #endregion

    #endregion

    #region Static Public

    /// <summary>
    /// Loads a project index and all its referenced files (actors, vars, etc)
    /// <param name="adbProjectDir">The path to a project directory (like in the Project panel or inside Resources)</param>
    /// <para>returns null if the project with the same base url is already loaded.</para>
    /// </summary>
    internal static YieldInstruction LoadProject(string adbProjectDir, bool andLoadAllDialogues = false, string lang = null)
    {
        string saPath = ADBProjectDirToSAPath(adbProjectDir);
        
        // A project at the same path that is still loading does not match here, so it is unloaded
        // and loaded again.
        if (saPath == _currProjectSAPath && _currProjectHasLoaded) return null; // Already loaded

        // This must run before the name and path are set, because it clears them.
        UnloadProject();
        // This is the last path segment, so "a/b/Proj" gives "Proj".
        currProjectName = adbProjectDir.Substring(adbProjectDir.LastIndexOf("/") + 1);
        _currProjectSAPath = saPath;

        _coLoadProject = CO_LoadProject(adbProjectDir, andLoadAllDialogues, lang);
        return OutspokenManager.component.StartCoroutine(_coLoadProject);
    }

    
    internal static YieldInstruction LoadDialogue(string dialogueGuid, out Dialogue result,
        LoadDialogueOptions options = LoadDialogueOptions.None, string fromNodeGuid = null, 
        bool preventPooling = false, List<Dialogue> tmpLoadList = null)
    {
        result = null;

        // A temporary load list skips this lookup and pooling. The result then goes into that list
        // instead of LoadedDialogues, and no load notification is sent.
        if (tmpLoadList == null) {
            // Check if already loaded
            foreach (Dialogue d in LoadedDialogues) {
                if (d.guid != dialogueGuid) continue;

                // For an already loaded dialogue the options run at once, and null is returned
                // with result set.
                Outlogger.IntLogVerbose("FileManager.LoadDialogue", $"Dialogue already loaded for the given GUID ({dialogueGuid} - {d.title})");
                result = d;
                switch (options) {
                    case LoadDialogueOptions.ResetLocalDataAndStart:
                        d.ResetLocalData();
                        d.Start(fromNodeGuid);
                        break;
                    case LoadDialogueOptions.AndStart:
                        d.Start(fromNodeGuid);
                        break;
                    case LoadDialogueOptions.RunAsSetup:
                        d.RunAsSetup();
                        break;
                }
                // Return a static instruction if Dialogue was already loaded
                return null;
            }
        }

        if (currProjectIndex == null) {
            Outlogger.IntLogError("FileManager.LoadDialogue", "No project is loaded");
            return null;
        }
        string relativePath = currProjectIndex.GetRelativeFilepathByGuid(dialogueGuid);
        if (relativePath == null) {
            Outlogger.IntLogError("FileManager.LoadDialogue", $"No dialogue exists with the given GUID ({dialogueGuid})");
            return null;
        }

        // A repeated request for a dialogue that is still loading returns null with a null result.
        // The batch loaders wait on DialoguesBeingLoaded instead.
        if (DialoguesBeingLoaded.Contains(dialogueGuid)) {
            Outlogger.IntLogVerbose("FileManager.LoadDialogue", $"Dialogue is already being loaded for the given GUID ({dialogueGuid})");
            return null;
        }

        // Pooling runs before this dialogue is registered, so it can never evict itself.
        if (tmpLoadList == null && !preventPooling && poolLimit > 0) Pool();

        // This empty Dialogue is filled by the coroutine, so callers must wait for the returned
        // instruction before reading it.
        result = new Dialogue(null);
        // The guid is added before StartCoroutine because the coroutine can run to completion
        // inside that call, and it removes the guid when done.
        DialoguesBeingLoaded.Add(dialogueGuid);
        string path = _currProjectSAPath + relativePath;
        return OutspokenManager.component.StartCoroutine(CO_LoadDialogue(dialogueGuid, path, result, options, fromNodeGuid, tmpLoadList));
    }

    internal static YieldInstruction LoadDialogueByName(string dialogueName, out Dialogue result,
        LoadDialogueOptions options = LoadDialogueOptions.None, string fromNodeGuid = null, bool preventPooling = false)
    {
        string dialogueGuid = DialogueNameToDialogueGuid(dialogueName);
        // An unknown name returns null without logging.
        if (dialogueGuid == null) {
            result = null;
            return null;
        }

        return LoadDialogue(dialogueGuid, out result, options, fromNodeGuid, preventPooling);
    }

    internal static YieldInstruction LoadDialogueReferences(IList<DialogueReference> dialogueReferences, bool lockAll)
    {
        return OutspokenManager.component.StartCoroutine(CO_LoadDialogueReferences(dialogueReferences, lockAll));
    }

    internal static YieldInstruction LoadDialogues(IList<string> dialoguesGuids, bool lockAll)
    {
        return OutspokenManager.component.StartCoroutine(CO_LoadDialogues(dialoguesGuids, lockAll));
    }

    /// <summary>
    /// Sets the language to use and starts a Coroutine which replaces the strings of all currently loaded Dialogues (if any).
    /// Text switching is a lot faster than reloading all Dialogues, so if you plan to only reload 1 Dialogue it's better to use LoadDialogue when needed.
    /// </summary>
    internal static YieldInstruction SwitchLanguage(string lang)
    {
        if (currProject == null) {
            Outlogger.IntLogWarning("SwitchLanguage", "No dialogue project is loaded");
            return null;
        }

        if (lang == currProjectLanguage) {
            Outlogger.IntLogWarning("SwitchLanguage", "Language is already set to " + lang);
            return null;
        }

        if (DialoguesBeingLoaded.Count > 0) {
            Outlogger.IntLogWarning("SwitchLanguage", "Can't switch language while dialogues are being loaded");
            return null;
        }

        return OutspokenManager.component.StartCoroutine(CO_SwitchLanguage(lang));
    }
        
    /// <summary>
    /// Manually unloads a project (also doing cleanup on the referenced files)
    /// </summary>
    internal static void UnloadProject()
    {
        // This stops a project that is still loading even before the early return below.
        if (_coLoadProject != null) OutspokenManager.component.StopCoroutine(_coLoadProject);
        if (currProjectName == null) return;

        // This also stops pending dialogue loads, which is why DialoguesBeingLoaded is cleared
        // below.
        OutspokenManager.component.StopAllCoroutines();

        string prevName = currProjectName;
        currProjectLanguage = null;
        currProjectName = null;
        currProjectIndex = null;
        if (currProject != null) {
            currProject.Dispose();
            currProject = null;
        }
        _currProjectLangSAPath = null;
        _currProjectSAPath = null;
        _currProjectHasLoaded = false;
        LoadedDialogues.Clear();
        DialoguesBeingLoaded.Clear();
        OutspokenData.I.Unload();
        LocalDataStore.Clear();
        Outlogger.IntLog("FileManager.UnloadProject", $"Project \"{prevName}\" unloaded");
    }

    /// <summary>
    /// Manually unloads a single Dialogue
    /// </summary>
    internal static void UnloadDialogue(string dialogueGuid)
    {
        // Only the first match is removed from the list; nothing else about the dialogue is
        // touched.
        for (int i = 0; i < LoadedDialogues.Count; ++i) {
            if (LoadedDialogues[i].guid != dialogueGuid) continue;

            LoadedDialogues.RemoveAt(i);
            return;
        }
    }

    internal static Dialogue GetLoadedDialogueByGuid(string dialogueGuid)
    {
        foreach (Dialogue d in LoadedDialogues) if (d.guid == dialogueGuid) return d;
        return null;
    }

    internal static bool IsProjectLoaded(string adbProjectDir)
    {
        return _currProjectSAPath != null && _currProjectHasLoaded && ADBProjectDirToSAPath(adbProjectDir) == _currProjectSAPath;
    }
    internal static bool IsAnyProjectLoaded()
    {
        return _currProjectSAPath != null && _currProjectHasLoaded;
    }

    internal static bool IsDialogueLoaded(string dialogueGuid)
    {
        foreach (Dialogue d in LoadedDialogues) {
            if (d.guid == dialogueGuid) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the guid of the Dialogue with the given name.
    /// It accepts the name plus  '/node-custom-id' and will strip the node part if present. 
    /// USE DialogueNameToNodeGuid TO CONVERT TO NODE GUID.
    /// </summary>
    internal static string DialogueNameToDialogueGuid(string dialogueName)
    {
        // "Intro/start" is looked up as "Intro". This requires a loaded project index, and the
        // first match across collections wins.
        int slashIndex = dialogueName.IndexOf('/');
        if (slashIndex != -1) dialogueName = dialogueName.Substring(0, slashIndex);

        CollectionIndex[] collections = currProjectIndex.collections;
        for (int c = 0; c < collections.Length; ++c) {
            CollectionIndex col = collections[c];
            for (int i = 0; i < col.dialogues.Length; ++i) {
                DialogueIndex index = col.dialogues[i];
                if (index.name != dialogueName) continue;
                return index.guid;
            }
        }
        return null;
    }

    /// <summary>
    /// From a <see cref="Dialogue"/> and its name/node, returns the node GUID.
    /// Format: NAME/NODE 
    /// </summary>
    internal static string DialogueNameToNodeGuid(Dialogue lookInDialogue, string dialogueName)
    {
        int slashIndex = dialogueName.IndexOf('/');
        if (slashIndex == -1) return null; // No node reference included

        // The part after the first slash is compared with node custom ids, and nodes without one
        // are skipped.
        string nodeName = dialogueName.Substring(slashIndex+1);
        foreach (DialogueNode n in lookInDialogue.nodes) {
            if (n.customId.IsNullOrEmpty()) continue;
            if (n.customId != nodeName) continue;
            return n.guid;
        }
        return null;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Load a project index and all its files
    /// </summary>
    /// <param name="adbProjectDir">The path to a project directory (like in the Project panel or inside Resources)</param>
    static IEnumerator CO_LoadProject(string adbProjectDir, bool andLoadAllDialogues, string lang)
    {
        #region Load project index

        // The index loads first. It provides the language list, project settings and the
        // references resource used for actor portraits. A missing or failed file stops loading at
        // that step and leaves _currProjectHasLoaded false.
        string loadPath = _currProjectSAPath + "index.txt";
        if (Outlogger.enabledAndVerbose) Outlogger.IntLogVerbose(nameof(FileManager), $"Will load project index at \"{loadPath}\"");
        if (OutspokenUtils.LoadPathRequiresWebRequest(loadPath)) {
            OutspokenUtils.WebRequest.LoadResult loadResult = new OutspokenUtils.WebRequest.LoadResult();
            yield return OutspokenUtils.WebRequest.WaitForLoad(loadPath, loadResult);
            if (loadResult.error) {
                Outlogger.IntLogError(nameof(FileManager), $"Error while loading project index file \"{loadPath}\"");
                yield break;
            }

            currProjectIndex = JsonUtility.FromJson<ProjectIndex>(loadResult.text.Trim());
        } else {
            if (!File.Exists(loadPath)) {
                Outlogger.IntLogError(nameof(FileManager), $"Project index file doesn't exist: \"{loadPath}\"");
                yield break;
            }

            currProjectIndex = JsonUtility.FromJson<ProjectIndex>(File.ReadAllText(loadPath, DefaultEncoding).Trim());
        }

        // Set data
        currProject = new DialogueProject(currProjectIndex);
        // This sets the locale path that dialogues loaded later will use.
        SetCurrProjectLanguage(lang);
        OutspokenData.I.choiceMode = currProjectIndex.choiceMode;
        OutspokenData.I.maxChoicesToReturn = currProjectIndex.maxChoicesToReturn;
        OutspokenData.I.randomBehaviour = currProjectIndex.randomBehaviour;
        OutspokenData.I.noteNodeBehaviour = currProjectIndex.noteNodeBehaviour;
        OutspokenData.I.noteNodeEnterCondition = currProjectIndex.noteNodeEnterCondition;

        // Import project references file
        projectRefs = Resources.Load<ProjectReferences>(currProjectIndex.projectReferencesResourceId);

        #endregion

        // Vars

        loadPath = _currProjectSAPath + "vars.txt";
        OutspokenVars vars;
        if (OutspokenUtils.LoadPathRequiresWebRequest(loadPath)) {
            OutspokenUtils.WebRequest.LoadResult loadResult = new OutspokenUtils.WebRequest.LoadResult();
            yield return OutspokenUtils.WebRequest.WaitForLoad(loadPath, loadResult);
            if (loadResult.error) {
                Outlogger.IntLogError(nameof(FileManager), $"Error while loading project vars file \"{loadPath}\"");
                yield break;
            }

            vars = JsonUtility.FromJson<OutspokenVars>(loadResult.text.Trim());
        } else {
            if (!File.Exists(loadPath)) {
                Outlogger.IntLogError(nameof(FileManager), $"Project vars file doesn't exist: \"{loadPath}\"");
                yield break;
            }

            vars = JsonUtility.FromJson<OutspokenVars>(File.ReadAllText(loadPath, DefaultEncoding).Trim());
        }
        OutspokenData.I.vars = vars;

        // Actors

        loadPath = _currProjectSAPath + "actors.txt";
        OutspokenActorsTemp ats;
        if (OutspokenUtils.LoadPathRequiresWebRequest(loadPath)) {
            OutspokenUtils.WebRequest.LoadResult loadResult = new OutspokenUtils.WebRequest.LoadResult();
            yield return OutspokenUtils.WebRequest.WaitForLoad(loadPath, loadResult);
            if (loadResult.error) {
                Outlogger.IntLogError(nameof(FileManager), $"Error while loading project actors file \"{loadPath}\"");
                yield break;
            }

            ats = JsonUtility.FromJson<OutspokenActorsTemp>(loadResult.text.Trim());
        } else {
            if (!File.Exists(loadPath)) {
                Outlogger.IntLogError(nameof(FileManager), $"Project actors file doesn't exist: \"{loadPath}\"");
                yield break;
            }

            ats = JsonUtility.FromJson<OutspokenActorsTemp>(File.ReadAllText(loadPath, DefaultEncoding).Trim());
        }

        // Portraits are resolved through projectRefs, so the references must be loaded before
        // actors.
        foreach (Actor a in ats.actors) {
            a.portrait = projectRefs.Texture2DByGuid(a.portraitGuid);
            foreach (ActorPortrait p in a.portraits) p.image = projectRefs.Texture2DByGuid(p.guid);
        }
        OutspokenData.I.actors = ats.actors;

        OutspokenData.I.RefreshOnProjectLoaded();

        // This is set before loading all dialogues, so the project already counts as loaded while
        // they load.
        _currProjectHasLoaded = true;

        // Load all Dialogues inside the project
        if (andLoadAllDialogues) yield return currProject.LoadAll();

        // This is cleared only on success; UnloadProject stops the coroutine while it is still
        // set.
        _coLoadProject = null;
        Outlogger.IntLog("FileManager.LoadProject", $"Project loaded ({currProjectIndex.collections.Length} collections): \"{_currProjectSAPath}\"");
        Outlogger.IntLogVerbose("FileManager.LoadProject", $"Language requested: {lang}, project lang SA path: {_currProjectLangSAPath}");
        OutspokenNotifier.DispatchOnProjectLoad(currProjectIndex, adbProjectDir);
    }

    /// <summary>
    /// Load a Dialogue by guid
    /// </summary>
    /// <param name="dialogueGuid">The guid of the Dialogue to load</param>
    /// <param name="result">Use this instead of the outvar in a YieldInstruction</param>
    static IEnumerator CO_LoadDialogue(string dialogueGuid, string dialogueSAPath, Dialogue result, 
        LoadDialogueOptions options, string fromNodeGuid, List<Dialogue> tmpLoadList)
    {
        #region Load Dialogue

        Dialogue loadedDialogue;
        if (OutspokenUtils.LoadPathRequiresWebRequest(dialogueSAPath)) {
            OutspokenUtils.WebRequest.LoadResult loadResult = new OutspokenUtils.WebRequest.LoadResult();
            yield return OutspokenUtils.WebRequest.WaitForLoad(dialogueSAPath, loadResult);
            if (loadResult.error) {
                Outlogger.IntLogError(nameof(FileManager), $"Error while loading dialogue file \"{dialogueSAPath}\"");
                // Removing the guid on failure lets the batch loaders' wait loops end.
                DialoguesBeingLoaded.Remove(dialogueGuid);
                yield break; // Error
            }
            loadedDialogue = JsonUtility.FromJson<Dialogue>(loadResult.text.Trim());
            result.CopyValuesFromTempAndSetupNodes(loadedDialogue, projectRefs);            
        } else {
            if (!File.Exists(dialogueSAPath)) {
                Outlogger.IntLogError(nameof(FileManager), $"Dialogue file doesn't exist: \"{dialogueSAPath}\"");
                DialoguesBeingLoaded.Remove(dialogueGuid);
                yield break; // Error
            }

            // Loading times are simulated only on the local file path.
            if (OutspokenData.I.options.simulateLoadingTimes) {
                yield return new WaitForSeconds(OutspokenData.I.options.loadingTimePerDialogue);
            }

            loadedDialogue = JsonUtility.FromJson<Dialogue>(File.ReadAllText(dialogueSAPath, DefaultEncoding).Trim());
            result.CopyValuesFromTempAndSetupNodes(loadedDialogue, projectRefs);
        }
        #endregion

        #region Load and Parse Locale File

        string loadedLoc = null;
        // A locale path is set only for a non-default language. Otherwise, or when the locale file
        // is missing, the dialogue keeps the strings from its own file.
        if (_currProjectLangSAPath.IsNullOrEmpty() == false) {
            string path = $"{_currProjectLangSAPath}{LocalizationManager.GetLocaleDialogueFilename(currProjectLocalizationFormat, loadedDialogue, false)}";
            Outlogger.IntLogVerbose("Load Dialogue", $"Trying to load locale from {path}");

            Encoding localeEncoding = GetLocaleEncoding(currProjectLocalizationFormat);
            if (OutspokenUtils.LoadPathRequiresWebRequest(path)) {
                OutspokenUtils.WebRequest.LoadResult loadResult = new OutspokenUtils.WebRequest.LoadResult(localeEncoding);
                yield return OutspokenUtils.WebRequest.WaitForLoad(path, loadResult);
                if (loadResult.text != null) loadedLoc = loadResult.text.Trim();
            } else {
                if (File.Exists(path)) {
                    loadedLoc = File.ReadAllText(path, localeEncoding).Trim();
                }
            }

            if (loadedLoc != null) {
                LocalizationManager.ParseLocaleFileStringIntoDialogue(currProjectLocalizationFormat, loadedDialogue, loadedLoc);
            } else {
                Outlogger.IntLogVerbose("Load Dialogue", "Failed to load locale, reverting to default language");
            }
        }

        #endregion

        // Nothing yields between removal and registration, so on success waiters never find the
        // guid in neither list.
        DialoguesBeingLoaded.Remove(dialogueGuid);
        if (tmpLoadList != null) {
            tmpLoadList.Add(result);
        } else {
            LoadedDialogues.Add(result);
            Outlogger.IntLog("FileManager.LoadDialogue", $"Dialogue \"{result.title}\" loaded ({result.nodes.Count} nodes{(currProjectLanguage == null ? "" : " - " + currProjectLanguage)}) - Dialogues in memory: {LoadedDialogues.Count}");
            OutspokenNotifier.DispatchOnDialogueLoad(result);
        }

        // The options run only after the dialogue is registered.
        switch (options) {
            case LoadDialogueOptions.ResetLocalDataAndStart:
                result.ResetLocalData();
                result.Start(fromNodeGuid);
                break;
            case LoadDialogueOptions.AndStart:
                result.Start(fromNodeGuid);
                break;
            case LoadDialogueOptions.RunAsSetup:
                result.RunAsSetup();
                break;
        }
    }

    static IEnumerator CO_LoadDialogueReferences(IList<DialogueReference> dialogueReferences, bool lockAll)
    {
        // Pooling runs once for the whole batch. The loads then use preventPooling, so one load in
        // the batch cannot evict an earlier one.
        Pool(dialogueReferences.Count); // Prepare pool

        // Start loading all dialogues as fast as possible and then wait for them to be loaded
        foreach (DialogueReference dRef in dialogueReferences) {
            Dialogue temp;
            switch (dRef.mode) {
                case ReferenceMode.ByName:
                    // An unknown name leaves guid null, so the wait loop ends at once and nothing
                    // gets locked.
                    dRef.guid = DialogueNameToDialogueGuid(dRef.name); // Add guid for fast later referencing
                    LoadDialogueByName(dRef.name, out temp, LoadDialogueOptions.None, null, true);
                    break;
                default: // ByGuid
                    LoadDialogue(dRef.guid, out temp, LoadDialogueOptions.None, null, true);
                    break;
            }
        }
        // Each wait ends when the dialogue is loaded or is no longer being loaded, which means it
        // failed.
        foreach (DialogueReference dRef in dialogueReferences) {
            while (IsDialogueLoaded(dRef.guid) == false && DialoguesBeingLoaded.Contains(dRef.guid)) yield return null;
        }
        // All dialogues referenced have been loaded (or failed to load)
        if (lockAll) {
            // Dialogues that failed to load are skipped.
            foreach (DialogueReference dRef in dialogueReferences) {
                if (IsDialogueLoaded(dRef.guid)) GetLoadedDialogueByGuid(dRef.guid).locked = true;
            }
        }
    }

    // Just like CO_LoadDialogueReferences but offers a simpler system for runtime changing dialogues
    static IEnumerator CO_LoadDialogues(IList<string> dialoguesGuids, bool lockAll)
    {
        Pool(dialoguesGuids.Count); // Prepare pool

        // Start loading all dialogues and then wait for them to be loaded
        foreach (string guid in dialoguesGuids) {
            Dialogue temp;
            LoadDialogue(guid, out temp, LoadDialogueOptions.None, null, true);
        }
        foreach (string guid in dialoguesGuids) {
            while (IsDialogueLoaded(guid) == false && DialoguesBeingLoaded.Contains(guid)) yield return null;
        }
        // All dialogues referenced have been loaded (or failed to load)
        if (lockAll) {
            foreach (string guid in dialoguesGuids) {
                if (IsDialogueLoaded(guid)) GetLoadedDialogueByGuid(guid).locked = true;
            }
        }
    }

    /// <summary>
    /// Reloads all loaded Dialogues (usually to switch their locale strings).
    /// For publisher who only need to establish the initial language at runtime, it is better to load the project
    /// with the right language instead of reloading all Dialogues.
    /// </summary>
    static IEnumerator CO_ReloadLoadedDialogues(bool keepReferences)
    {
        // This reloads every loaded dialogue. With keepReferences the old instances stay in
        // LoadedDialogues and receive the new texts, so references to them held elsewhere stay
        // valid.
        int toReload = LoadedDialogues.Count;
        if (toReload == 0) yield break;

        Dialogue[] prevDialogues = new Dialogue[toReload];
        for (int i = 0; i < toReload; ++i) prevDialogues[i] = LoadedDialogues[i];
        // Everything is unloaded first so LoadDialogue doesn't return the old instances as already
        // loaded.
        for (int i = toReload - 1; i > -1; --i) UnloadDialogue(LoadedDialogues[i].guid);

        Pool(toReload); // Prepare pool

        for (int i = 0; i < prevDialogues.Length; ++i) {
            Dialogue temp;
            // preventPooling keeps one reload from evicting another.
            LoadDialogue(prevDialogues[i].guid, out temp, LoadDialogueOptions.None, null, true);
        }
        for (int i = 0; i < prevDialogues.Length; ++i) {
            string guid = prevDialogues[i].guid;
            while (IsDialogueLoaded(guid) == false && DialoguesBeingLoaded.Contains(guid)) yield return null;
        }
        // Transfer all node strings from the reloaded Dialogues to the current ones
        for (int i = 0; i < prevDialogues.Length; ++i) {
            Dialogue prevD = prevDialogues[i];
            Dialogue currD = GetLoadedDialogueByGuid(prevD.guid);
            if (currD == null) continue;
            // The reloaded instance is new, so its lock is copied from the old one.
            currD.locked = prevD.locked; // Restore locked value

            foreach (DialogueNode n in currD.nodes) {
                DialogueNode origN = prevD.GetNodeByGuid(n.guid);
                for (int t = 0; t < n.texts.Count; ++t) {
                    if (keepReferences) {
                        // Texts beyond the old node's count are dropped.
                        if (t > origN.texts.Count - 1) break;
                        // Cached parsed contents are cleared so they are rebuilt from the new
                        // texts.
                        origN.texts[t] = n.texts[t];
                        // Clear already converted strings
                        if (origN.parsedContents != null && origN.parsedContents.Count > 0) origN.StoreParsedContents(null, true);
                    } else {
                        if (origN.parsedContents != null && origN.parsedContents.Count > 0) n.StoreParsedContents(null, true);
                    }
                }
            }
        }

        // Restore previous Dialogue references
        if (keepReferences) {
            // The old instances are put back in place of the reloaded ones.
            for (int i = 0; i < LoadedDialogues.Count; ++i) {
                string gid = LoadedDialogues[i].guid;
                for (int p = 0; p < prevDialogues.Length; ++p) {
                    if (prevDialogues[p].guid != gid) continue;

                    LoadedDialogues[i] = prevDialogues[p];
                    break;
                }
            }
        }
    }

    // Runs AFTER all dialogues have been LOADED
    static IEnumerator CO_SwitchLanguage(string lang)
    {
        Outlogger.IntLogVerbose("Switch Language", $"Switching language for whole project and {LoadedDialogues.Count} loaded dialogues");

        SetCurrProjectLanguage(lang); // Setting the new language ensures that newly loaded Dialogues will use the new locale
        yield return CO_ReloadLoadedDialogues(true);

        OutspokenNotifier.DispatchOnLanguageChanged(lang);
    }

    /// <summary>
    /// To use before loading additional Dialogues to make sure the pool will occupy at most the given maximum size.
    /// Must be called before LoadDialogue, otherwise Dialogues that referenced other Dialogues won't be able to find them
    /// </summary>
    /// <param name="totToAdd">The amount of Dialogues that we plan to add</param>
    static void Pool(int totToAdd = 1)
    {
        // With poolLimit 5, 4 dialogues loaded and 3 to add, the total is 7, so 2 get unloaded.
        // Only unlocked dialogues outside any flow are evicted, earliest loaded first, so fewer
        // than needed may go.
        int resultCount = LoadedDialogues.Count + totToAdd;
        if (poolLimit <= 0 || resultCount <= poolLimit) return;

        int toUnload = resultCount - poolLimit;
        int unloaded = 0;
        List<Dialogue> toRemove = new List<Dialogue>();
        // Candidates are collected first because UnloadDialogue removes from the list being
        // enumerated.
        foreach (Dialogue d in LoadedDialogues) {
            if (!d.locked && Flow.IsFlowMember(d) == -1) {
                toRemove.Add(d);
                unloaded++;
                if (unloaded == toUnload) break;
            }
        }

        foreach (Dialogue d in toRemove) UnloadDialogue(d.guid);
        Outlogger.IntLogVerbose("FileManager.Pooling", unloaded + " dialogues unloaded");
    }

    static string ADBProjectDirToSAPath(string adbProjectDir)
    {
        // This drops the first 23 characters of the directory and places the rest under
        // StreamingAssets. A shorter directory throws. The trailing slash lets file names be
        // appended directly.
        return $"{Application.streamingAssetsPath}/{adbProjectDir.Substring(23)}/";
    }

    static void SetCurrProjectLanguage(string lang)
    {
        // With no language requested or an empty language list, the project keeps its default
        // strings and has no locale path.
        currProjectLanguage = null;
        _currProjectLangSAPath = null;
        if (lang.IsNullOrEmpty() == false && currProjectIndex.languages.Length > 0) {
            currProjectLocalizationFormat = currProjectIndex.localizationFormat;
            int index = Array.IndexOf(currProjectIndex.languages, lang);
            currProjectLanguage = index == -1 ? currProjectIndex.languages[0] : lang; // If requested language is not present, fall back to the first one
            if (index > 0) {  // Don't use an extra lang subfolder in the SA (nor try to read files inside it) when using the default (first) locale
                // With languages {"en","it"}, "it" gives "<project>/it/", or
                // "<project>/<localizationDirectoryName>/it/" when that name is set. An unknown
                // language becomes "en" and gets no locale path.
                _currProjectLangSAPath = currProjectIndex.localizationDirectoryName.IsNullOrEmpty() ? $"{_currProjectSAPath}{lang}/" : $"{_currProjectSAPath}{currProjectIndex.localizationDirectoryName}/{lang}/";
            }
        }
    }
    #endregion
}
}
