/*
 * Tags a parsed string element as a statement or a block; SBBlock sets Block.
 */
namespace DG.Outspoken.Core.DeStringParser
{
    internal enum SPElementType
    {
        Statement,
        Block
    }
}
