using System.IO;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using DG.Outspoken.Core.SaveSystem;
using UnityEngine;

namespace DG.Outspoken
{
    /// <summary>
    /// Save-related methods for Outspoken
    /// </summary>
    public static class OutspokenSaveManager
    {
        #region Legacy

        /// <summary>
        /// Old Save methods
        /// </summary>
        [System.Obsolete("PlayerPrefs methods are obsolete: use Json-related Save methods instead (renamed as just Load and Save)")]
        public static class Legacy
        {
            /// <summary>
            /// Loads and returns saved data from a given id and, if you created your save passing guids to it,
            /// a reference to the DialogueNode that was latest entered when saving the game<para/>
            /// First call <see cref="HasSaveData"/> to see if there is any data saved using the given id
            /// </summary>
            /// <param name="id">If you passed an id when saving (<see cref="Save"/>) you must pass it here,
            /// although you may omit it if you didn't pass it when saving</param>
            public static OutspokenLoadResult Load(string id = null)
            {
                // Null and empty ids are treated the same, so both read and write the same set of
                // "OM:" keys.
                if (string.IsNullOrEmpty(id)) id = "";
                if (!HasSaveData(id)) {
                    Outlogger.IntLogWarning("OutspokenSaveManager.Legacy.Load", string.Format("No save data found for the given id: \"{0}\"", id), false);
                    return new OutspokenLoadResult();
                }

                // Vars with no stored key keep their current runtime values, because Load_Legacy
                // only applies keys that exist.
                OutspokenData.I.vars.Load_Legacy(id);

                OutspokenLoadResult loadResult = new OutspokenLoadResult();
                string key = string.Format("OM:{0}:dialogueGuid", id);
                // Each guid is read only if its key exists, otherwise the result keeps its
                // default. Save skips null guids, so a guid written by an earlier save under the
                // same id is still returned here.
                if (PlayerPrefs.HasKey(key)) loadResult.dialogueGuid = PlayerPrefs.GetString(key);
                key = string.Format("OM:{0}:nodeGuid", id);
                if (PlayerPrefs.HasKey(key)) loadResult.nodeGuid = PlayerPrefs.GetString(key);
                return loadResult;
            }

            /// <summary>
            /// Saves all described data (current Vars)<para/>
            /// Will do nothing if called in Web mode (internally handled thanks to "#if !UNITY_WEBGL" checks)
            /// </summary>
            /// <param name="id">If you specified it (recommended), you must also pass it when calling <see cref="Load"/></param>
            /// <param name="dialogueGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
            ///  Dialogue you are using: this way you can return to it and chech opened/visited nodes, or...</param>
            /// <param name="nodeGuid">... [optional] pass this and you'll also get a reference to the DialogueNode you were at when saving data.</param>
            public static void Save(string id = null, string dialogueGuid = null, string nodeGuid = null)
            {
                if (string.IsNullOrEmpty(id)) id = "";

                // HasSaveData looks only at this marker key, so it is what makes an id count as
                // saved, whatever else was written.
                PlayerPrefs.SetInt(string.Format("OM:{0}:hasSaveData", id), 1);
                OutspokenData.I.vars.Save_Legacy(id);

                if (dialogueGuid != null) PlayerPrefs.SetString(string.Format("OM:{0}:dialogueGuid", id), dialogueGuid);
                if (nodeGuid != null) PlayerPrefs.SetString(string.Format("OM:{0}:nodeGuid", id), nodeGuid);
                // Writes PlayerPrefs to disk now instead of leaving it to Unity's normal flush on
                // quit.
                PlayerPrefs.Save();
            }

            /// <summary>
            /// Delete all saved data, using any id.<para/>
            /// Do this in case you want to reset your game data
            /// </summary>
            public static void DeleteAllSaveData()
            {
                // Clears every PlayerPrefs key in the app, including keys that are not "OM:" or
                // "OV:" ones.
                PlayerPrefs.DeleteAll();
            }

