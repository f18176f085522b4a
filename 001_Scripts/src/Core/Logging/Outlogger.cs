using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace DG.Outspoken.Core.Logging
{
    /// <summary>
    /// All calls share one StringBuilder and one frame colour state.
    /// </summary>
    public static class Outlogger
    {
        /// <summary>
        /// Enables or disables all logging made with the Outlogger class.
        /// <para>Set to True by default.</para>
        /// </summary>
        public static bool enabled = true;
        /// <summary>
        /// Determines the level of logging (based on how important logs are expected to be).
        /// <para>Set to Normal by default.</para>
        /// </summary>
        public static LogLevel logLevel = LogLevel.Normal;
        /// <summary>
        /// Removes html colorized tags from any logged string.
        /// Set this to true to use Log messages with TextMesh, or to avoid inserting <color> tags in any logged message.
        /// </summary>
        public static bool stripHtmlTags = false;
        /// <summary>
        /// If FALSE logFlow will be FALSE<para/>
        /// Ignored if the LogLevel is not set to Verbose.
        /// </summary>
        public static bool logFlowIfVerbose;
        /// <summary>
        /// If FALSE logWebRequests will be FALSE<para/>
        /// Ignored if the LogLevel is not set to Verbose.
        /// </summary>
        public static bool logWebRequestsIfVerbose;

        /// <summary>
        /// True only at exactly Verbose; DebugVerbose does not count.
        /// </summary>
        public static bool enabledAndVerbose
        {
            get { return enabled && logLevel == LogLevel.Verbose; }
        }

        public static bool logFlow
        {
            get { return enabledAndVerbose && logFlowIfVerbose; }
        }

        public static bool logWebRequests
        {
            get { return enabledAndVerbose && logWebRequestsIfVerbose; }
        }

        const string _Prefix = "Outspoken :: ";
        const string _EditorPrefix = "Outspoken Editor :: ";
        const string _VerboseColor = "<color=#666666>";
        const string _SenderColor = "<color=#6b854a>";
        const string _VerboseSenderColor = "<color=#6b854a>";
        static readonly StringBuilder _Strb = new StringBuilder();
        static readonly Regex _TagsRegex = new Regex(@"<[^>]*>", RegexOptions.Multiline);
        static readonly string[] _FrameColors = new[] { "<color=#19a5f6>", "<color=#a67bfa>" };
        /// <summary>
        /// Starts at -1 so the first log always counts as a new frame.
        /// </summary>
        static int _lastFrameLogged = -1;
        static int _frameColorIndex;
        #region Logging

        /// <summary>
        /// Allows another agent to log messages to the Unity console.<para/>
        /// If the logger is disabled or the LogLevel is set to WarningsOnly or ErrorsOnly, this function won't do anything.<para/>
        /// Also see <see cref="logLevel"/>
        /// </summary>
        /// <param name="sender">Object sending message (in the form of [sender.ToString()])</param>
        /// <param name="message">Message to log</param>
        public static void Log(object sender, object message)
        {
            // External logs still show at Debug and DebugVerbose; only WarningsOnly and ErrorsOnly
            // hide them.
            if (enabled && logLevel != LogLevel.WarningsOnly && logLevel != LogLevel.ErrorsOnly) {
                DoLog(true, LogType.Normal, sender, message, false, false);
            }
        }

        /// <summary>
        /// Internal method (as if called from an external agent, but just used by Outspoken's inner methods), used to log messages to the Unity console.
        /// </summary>
        internal static void IntLog(object sender, object message, bool isEditorLog = false, string senderColor = null)
        {
            if (enabled && logLevel != LogLevel.WarningsOnly && logLevel != LogLevel.ErrorsOnly) {
                DoLog(false, LogType.Normal, sender, message, false, isEditorLog, senderColor);
            }
        }
        internal static void IntLogVerbose(object sender, object message, bool isEditorLog = false, string senderColor = null)
        {
            // Needs exactly Verbose, unlike Log, which shows at most levels.
            if (enabled && logLevel == LogLevel.Verbose) {
                DoLog(false, LogType.Normal, sender, message, true, isEditorLog, senderColor);
            }
        }
        internal static void IntLogDebug(object sender, object message, bool isEditorLog = false)
        {
            if (enabled && logLevel == LogLevel.Debug) {
                DoLog(false, LogType.Normal, sender, message, true, isEditorLog);
            }
        }
        internal static void IntLogDebugVerbose(object sender, object message, bool isEditorLog = false)
        {
            if (enabled && logLevel == LogLevel.DebugVerbose) {
                DoLog(false, LogType.Normal, sender, message, true, isEditorLog);
            }
        }
        internal static void IntLogWarning(object sender, object message, bool isEditorLog = false)
        {
            // Warnings show at every level except ErrorsOnly.
            if (enabled && logLevel != LogLevel.ErrorsOnly) {
                DoLog(false, LogType.Warning, sender, message, false, isEditorLog);
            }
        }
        internal static void IntLogError(object sender, object message, bool isEditorLog = false)
        {
            // Errors are hidden only when logging is disabled.
            if (enabled) {
                DoLog(false, LogType.Error, sender, message, false, isEditorLog);
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds one line: marker, frame number (when playing), prefix, coloured sender and
        /// message. It sends the line to Unity and, when allowed, to the Outspoken console.
        /// </summary>
        static void DoLog(bool isExternalCall, LogType logType, object sender, object message, bool isVerbose, bool isEditorLog, string senderColor = null)
        {
            int frameCount = Time.frameCount;
            // Logs alternate between the two frame colours each time a new frame logs, so
            // consecutive logged frames look different. The index goes 0 → 1 on the first log, so
            // the first frame uses the second colour.
            if (frameCount != _lastFrameLogged) {
                _lastFrameLogged = frameCount;
                _frameColorIndex++;
                if (_frameColorIndex > _FrameColors.Length - 1) _frameColorIndex = 0;
            }
            // Normal internal logs keep the frame colour open over the whole line and close it at
            // the end; all others close it right after the marker.
            bool normalInternalLog = logType == LogType.Normal && !isVerbose;
            // Clear the shared builder so nothing from the previous log is left.
            _Strb.Length = 0;
            _Strb.Append(isExternalCall ? "<color=#cccccc>" : _FrameColors[_frameColorIndex]).Append(isVerbose ? "■ " : "█ ");
            if (!normalInternalLog) _Strb.Append("</color>");
            if (isVerbose) _Strb.Append(_VerboseColor);
            // Outside play mode the frame number is left out.
            if (Application.isPlaying) _Strb.Append(Time.frameCount).Append(" : ");
            if (!isExternalCall) _Strb.Append(isEditorLog ? _EditorPrefix : _Prefix);
            // senderColor is hex without '#', e.g. "ff8800" gives "<color=#ff8800>".
            _Strb.Append(senderColor == null
                ? isVerbose ? _VerboseSenderColor : _SenderColor
                : string.Format("<color=#{0}>", senderColor))
                .Append(sender);
            _Strb.Append("</color> ► ").Append(message);
            if (normalInternalLog) _Strb.Append("</color>");
            if (isVerbose) _Strb.Append("</color>");
            // Strips every <...> span, including any inside sender or message text.
            string finalLog = stripHtmlTags ? _TagsRegex.Replace(_Strb.ToString(), "") : _Strb.ToString();
            switch (logType) {
            case LogType.Normal:
                Debug.Log(finalLog);
                break;
            case LogType.Warning:
                Debug.LogWarning(finalLog);
                break;
            case LogType.Error:
                Debug.LogError(finalLog);
                break;
            }

            // OutspokenConsole exception
            if (OutspokenData.I != null && OutspokenData.I.options.consoleAllowed) {
                // Entries are prepended, so the newest shows first. The newline goes in before the
                // entry so it ends up between the new entry and the older ones.
                if (OutspokenConsole.OutConsole.Log.Length > 0) OutspokenConsole.OutConsole.Log.Insert(0, '\n');
                switch (logType) {
                case LogType.Warning:
                    // Extra tint is added only to the console copy, after Unity has been sent
                    // finalLog. The console copy is built from _Strb, so it is never tag-stripped.
                    _Strb.Insert(0, "<color=#fbb519>").Append("</color>");
                    break;
                case LogType.Error:
                    _Strb.Insert(0, "<color=#e31741>").Append("</color>");
                    break;
                }
                OutspokenConsole.OutConsole.Log.Insert(0, _Strb);
                OutspokenConsole.OutConsole.Refresh();
            }
        }

        #endregion
    }
}
