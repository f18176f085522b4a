namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal enum SEStatementType
    {
        Invalid,
        Condition,
        Assignment,
        /// <summary>Expression whose value is printed in the text</summary>
        Output
    }

    internal enum SEMemberType
    {
        Invalid,
        Operator,
        Expression,
        Variable,
        Value
    }

    // Order matters: SEOperator determines the category by range
    internal enum SEOperatorType
    {
        Invalid,
        // Assignment
        Assign,
        AddAndAssign,
        SubtractAndAssign,
        MultiplyAndAssign,
        DivideAndAssign,
        Increment,
        Decrement,
        // Logical
        And,
        Or,
        Not,
        // Relational (GreaterOrEqual must be the last)
        Equal,
        Unequal,
        Greater,
        Lesser,
        LessOrEqual,
        GreaterOrEqual,
        // Arithmetic
        Add,
        Subtract,
        Multiply,
        Divide
    }

    internal enum SEOperatorCategory
    {
        Invalid,
        Assignment,
        Logical,
        Relational,
        Arithmetic
    }

    /// <summary>
    /// Unset means no type could be determined. Eval reports failure for it.
    /// </summary>
    internal enum SEExpressionOutput
    {
        Unset,
        Bool,
        Int,
        Float,
        String
    }

    internal enum SEValueType
    {
        Bool,
        Int,
        Float,
        String
    }
}
