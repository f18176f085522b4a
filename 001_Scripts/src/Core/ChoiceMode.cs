namespace DG.Outspoken.Core
{
    /// <summary>
    /// Default is the zero value, so an unset ChoiceMode hides choices that were already selected.
    /// </summary>
    public enum ChoiceMode
    {
        /// <summary>Choices already selected are not shown again</summary>
        Default,
        /// <summary>Choices already selected are shown again</summary>
        Persistent
    }
}
