namespace DG.Outspoken.Core
{
    /// <summary>Editor-only decoration of a collection</summary>
    public enum CollectionDecorationType
    {
        /// <summary>
        /// This is the only member and the zero value.
        /// </summary>
        None
    }
}
