namespace DG.Outspoken.Core
{
    /// <summary>Format of locale files (PO files are UTF-8, CSV files are tab-separated UTF-16 LE)</summary>
    public enum LocalizationFormat
    {
        /// <summary>
        /// PO uses the pot extension for the default language, po otherwise.
        /// </summary>
        PO,
        CSV
    }
}
