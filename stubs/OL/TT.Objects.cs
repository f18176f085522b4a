// Stand-in for OL.TT (the studio's framework OL): the toolbox; here the generic tags, child searches, button guards and sheet downloads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

namespace OL
{
    public static partial class TT
    {
        #region tags shared by the prefabs

        public const string FirstText = "Generic/FirstText";
        public const string SecondText = "Generic/SecondText";
        public const string ThirdText = "Generic/ThirdText";
        public const string FirstImage = "Generic/FirstImage";
        public const string SecondImage = "Generic/SecondImage";
        public const string ThirdImage = "Generic/ThirdImage";
        public const string FourthImage = "Generic/FourthImage";
        public const string FifthImage = "Generic/FifthImage";

        #endregion

        #region children

        /// <summary>The first descendant (inactive ones too) with the tag, or null</summary>
        public static GameObject FindGameObjectChildWithTag(this GameObject parent, string tag)
        {
            List<GameObject> found = FindGameObjectsChildrenWithTag(parent, tag);
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>Every descendant (inactive ones too) with the tag</summary>
        public static List<GameObject> FindGameObjectsChildrenWithTag(this GameObject parent, string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
            {
                if (child.gameObject != parent && child.CompareTag(tag))
                {
                    found.Add(child.gameObject);
                }
            }
            return found;
        }

        /// <summary>The first of root and its descendants with the name, or null</summary>
        public static Transform Search(this Transform root, string name, bool includeInactive = true)
        {
            List<Transform> found = Searches(root, name, includeInactive);
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>Root and its descendants with the name</summary>
        public static List<Transform> Searches(this Transform root, string name, bool includeInactive = true)
        {
            List<Transform> found = new List<Transform>();
            foreach (Transform child in root.GetComponentsInChildren<Transform>(includeInactive))
            {
                if (child.name == name)
                {
                    found.Add(child);
                }
            }
            return found;
        }

        #endregion

        #region buttons

        /// <summary>Ignores clicks for a while, so that a button cannot be hit twice: the event system stops dispatching them</summary>
        public static void MakeButtonSafe(int milliseconds = 1000)
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem == null || !eventSystem.enabled)
            {
                return;
            }
            eventSystem.enabled = false;
            DOVirtual.DelayedCall(milliseconds / 1000f, () =>
            {
                if (eventSystem != null)
                {
                    eventSystem.enabled = true;
                }
            }, true);
        }

        public static void MakeButtonSafeForOneSec()
        {
            MakeButtonSafe(1000);
        }

        #endregion

        #region sheets

        /// <summary>Where the sheets are downloaded from: the environment variable FD_DATA_URL (e.g. http://127.0.0.1:8000/sheets)</summary>
        public static string SheetsBaseUrl
        {
            get { return Environment.GetEnvironmentVariable("FD_DATA_URL"); }
        }

        /// <summary>Downloads a sheet of a document as CSV from SheetsBaseUrl/docId/sheetId.csv and hands the text to callback;
        /// in the editor saveAsset also writes it as Resources/assetName.csv</summary>
        public static IEnumerator DownloadCSVCoroutine(string docId, Action<string> callback, bool saveAsset = false, string assetName = null, string sheetId = null)
        {
            if (string.IsNullOrEmpty(SheetsBaseUrl))
            {
                Debug.LogError("DownloadCSVCoroutine: FD_DATA_URL is not set, cannot download " + docId + " sheet " + sheetId);
                yield break;
            }
            string url = SheetsBaseUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(docId) + "/" + Uri.EscapeDataString(sheetId ?? "0") + ".csv";
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError("DownloadCSVCoroutine: " + url + " failed: " + request.error);
                yield break;
            }
            string csv = request.downloadHandler.text;
            if (saveAsset && Application.isEditor && !string.IsNullOrEmpty(assetName))
            {
                string path = Path.Combine(Application.dataPath, "Resources", assetName + ".csv");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, csv);
            }
            callback(csv);
        }

        #endregion
    }
}
