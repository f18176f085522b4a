/*
 * Base type for parsed string pieces; elementType tells callers which subtype to cast to.
 */
namespace DG.Outspoken.Core.DeStringParser
{
    internal abstract class SPElement
    {
        public SPElementType elementType { get; protected set; }
    }
}
