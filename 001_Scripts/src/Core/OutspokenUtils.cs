/*
 * Internal helpers: a shared random range, a reusable StringBuilder, a check for whether a path
 * must be loaded through UnityWebRequest, and a coroutine that loads a path that way. The
 * coroutine fills a LoadResult that the caller supplies. It reads OutspokenData.I options, so that
 * instance must be set before it runs.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using DG.Outspoken.Core.Logging;
using UnityEngine;
using UnityEngine.Networking;

namespace DG.Outspoken.Core
{
	internal static class OutspokenUtils
	{
        public static class Random
        {
            /// <summary>
            /// A single System.Random seeded once, so every call draws from the same sequence.
            /// </summary>
            static readonly System.Random _Rnd = new System.Random();
            public static int Range(int minIncluded, int maxExcluded)
            {
                // The result lies in [minIncluded, maxExcluded); equal bounds return minIncluded,
                // and a minimum above the maximum throws ArgumentOutOfRangeException.
                return _Rnd.Next(minIncluded, maxExcluded);
            }
        }

	    // Reusable StringBuilder instance
	    internal static readonly StringBuilder ReusableStrb = new StringBuilder();

	    /// <summary>
	    /// True for any path containing ://, and for every path in the editor when
	    /// forceUseUnityWebRequestInEditor is set; OutspokenData.I is read only when running in the
	    /// editor.
	    /// </summary>
	    public static bool LoadPathRequiresWebRequest(string loadPath)
        { return (Application.isEditor && OutspokenData.I.options.forceUseUnityWebRequestInEditor) || loadPath.Contains("://") || loadPath.Contains(":///"); }

        #region Nested Classes

        public static class WebRequest
        {
            /// <summary>
            /// Invisible leading characters stripped from the loaded text.
            /// </summary>
            static readonly char[] _TrimStart = new char[] {
                '\uFEFF', // zero width no-break space, aka BOM (byte order mark)
                '\u200B' // zero width space
            };

            // Used for async loading
            public static IEnumerator WaitForLoad(string loadPath, LoadResult loadResult)
            {
                if (!loadPath.Contains("://")) loadPath = "file:///" + loadPath; // Needed to correctly handle input from Windows
                if (Outlogger.logWebRequests) Outlogger.Log("WebRequest", $"\"{loadPath}\" loading...");
                UnityWebRequest www = UnityWebRequest.Get(loadPath);
                float loadStartTime = Time.realtimeSinceStartup;
                yield return www.SendWebRequest();
                // With simulated loading, a fast load is padded up to loadingTimePerDialogue; e.g.
                // a 0.3 s load with a 1 s setting waits another 0.7 s.
                if (OutspokenData.I.options.simulateLoadingTimes) {
                    float loadTime = Time.realtimeSinceStartup - loadStartTime;
                    if (loadTime < OutspokenData.I.options.loadingTimePerDialogue) {
                        float extraLoadingTime = OutspokenData.I.options.loadingTimePerDialogue - loadTime;
                        yield return new WaitForSeconds(extraLoadingTime);
                    }
                }
                var bLength = www.downloadHandler.data == null ? 0 : www.downloadHandler.data.Length;
                // On error, only the error flag is set. Otherwise fewer than 4 bytes give null
                // text; Encoding.Default uses the handler's own text, and any other encoding
                // decodes the bytes after the first two.
                if (www.isHttpError || www.isNetworkError) loadResult.error = true;
                else loadResult.text = bLength < 4 ? null : (loadResult.encoding == Encoding.Default) ?
                    www.downloadHandler.text : loadResult.encoding.GetString(www.downloadHandler.data, 2, bLength - 2);
                www.Dispose();
                
                // Trimming runs after either decoding path, so leading BOM or zero-width spaces
                // are removed in both.
                if (loadResult.text != null) loadResult.text = loadResult.text.TrimStart(_TrimStart);
                if (loadResult.error) Outlogger.IntLogWarning("WebRequest", "Error when loading: " + loadPath);
                else if (Outlogger.logWebRequests) {
                    Outlogger.Log("WebRequest", string.Format("\"{0}\" loaded\n- has errors: {1}, text is NULL: {2}, text length: {3}, encoding: {4}" +
                                                              "\n---\n{5}\n---", loadPath, loadResult.error ? "YES" : "NO", loadResult.text == null ? "YES" : "NO",
                        loadResult.text == null ? 0 : loadResult.text.Length, loadResult.encoding, loadResult.text == null ? "(NULL)" : loadResult.text)
                    );
                }
            }

            #region Nested Classes

            /// <summary>Returned by WebRequest WaitForLoad method</summary>
            public class LoadResult
            {
                /// <summary>
                /// Fixed at construction; Encoding.Default selects the handler-text path in
                /// WaitForLoad.
                /// </summary>
                public readonly Encoding encoding;
                public bool error;
                public string text;

                public LoadResult()
                {
                    encoding = Encoding.Default;
                }
                public LoadResult(Encoding encoding)
                {
                    this.encoding = encoding;
                }
            }

            #endregion
        }

        #endregion
    }
}
