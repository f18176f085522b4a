namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    /// <summary>
    /// Base for one parsed piece of a statement; the parser assigns its type, and only subclasses
    /// give it a real value.
    /// </summary>
    internal class SEMember
    {
        public readonly SEStatement statement;
        public readonly int startIndex; // Starts either from start of statement definition or from parenthesis
        public readonly int endIndex; // Starts either from start of statement definition or from parenthesis
        public readonly int length;
        public InvalidTypeData invalidData;
        public SEMemberType type { get; protected set; }
        
        public struct InvalidTypeData {
            public bool isVar;
            public bool isLocalVar;
            public bool isSpecialVar;
            
            public InvalidTypeData(bool isVar, bool isLocalVar, bool isSpecialVar)
            {
                this.isVar = isVar;
                this.isLocalVar = isLocalVar;
                this.isSpecialVar = isSpecialVar;
            }
        }
	
        public SEMember(SEStatement statement, SEMemberType type, int startIndex, int endIndex)
        {
            this.statement = statement;
            this.type = type;
            this.startIndex = startIndex;
            this.endIndex = endIndex;
            // Both indices are inclusive, so startIndex 3 and endIndex 7 give a length of 5.
            this.length = endIndex - startIndex + 1;
        }

        /// <summary>
        /// True only for Value and Variable; operators, expressions and every other type return
        /// false.
        /// </summary>
        public bool IsValueOrVariable()
        {
            switch (type) {
                case SEMemberType.Value:
                case SEMemberType.Variable:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The base getters return false, 0 or "" so that callers can read any member without
        /// checking its type first.
        /// </summary>
        public virtual bool GetBool() { return false; } // Reimplemented by SEValue and SEVariable
        public virtual int GetInt() { return 0; } // Reimplemented by SEValue and SEVariable
        public virtual float GetFloat() { return 0; } // Reimplemented by SEValue and SEVariable
        public virtual string GetString(bool ignoreMissingWarning = false) { return ""; } // Reimplemented by SEValue and SEVariable
    
    }
}
