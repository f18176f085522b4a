/*
 * Stores, for each text index of the current node, the parsed text along with assignment
 * statements and local variable id/value pairs that were recorded rather than applied, so they can
 * be applied later. The Try methods record this data only after currTxtIndex has been set to zero
 * or more. They grow the per-index storage on demand. Snapshots capture the text and the list
 * lengths so a caller can roll back anything added after them. Clear resets the index and empties
 * the lists, but it keeps the TextData entries and their parsedText for reuse.
 */
using System.Collections.Generic;
using DG.Outspoken.Core.DeStringParser.StringExpressionSystem;

namespace DG.Outspoken.Core
{
    internal class CurrentNodeData
    {
        /// <summary>
        /// A value of -1 means no text is selected, so every Try method becomes a no-op.
        /// </summary>
        public bool addAllowed { get { return currTxtIndex > -1; } }
        public int currTxtIndex = -1;

        Dialogue _dialogue;
        readonly List<TextData> _textData = new List<TextData>();

        #region Constructor

        public CurrentNodeData(Dialogue dialogue)
        {
            _dialogue = dialogue;
        }

        #endregion

        #region Public Methods

        public void Clear()
        {
            currTxtIndex = -1;
            foreach (TextData txtData in _textData) txtData.Clear();
        }

        public void TryAddStatement(SEStatement ignoredAssignStatement)
        {
            if (!addAllowed) return;

            // Makes sure an entry exists at the index. For example, index 2 on an empty list adds
            // three entries.
            FillTextDataUpTo(currTxtIndex);
            _textData[currTxtIndex].ignoredAssignStatements.Add(ignoredAssignStatement);
        }

        public void TryAddLocalVar(string ignoredLocalVarId, string ignoredLocalVarValue)
        {
            if (!addAllowed) return;

            FillTextDataUpTo(currTxtIndex);
            TextData currTextData = _textData[currTxtIndex];
            currTextData.ignoredLocalVars.Add(ignoredLocalVarId);
            currTextData.ignoredLocalVarsValues.Add(ignoredLocalVarValue);
        }

        public void TryAddParsedText(string parsedText)
        {
            if (!addAllowed) return;

            FillTextDataUpTo(currTxtIndex);
            _textData[currTxtIndex].parsedText = parsedText;
        }

        public TextDataSnapshot TryTakeSnapshot()
        {
            // With no current index, the snapshot's lengths are -1, and TryRevertToSnapshot treats
            // -1 as "leave this list untrimmed".
            if (!addAllowed) return new TextDataSnapshot("", -1, -1);

            FillTextDataUpTo(currTxtIndex);
            TextData txtData = _textData[currTxtIndex];
            return new TextDataSnapshot(txtData.parsedText, txtData.ignoredAssignStatements.Count, txtData.ignoredLocalVars.Count);
        }

        public void TryRevertToSnapshot(TextDataSnapshot snapshot)
        {
            if (!addAllowed) return;

            TextData txtData = _textData[currTxtIndex];

            txtData.parsedText = snapshot.parsedText;
            // Removes items from the end until the recorded length is reached. For example, five
            // statements with a snapshot length of 3 drops the last two. parsedText is restored in
            // every case.
            while (snapshot.ignoredAssignStatementsLength > -1 && txtData.ignoredAssignStatements.Count > snapshot.ignoredAssignStatementsLength) {
                txtData.ignoredAssignStatements.RemoveAt(txtData.ignoredAssignStatements.Count - 1);
            }
            while (snapshot.ignoredLocalVarsLength > -1 && txtData.ignoredLocalVars.Count > snapshot.ignoredLocalVarsLength) {
                txtData.ignoredLocalVars.RemoveAt(txtData.ignoredLocalVars.Count - 1);
            }
            // The values list is trimmed to the ids' recorded length so each id stays paired with
            // the value at the same position.
            while (snapshot.ignoredLocalVarsLength > -1 && txtData.ignoredLocalVarsValues.Count > snapshot.ignoredLocalVarsLength) {
                txtData.ignoredLocalVarsValues.RemoveAt(txtData.ignoredLocalVarsValues.Count - 1);
            }
        }

        public string GetParsedText(int forTextIndex)
        {
            // An index past the stored entries logs a warning and returns an empty string. For
            // example, with Count 2, index 2 fails because 2 < 3.
            if (_textData.Count < forTextIndex + 1) {
                Logging.Outlogger.IntLogWarning("CurrentNodeData.GetParsedText", "No stored data exists for index " + forTextIndex);
                return "";
            }
            return _textData[forTextIndex].parsedText;
        }

        public void ApplyStoredStatements(int forTextIndex)
        {
            if (_textData.Count < forTextIndex + 1) {
                Logging.Outlogger.IntLogWarning("CurrentNodeData.ApplyStoredStatements", "No stored data exists for index " + forTextIndex);
                return;
            }

            TextData textData = _textData[forTextIndex];
            // Statements are evaluated first, in the order they were recorded. Then each local
            // variable is set from the id and value that share its position.
            foreach (SEStatement statement in textData.ignoredAssignStatements) statement.Evaluate(StringParserMode.Default);
            for (int i = 0; i < textData.ignoredLocalVars.Count; i++) _dialogue.localVars.SetString(textData.ignoredLocalVars[i], textData.ignoredLocalVarsValues[i]);
        }

        #endregion

        #region Private

        /// <summary>
        /// Only adds entries and never removes them, so the list length always stays at least
        /// textIndex + 1 or its previous size.
        /// </summary>
        void FillTextDataUpTo(int textIndex)
        {
            while (_textData.Count < textIndex + 1) _textData.Add(new TextData());
        }

        class TextData
        {
            public string parsedText = "";
            public readonly List<SEStatement> ignoredAssignStatements = new List<SEStatement>();
            public readonly List<string> ignoredLocalVars = new List<string>();
            public readonly List<string> ignoredLocalVarsValues = new List<string>();

            public void Clear()
            {
                // parsedText is not reset here, so it is still readable until it is overwritten.
                ignoredAssignStatements.Clear();
                ignoredLocalVars.Clear();
                ignoredLocalVarsValues.Clear();
            }
        }

        #endregion

        /// <summary>
        /// The lengths are counts taken at the time of the snapshot, and -1 means the snapshot was
        /// taken with no text selected.
        /// </summary>
        public struct TextDataSnapshot
        {
            public string parsedText;
            public readonly int ignoredAssignStatementsLength;
            public readonly int ignoredLocalVarsLength;

            public TextDataSnapshot(string parsedText, int ignoredAssignStatementsLength, int ignoredLocalVarsLength)
            {
                this.parsedText = parsedText;
                this.ignoredAssignStatementsLength = ignoredAssignStatementsLength;
                this.ignoredLocalVarsLength = ignoredLocalVarsLength;
            }
        }
    }
}