            /// <summary>
            /// Checks if save data for the given id is present
            /// </summary>
            /// <param name="id"></param>
            public static bool HasSaveData(string id = null)
            {
                if (string.IsNullOrEmpty(id)) id = "";
                return PlayerPrefs.HasKey(string.Format("OM:{0}:hasSaveData", id));
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// Deletes all save files and resets all live data<para/><para/>
        /// Useful when restarting a game from scratch
        /// </summary>
        public static void ResetAllLocalData()
        {
            LocalDataStore.ResetAllToDefault();
        }

        /// <summary>
        /// Loads saved data and returns a reference to the loaded DialogueNode and Dialogue.<para/>
        /// First call <see cref="HasSaveData"/> to see if there is any data saved using the given id
        /// </summary>
        /// <param name="id">If you passed an id when saving (<see cref="Save"/>) you must pass it here,
        /// although you may omit it if you didn't pass it when saving</param>
        /// <param name="loadLocalDialoguesData">If TRUE (default), loads local data for all dialogues.
        /// Set it to FALSE if you only want to load global data.</param>
        public static OutspokenLoadResult Load(string id = null, bool loadLocalDialoguesData = true)
        {
            // The project check comes before the file check, so with no open project this warns
            // about the project even when a save file exists.
            if (!CheckForLoadedProject("Load")) return new OutspokenLoadResult();
            if (!HasSaveData(id)) {
                Outlogger.IntLogWarning("OutspokenSaveManager.Load", string.Format("No save data found for the given id: \"{0}\"", id), false);
                return new OutspokenLoadResult();
            }

            // Reads with the same encoding Save writes with, and the same path rule, so a null or
            // empty id maps to one file.
            return LoadSaveDataString(File.ReadAllText(GetDataFilePath(id), _Encoding), loadLocalDialoguesData);
        }

        /// <summary>
        /// Loads saved data from a Stream and returns a reference to the loaded DialogueNode and Dialogue
        /// </summary>
        /// <param name="stream">Stream containing the save data</param>
        public static OutspokenLoadResult LoadFromStream(Stream stream, bool loadLocalDialoguesData = true)
        {
            // The reader is created without leaveOpen, so disposing it also closes the caller's
            // stream. This path does not check for a loaded project.
            using (StreamReader reader = new StreamReader(stream, _Encoding)) {
                return LoadSaveDataString(reader.ReadToEnd(), loadLocalDialoguesData);
            }
        }

        /// <summary>
        /// Loads saved data from a Json string (as saved using <see cref="SaveToString"/>) and returns a reference to the loaded DialogueNode and Dialogue
        /// </summary>
        /// <param name="jsonString">Json string containing the save data</param>
        public static OutspokenLoadResult LoadFromString(string jsonString, bool loadLocalDialoguesData = true)
        {
            return LoadSaveDataString(jsonString, loadLocalDialoguesData);
        }

        /// <summary>
        /// Saves all saveable data (Vars, and locale data in case of local vars)
        /// </summary>
        /// <param name="id">If you specified it (recommended), you must also pass it when calling <see cref="Load"/></param>
        /// <param name="dialogueGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// Dialogue you are using along with the DialogueNode you were at when saving data</param>
        /// <param name="nodeGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// DialogueNode you were at when saving data</param>
        /// <param name="saveLocalDialoguesData">If TRUE (default), saves local data for all dialogues too.<para/>
        /// Set it to FALSE if you only want to save global data</param>
        public static void Save(string id = null, string dialogueGuid = null, string nodeGuid = null, bool saveLocalDialoguesData = true)
        {
            // Only the file-based Save checks for an open project; SaveToStream and SaveToString
            // serialize without that check.
            if (!CheckForLoadedProject("Save")) return;

            string jsonString = GenerateSaveDataString(dialogueGuid, nodeGuid, saveLocalDialoguesData);
            // Overwrites any existing file for this id.
            File.WriteAllText(GetDataFilePath(id), jsonString, _Encoding);
        }

        /// <summary>
        /// Saves all saveable data (Vars, and locale data in case of local vars) to a Stream, which you can then use in any way you want.
        /// </summary>
        /// <param name="stream">Stream where you want to save the data</param>
        /// <param name="dialogueGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// Dialogue you are using along with the DialogueNode you were at when saving data</param>
        /// <param name="nodeGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// DialogueNode you were at when saving data</param>
        /// <param name="saveLocalDialoguesData">If TRUE (default), saves local data for all dialogues too.<para/>
        /// Set it to FALSE if you only want to save global data</param>
        public static void SaveToStream(Stream stream, string dialogueGuid = null, string nodeGuid = null, bool saveLocalDialoguesData = true)
        {
            // leaveOpen is true, so disposing the writer flushes its 1024-char buffer into the
            // stream but leaves the stream open for the caller to rewind or read.
            using (StreamWriter writer = new StreamWriter(stream, _Encoding, 1024, true)) {
                string jsonString = GenerateSaveDataString(dialogueGuid, nodeGuid, saveLocalDialoguesData);
                writer.Write(jsonString);
            }
        }

        /// <summary>
        /// Saves all saveable data (Vars, and locale data in case of local vars) as a Json string, which you can then use in any way you want.<para/>
        /// </summary>
        /// <param name="dialogueGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// Dialogue you are using along with the DialogueNode you were at when saving data</param>
        /// <param name="nodeGuid">[optional] If you're saving when your game is in progress, you must pass a reference to the
        /// DialogueNode you were at when saving data</param>
        /// <param name="saveLocalDialoguesData">If TRUE (default), saves local data for all dialogues too.<para/>
        /// Set it to FALSE if you only want to save global data</param>
        public static string SaveToString(string dialogueGuid = null, string nodeGuid = null, bool saveLocalDialoguesData = true)
        {
            return GenerateSaveDataString(dialogueGuid, nodeGuid, saveLocalDialoguesData);
        }

        /// <summary>
        /// Deletes all save data, using any id.<para/>
        /// Once you've deleted your save data, you can use <see cref="ResetAllLocalData"/> to reset all live data too,
        /// which can be useful when starting a game from scratch.
        /// </summary>
        public static void DeleteAllSaveData()
        {
            // The pattern is built from the same _Prefix and _Extension as GetDataFilePath, so it
            // matches the file of every id, including the no-id file. Only the top level of
            // persistentDataPath is searched.
            string[] allSaveFiles = Directory.GetFiles(GetDataDirectoryPath(), string.Format("{0}*.{1}", _Prefix, _Extension));
            if (allSaveFiles.Length == 0) return;

            foreach (string filePath in allSaveFiles) File.Delete(filePath);
            // Reached only when at least one file was found, so nothing is logged when there was
            // nothing to delete.
            Outlogger.IntLogVerbose("OutspokenSaveManager.DeleteAllSaveData", allSaveFiles.Length + " save files deleted", false, null);
        }

        /// <summary>
        /// Deletes save data for a given id
        /// </summary>
        /// <param name="id">Save id to delete</param>
        public static void DeleteSaveData(string id = null) {
            // A missing file is a silent no-op, not an error.
            if (!HasSaveData(id)) return;
            File.Delete(GetDataFilePath(id));
        }

        /// <summary>
        /// Checks if any save data exists
        /// </summary>
        public static bool HasAnySaveData()
        {
            return Directory.GetFiles(GetDataDirectoryPath(), string.Format("{0}*.{1}", _Prefix, _Extension)).Length != 0;
        }

        /// <summary>
        /// Checks if save data for the given id is present
        /// </summary>
        /// <param name="id">Save id to check</param>
        public static bool HasSaveData(string id = null)
        {
            return File.Exists(GetDataFilePath(id));
        }

        #endregion

        #region Methods

        static string GenerateSaveDataString(string dialogueGuid, string nodeGuid, bool saveLocalDialoguesData)
        {
            SaveData save = new SaveData(dialogueGuid, nodeGuid, saveLocalDialoguesData);
            // Pretty printing depends only on the project option. Load parses both forms the same
            // way.
            return JsonUtility.ToJson(save, OutspokenData.I.options.saveFileMode == OutspokenData.SaveFileMode.PrettyPrint);
        }

        /// <summary>
        /// Global vars are applied before local dialogue data. When local data is not loaded, it is
        /// reset to default rather than kept, so earlier live local state is lost either way.
        /// </summary>
        static OutspokenLoadResult LoadSaveDataString(string json, bool loadLocalDialoguesData)
        {
            // Clean up: on some platforms we might have garbage characters before the first bracket
            json = json.Trim();

            // Data
            SaveData save = JsonUtility.FromJson<SaveData>(json);
            // LoadFrom applies values through OutspokenVars.SetX, which does nothing except log
            // when the vars have not been initialized.
            OutspokenData.I.vars.LoadFrom(save.globalVars);
            if (loadLocalDialoguesData) LocalDataStore.LoadAllFrom(save.dialoguesLocalData);
            else LocalDataStore.ResetAllToDefault();

            // Load result
            return new OutspokenLoadResult()
            {
                dialogueGuid = save.dialogueGuid,
                nodeGuid = save.nodeGuid
            };
        }

        /// <summary>
        /// Example: id "slot1" gives persistentDataPath + separator + "outspoken_slot1.sav". A null
        /// or empty id gives "outspoken_.sav".
        /// </summary>
        static string GetDataFilePath(string id = null)
        {
            if (string.IsNullOrEmpty(id)) id = "";
            return string.Format("{0}{1}{2}.{3}", GetDataDirectoryPath(true), _Prefix, id, _Extension);
        }

        static string GetDataDirectoryPath(bool addFinalSlash = false)
        {
            // The trailing separator is added only for building file paths. Directory.GetFiles
            // gets the bare directory.
            return addFinalSlash ? Application.persistentDataPath + Path.DirectorySeparatorChar : Application.persistentDataPath;
        }

        static bool CheckForLoadedProject(string operationId)
        {
            // Only a null project name counts as not loaded.
            if (FileManager.currProjectName == null) {
                Outlogger.IntLogWarning("OutspokenSaveManager." + operationId, "No project is open, save/load methods won't work", false);
                return false;
            }
            return true;
        }

        #endregion
        
        #region Fields (private)

        /// <summary>
        /// Renaming the prefix or extension would stop existing save files from being found, loaded
        /// or deleted.
        /// </summary>
        const string _Prefix = "outspoken_";
        const string _Extension = "sav";
        /// <summary>
        /// One encoding is shared by file and stream reads and writes so that saved text
        /// round-trips.
        /// </summary>
        static readonly System.Text.Encoding _Encoding = FileManager.DefaultEncoding;
        
        #endregion
    }
}
