/*
 * Carries an evaluated SPString's output text, plus a flag set when a failing condition, rather
 * than the text itself, left the output empty.
 */
namespace DG.Outspoken.Core.DeStringParser
{
    /// <summary>
    /// Object returned when evaluating an SPString
    /// </summary>
    internal struct SPStringEvalResult
    {
        public string output;
        public bool emptyDueToFalseCondition;
        
        public SPStringEvalResult(string output, bool emptyDueToFalseCondition = false)
        {
            this.output = output;
            this.emptyDueToFalseCondition = emptyDueToFalseCondition;
        }
    }
}
