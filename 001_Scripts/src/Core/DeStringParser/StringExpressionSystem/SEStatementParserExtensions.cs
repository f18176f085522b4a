using System.Collections.Generic;
using System.Globalization;

namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    /// <summary>
    /// Turns a statement string into members.<para/>
    /// Syntax (braces are optional for single conditions, a double opening brace marks the statement as force-return):<br/>
    /// - Values: true, false, 12, 1.5, "text" (\" for quotes inside a text)<br/>
    /// - Variables: a global variable id (as declared in the project), a special variable ($count$, $name$, $gender$),
    /// or any other id, which is a local variable of the dialogue<br/>
    /// - Operators: &amp;&amp; || ! == != &gt; &lt; &gt;= &lt;= + - * /, and parenthesis to group arithmetic operations<br/>
    /// - Assignments: var = expression, var += expression (also -= *= /=), var++, var--
    /// </summary>
    internal static class SEStatementParserExtensions
    {
        /// <summary>
        /// These are checked before falling back to a single character, so "+=" is never read as
        /// "+" followed by "=".
        /// </summary>
        static readonly string[] _TwoCharsOperators = { "&&", "||", "!=", "==", ">=", "<=", "+=", "-=", "*=", "/=", "++", "--" };
        /// <summary>
        /// Any of these characters starts an operator token. "&amp;" and "|" on their own are
        /// rejected by SEOperator.
        /// </summary>
        const string _OperatorChars = "=!<>+-*/&|";

        /// <summary>Finds members and determines if this is an assignment</summary>
        public static void Parse_FirstPass(this SEStatement statement)
        {
            // Leading whitespace and opening braces are skipped. Trailing whitespace and closing
            // braces are trimmed however many there are. Two or more opening braces, as in
            // "{{a}}", set forceReturn.
            string str = statement.unparsedString;
            int startIndex = 0;
            int endIndex = str.Length - 1;
            while (startIndex <= endIndex && char.IsWhiteSpace(str[startIndex])) ++startIndex;
            int totBraces = 0;
            while (startIndex <= endIndex && str[startIndex] == '{') {
                ++startIndex;
                ++totBraces;
            }
            statement.isWithinBraces = totBraces > 0;
            if (totBraces > 1) statement.forceReturn = true;
            while (endIndex >= startIndex && (char.IsWhiteSpace(str[endIndex]) || str[endIndex] == '}')) --endIndex;

            List<SEMember> members = new List<SEMember>();
            int index = startIndex;
            if (!ParseMembers(statement, members, ref index, endIndex, false) || members.Count == 0) {
                statement.type = SEStatementType.Invalid;
                return;
            }
            // Members can mark the statement invalid without failing the parse, as an unknown
            // special variable does.
            if (statement.invalid) return;

            SEOperator assignmentOperator = members.Count > 1 ? members[1] as SEOperator : null;
            if (assignmentOperator != null && assignmentOperator.operCategory == SEOperatorCategory.Assignment) {
                // Assignment
                statement.definition = members[0] as SEVariable;
                statement.assignmentOperator = assignmentOperator;
                // ++ and -- must stand alone ("a++", 2 members), while every other assignment
                // needs a right-hand side ("a = 1", 3 or more members).
                bool isIncrement = assignmentOperator.operType == SEOperatorType.Increment || assignmentOperator.operType == SEOperatorType.Decrement;
                if (statement.definition == null || isIncrement != (members.Count == 2)) {
                    statement.type = SEStatementType.Invalid;
                    return;
                }
                // Increments store no expression, and the second pass recognizes them by that.
                if (!isIncrement) statement.members.Add(ToExpression(statement, members, 2));
                statement.type = SEStatementType.Assignment;
            } else {
                // Condition or output (determined by the second pass)
                statement.members.Add(ToExpression(statement, members, 0));
                statement.type = SEStatementType.Condition;
            }
        }

        /// <summary>Validates the members and determines the output type</summary>
        public static void Parse_SecondPass(this SEStatement statement, bool asCondition)
        {
            if (statement.invalid) return;

            if (statement.type == SEStatementType.Assignment) {
                SEVariable definition = statement.definition;
                // Special variables are read-only, and global ones must be numbers to be incremented
                bool valid = !asCondition && !definition.isSpecial;
                // Assignments are rejected when parsed as a condition, and special variables are
                // read-only. An increment is valid only for locals and numeric globals. Otherwise
                // the expression must produce the global's declared type, while locals accept any
                // output (Unset).
                if (valid && statement.members.Count == 0) valid = definition.isLocal || definition.isNumber;
                else if (valid) {
                    SEExpression expression = (SEExpression)statement.members[0];
                    valid = ValidateGroups(expression) && expression.Parse_AndValidate(definition.isLocal ? SEExpressionOutput.Unset : ToExpressionOutput(definition.varType));
                }
                if (!valid) statement.type = SEStatementType.Invalid;
            } else {
                SEExpression expression = (SEExpression)statement.members[0];
                // When parsed as a condition the expression must produce Bool. Otherwise its
                // output decides between Condition and Output.
                if (!ValidateGroups(expression) || !expression.Parse_AndValidate(asCondition ? SEExpressionOutput.Bool : SEExpressionOutput.Unset)) {
                    statement.type = SEStatementType.Invalid;
                } else statement.type = expression.output.type == SEExpressionOutput.Bool ? SEStatementType.Condition : SEStatementType.Output;
            }
        }

        #region Methods

        // Adds the members found until endIndex (or until the closing parenthesis if isInParenthesis is TRUE).
        // Returns FALSE if something is invalid
        static bool ParseMembers(SEStatement statement, List<SEMember> members, ref int index, int endIndex, bool isInParenthesis)
        {
            string str = statement.unparsedString;
            while (index <= endIndex) {
                char c = str[index];
                int start = index;
                SEMember prevMember = members.Count > 0 ? members[members.Count - 1] : null;
                if (char.IsWhiteSpace(c)) {
                    ++index;
                } else if (c == '(') {
                    // The recursive call stops on the matching ")" and leaves index on it. The
                    // group spans from "(" to ")", and the later increment skips the ")".
                    ++index;
                    List<SEMember> subMembers = new List<SEMember>();
                    if (!ParseMembers(statement, subMembers, ref index, endIndex, true) || subMembers.Count == 0) return false;
                    SEExpression group = new SEExpression(statement, start, index);
                    group.members.AddRange(subMembers);
                    members.Add(group);
                    ++index;
                } else if (c == ')') {
                    // The ")" is left unconsumed so the caller can tell a group ending from a
                    // stray parenthesis.
                    break;
                } else if (c == '"') {
                    // String
                    do ++index; while (index <= endIndex && (str[index] != '"' || str[index - 1] == '\\'));
                    // A quote preceded by a backslash does not close the string. An unterminated
                    // string fails the parse. The stored value drops the outer quotes and
                    // unescapes \", so "a\"b" becomes a"b.
                    if (index > endIndex) return false;
                    members.Add(new SEValue(statement, start, index, str.Substring(start + 1, index - start - 1).Replace("\\\"", "\"")));
                    ++index;
                } else if (c == '$') {
                    // Special variable
                    index = str.IndexOf('$', start + 1);
                    // The id keeps both dollar signs, as in "$count$".
                    if (index == -1 || index > endIndex) return false;
                    members.Add(new SEVariable(statement, start, index, str.Substring(start, index - start + 1)));
                    ++index;
                } else if (char.IsDigit(c) || c == '.' || c == '-' && (prevMember == null || prevMember is SEOperator) && index < endIndex && (char.IsDigit(str[index + 1]) || str[index + 1] == '.')) {
                    // Number (with unary minus)
                    do ++index; while (index <= endIndex && (char.IsDigit(str[index]) || str[index] == '.'));
                    // A "-" starts a number only at the start or after an operator, and only when
                    // a digit or "." follows. So "a-1" is a subtraction and "a*-1" holds a
                    // negative number. The value is an Int when no "." appears: "-3" is an Int,
                    // "1.5" a Float, and "1.2.3" fails the parse.
                    string numStr = str.Substring(start, index - start);
                    float f;
                    if (!float.TryParse(numStr, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return false;
                    members.Add(new SEValue(statement, start, index - 1, f, numStr.IndexOf('.') == -1));
                } else if (char.IsLetter(c) || c == '_') {
                    // Variable or bool
                    do ++index; while (index <= endIndex && (char.IsLetterOrDigit(str[index]) || str[index] == '_'));
                    // true and false match in any case; any other id becomes a variable.
                    string id = str.Substring(start, index - start);
                    switch (id.ToLowerInvariant()) {
                        case "true": members.Add(new SEValue(statement, start, index - 1, true)); break;
                        case "false": members.Add(new SEValue(statement, start, index - 1, false)); break;
                        default: members.Add(new SEVariable(statement, start, index - 1, id)); break;
                    }
                } else if (_OperatorChars.IndexOf(c) != -1) {
                    // The two-character lookahead needs at least one more character before
                    // endIndex.
                    int len = index < endIndex && System.Array.IndexOf(_TwoCharsOperators, str.Substring(index, 2)) != -1 ? 2 : 1;
                    SEOperator oper = new SEOperator(statement, start, start + len - 1);
                    // Assignments are allowed only as second member of the statement, and only ! can come first or after another operator
                    if (oper.type == SEMemberType.Invalid
                        || oper.operCategory == SEOperatorCategory.Assignment && (isInParenthesis || members.Count != 1)
                        || oper.operType != SEOperatorType.Not && (prevMember == null || prevMember is SEOperator)
                    ) return false;
                    // Only "!" may start the members or follow another operator, so "!!a" and "a
                    // && !b" parse while "&& a" does not.
                    members.Add(oper);
                    index += len;
                } else return false;
            }
            // A closing parenthesis ends only a group, and no operator but an assignment (checked by Parse_FirstPass) ends the members
            SEOperator lastOperator = members.Count > 0 ? members[members.Count - 1] as SEOperator : null;
            // Inside parentheses the loop must have stopped on ")" before endIndex. At top level
            // it must have consumed everything, so an unmatched ")" fails. A trailing operator
            // fails unless it is an assignment, which allows "a++".
            return (index <= endIndex) == isInParenthesis && (lastOperator == null || lastOperator.operCategory == SEOperatorCategory.Assignment);
        }

        /// <summary>
        /// A single group becomes the expression itself. So ValidateGroups only checks groups
        /// nested inside it: "(a &amp;&amp; b)" passes, while "x || (a &amp;&amp; b)" fails.
        /// </summary>
        static SEExpression ToExpression(SEStatement statement, List<SEMember> members, int fromIndex)
        {
            // A single group is used directly
            if (members.Count == fromIndex + 1 && members[fromIndex].type == SEMemberType.Expression) return (SEExpression)members[fromIndex];

            // Otherwise the members from fromIndex on are wrapped in a new expression spanning
            // from the first of them to the last.
            SEExpression expression = new SEExpression(statement, members[fromIndex].startIndex, members[members.Count - 1].endIndex);
            for (int i = fromIndex; i < members.Count; ++i) expression.members.Add(members[i]);
            return expression;
        }

        // Validates parenthesis groups (which can only contain arithmetic operations)
        static bool ValidateGroups(SEExpression expression)
        {
            foreach (SEMember member in expression.members) {
                if (member.type != SEMemberType.Expression) continue;
                SEExpression group = (SEExpression)member;
                // Nested groups are validated first. Any group that produces Bool fails the whole
                // expression.
                if (!ValidateGroups(group) || !group.Parse_AndValidate(SEExpressionOutput.Unset)) return false;
                if (group.output.type == SEExpressionOutput.Bool) return false;
            }
            return true;
        }

        /// <summary>
        /// Unknown variable types map to Unset, which accepts any output.
        /// </summary>
        static SEExpressionOutput ToExpressionOutput(DialogueVarType varType)
        {
            switch (varType) {
                case DialogueVarType.Bool: return SEExpressionOutput.Bool;
                case DialogueVarType.Int: return SEExpressionOutput.Int;
                case DialogueVarType.Float: return SEExpressionOutput.Float;
                case DialogueVarType.String: return SEExpressionOutput.String;
                default: return SEExpressionOutput.Unset;
            }
        }

        #endregion
    }
}
