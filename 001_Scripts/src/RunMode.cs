namespace DG.Outspoken
{
    /// <summary>How a <see cref="Dialogue"/> runs through its nodes</summary>
    internal enum RunMode
    {
        /// <summary>Normal play, with node counts, history and events</summary>
        Default,
        /// <summary>Only looks for the next content node, without changing anything</summary>
        Find,
        /// <summary>Runs only the logic (see <see cref="Dialogue.RunAsSetup"/>)</summary>
        RunAsSetup
    }
}
