namespace DG.Outspoken.Core
{
    /// <summary>How an <see cref="OutspokenReference"/> finds what it references</summary>
    public enum ReferenceMode
    {
        /// <summary>By guid</summary>
        Direct,
        /// <summary>
        /// Finds the target by its name rather than its guid.
        /// </summary>
        ByName
    }
}
