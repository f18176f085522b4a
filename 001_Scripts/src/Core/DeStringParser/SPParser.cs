using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.DeExtensions;
using DG.Outspoken.Core.Logging;
using StringBlockSystem = DG.Outspoken.Core.DeStringParser.StringBlockSystem;
using StringExpressionSystem = DG.Outspoken.Core.DeStringParser.StringExpressionSystem;

namespace DG.Outspoken.Core.DeStringParser
{
    /// <summary>
    /// Reference for developers:<para/>
    /// -<br/>
    /// A single DialogueText string is parsed into one or more SPStrings.<para/>
    /// Each SPString, once evaluated, contains one or more parseElements (<see cref="SPElement"/>).<para/>
    /// A parseElement can be a <see cref="StringExpressionSystem.SEStatement"/> (string expression) or a <see cref="StringBlockSystem.SBBlock"/> (string block).<para/>
    /// Both SEStatement and SBBlock can have children (SEStatements can have <see cref="StringExpressionSystem.SEMember"/>s and <see cref="StringExpressionSystem.SEOperator"/>s as children,
    /// which in turn can have other children, and SBBlocks can have <see cref="SEM_BlockStatement"/>s as children, which are SEStatements).<para/>
    /// This allows for individual parsing of each element and easy identification of string blocks relative to string expressions.
    /// </summary>
    internal static class SPParser
    {
        internal static void Init()
        {
            // charsToRemove becomes the body of a regex character class, so each of its chars is
            // stripped anywhere in the string. If it is empty or whitespace, the pattern stays
            // null.
            if (!OutspokenData.I.options.charsToRemove.IsNullOrEmpty(considerWhitespaceEmpty: true)) {
                _autoRemoveCharsPattern = new Regex("["+OutspokenData.I.options.charsToRemove+"]");
            }
        }
        private static Regex _autoRemoveCharsPattern;

        /// <summary>
        /// This one instance is shared. Evaluate clears it at the start unless setupDialogueMode is
        /// set.
        /// </summary>
        public static readonly ChangedVarsSummary ChangedVarsSummary = new ChangedVarsSummary();
        /// <summary>
        /// When true, changes build up across calls, and Evaluate neither clears nor finalizes
        /// them.
        /// </summary>
        public static bool setupDialogueMode = false;
        /// <summary>
        /// Evaluate and EvaluateAsSingleCondition both re-parse into this instance, so these calls
        /// must not nest while a result is still in use.
        /// </summary>
        static readonly SPString _ReusableSPString = new SPString(0);

        #region Public Methods

        /// <summary>
        /// Parses the string to convert any string block or expression into the relative result.<para/>
        /// NOTE: since complex strings with multiple blocks and statements create new SPString instances, while evaluating simpler strings might return a cached instance, NEVER edit the result.
        /// </summary>
        public static string Evaluate(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, string str, StringParserMode parseMode, CurrentNodeData currNodeData)
        {
            if (!setupDialogueMode) ChangedVarsSummary.Clear();

            // Removal happens before parsing, so configured chars are also stripped from inside
            // expressions and blocks.
            str = AutoRemoveChars(str);
            
            Parse(node, globalVars, localVars, str, _ReusableSPString, false, false);
            string result = _ReusableSPString.Evaluate(parseMode, null, currNodeData).output;
            if (result.IsNullOrEmpty(true)) {
                // Output can be empty while vars still changed, for example "{a=1}". Strings of 2
                // chars or fewer skip finalizing.
                if (!str.IsNullOrEmpty(true) && str.Length > 2 && !setupDialogueMode) FinalizeChangedVarsProcess();
                return result;
            }
            // clear=true empties every pooled builder, which is fine here because result is
            // already a string.
            StringBuilder result_strb = GetFreeStrb(true);
            int resultLen = result.Length;
            for (int i = 0; i < resultLen; ++i) {
                char c = result[i];
                // A backslash before { } [ or ] is dropped and the bracket is kept. Example:
                // "\[x\]" becomes "[x]". Any other backslash, or one at the very end, is kept.
                if (c == '\\') { // ESCAPE CHARS
                    if (i < resultLen - 1) {
                        char nextC = result[i + 1];
                        switch (nextC) {
                        case '{':
                        case '}':
                        case '[':
                        case ']':
                            result_strb.Append(nextC);
                            i++;
                            break;
                        default:
                            result_strb.Append(c);
                            break;
                        }
                    } else result_strb.Append(c);
                } else {
                    result_strb.Append(c);
                }
            }
            // Trimming removes the whitespace left at the ends by elements that produced no
            // output.
            result = result_strb.ToString().Trim();
            if (!setupDialogueMode) FinalizeChangedVarsProcess();
            return result;
        }

        /// <summary>Parses a SINGLE condition using <see cref="StringParserMode.IgnoreAssignments"/></summary>
        public static bool EvaluateAsSingleCondition(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, string str)
        {
            // The whole string becomes one statement, with no scan for blocks or braces.
            Parse(node, globalVars, localVars, str, _ReusableSPString, asSingleStatement: true, asCondition: true);
            return _ReusableSPString.EvaluateAsSingleCondition();
        }

