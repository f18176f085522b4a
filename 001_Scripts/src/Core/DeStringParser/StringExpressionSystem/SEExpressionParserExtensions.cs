/*
 * Type-checks a parsed expression and rewrites its member list in place so that the order of
 * evaluation is explicit. Parse_AndValidate asks DetermineOutput for the result type and checks it
 * against the caller's required type with OutputIsValid. For Bool results it wraps the operands
 * around each logical operator, then each relational operator, into nested SEExpressions and
 * validates each one recursively. Non-bool expressions are checked by member count, and runs of
 * multiply/divide are wrapped so they bind tighter than add/subtract. Each nesting step changes
 * expression.members, so a false return can leave the list partly restructured.
 */
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal static class SEExpressionParserExtensions
    {
        /// <summary>
        /// Returns false at the first failed check, including one in any nested expression. A
        /// requiredOutput of Unset accepts any type.
        /// </summary>
        public static bool Parse_AndValidate(this SEExpression expression, SEExpressionOutput requiredOutput)
        {
            // Recorded so that SEStatement.Evaluate can fall back on it when a local variable is
            // assigned from an expression whose own type stays Unset.
            expression.output.requiredType = requiredOutput;
            // Determine output type
            SEExpression.Output determinedOutput = DetermineOutput(expression);
            expression.output.type = determinedOutput.type;
            expression.output.isFlexible = determinedOutput.isFlexible;
            // A flexible result, meaning one decided by a local, non-special variable, takes the
            // required type instead of being checked against it. For example, a local numeric
            // variable required as String becomes String here.
            if (expression.output.isFlexible && requiredOutput != SEExpressionOutput.Unset) expression.output.type = requiredOutput;
            else if (!OutputIsValid(expression.output, requiredOutput)) return false;

            // Bool expressions are evaluated in this order:
            // - Logical
            // - Relational
            // - Recursively call this method
            // - Validate

            int iCount = expression.members.Count;
            // Only Bool results are restructured around logical and relational operators.
            // Everything else goes to the member-count checks below, and so does a Bool expression
            // with no top-level relational operator.
            if (expression.output.type == SEExpressionOutput.Bool) {
                // Logical
                int iRef = iCount;
                bool hasFoundOperator = false;
                // Scans right to left, so each removal happens at indices greater than i and i
                // stays valid. Trace for a && b || c: || at 3 nests [c], && at 1 nests [b], and
                // index 0 nests [a], leaving [(a), &&, (b), ||, (c)]. Not is excluded because it
                // is a unary prefix, not a separator.
                for (int i = iCount - 1; i > -1; --i) {
                    // Index 0 counts as a split point only after an operator was found, so the
                    // leftmost operand run is nested too. An expression with no logical operator
                    // is left untouched.
                    if (i == 0 && hasFoundOperator || expression.members[i] is SEOperator operator_ && operator_.operCategory == SEOperatorCategory.Logical && operator_.operType != SEOperatorType.Not) {
                        // Nest everything that's within this operator
                        int nestIndex = i == 0 ? i : i + 1;
                        // The nested expression spans the source text from the start of the first
                        // moved member to the end of the last one.
                        SEExpression nestExpr = new SEExpression(expression.statement, expression.members[nestIndex].startIndex, expression.members[iRef - 1].endIndex);
                        while (nestIndex < iRef) {
                            nestExpr.members.Add(expression.members[nestIndex]);
                            expression.members.RemoveAt(nestIndex);
                            --iRef;
                        }
                        // After the removals iRef equals nestIndex, so the new expression takes
                        // the place of the members it absorbed.
                        expression.members.Insert(iRef, nestExpr);
                        // Validate nested expression and return false if invalid
                        if (nestExpr.Parse_AndValidate(expression.output.type) == false) {
                            return false;
                        }

                        // The operator itself stays at index i, so the next run ends just before
                        // it.
                        iRef = i;
                        hasFoundOperator = true;
                    }
                }

                // Relational
                iCount = iRef = expression.members.Count;
                hasFoundOperator = false;
                for (int i = iCount - 1; i > -1; --i) {
                    // Uses the same right-to-left nesting: a + 1 > b becomes [(a + 1), >, (b)].
                    // Each side is validated with Unset because its type need not be Bool.
                    if (i == 0 && hasFoundOperator || expression.members[i] is SEOperator operator_ && operator_.operCategory == SEOperatorCategory.Relational) {
                        // Nest everything that's within this operator
                        int nestIndex = i == 0 ? i : i + 1;
                        SEExpression nestExpr = new SEExpression(expression.statement, expression.members[nestIndex].startIndex, expression.members[iRef - 1].endIndex);
                        while (nestIndex < iRef) {
                            nestExpr.members.Add(expression.members[nestIndex]);
                            expression.members.RemoveAt(nestIndex);
                            --iRef;
                        }
                        expression.members.Insert(iRef, nestExpr);
                        // Validate nested expression and return false if invalid
                        if (nestExpr.Parse_AndValidate(SEExpressionOutput.Unset) == false) {
                            return false;
                        }
                        iRef = i;
                        hasFoundOperator = true;
                    }
                }
                
                // True only when a relational operator was at top level. In that case this block
                // always returns.
                if (hasFoundOperator) {
                    // Make sure there are only 3 elements (2 members + relational operator) and return false if not,
                    // as it means we have incorrectly nested relational operators in this bool expression (example: 1 > 2 > 3)
                    if (expression.members.Count != 3) {
                        return false;
                    }
                    
                    // Validate member expression
                    SEExpression member0Expr = (SEExpression)expression.members[0];
                    SEExpression member2Expr = (SEExpression)expression.members[2];
                    if (member0Expr.Parse_AndValidate(SEExpressionOutput.Unset) == false) return false; // This is different from expression because it can have different types from it
                    // The right side must match the left side's type, though OutputIsValid still
                    // treats int and float as interchangeable. For example, "a" == 1 fails here
                    // because Int is checked against String.
                    if (member2Expr.Parse_AndValidate(member0Expr.output.type) == false) return false;
                    // Check if relational operator is valid for input type (for string we only want equal and unequal)
                    SEOperatorType relOperType = ((SEOperator)expression.members[1]).operType;
                    if (RelationOperatorTypeIsValidFor(relOperType, member0Expr.output.type) == false) return false;
                    if (RelationOperatorTypeIsValidFor(relOperType, member2Expr.output.type) == false) return false;
                    
                    return true;
                }
            }
            
            // Float / Int / String

            iCount = expression.members.Count;
            // From here the member count decides what is allowed. A Bool expression whose logical
            // operators were nested also arrives here, with nested expressions and logical
            // operators as its members.
            switch (iCount) {
                case 1:
                    // Was [Boolean variable] so output should already be set correctly
                    return OutputIsValid(expression.output, requiredOutput);
                case 2:
                    // Only Boolean ! operator or increment/decrement operators are allowed
                    SEMember member0 = expression.members[0];
                    SEMember member1 = expression.members[1];
                    if (member0.type == SEMemberType.Operator) {
                        if (((SEOperator)member0).operType != SEOperatorType.Not) return false;
                        switch (member1.type) {
                            case SEMemberType.Value: return ((SEValue)member1).valueType == SEValueType.Bool;
                            case SEMemberType.Variable:
                                SEVariable var = (SEVariable)member1;
                                // A local, non-special variable is accepted with no type check.
                                if (var.isLocal && !var.isSpecial) return true;
                                return var.varType == DialogueVarType.Bool;
                        }
                    } else {
                        SEOperator operator_ = member1 as SEOperator;
                        // The second member must be ++ or --, so x++ passes and two operands side
                        // by side do not.
                        if (operator_ == null || operator_.operType != SEOperatorType.Increment && operator_.operType != SEOperatorType.Decrement) {
                            return false;
                        }
                        switch (member0.type) {
                            case SEMemberType.Value: return ((SEValue)member0).isNumber;
                            case SEMemberType.Variable: return ((SEVariable)member0).isNumber;
                        }
                    }
                    // Reached when the operand's member type is neither Value nor Variable.
                    return false;
                default:
                    // String operands are allowed only when the output is String or still Unset.
                    // Bool values and bool variables are rejected in every case.
                    bool noBoolsOrStrings = expression.output.type != SEExpressionOutput.Unset && expression.output.type != SEExpressionOutput.String;
                    foreach (SEMember member in expression.members) {
                        switch (member.type) {
                            case SEMemberType.Value:
                                SEValue val = (SEValue)member;
                                if (val.valueType == SEValueType.Bool || noBoolsOrStrings && val.valueType == SEValueType.String) {
                                    return false;
                                }
                                break;
                            case SEMemberType.Variable:
                                SEVariable var = (SEVariable)member;
                                if (var.varType == DialogueVarType.Bool || noBoolsOrStrings && var.varType == DialogueVarType.String) {
                                    return false;
                                }
                                break;
                            case SEMemberType.Operator:
                                if (((SEOperator)member).operType == SEOperatorType.Not) {
                                    return false;
                                }
                                break;
                        }
                    }
                    // Nest contiguous multiply/divide operators so they take priority
                    // e.g.: 1 + 2 * 3 - 4 becomes 1 + (2 * 3) - 4
                    iCount = expression.members.Count;
                    if (iCount > 4) { // We need at least 5 members to nest (1 * 2 * 3)
                        // Scans right to left, so the first multiply/divide found is the rightmost
                        // of its series, and start = i + 1 is the series' last operand.
                        for (int i = iCount - 1; i > -1; --i) {
                            SEMember member = expression.members[i];
                            if (member.type == SEMemberType.Operator) {
                                SEOperator operator_ = (SEOperator)member;
                                if (operator_.operType != SEOperatorType.Multiply && operator_.operType != SEOperatorType.Divide) {
                                    continue;
                                }
                                // i is either the end of a multiply/divide series or somewhere in the middle.
                                // e.g.: 1 * 2 * 3 or 1 * 2 * 3 -
                                int start = i + 1;
                                int end = i;
                                // Walks left past operands and further multiply/divide operators.
                                // It stops at the first other operator or at index 0.
                                while (end > 0) {
                                    --end;
                                    SEMember innerMember = expression.members[end];
                                    if (innerMember.type == SEMemberType.Operator) {
                                        SEOperator innerOperMember = (SEOperator)innerMember;
                                        if (innerOperMember.operType != SEOperatorType.Multiply && innerOperMember.operType != SEOperatorType.Divide) {
                                            // End of series reached
                                            break;
                                        }
                                    }
                                }
                                // Continue from the start of the series
                                i = end;
                                // Trace for 1 * 2 * 3 (5 members): the walk reaches end 0 and
                                // start is 4, the last index, so nothing is nested.
                                if (end == 0 && start == iCount - 1) {
                                    // We're covering the entire expression, so we don't need to nest
                                    continue;
                                }
                                // When the walk stopped on another operator, end points at that
                                // operator, so it moves one step right to the series' first
                                // operand. At 0 the series starts at the first member. Trace for 1
                                // + 2 * 3 - 4: * at 3 gives start 4, the walk stops on + at 1, end
                                // becomes 2, and members 2..4 are nested.
                                if (end > 0) {
                                    ++end;
                                }
                                SEExpression nestExpr = new SEExpression(expression.statement, expression.members[end].startIndex, expression.members[start].endIndex);
                                // Removing at the same index each time shifts the next member into
                                // place. start - end + 1 members are moved, 3 in the trace above.
                                for (int mCount = start - end + 1; mCount > 0; --mCount) {
                                    nestExpr.members.Add(expression.members[end]);
                                    expression.members.RemoveAt(end);
                                }
                                // The loop then continues left of end, so the indices it still
                                // visits are not affected by the replacement.
                                expression.members.Insert(end, nestExpr);
                                // Validate nested expression and return false if invalid
                                if (nestExpr.Parse_AndValidate(SEExpressionOutput.Float) == false) {
                                    return false;
                                }
                            }
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Decides the result type from operators first, then from members, and returns at the
        /// first decisive one. isFlexible is set only when the type comes from a local, non-special
        /// variable.
        /// </summary>
        public static SEExpression.Output DetermineOutput(SEExpression expression)
        {
            bool hasArithmeticOperators = false;
            bool hasSubtractOperators = false;
            // Go through operators first
            for (int i = 0; i < expression.members.Count; ++i) {
                if (!(expression.members[i] is SEOperator operator_)) continue;
                switch (operator_.operCategory) {
                    case SEOperatorCategory.Logical:
                    case SEOperatorCategory.Relational:
                        // Any logical or relational operator anywhere makes the result Bool,
                        // whatever the order of the members.
                        return new SEExpression.Output(SEExpressionOutput.Bool, false);
                    case SEOperatorCategory.Arithmetic:
                        SEOperatorType operatorType = operator_.operType;
                        // Add sets neither flag, so 1 + 2 is typed by its members below. Subtract
                        // without multiply/divide forces Int before any member is examined, so 1 -
                        // 2.5 comes out Int.
                        if (operatorType == SEOperatorType.Subtract) hasSubtractOperators = true;
                        else if (operatorType == SEOperatorType.Multiply || operatorType == SEOperatorType.Divide) hasArithmeticOperators = true;
                        break;
                }
            }
            // Multiply/divide operators were found, so we should be dealing with floats
            if (hasArithmeticOperators) return new SEExpression.Output(SEExpressionOutput.Float, false);
            // No multiply/divide operators were found but there are subtracts, so we default to Int
            if (hasSubtractOperators) return new SEExpression.Output(SEExpressionOutput.Int, false);
            
            // Evaluate members
            bool hasFloats = false;
            bool hasInts = false;
            // Each numeric variable overwrites this, so the last one seen decides whether a
            // numeric result is flexible.
            bool isFromLocalVar = false;
            for (int i = 0; i < expression.members.Count; ++i) {
                SEMember member = expression.members[i];
                switch (member.type) {
                    case SEMemberType.Value:
                        switch (((SEValue)member).valueType) {
                            case SEValueType.Int:
                                hasInts = true;
                                break;
                            case SEValueType.Float:
                                hasFloats = true;
                                break;
                            case SEValueType.String:
                                return new SEExpression.Output(SEExpressionOutput.String, false);
                            default:
                                // Any value type other than Int, Float or String returns Bool at
                                // once.
                                return new SEExpression.Output(SEExpressionOutput.Bool, false);
                        }
                        break;
                    case SEMemberType.Variable:
                        SEVariable var = (SEVariable)member;
                        DialogueVarType varType;
                        // Local, non-special variables take their type from the statement's local
                        // variable store rather than from the variable itself.
                        if (var.isLocal && !var.isSpecial) {
                            varType = expression.statement.localVars.GetType(var.id);
                        } else {
                            varType = var.varType;
                        }
                        switch (varType) {
                            case DialogueVarType.Bool:
                                // Bool or String returns at once, flexible when the variable is
                                // local and non-special. Members after it are not examined.
                                return new SEExpression.Output(SEExpressionOutput.Bool, var.isLocal && !var.isSpecial);
                            case DialogueVarType.Float:
                                hasFloats = true;
                                isFromLocalVar = var.isLocal && !var.isSpecial;
                                break;
                            case DialogueVarType.Int:
                                hasInts = true;
                                isFromLocalVar = var.isLocal && !var.isSpecial;
                                break;
                            case DialogueVarType.String:
                                return new SEExpression.Output(SEExpressionOutput.String, var.isLocal && !var.isSpecial);
                        }
                        break;
                }
            }
            // Float wins over Int when both are present, so 1 + 2.5 is Float. No typed member at
            // all gives Unset.
            if (hasFloats) return new SEExpression.Output(SEExpressionOutput.Float, isFromLocalVar);
            if (hasInts) return new SEExpression.Output(SEExpressionOutput.Int, isFromLocalVar);
            return new SEExpression.Output(SEExpressionOutput.Unset, false);
        }

        /// <summary>
        /// Bool and String operands allow only == and !=. Numeric and Unset types allow every
        /// relational operator.
        /// </summary>
        static bool RelationOperatorTypeIsValidFor(SEOperatorType operType, SEExpressionOutput outputType)
        {
            if (outputType == SEExpressionOutput.Bool || outputType == SEExpressionOutput.String) {
                if (operType == SEOperatorType.Equal || operType == SEOperatorType.Unequal) return true;
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Unset on either side, or a flexible output, always passes. With treatIntAndFloatAsSame
        /// left at its default of true, Int and Float are accepted for each other, so only
        /// mismatches involving Bool or String fail.
        /// </summary>
        static bool OutputIsValid(SEExpression.Output output, SEExpressionOutput validateAgainst, bool treatIntAndFloatAsSame = true)
        {
            if (output.type == SEExpressionOutput.Unset || validateAgainst == SEExpressionOutput.Unset || output.isFlexible) return true;
            if (output.type == validateAgainst) return true;
            if (treatIntAndFloatAsSame) {
                if (output.type == SEExpressionOutput.Float && validateAgainst == SEExpressionOutput.Int || output.type == SEExpressionOutput.Int && validateAgainst == SEExpressionOutput.Float) {
                    return true;
                }
            }
            return false;
        }
    }
}
