/*
 * Provides an in-game log console loaded from a Resources prefab. One static instance is created
 * on the first Open, kept across scene loads, and afterwards only shown or hidden. Other code
 * writes text into the static Log builder and calls Refresh. Refresh copies that text into the UI
 * Text while the console is open; otherwise it flags a copy for the next Open. The UI handlers
 * either clear the log or put a listing of the loaded project's audio clips at its top. Open
 * refuses with a warning when the options disallow the console.
 */
using System.Text;
using DG.DeExtensions;
using DG.Outspoken.Core;
using DG.Outspoken.Core.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Outspoken.OutspokenConsole
{
    /// <summary>
    /// Console for exclusive use in Outspoken.
    /// Works only if <see cref="OutspokenOptions.consoleAllowed"/> is TRUE
    /// </summary>
    public class OutConsole : MonoBehaviour
    {
        /// <summary>
        /// Only Open and Close change this flag, and Toggle and Refresh branch on it.
        /// </summary>
        public static bool isOpen { get; private set; }

        /// <summary>
        /// Shared log text; anyone who changes it must call Refresh so the visible Text follows.
        /// </summary>
        public static readonly StringBuilder Log = new StringBuilder();

        [SerializeField] Text _tfLog;
        [SerializeField] Image _background;
        static OutConsole I;
        const string _ResourceId = "OutspokenConsole";
        /// <summary>
        /// Scratch buffer that builds a block before it is inserted at the head of Log; it is
        /// emptied after each use.
        /// </summary>
        static StringBuilder _Strb = new StringBuilder();
        /// <summary>
        /// Starts true so the first Open shows whatever was logged before the console existed.
        /// </summary>
        static bool _refreshOnNextOpen = true;
        
        // ===================================================================================
        // API METHODS ------------------------------------------------------------------------

        public static void Toggle()
        {
            if (isOpen) Close();
            else Open();
        }

        /// <summary>
        /// Shows the console.
        /// Works only if <see cref="OutspokenOptions.consoleAllowed"/> is TRUE
        /// </summary>
        public static void Open()
        {
            if (!OutspokenData.I.options.consoleAllowed) {
                Outlogger.IntLogWarning("OutspokenConsole.Open", "Console not allowed (disabled from Outspoken options)", false);
                return;
            }
            
            // The prefab is instantiated only once; later calls reuse the same hidden instance.
            if (I == null) {
                I = (Instantiate(Resources.Load<OutConsole>(_ResourceId)));
                I.gameObject.name = "[OutspokenConsole]";

                DontDestroyOnLoad(I.gameObject);
                
                // Set BG alpha
                Color c = I._background.color;
                c.a = OutspokenData.I.options.consoleBGAlpha;
                I._background.color = c;
                
                // Create event system if needed
                if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null) {
                    new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(UnityEngine.EventSystems.StandaloneInputModule));
                }
            }
            
            I.gameObject.SetActive(true);
            isOpen = true;
            // Skips copying Log into the Text when no Refresh was requested since the last copy.
            if (_refreshOnNextOpen) I.DORefresh();
        }

        /// <summary>
        /// Closes the console, if open
        /// </summary>
        public static void Close()
        {
            if (I == null) return;
            I.gameObject.SetActive(false);
            isOpen = false;
        }

        /// <summary>
        /// Clears all logged messages
        /// </summary>
        public static void ClearLogs()
        {
            // Setting Length to zero empties the builder, and Refresh then updates the Text or
            // marks it stale.
            Log.Length = 0;
            Refresh();
        }

        // ===================================================================================
        // INTERNAL METHODS ------------------------------------------------------------------

        /// <summary>
        /// Refreshed the log and saves the refresh if the console is
        /// closed when calling it
        /// </summary>
        internal static void Refresh()
        {
            if (isOpen) I.DORefresh();
            else _refreshOnNextOpen = true;
        }

        // ===================================================================================
        // METHODS ---------------------------------------------------------------------------
        
        void DORefresh()
        {
            _refreshOnNextOpen = false;
            _tfLog.text = Log.ToString();
        }

        // ===================================================================================
        // EVENTS ----------------------------------------------------------------------------

        public void OnClearLogs()
        {
            ClearLogs();
        }

        public void OnLogAllAudioClips()
        {
            // The block starts with a newline and gets a trailing blank line only when older text
            // follows. With two clips, one of them missing, it reads "\nTotal audioClips: 2\n   -
            // a\n   - NULL\n\n" and then the earlier log.
            _Strb.Append("\n");
            if (FileManager.currProject == null) {
                _Strb.Append("No dialogue project loaded");
            } else {
                _Strb.Append("Total audioClips: " + FileManager.projectRefs.audioClips.Count);
                for (int i = 0; i < FileManager.projectRefs.audioClips.Count; ++i) {
                    AudioClip clip = FileManager.projectRefs.audioClips[i].audioClip;
                    _Strb.Append('\n');
                    _Strb.Append("   - ").Append(clip == null ? "NULL" : clip.name);
                }
            }
            if (Log.Length > 0) _Strb.Append("\n\n");
            
            // The newest listing goes first, ahead of existing text.
            Log.Insert(0, _Strb);
            _Strb.Length = 0;
            Refresh();
        }
    }
}
