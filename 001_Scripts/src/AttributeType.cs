namespace DG.Outspoken
{
    /// <summary>
    /// Types of node attributes, as defined by the project.<para/>
    /// Types whose name ends with "T0" don't allow a text
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// This is the only member, and it does not end with "T0", so it allows a text.
        /// </summary>
        None
    }
}