        public static void Parse(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, string str, SPString spString, bool asSingleStatement, bool asCondition)
        {
            // Using a recursive method won't work with multiple spStrings parsing in parallel
            // unless external method handles variables
            spString.Reset(str);
            int len = str.Length;
            // An empty string leaves no elements, so Evaluate returns it as is.
            if (len == 0) return;
            if (asSingleStatement) {
                if (spString.parseElements == null) spString.parseElements = new List<SPElement>();
                StringExpressionSystem.SEStatement newStatement = new StringExpressionSystem.SEStatement(str, 0, false);
                newStatement.Parse(node, globalVars, localVars, asCondition);
                spString.parseElements.Add(newStatement);
                return;
            }
            bool isOpenStatement = false;
            bool isForceReturn = false;
            int newStatementStartIndex = -1;
            bool textOpen = false; // If TRUE we're inside "text"

            for (int i = 0; i < len; ++i) {
                char c = str[i];
                if (!isOpenStatement && c == '[') {
                    // An escaped [ is plain text. A [ inside an open statement is part of that
                    // statement.
                    if (i == 0 || str[i - 1] != '\\') {
                        // Start of SBBlock
                        int blockLen = ParseBlock(node, globalVars, localVars, str, spString, i);
                        // An unclosed block makes the whole string unparsable, and Evaluate then
                        // returns the original text.
                        if (blockLen == -1) {
                            spString.unparsable = true;
                            return;
                        }
                        // The -1 offsets the loop's ++i. Example: a block at 5 with length 4 spans
                        // 5..8, so i becomes 8 and scanning resumes at 9.
                        i += blockLen - 1;
                        continue;
                    }
                }
                // Text
                if (isOpenStatement && c == '"') {
                    if (i == 0 || str[i - 1] != '\\') {
                        textOpen = !textOpen;
                    }
                }

                if (!textOpen) {
                    if (isOpenStatement) {
                        // A second unescaped { inside an open statement marks it forceReturn. The
                        // statement still ends at the first unescaped }.
                        if (c == '{' && str[i - 1] != '\\') isForceReturn = true;
                        else if (c == '}' && str[i - 1] != '\\') {
                            // End of a SEStatement
                            if (spString.parseElements == null) spString.parseElements = new List<SPElement>();
                            // The substring includes both braces, and startIndex is the position
                            // of the opening brace.
                            StringExpressionSystem.SEStatement newStatement = new StringExpressionSystem.SEStatement(
                                str.Substring(newStatementStartIndex, i - newStatementStartIndex + 1), newStatementStartIndex
                            ) { forceReturn = isForceReturn };
                            newStatement.Parse(node, globalVars, localVars, asCondition);
                            spString.parseElements.Add(newStatement);
                            isOpenStatement = false;
                        }
                    } else if (c == '{') {
                        if (i == 0 || str[i - 1] != '\\') {
                            // Start of a SEStatement
                            newStatementStartIndex = i;
                            isOpenStatement = true;
                            isForceReturn = false;
                        }
                    }
                }
            }
            // An unclosed { makes the whole string unparsable.
            if (isOpenStatement) spString.unparsable = true;
        }

        #endregion

        // To avoid instantiating Changed Vars each time, clearing and reusing the same instance over and over
        public static void FinalizeChangedVarsProcess(bool dispatchEvents = true)
        {
            // Sanitize runs before the check, so a var that was changed and then restored is not
            // reported.
            ChangedVarsSummary.Sanitize();
            if (ChangedVarsSummary.hasChangedVars) {
                if (Outlogger.enabledAndVerbose) Outlogger.IntLogVerbose("Changed Vars" + (dispatchEvents ? "" : " (event dispatching disabled)"), "\n" + ChangedVarsSummary.ToString(), senderColor:"e0b428");
                // Listeners receive the shared instance, which is cleared on the next Evaluate.
                if (dispatchEvents) OutspokenNotifier.DispatchOnVarsChanged(ChangedVarsSummary);
            }
        }

        #region Internal Methods

        /// <summary>
        /// Builders are reused by index. Each GetFreeStrb call hands out the next one.
        /// </summary>
        static readonly List<StringBuilder> _StrbsPool = new List<StringBuilder>();
        static int _nextFreeStrbIndex = 0;

        // Returns a free sb instance, and clears it if requested (always use this in one-time use methods)
        // Use _nextFreeStrbIndex to mark which sb to free when done using it
        public static StringBuilder GetFreeStrb(bool clear = false)
        {
            // clear empties every pooled builder and restarts from index 0, including builders a
            // caller is still using.
            if (clear) {
                int len = _StrbsPool.Count;
                for (int i = 0; i < len; ++i) _StrbsPool[i].Length = 0;
                _nextFreeStrbIndex = 0;
            }
            // The pool grows only when all existing builders are handed out.
            if (_nextFreeStrbIndex > _StrbsPool.Count - 1) {
                var newStrb = new StringBuilder();
                _StrbsPool.Add(newStrb);
            }
            _nextFreeStrbIndex++;
            return _StrbsPool[_nextFreeStrbIndex - 1];
        }

        // Returns length
        static int ParseBlock(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, string str, SPString spString, int startIndex)
        {
            int len = str.Length;
            for (int i = startIndex + 1; i < len; ++i) {
                char c = str[i];
                // i starts at startIndex+1, so str[i - 1] is always in range.
                if (c == '[' && str[i - 1] != '\\') {
                    // Sub-block
                    int subLen = ParseBlock(node, globalVars, localVars, str, null, i);
                    if (subLen == -1) return -1;
                    i += subLen - 1;
                } else if (c == ']' && str[i - 1] != '\\') {
                    // This is the end of the block: create blocks
                    StringBlockSystem.SBBlock newBlock = new StringBlockSystem.SBBlock(node, globalVars, localVars, str, startIndex, i);
                    if (spString != null) {
                        // Top block, must go inside the spString
                        if (spString.parseElements == null) spString.parseElements = new List<SPElement>();
                        spString.parseElements.Add(newBlock);
                    }
                    return newBlock.length;
                }
            }
            // There is no closing ], and the -1 propagates up to mark the string unparsable.
            return -1;
        }

        static string AutoRemoveChars(string s)
        {
            if (_autoRemoveCharsPattern != null) return _autoRemoveCharsPattern.Replace(s, "");
            return s;
        }

        #endregion
    }
}
