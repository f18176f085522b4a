/*
 * Builds an operator member from one or two characters of the statement's unparsed text, read at
 * the member's start and end indexes. The characters choose an operator type, and that type's
 * position in SEOperatorType chooses the category. Any spelling that is not recognised, or a
 * length other than one or two, marks both this operator and the whole statement Invalid.
 */
namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal class SEOperator : SEMember
    {
        public readonly SEOperatorCategory operCategory;
        public readonly SEOperatorType operType;
        
        /// <summary>
        /// length comes from the base constructor as endIndex - startIndex + 1, so a
        /// single-character operator has equal start and end indexes.
        /// </summary>
        public SEOperator(SEStatement statement, int startIndex, int endIndex) : base(statement, SEMemberType.Operator, startIndex, endIndex)
        {
            bool isInvalid = false;
            
            switch (length) {
                case 1:
                    // A single = is plain assignment, while the two-character == below is
                    // equality.
                    char operChar = statement.unparsedString[startIndex];
                    switch (operChar) {
                        case '=': operType = SEOperatorType.Assign; break;
                        case '!': operType = SEOperatorType.Not; break;
                        case '>': operType = SEOperatorType.Greater; break;
                        case '<': operType = SEOperatorType.Lesser; break;
                        case '+': operType = SEOperatorType.Add; break;
                        case '-': operType = SEOperatorType.Subtract; break;
                        case '*': operType = SEOperatorType.Multiply; break;
                        case '/': operType = SEOperatorType.Divide; break;
                        default: isInvalid = true; break;
                    }
                    break;
                case 2:
                    char operChar1 = statement.unparsedString[startIndex];
                    // For length 2, endIndex points at the second character, so += reads '+' and
                    // then '='.
                    char operChar2 = statement.unparsedString[endIndex];
                    switch (operChar1) {
                        case '&':
                            if (operChar2 == '&') operType = SEOperatorType.And;
                            else isInvalid = true;
                            break;
                        case '|':
                            if (operChar2 == '|') operType = SEOperatorType.Or;
                            else isInvalid = true;
                            break;
                        case '!':
                            if (operChar2 == '=') operType = SEOperatorType.Unequal;
                            else isInvalid = true;
                            break;
                        case '=':
                            if (operChar2 == '=') operType = SEOperatorType.Equal;
                            else isInvalid = true;
                            break;
                        case '>':
                            if (operChar2 == '=') operType = SEOperatorType.GreaterOrEqual;
                            else isInvalid = true;
                            break;
                        case '<':
                            if (operChar2 == '=') operType = SEOperatorType.LessOrEqual;
                            else isInvalid = true;
                            break;
                        // + and - each accept two second characters: = gives the compound
                        // assignment, and a repeat gives increment or decrement.
                        case '+':
                            if (operChar2 == '=') operType = SEOperatorType.AddAndAssign;
                            else if (operChar2 == '+') operType = SEOperatorType.Increment;
                            else isInvalid = true;
                            break;
                        case '-':
                            if (operChar2 == '=') operType = SEOperatorType.SubtractAndAssign;
                            else if (operChar2 == '-') operType = SEOperatorType.Decrement;
                            else isInvalid = true;
                            break;
                        case '*':
                            if (operChar2 == '=') operType = SEOperatorType.MultiplyAndAssign;
                            else isInvalid = true;
                            break;
                        case '/':
                            if (operChar2 == '=') operType = SEOperatorType.DivideAndAssign;
                            else isInvalid = true;
                            break;
                        default:
                            isInvalid = true;
                            break;
                    }
                    break;
                    // Three or more characters never form an operator.
                    default:
                        isInvalid = true;
                        break;
            }
            
            // Depends on the declaration order of SEOperatorType. Types before And are Assignment,
            // And up to but not including Equal are Logical, Equal through GreaterOrEqual are
            // Relational, and everything after is Arithmetic.
            int operTypeInt = (int)operType;
            if (operTypeInt < (int)SEOperatorType.And) {
                operCategory = SEOperatorCategory.Assignment;
            } else if (operTypeInt < (int)SEOperatorType.Equal) {
                operCategory = SEOperatorCategory.Logical;
            } else if (operTypeInt <= (int)SEOperatorType.GreaterOrEqual) {
                operCategory = SEOperatorCategory.Relational;
            } else {
                operCategory = SEOperatorCategory.Arithmetic;
            }
            
            // Runs after the category step, so an invalid operator, whose operType was still its
            // default, ends with an Invalid category and type. Setting statement.type to Invalid
            // also latches statement.invalid.
            if (isInvalid) {
                statement.type = SEStatementType.Invalid;
                type = SEMemberType.Invalid;
                operCategory = SEOperatorCategory.Invalid;
                operType = SEOperatorType.Invalid;
            }
        }
    }
}
