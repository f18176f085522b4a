// Stand-in for OL.LocalAndCloudSaveLoad (the studio's framework OL): saved values and the saved game, kept locally in PlayerPrefs (no cloud here).
using UnityEngine;

namespace OL
{
    /// <summary>Values by key, and the saved game: a snapshot of the game manager (SimpleGameManager.InjectedReferrableInstance)
    /// taken by StateSnapshot, kept as JSON under the key "[prefix]_StepName", the prefix being the manager's class name
    /// without "Manager" (FVManager: "FV_StepName", the key the game deletes to drop the saved game)</summary>
    public class LocalAndCloudSaveLoad
    {
        static LocalAndCloudSaveLoad instance;

        public static LocalAndCloudSaveLoad I
        {
            get { return instance ?? (instance = new LocalAndCloudSaveLoad()); }
        }

        public static bool KeyExists(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(key);
        }

        public string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public void SaveFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
            PlayerPrefs.Save();
        }

        public void SaveString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }

        /// <summary>The key the saved game is kept under, null without a game manager</summary>
        public string SavedGameKey
        {
            get
            {
                SimpleGameManager manager = SimpleGameManager.InjectedReferrableInstance;
                if (manager == null)
                {
                    return null;
                }
                string prefix = manager.GetType().Name;
                if (prefix.EndsWith("Manager") && prefix.Length > "Manager".Length)
                {
                    prefix = prefix.Substring(0, prefix.Length - "Manager".Length);
                }
                return prefix + "_StepName";
            }
        }

        public bool ExistsSavedGame()
        {
            return SavedGameKey != null && PlayerPrefs.HasKey(SavedGameKey);
        }

        /// <summary>Saves the game manager's state</summary>
        public void SaveState()
        {
            if (SavedGameKey == null)
            {
                Debug.LogError("LocalAndCloudSaveLoad.SaveState: no game manager to save");
                return;
            }
            SaveString(SavedGameKey, StateSnapshot.Take(SimpleGameManager.InjectedReferrableInstance));
        }

        /// <summary>Puts the saved state back into the game manager and the assets it holds</summary>
        public void RestoreState()
        {
            if (!ExistsSavedGame())
            {
                Debug.LogError("LocalAndCloudSaveLoad.RestoreState: no saved game");
                return;
            }
            StateSnapshot.Restore(SimpleGameManager.InjectedReferrableInstance, PlayerPrefs.GetString(SavedGameKey));
        }

        public void DeleteSavedGame()
        {
            if (SavedGameKey != null)
            {
                DeleteKey(SavedGameKey);
            }
        }
    }
}
