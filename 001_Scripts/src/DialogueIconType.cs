namespace DG.Outspoken
{
    /// <summary>Icon shown next to a dialogue in the editor</summary>
    public enum DialogueIconType
    {
        /// <summary>
        /// The only value this enum defines.
        /// </summary>
        None
    }
}
