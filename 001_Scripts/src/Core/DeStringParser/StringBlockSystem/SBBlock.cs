using System;
using System.Collections.Generic;
using DG.Outspoken.Core.DeStringParser.StringExpressionSystem;
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core.DeStringParser.StringBlockSystem
{
    /// <summary>
    /// A string block, written as [condition:text0|text1|...].<para/>
    /// The condition (a statement without braces) chooses the text to show:
    /// if it's a bool TRUE shows the first text and FALSE the second one (or nothing),
    /// if it's a number it's the index of the text (the last one is used if the number is greater).<para/>
    /// Without a condition ([text0|text1|...]) "$count$" is used, which in a block condition starts from 0, so each visit shows the next text.<para/>
    /// Texts can contain statements and other blocks. Use \: and \| to write those characters inside a block
    /// </summary>
    internal class SBBlock : SPElement
    {
        const string _DefaultCondition = "$count$";

        public readonly int startIndex;
        public readonly int length;
        public readonly bool invalid;

        readonly string _original;
        readonly SEM_BlockStatement _condition;
        readonly List<SPString> _texts = new List<SPString>();

        public SBBlock(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, string str, int startIndex, int endIndex)
        {
            elementType = SPElementType.Block;
            this.startIndex = startIndex;
            // Length counts both brackets: startIndex 5 and endIndex 12 give 8 characters.
            length = endIndex - startIndex + 1;
            _original = str.Substring(startIndex, length);

            // Find the condition and the texts (ignoring what's inside statements and sub-blocks)
            int conditionEndIndex = -1;
            int textStartIndex = startIndex + 1;
            int subBlocksLevel = 0;
            bool isOpenStatement = false;
            bool textOpen = false;
            List<string> texts = new List<string>();
            // The outer brackets are skipped; only the content between them is split.
            for (int i = startIndex + 1; i < endIndex; ++i) {
                char c = str[i];
                // A backslash skips the next character, so \: and \| never split the block. The
                // backslash stays in the text until the Replace calls below remove it.
                if (c == '\\') {
                    ++i;
                    continue;
                }
                if (isOpenStatement) {
                    // Quotes toggle a string inside a statement, so a '}' within a quoted string
                    // doesn't close the statement.
                    if (c == '"') textOpen = !textOpen;
                    else if (c == '}' && !textOpen) isOpenStatement = false;
                    continue;
                }
                switch (c) {
                    case '{':
                        isOpenStatement = true;
                        break;
                    case '[':
                        ++subBlocksLevel;
                        break;
                    case ']':
                        --subBlocksLevel;
                        break;
                    case ':':
                        // Only the first top-level ':' that comes before any '|' ends the
                        // condition. Any later colon stays part of a text.
                        if (subBlocksLevel > 0 || conditionEndIndex != -1 || texts.Count > 0) break;
                        conditionEndIndex = i;
                        textStartIndex = i + 1;
                        break;
                    case '|':
                        if (subBlocksLevel > 0) break;
                        // Only '|' at this block's level separates texts. Separators inside
                        // sub-blocks belong to those sub-blocks.
                        texts.Add(str.Substring(textStartIndex, i - textStartIndex));
                        textStartIndex = i + 1;
                        break;
                }
            }
            // The last text is always added, so there is at least one text. A block with no '|'
            // has exactly one.
            texts.Add(str.Substring(textStartIndex, endIndex - textStartIndex));

            // A missing or whitespace-only condition falls back to $count$.
            string condition = conditionEndIndex == -1 ? "" : str.Substring(startIndex + 1, conditionEndIndex - startIndex - 1).Trim();
            _condition = new SEM_BlockStatement(condition.Length == 0 ? _DefaultCondition : condition, startIndex + 1);
            _condition.Parse(node, globalVars, localVars, false);
            // An assignment can't pick a text, so it makes the block invalid. So does any text
            // that can't be parsed (see below).
            invalid = _condition.invalid || _condition.type == SEStatementType.Assignment;
            foreach (string text in texts) {
                SPString spString = new SPString();
                SPParser.Parse(node, globalVars, localVars, text.Replace("\\:", ":").Replace("\\|", "|"), spString, false, false);
                if (spString.unparsable) invalid = true;
                _texts.Add(spString);
            }
        }

        /// <summary>Returns the chosen text, evaluated</summary>
        public string Evaluate(StringParserMode parseMode, CurrentNodeData currNodeData)
        {
            if (invalid) {
                Outlogger.IntLogWarning("SBBlock.Evaluate", string.Format("Invalid block found: {0}", _original));
                return "";
            }

            // The parsed condition is expected to hold a single expression as its first member.
            SEExpressionEvalResult result = ((SEExpression)_condition.members[0]).Eval();
            int index;
            switch (result.success ? result.outputType : SEExpressionOutput.Unset) {
                case SEExpressionOutput.Bool:
                    // FALSE picks the second text. With only one text, index 1 is out of range and
                    // the check below returns an empty string.
                    index = result.boolVal ? 0 : 1;
                    break;
                case SEExpressionOutput.Int:
                case SEExpressionOutput.Float:
                    // Clamped to the valid range. Negatives give 0 and values past the end give
                    // the last text: with 3 texts, 7 gives index 2. Float results use intVal,
                    // which is truncated.
                    index = Math.Min(Math.Max(result.intVal, 0), _texts.Count - 1);
                    break;
                default:
                    Outlogger.IntLogWarning("SBBlock.Evaluate", string.Format("Block condition is neither a bool nor a number: {0}", _original));
                    return "";
            }
            // Only a FALSE condition with a single text gets here.
            if (index >= _texts.Count) return "";
            return _texts[index].Evaluate(parseMode, SPParser.GetFreeStrb(), currNodeData).output;
        }
    }
}
