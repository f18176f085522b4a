using System.Collections.Generic;
using DG.Outspoken.Core.Logging;

namespace DG.Outspoken.Core
{
    // Used to track flow through multiple dialogues connected through jumps
    internal static class Flow
    {
        internal class FlowContext
        {
            public Dialogue dialogueHead;
            public string expectedJumpToDialogueGuid; // Guid to jump to, once reaches an end
            private bool _markForJumpBack; // If TRUE, moving to the next dialogue will cause a marked a for jumpback
            private DialogueNode _nodeHead;
            readonly List<Dialogue> _requiredJumpBackDialogues = new List<Dialogue>(); // Dialogues (and their root context) that will need to be re-entered to reach target
            /// <summary>
            /// Nodes waiting to be returned to, last in first out, so nested jumps return innermost
            /// first.
            /// </summary>
            readonly Stack<DialogueNode> _jumpToStack = new Stack<DialogueNode>();

            public FlowContext(Dialogue dialogueHead)
            {
                this.dialogueHead = dialogueHead;
            }

            public bool HasJumpBacks()
            {
                return _jumpToStack.Count > 0;
            }

            public bool DialogueIsRequiredForJumpBack(Dialogue dialogue)
            {
                return _requiredJumpBackDialogues.Contains(dialogue);
            }

            public void MoveTo(Dialogue dialogue)
            {
                // Only entering the pending jump target resolves the jump. Any other dialogue just
                // replaces the head and discards the pending state below.
                if (expectedJumpToDialogueGuid == dialogue.guid) {
                    _requiredJumpBackDialogues.Remove(dialogue);
                    if (_markForJumpBack) {
                        // Mark current target node for jumpback and add current dialogue to the jumpback dependency list (but not its context: not needed)
                        DialogueNode jumpNode = _nodeHead;
                        // jumpNode.dialogue is the dialogue being left, so it must be re-entered
                        // to reach the return point. List.Remove drops only one occurrence, so
                        // duplicates clear one per return.
                        _requiredJumpBackDialogues.Add(jumpNode.dialogue);
                        _jumpToStack.Push(jumpNode);
                    }
                }
                // Cleared on every move so a stale mark can never push a jump back on a later,
                // unrelated move.
                expectedJumpToDialogueGuid = null;
                _markForJumpBack = false;
                _nodeHead = null;
                this.dialogueHead = dialogue;
            }

            public void EnterContentNode(DialogueNode node)
            {
                _nodeHead = node;
            }

            public void MarkForJumpTo(DialogueNode jumpNode, bool hasConnections)
            {
                // Get target dialogue guid
                string jumpToDialogueGuid = dialogueHead.GetJumpToDialogueData(jumpNode).dialogueGuid;
                // Returning early keeps any earlier pending jump state unchanged.
                if (jumpToDialogueGuid == null) return; // GetJumpToDialogueData failed. Error already printed

                _nodeHead = jumpNode; // NOTE: assumes the jumpTo node is also a content node (ContentJump). MUST BE UPDATED if in future more types of jumps will be added
                expectedJumpToDialogueGuid = jumpToDialogueGuid;
                // Only a jump node with outgoing connections needs flow to come back to it.
                _markForJumpBack = hasConnections;
            }

            // Returns jump node info if there is an on hold jump back
            public DialogueNode MarkForJumpBack()
            {
                if (_jumpToStack.Count == 0) return null;
                DialogueNode jumpNode = _jumpToStack.Pop();
                // Points the context at the jump node's dialogue, so the next StartDialogue for
                // that dialogue reuses this context.
                expectedJumpToDialogueGuid = jumpNode.dialogue.guid;
                return jumpNode;
            }
        }        

        static readonly List<FlowContext> _ActiveContexts = new List<FlowContext>();
        public static int currContextIndex { get; private set; }

        static Flow()
        {
            // -1 means there is no current context.
            currContextIndex = -1;
        }

        // Clears all contexts
        public static void Reset()
        {
            _ActiveContexts.Clear();
            currContextIndex = -1;
        }

        // Returns TRUE if the dialogue was added from an already existing context
        public static bool StartDialogue(Dialogue dialogue)
        {
            FlowContext targetContext = null;
            for (int i = 0; i < _ActiveContexts.Count; ++i) {
                FlowContext context = _ActiveContexts[i];
                // A dialogue matches a context either as its pending jump target or as its current
                // head. The first matching context in list order wins.
                if (context.expectedJumpToDialogueGuid == dialogue.guid
                    || context.dialogueHead.guid == dialogue.guid) {
                    currContextIndex = i;
                    targetContext = context;
                    break;
                }
            }
            if (targetContext != null) {
                targetContext.MoveTo(dialogue);
            } else {
                _ActiveContexts.Add(new FlowContext(dialogue));
                currContextIndex = _ActiveContexts.Count - 1;
            }
            if (Outlogger.logFlow) Outlogger.IntLogVerbose(string.Format("Flow.StartDialogue [{0}]", dialogue.title), string.Format("contexts: {0}, {1}", _ActiveContexts.Count, targetContext != null ? "existing context" : "new context"), false, null);
            return targetContext != null;
        }

        // Returns NULL if there is no active context using this dialogue (is not a member of the flow), or if there is, but it has no jump back.
        // Otherwise returns the target node to jump back to
        public static DialogueNode End(Dialogue dialogue)
        {
            // Iterate backwards for root lookup (dialogue is looked for as root)
            DialogueNode jumpNode = null;
            // Searching from the end makes the most recently added context with this head win.
            for (int i = _ActiveContexts.Count - 1; i > -1; --i) {
                FlowContext context = _ActiveContexts[i];
                if (context.dialogueHead != dialogue) continue;
                
                if (context.HasJumpBacks()) {
                    jumpNode = context.MarkForJumpBack();
                    currContextIndex = i;
                } else {
                    // Removing the context shifts later indexes down, so currContextIndex is
                    // adjusted to keep pointing at the same context. For example, with [A,B,C],
                    // current 2, removing 0 gives current 1, still C. It becomes -1 if the current
                    // context itself is removed.
                    _ActiveContexts.RemoveAt(i);
                    if (currContextIndex == i) currContextIndex = -1;
                    else if (currContextIndex > i) currContextIndex--;
                }
                break;
            }
            if (Outlogger.logFlow) Outlogger.IntLogVerbose(string.Format("Flow.End [{0}]", dialogue.title), string.Format("contexts: {0}, jumpBack: {1}", _ActiveContexts.Count, jumpNode != null), false, null);
            return jumpNode;
        }

        /// <summary>
        /// Returns null when no context has this dialogue as its head. The first match becomes
        /// current.
        /// </summary>
        public static FlowContext EnterContentNode(Dialogue dialogue, DialogueNode node)
        {
            for (int i = 0; i < _ActiveContexts.Count; ++i) {
                FlowContext context = _ActiveContexts[i];
                if (context.dialogueHead != dialogue) continue;

                currContextIndex = i;
                context.EnterContentNode(node);
                return context;
            }
            return null;
        }

        public static int TotActiveContexts()
        {
            return _ActiveContexts.Count;
        }

        // Returns the index of the first active context for which the given dialogue is the root or a dependency for a jump back, or -1 if none
        public static int IsFlowMember(Dialogue dialogue)
        {
            for (int i = 0; i < _ActiveContexts.Count; ++i) {
                FlowContext context = _ActiveContexts[i];
                if (context.dialogueHead == dialogue) {
                    return i;
                }
                if (context.DialogueIsRequiredForJumpBack(dialogue)) {
                    return i;
                }
            }
            return -1;
        }
    }
}
