namespace DG.Outspoken.Core
{
    /// <summary>
    /// Clever behaves like Default with two or fewer options.
    /// </summary>
    public enum RandomBehaviour
    {
        /// <summary>Plain random</summary>
        Default,
        /// <summary>Avoids repeating a choice until all the others were picked</summary>
        Smart,
        /// <summary>Smart only when there are more than 2 options</summary>
        Clever
    }
}
