namespace DG.Outspoken
{
    /// <summary>
    /// Explicit values keep each type's number fixed if members are reordered.
    /// </summary>
    public enum DialogueNodeType
    {
        /// <summary>No type (used as "no filter" by history methods)</summary>
        None = -1,
        Entry = 0,
        Text = 1,
        Choice = 2,
        Pause = 3,
        Item = 4,
        JumpToDialogue = 5,
        Note = 6,
        Condition = 7,
        MultiCondition = 8,
        Switch = 9,
        Random = 10,
        Layout = 11
    }
}
