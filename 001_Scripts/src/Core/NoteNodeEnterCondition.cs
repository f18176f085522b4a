namespace DG.Outspoken.Core
{
    /// <summary>Condition used with <see cref="NoteNodeBehaviour.EnterIf"/></summary>
    public enum NoteNodeEnterCondition
    {
        /// <summary>
        /// The only condition at present; it applies only with EnterIf.
        /// </summary>
        HasAttributes
    }
}
