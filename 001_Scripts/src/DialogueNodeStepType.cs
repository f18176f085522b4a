namespace DG.Outspoken
{
    /// <summary>Step passed by <see cref="OutspokenNotifier.OnDialogueStep"/> and <see cref="Dialogue.OnDialogueStep"/></summary>
    public enum DialogueNodeStepType
    {
        /// <summary>The dialogue started (dispatched before the first <see cref="Enter"/>)</summary>
        Start,
        /// <summary>A content node was entered</summary>
        Enter,
        /// <summary>A content node was exited</summary>
        Exit,
        /// <summary>The dialogue ended (or reached a JumpToDialogue node)</summary>
        End
    }
}
