/*
 * Kinds of collection; Standard is the only one declared here.
 */
namespace DG.Outspoken.Core
{
    public enum CollectionType
    {
        Standard
    }
}
