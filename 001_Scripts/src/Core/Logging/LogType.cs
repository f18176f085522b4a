/*
 * Three internal log kinds: normal, warning and error.
 */
namespace DG.Outspoken.Core.Logging
{
    internal enum LogType
    {
        Normal,
        Warning,
        Error
    }
}
