using DG.Outspoken.Core.DeStringParser.StringExpressionSystem;

namespace DG.Outspoken.Core.DeStringParser.StringBlockSystem
{
    /// <summary>
    /// Condition of a <see cref="SBBlock"/>. Special variables are evaluated as block conditions
    /// (for example $count$ starts from 0 and $gender$ is an int)
    /// </summary>
    internal class SEM_BlockStatement : SEStatement
    {
        /// <summary>
        /// The class only passes through to SEStatement. Its own type is what marks the statement
        /// as a block condition.
        /// </summary>
        public SEM_BlockStatement(string unparsedString, int startIndex) : base(unparsedString, startIndex) {}
    }
}
