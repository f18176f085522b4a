namespace DG.Outspoken
{
    public enum MoodType
    {
        /// <summary>
        /// Unset is zero, so NodeContentInfo leaves mood Unset for empty text.
        /// </summary>
        Unset,
        Happy,
        Sad,
        Angry,
        Wiseass,
        Surprised,
        /// <summary>Used by the game to find an actor's speaking portrait (has no text symbol)</summary>
        SPEAK
    }
}
