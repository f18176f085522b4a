namespace DG.Outspoken.Core
{
    /// <summary>
    /// Held in ProjectIndex and as a non-serialized runtime field of OutspokenData.
    /// </summary>
    public enum NoteNodeBehaviour
    {
        /// <summary>Note nodes are executed (their statements too) and skipped</summary>
        Skip,
        /// <summary>Note nodes are content nodes</summary>
        Enter,
        /// <summary>Note nodes are content nodes only if they have attributes</summary>
        EnterIf
    }
}
