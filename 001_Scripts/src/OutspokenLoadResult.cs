namespace DG.Outspoken
{
    /// <summary>
    /// Returned by <see cref="OutspokenSaveManager"/> load methods:
    /// the GUIDs of the dialogue and node that were passed when saving (NULL if none was passed or there was no data)
    /// </summary>
    public class OutspokenLoadResult
    {
        /// <summary>
        /// Both GUIDs stay null when none was passed on save or no save data existed.
        /// </summary>
        public string dialogueGuid;
        public string nodeGuid;
    }
}
