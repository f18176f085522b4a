namespace DG.Outspoken
{
    /// <summary>Tells if a node's texts are localized (exported and replaced by locale files) or not</summary>
    public enum NodeLocMode
    {
        /// <summary>
        /// Explicit values keep the numbers fixed regardless of member order.
        /// </summary>
        Ignored = 0,
        Localized = 1
    }
}
