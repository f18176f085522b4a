/*
 * Pairs a success flag with an optional return string. The one-argument constructor zeroes the
 * struct, leaving returnValue null, which SPString.Evaluate checks before appending.
 */
namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal struct SEStatementEvalResult
    {
        public bool success;
        public string returnValue;

        public SEStatementEvalResult(bool success)
        {
            this = new SEStatementEvalResult();
            this.success = success;
        }
        
        public SEStatementEvalResult(bool success, string returnValue)
        {
            this.success = success;
            this.returnValue = returnValue;
        }
    }
}
