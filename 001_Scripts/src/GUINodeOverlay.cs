namespace DG.Outspoken
{
    /// <summary>Overlay marked on a node in the editor. Nodes marked with <see cref="RedBars"/> are skipped by <see cref="Dialogue.RunAsSetup"/></summary>
    public enum GUINodeOverlay
    {
        /// <summary>
        /// None is zero, so a node without an overlay defaults to it.
        /// </summary>
        None,
        RedBars
    }
}
