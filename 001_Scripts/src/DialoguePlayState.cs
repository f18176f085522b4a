/*
 * Enumerates where dialogue playback stands: nowhere, or at a node of a given kind.
 */
namespace DG.Outspoken
{
    public enum DialoguePlayState
    {
        None,
        AtNavigationNode,
        AtTextNode,
        AtChoiceNode,
        AtItemNode,
        AtPauseNode,
        AtNoteNode
    }
}
