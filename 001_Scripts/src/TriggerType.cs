namespace DG.Outspoken
{
    /// <summary>
    /// Types of node triggers, as defined by the project (dispatched via <see cref="OutspokenNotifier.OnTrigger"/>).<para/>
    /// Types whose name ends with "T0" don't allow a text
    /// </summary>
    public enum TriggerType
    {
        NORMAL,
        FULL_SCREEN,
        ZOOM_IN,
        ZOOM_IN_NORMAL,
        REACTED_TO_CHOICE,
        /// <summary>
        /// Balloon.Setup reads the Layout values to pick balloon sprites; other values leave the
        /// sprites unchanged.
        /// </summary>
        LayoutBase,
        LayoutCloud,
        LayoutEffect,
        LayoutWhisper
    }
}
