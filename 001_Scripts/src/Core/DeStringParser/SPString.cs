/*
 * Holds one source string and the ordered list of statements and blocks that SPParser.Parse puts
 * into it after Reset. Evaluate rebuilds the output from that list. It copies the literal text
 * between elements straight from original and splices in each element's evaluated result. Before
 * any element is evaluated, a pre-pass checks every non-forced condition, and one failing
 * condition empties the whole output. Reset clears the per-string state so a single instance can
 * be parsed again. Validate, Evaluate and the counting helpers all read the same parseElements
 * list, so it must be filled before they are called.
 */
using System.Collections.Generic;
using System.Text;
using DG.Outspoken.Core.DeStringParser.StringBlockSystem;
using DG.Outspoken.Core.DeStringParser.StringExpressionSystem;
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core.DeStringParser
{
    internal class SPString
    {
        public string original { get; private set; }
        /// <summary>
        /// Set by the parser on an unclosed statement or block. Evaluate then logs a warning and
        /// returns original unchanged, and EvaluateAsSingleCondition returns false.
        /// </summary>
        public bool unparsable;
        /// <summary>
        /// Offset of this string; it is set only by the constructor and Reset keeps it.
        /// </summary>
        public int startIndex { get; private set; }
        /// <summary>
        /// Inclusive end: with startIndex 0 and length 5 it is 4, and an empty string gives
        /// startIndex - 1.
        /// </summary>
        public int endIndex { get; private set; }
        public int length { get; private set; }
        /// <summary>
        /// May be null until the parser adds the first element. Elements sit in order of their
        /// position in original, and Evaluate's copying of literal text depends on that order.
        /// </summary>
        public List<SPElement> parseElements;
        
        public bool hasParseElements { get { return parseElements != null && parseElements.Count > 0; }}

        /// <summary>
        /// NOTE: since complex strings with multiple blocks and statements create new SPString instances, instead of using a cached instance, NEVER edit the result.
        /// </summary>
        public SPString(int startIndex = 0)
        {
            this.startIndex = startIndex;
        }
        /// <summary>Sets the string to parse (also to parse again, avoiding instantiating another SPString)</summary>
        public void Reset(string str)
        {
            original = str;
            unparsable = false;
            length = str.Length;
            endIndex = startIndex + length - 1;
            // The list is cleared rather than replaced, so the same instance is reused and old
            // elements don't survive into the new parse.
            if (parseElements != null) parseElements.Clear();
        }

        /// <summary>
        /// Checks if this SPString is valid (all blocks valid, and if asSingleCondition is TRUE also the SPString must have one statement which is a condition)<para/>
        /// NOTE: doesn't check string expressions validity.
        /// </summary>
        /// <remarks>
        /// Considered valid when:
        /// <para/>- No parse elements.
        /// <para/>- Valid single condition (if asSingleCondition is true):<br/>
        /// with only 1 statement with starting index 0, which is a condition with valid members.
        /// <para/>- Valid generic strings (asSingleCondition is false):<br/>
        /// all statements are valid, all Blocks are valid.
        /// </remarks>
        public bool Validate(bool asSingleCondition, bool forceReturnAllowed)
        {
            int totStatements = TotStatements();
            int totBlocks = TotBlocks();
            
            if (asSingleCondition) {
                // A single condition needs exactly one statement and no blocks.
                if (totStatements != 1 || totBlocks > 0) return false;
                SEStatement statement = GetFirstStatement();
                // The condition must start at the very first character, so no leading text is
                // allowed.
                if (statement.startIndex != 0 || statement.type != SEStatementType.Condition) return false;
                if (!forceReturnAllowed && statement.forceReturn) return false;
            } else {
                // With nothing parsed the string counts as valid, and the loop below never touches
                // the list.
                if (totStatements == 0 && totBlocks == 0) return true;
                foreach (SPElement element in parseElements) {
                    switch (element.elementType) {
                    case SPElementType.Statement:
                        SEStatement statement = (SEStatement)element;
                        // && binds tighter than ||, so this fails on an invalid statement, or on a
                        // forced-return statement when those aren't allowed.
                        if (statement.type == SEStatementType.Invalid || !forceReturnAllowed && statement.forceReturn) return false;
                        break;
                    case SPElementType.Block:
                        if (((SBBlock)element).invalid) return false;
                        break;
                    }
                }
            }
        
            return true;
        }

        /// <summary>
        /// Evaluates this SPString
        /// </summary>
        /// <param name="currNodeData">If you want to check for changed stuff like text selections or list counts (probably only used by the Engine), pass a ref of a new <see cref="CurrentNodeData"/> instance</param>
        public SPStringEvalResult Evaluate(StringParserMode parseMode = StringParserMode.Default, StringBuilder strb = null, CurrentNodeData currNodeData = null)
        {
            if (unparsable) {
                Outlogger.IntLogWarning("Evaluate", string.Format("string \"{0}\" is unparsable", original));
                return new SPStringEvalResult(original);
            }
            int totStatements = TotStatements();
            int totBlocks = TotBlocks();
            // Plain text with no elements is returned as is, without clearing the shared builder
            // pool.
            if (totStatements == 0 && totBlocks == 0) return new SPStringEvalResult(original);

            // GetFreeStrb(true) empties every pooled builder and restarts the pool, so a builder
            // handed out earlier is cleared too.
            if (strb == null) strb = SPParser.GetFreeStrb(true);

            // PRE CONDITIONS CHECK
            for (int i = 0; i < parseElements.Count; ++i) {
                SPElement element = parseElements[i];
                if (element.elementType == SPElementType.Statement) {
                    SEStatement statement = (SEStatement)element;
                    if (!statement.forceReturn && statement.type == SEStatementType.Condition) {
                        if (!statement.Evaluate(StringParserMode.IgnoreAssignments).success) return new SPStringEvalResult("", true);
                    }
                }
            }

            // Index of the next character of original not yet copied to strb.
            int lastIndexInExcludedStr = 0; // Used to append the original string
            for (int i = 0; i < parseElements.Count; ++i) {
                SPElement element = parseElements[i];
                switch (element.elementType) {
                case SPElementType.Statement:
                    SEStatement statement = (SEStatement)element;
                    strb.MoveTo(original, ref lastIndexInExcludedStr, statement.startIndex - 1);
                    lastIndexInExcludedStr += statement.length;
                    // Conditions don't get appended in the final string
                    if (!statement.forceReturn && statement.type == SEStatementType.Condition) continue;

                    // Forced-return statements are evaluated in Default mode even when the caller
                    // asked to ignore assignments.
                    StringParserMode statementParseMode = parseMode == StringParserMode.IgnoreAssignments && statement.forceReturn
                        ? StringParserMode.Default : parseMode;
                    SEStatementEvalResult statementEvalResult = statement.Evaluate(statementParseMode);
                    switch (statement.type) {
                    case SEStatementType.Condition:
                        // Only forced-return conditions reach this point, and their return value
                        // is written into the text.
                        strb.Append(statementEvalResult.returnValue);
                        break;
                    case SEStatementType.Assignment:
                        if (statement.forceReturn && statementEvalResult.returnValue != null && statementEvalResult.success) {
                            strb.Append(statementEvalResult.returnValue);
                        } else if (currNodeData != null) currNodeData.TryAddStatement(statement);
                        break;
                    default:
                        if (statementEvalResult.returnValue != null && statementEvalResult.success) {
                            strb.Append(statementEvalResult.returnValue);
                        }
                        break;
                    }
                    break;
                case SPElementType.Block:
                    SBBlock block = (SBBlock)element;
                    strb.MoveTo(original, ref lastIndexInExcludedStr, block.startIndex - 1);
                    // Block text is replaced by the block's own evaluation; the index then skips
                    // the block's full length.
                    strb.Append(block.Evaluate(parseMode, currNodeData));
                    lastIndexInExcludedStr += block.length;
                    break;
                }
            }
            // Copies any text after the last element.
            if (lastIndexInExcludedStr < original.Length) strb.MoveTo(original, ref lastIndexInExcludedStr, original.Length - 1);
            return new SPStringEvalResult(strb.ToString());
        }

        /// <summary>
        /// True only when every element is a statement of type Condition that succeeds. A null list
        /// gives false, and a non-null empty list gives true.
        /// </summary>
        public bool EvaluateAsSingleCondition()
        {
            if (unparsable) {
                Outlogger.IntLogWarning("EvaluateAsSingleCondition", string.Format("string \"{0}\" is unparsable", original));
                return false;
            }
            if (parseElements == null) return false;
            foreach (SPElement element in parseElements) {
                if (element.elementType != SPElementType.Statement) return false;
                SEStatement statement = (SEStatement)element;
                if (statement.type != SEStatementType.Condition || !statement.Evaluate(StringParserMode.IgnoreAssignments).success) return false;
            }
            return true;
        }

        public bool IsConditional()
        {
            // Any condition counts, forced-return ones included.
            if (!hasParseElements) return false;
            foreach (SPElement element in parseElements) {
                if (element.elementType == SPElementType.Statement) {
                    if (((SEStatement)element).type == SEStatementType.Condition) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Number of statement elements; used with TotBlocks for the early exits in Validate and
        /// Evaluate.
        /// </summary>
        public int TotStatements()
        {
            if (parseElements == null || parseElements.Count == 0) return 0;
            int tot = 0;
            for (int i = 0; i < parseElements.Count; ++i) {
                if (parseElements[i].elementType == SPElementType.Statement) ++tot;
            }
            return tot;
        }

        public int TotBlocks()
        {
            if (parseElements == null || parseElements.Count == 0) return 0;
            int tot = 0;
            for (int i = 0; i < parseElements.Count; ++i) {
                if (parseElements[i].elementType == SPElementType.Block) ++tot;
            }
            return tot;
        }

        /// <summary>
        /// Returns null when there is no statement; Validate calls it only after counting exactly
        /// one.
        /// </summary>
        SEStatement GetFirstStatement()
        {
            if (parseElements == null || parseElements.Count == 0) return null;
            foreach (SPElement element in parseElements) {
                if (element.elementType == SPElementType.Statement) return (SEStatement)element;
            }
            return null;
        }
    }
}
