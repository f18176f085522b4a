/*
 * An expression node: an ordered members list alternates operands (values, variables, nested
 * expressions) with operators, and output records the type the expression yields. Eval chooses a
 * typed getter from output.type, falling back to requiredType when the type is Unset, and packs
 * the value into an SEExpressionEvalResult. GetBool reads members by their count: one member is
 * passed through, two members negate the second, and more members form a comparison or an And/Or
 * chain. GetInt, GetFloat and GetString fold the operands from left to right, using the operator
 * just before each operand. Nested expressions recurse through the same getters.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal class SEExpression : SEMember
    {
        public struct Output
        {
            public SEExpressionOutput type;
            /// <summary>If a custom variable has this output type, this expression can't override the output type</summary>
            public SEExpressionOutput requiredType;
            /// <summary>If TRUE, allows for only one override if there's no required type</summary>
            public bool isFlexible;

            public Output(SEExpressionOutput type, bool isFlexible = false)
            {
                // Resets every field to its default first, so requiredType starts at its default
                // value and isFlexible defaults to false.
                this = new Output();
                this.type = type;
                this.isFlexible = isFlexible;
            }
        }

        public Output output;
        /// <summary>
        /// Operands and operators alternate, so for any operand after the first, members[i - 1] is
        /// cast to SEOperator.
        /// </summary>
        public readonly List<SEMember> members = new List<SEMember>();

        public SEExpression(SEStatement statement, int startIndex, int endIndex) : base(statement, SEMemberType.Expression, startIndex, endIndex)
        {
        }

        public SEExpressionEvalResult Eval()
        {
            // An unset type falls back to requiredType, which may itself be Unset.
            SEExpressionOutput eventualOutput = output.type == SEExpressionOutput.Unset ? output.requiredType : output.type;
            // If members is empty this expression wasn't correctly parsed, so output.type can't really be BOOL here
            switch (eventualOutput) {
            case SEExpressionOutput.Unset:
                // With no usable type the result reports failure and all its value fields stay at
                // their defaults.
                return new SEExpressionEvalResult(false, SEExpressionOutput.Unset);
            case SEExpressionOutput.Bool: {
                bool result = GetBool();
                return new SEExpressionEvalResult(true, SEExpressionOutput.Bool) {
                    boolVal = result,
                    stringVal = result.ToString(),
                };
            }
            case SEExpressionOutput.Int: {
                var result = new SEExpressionEvalResult(true, SEExpressionOutput.Int) {
                    intVal = GetInt(),
                };
                // An Int result also fills floatVal and stringVal: 7 gives 7f and "7".
                result.floatVal = result.intVal;
                result.stringVal = result.intVal.ToString();
                return result;
            }
            case SEExpressionOutput.Float: {
                var result = new SEExpressionEvalResult(true, SEExpressionOutput.Float) {
                    floatVal = GetFloat(),
                };
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. The invariant
                // culture keeps the text as "2.5", never "2,5".
                result.intVal = (int)result.floatVal;
                result.stringVal = result.floatVal.ToString(CultureInfo.InvariantCulture);
                return result;
            }
            case SEExpressionOutput.String:
                // A String result leaves the numeric and bool fields at their defaults.
                return new SEExpressionEvalResult(true, SEExpressionOutput.String) {
                    stringVal = GetString(false),
                };
            }
            return new SEExpressionEvalResult(false, SEExpressionOutput.Unset);
        }
        
        public override bool GetBool()
        {
            int totMembers = members.Count;
            switch (totMembers) {
            case 1: // Ex//   (true)
                return members[0].GetBool();
            case 2: // Ex//   !exp
                // Two members means negation: only the second member is evaluated, and the first
                // is not read.
                return !members[1].GetBool();
            default: // Ex//   exp1 op exp2   |   op
                SEExpression exp1 = (SEExpression)members[0];
                SEOperator op = (SEOperator)members[1];
                SEExpression exp2 = (SEExpression)members[2];
                // Returns false when the left type is Unset, or when the two types differ and
                // aren't both numeric. Int with Float passes; Int with String fails.
                if (exp1.output.type == SEExpressionOutput.Unset || exp1.output.type != exp2.output.type
                    && (exp1.output.type == SEExpressionOutput.Float && exp2.output.type != SEExpressionOutput.Float && exp2.output.type != SEExpressionOutput.Int
                        || exp1.output.type == SEExpressionOutput.Int && exp2.output.type != SEExpressionOutput.Float && exp2.output.type != SEExpressionOutput.Int)
                ) {
                    return false;
                } else {
                    // Int against Float compares as Float, and Float against Int already uses
                    // Float, so mixed numbers never compare as ints.
                    switch (exp1.output.type == SEExpressionOutput.Int && exp2.output.type == SEExpressionOutput.Float ? SEExpressionOutput.Float : exp1.output.type) {
                    case SEExpressionOutput.Bool: {
                        // Check if members has && or ||
                        bool hasMultiComparisons = false;
                        // Any And or Or anywhere among the members switches to chain evaluation.
                        foreach (SEMember member in members) {
                            if (member.type == SEMemberType.Operator) {
                                var tempOp = (SEOperator)member;
                                if (tempOp.operType == SEOperatorType.And || tempOp.operType == SEOperatorType.Or) {
                                    hasMultiComparisons = true;
                                    break;
                                }
                            }
                        }

                        // Multi-comparison
                        if (hasMultiComparisons) {
                            bool globalCondition = false;
                            // The chain folds from left to right with no precedence, and only
                            // expression members are evaluated. And combines with the running
                            // value, while Or replaces it with the next operand unless it is
                            // already true. For a || b && c with a false, b true and c false, the
                            // running value goes false, then true, then false.
                            for (int i = 0; i < members.Count; ++i) {
                                SEMember member = members[i];
                                switch (member.type) {
                                case SEMemberType.Expression:
                                    bool expResult = ((SEExpression)member).GetBool();
                                    if (i == 0) {
                                        globalCondition = expResult;
                                    } else {
                                        var prevOp = (SEOperator)members[i - 1];
                                        switch (prevOp.operType) {
                                        case SEOperatorType.And:
                                            globalCondition = globalCondition && expResult;
                                            break;
                                        case SEOperatorType.Or:
                                            // Stops if it already knows that the result will be TRUE
                                            if (globalCondition) return true;
                                            globalCondition = expResult;
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                            return globalCondition;
                        }

                        // Regular comparison
                        bool val1 = exp1.GetBool();
                        bool val2 = exp2.GetBool();
                        // Bools support only Equal and Unequal; any other operator falls through
                        // to false.
                        switch (op.operType) {
                        case SEOperatorType.Equal:
                            return val1 == val2;
                        case SEOperatorType.Unequal:
                            return val1 != val2;
                        }
                    }
                        break;
                    case SEExpressionOutput.Int:
                        int iVal1 = exp1.GetInt();
                        int iVal2 = exp2.GetInt();
                        switch (op.operType) {
                        case SEOperatorType.Equal: return iVal1 == iVal2;
                        case SEOperatorType.Unequal: return iVal1 != iVal2;
                        case SEOperatorType.Greater: return iVal1 > iVal2;
                        case SEOperatorType.Lesser: return iVal1 < iVal2;
                        case SEOperatorType.GreaterOrEqual: return iVal1 >= iVal2;
                        case SEOperatorType.LessOrEqual: return iVal1 <= iVal2;
                        }
                        break;
                    case SEExpressionOutput.Float:
                        float fVal1 = exp1.GetFloat();
                        float fVal2 = exp2.GetFloat();
                        switch (op.operType) {
                        // Equality uses Mathf.Approximately, so tiny rounding differences count as
                        // equal. The ordering tests compare the exact values.
                        case SEOperatorType.Equal: return Mathf.Approximately(fVal1, fVal2);
                        case SEOperatorType.Unequal: return !Mathf.Approximately(fVal1, fVal2);
                        case SEOperatorType.Greater: return fVal1 > fVal2;
                        case SEOperatorType.Lesser: return fVal1 < fVal2;
                        case SEOperatorType.GreaterOrEqual: return fVal1 >= fVal2;
                        case SEOperatorType.LessOrEqual: return fVal1 <= fVal2;
                        }
                        break;
                    case SEExpressionOutput.String:
                        string sVal1 = exp1.GetString(false);
                        string sVal2 = exp2.GetString(false);
                        switch (op.operType) {
                        // String equality uses ==, an exact ordinal match; no ordering operators
                        // exist for strings.
                        case SEOperatorType.Equal: return sVal1 == sVal2;
                        case SEOperatorType.Unequal: return sVal1 != sVal2;
                        }
                        break;
                    }
                }
                break;
            }
            // Any type or operator combination not handled above yields false.
            return false;
        }

        public override int GetInt()
        {
            // Operators are skipped by the switch. The first operand sets the result and each
            // later one is added or subtracted: 5 - 2 + 1 gives 5, then 3, then 4. Any other
            // operator leaves the result unchanged.
            int result = 0;
            for (int i = 0; i < members.Count; ++i) {
                SEMember member = members[i];
                switch (member.type) {
                case SEMemberType.Expression:
                case SEMemberType.Variable:
                case SEMemberType.Value:
                    if (i == 0) {
                        result = member.GetInt();
                    } else {
                        int mbrVal = member.GetInt();
                        var prevOp = (SEOperator)members[i - 1];
                        switch (prevOp.operType) {
                        case SEOperatorType.Add:
                            result += mbrVal;
                            break;
                        case SEOperatorType.Subtract:
                            result -= mbrVal;
                            break;
                        }
                    }
                    break;
                }
            }
            return result;
        }

        public override float GetFloat()
        {
            // The same left-to-right fold, with Multiply and Divide added and no precedence: 2 + 3
            // * 4 gives 20, not 14. Dividing by zero follows float rules and gives infinity or
            // NaN.
            float result = 0;
            for (int i = 0; i < members.Count; ++i) {
                SEMember member = members[i];
                switch (member.type) {
                case SEMemberType.Expression:
                case SEMemberType.Variable:
                case SEMemberType.Value:
                    if (i == 0) {
                        result = member.GetFloat();
                    } else {
                        float mbrVal = member.GetFloat();
                        var prevOp = (SEOperator)members[i - 1];
                        switch (prevOp.operType) {
                        case SEOperatorType.Add:
                            result += mbrVal;
                            break;
                        case SEOperatorType.Subtract:
                            result -= mbrVal;
                            break;
                        case SEOperatorType.Multiply:
                            result *= mbrVal;
                            break;
                        case SEOperatorType.Divide:
                            result /= mbrVal;
                            break;
                        }
                    }
                    break;
                }
            }
            return result;
        }

        public override string GetString(bool ignoreMissingWarning = false)
        {
            // Concatenates every operand's text and never reads the operators: "a" and "b" give
            // "ab" whatever operator sits between them.
            string result = "";
            for (int i = 0; i < members.Count; ++i) {
                SEMember member = members[i];
                switch (member.type) {
                case SEMemberType.Expression:
                case SEMemberType.Variable:
                case SEMemberType.Value:
                    result += member.GetString(ignoreMissingWarning);
                    break;
                }
            }
            return result;
        }
    }
}
