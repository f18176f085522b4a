/*
 * Represents one statement of text. It holds the raw string, its position, the parsed members and,
 * for assignments, the target variable and the assignment operator. Parse stores the dialogue node
 * and the global and local variable stores, then runs a first and a second parsing pass; Evaluate
 * comes after it. For conditions Evaluate returns a bool result. For assignments it writes the new
 * value into the target variable and records the change in SPParser.ChangedVarsSummary.
 */
using System.Collections.Generic;
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal class SEStatement : SPElement
    {
        SEStatementType _type;
        public bool invalid = false;
        public readonly string unparsedString;
        public SEVariable definition;
        public SEOperator assignmentOperator;
        public readonly int startIndex;
        public readonly int endIndex;
        public bool isWithinBraces;
        public bool forceReturn; // If true, forces a failure at the end of a statement tag that isn't boxed

        /// <summary>
        /// Setting Invalid also sets invalid, and setting another type later does not clear it.
        /// </summary>
        public SEStatementType type {
            get { return _type; }
            set { _type = value; if (_type == SEStatementType.Invalid) invalid = true; }
        }

        public OutspokenVars globalVars { get; private set; }
        public OutspokenLocalVars localVars { get; private set; }
        public DialogueNode node { get; private set; }

        public int length { get { return unparsedString.Length; } }

        public readonly List<SEMember> members = new List<SEMember>();

        public SEStatement(string unparsedString, int startIndex, bool markAsInvalid = false) : base()
        {
            elementType = SPElementType.Statement;
            this.unparsedString = unparsedString;
            this.startIndex = startIndex;
            // endIndex is inclusive: a 5-character string starting at 10 ends at 14.
            endIndex = startIndex + unparsedString.Length - 1;
            if (markAsInvalid) type = SEStatementType.Invalid;
        }

        public void Parse(DialogueNode node, OutspokenVars globalVars, OutspokenLocalVars localVars, bool asCondition)
        {
            this.node = node;
            this.globalVars = globalVars;
            this.localVars = localVars;
            // The node and variable stores are assigned before the passes so that parsing and
            // later evaluation can reach them. DetermineOutput, for example, reads localVars
            // through this statement.
            this.Parse_FirstPass();
            this.Parse_SecondPass(asCondition);
        }
    
        public SEStatementEvalResult Evaluate(StringParserMode parseMode)
        {
            // An invalid statement is never evaluated and counts as a failure.
            if (invalid) {
                Outlogger.IntLogWarning("SEStatement.Evaluate", string.Format("Invalid statement found: {0}", unparsedString), false);
                return new SEStatementEvalResult(false);
            }

            // In these modes a statement of the skipped kind succeeds without being evaluated, so
            // assignments change nothing and conditions always pass.
            switch (parseMode) {
                case StringParserMode.IgnoreAssignments:
                    if (type == SEStatementType.Assignment) return new SEStatementEvalResult(true);
                    break;
                case StringParserMode.IgnoreConditions:
                    if (type == SEStatementType.Condition) return new SEStatementEvalResult(true);
                    break;
            }

            int iCount = members.Count;
            SEExpression expression = null;
            SEExpressionEvalResult expressionResult = default;
            // Only the first member is evaluated, and it is cast to SEExpression.
            if (iCount > 0) {
                expression = (SEExpression)members[0];
                expressionResult = expression.Eval();
                if (!expressionResult.success) return new SEStatementEvalResult(false, expressionResult.stringVal);
                // A non-assignment succeeds with its bool value when the output is Bool, and
                // otherwise simply succeeds. The string value is passed along in both cases.
                if (type != SEStatementType.Assignment) return new SEStatementEvalResult(expression.output.type == SEExpressionOutput.Bool ? expressionResult.boolVal : true, expressionResult.stringVal);
            }
        
            // Assignment operation

            ChangedVarsSummary.VarData varData = new ChangedVarsSummary.VarData(definition.id, definition.isLocal, definition.GetString(true));

            // varData was captured above, before any change, so it holds the old value, read with
            // the missing-value warning suppressed. The new value is attached when the change is
            // recorded.
            if (iCount == 0) {
                // No expression: either increment or decrement (assignmentOperator is required to be increment or decrement because of validation)
                int inc = assignmentOperator.operType == SEOperatorType.Increment ? 1 : -1;
                definition.SetInt(definition.GetInt() + inc);
                SPParser.ChangedVarsSummary.changedVars.Add(varData.SetStringValue(definition.GetString()));
                return new SEStatementEvalResult(true, definition.GetString());
            }
        
            // Determine output type
            DialogueVarType outputType;
            if (definition.isLocal) {
                // Local variables can be recycled as anything, so their type follows the expression output
                switch (expression.output.type) {
                    case SEExpressionOutput.Bool: outputType = DialogueVarType.Bool; break;
                    case SEExpressionOutput.Int: outputType = DialogueVarType.Int; break;
                    case SEExpressionOutput.Float: outputType = DialogueVarType.Float; break;
                    case SEExpressionOutput.String: outputType = DialogueVarType.String; break;
                    default:
                        // When the expression's own type stayed Unset, the type required during
                        // validation is used, and failing that, the local variable's stored type.
                        switch (expression.output.requiredType) {
                            case SEExpressionOutput.Bool: outputType = DialogueVarType.Bool; break;
                            case SEExpressionOutput.Int: outputType = DialogueVarType.Int; break;
                            case SEExpressionOutput.Float: outputType = DialogueVarType.Float; break;
                            case SEExpressionOutput.String: outputType = DialogueVarType.String; break;
                            default:
                                definition.RetrieveAndStoreLocalVarType();
                                outputType = definition.varType;
                                break;
                        }
                        break;
                }
            } else {
                outputType = definition.varType;
            }

            // Bool ignores the assignment operator and always assigns. Int handles =, += and -=;
            // Float also handles *= and /=; String handles = and += as concatenation. Any other
            // operator leaves the value unchanged, though the change is still recorded below.
            switch (outputType) {
                case DialogueVarType.Bool:
                    definition.SetBool(expressionResult.boolVal);
                    break;
                case DialogueVarType.Int:
                    switch (assignmentOperator.operType) {
                        case SEOperatorType.Assign: definition.SetInt(expressionResult.intVal); break;
                        case SEOperatorType.AddAndAssign: definition.SetInt(definition.GetInt() + expressionResult.intVal); break;
                        case SEOperatorType.SubtractAndAssign: definition.SetInt(definition.GetInt() - expressionResult.intVal); break;
                    }
                    break;
                case DialogueVarType.Float:
                    switch (assignmentOperator.operType) {
                        case SEOperatorType.Assign: definition.SetFloat(expressionResult.floatVal); break;
                        case SEOperatorType.AddAndAssign: definition.SetFloat(definition.GetFloat() + expressionResult.floatVal); break;
                        case SEOperatorType.SubtractAndAssign: definition.SetFloat(definition.GetFloat() - expressionResult.floatVal); break;
                        case SEOperatorType.MultiplyAndAssign: definition.SetFloat(definition.GetFloat() * expressionResult.floatVal); break;
                        case SEOperatorType.DivideAndAssign: definition.SetFloat(definition.GetFloat() / expressionResult.floatVal); break;
                    }
                    break;
                case DialogueVarType.String:
                    switch (assignmentOperator.operType) {
                        case SEOperatorType.Assign:
                            definition.SetString(expressionResult.stringVal);
                            break;
                        case SEOperatorType.AddAndAssign:
                            definition.SetString(definition.GetString() + expressionResult.stringVal);
                            break;
                    }
                    break;
            }
            // Each assignment that reaches this point is recorded with its old and new string
            // forms, even when the value did not change.
            SPParser.ChangedVarsSummary.changedVars.Add(varData.SetStringValue(definition.GetString()));
            return new SEStatementEvalResult(true, definition.GetString());
        }
    }
}
