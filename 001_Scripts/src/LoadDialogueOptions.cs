namespace DG.Outspoken
{
    /// <summary>What to do with a dialogue once it's loaded</summary>
    public enum LoadDialogueOptions
    {
        /// <summary>Only load it</summary>
        None,
        /// <summary>Load it and start it</summary>
        AndStart,
        /// <summary>Load it, reset its local data and start it</summary>
        ResetLocalDataAndStart,
        /// <summary>Load it and run its logic without playing it (see <see cref="Dialogue.RunAsSetup"/>)</summary>
        RunAsSetup
    }
}
