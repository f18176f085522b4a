namespace DG.Outspoken
{
    /// <summary>Editor-only node width override for a dialogue</summary>
    public enum EDITOR_GUISizeOverride
    {
        /// <summary>
        /// With a single member, every valid value of this type is None.
        /// </summary>
        None
    }
}
