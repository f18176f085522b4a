/*
 * Typed result of evaluating an expression. success and outputType tell which value field is
 * meaningful, and the constructor zeroes every field first, so unset fields hold their defaults.
 */
namespace DG.Outspoken.Core.DeStringParser.StringExpressionSystem
{
    internal struct SEExpressionEvalResult
    {
        public bool success;
        public string stringVal;
        public bool boolVal;
        public int intVal;
        public float floatVal;
        public SEExpressionOutput outputType;

        public SEExpressionEvalResult(bool success, SEExpressionOutput outputType)
        {
            this = new SEExpressionEvalResult();
            this.success = success;
            this.outputType = outputType;
        }
    }
}
