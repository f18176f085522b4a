/*
 * Enumerates six log levels, named for normal, verbose or debug output, or for warnings or errors
 * only.
 */
namespace DG.Outspoken.Core.Logging
{
    public enum LogLevel
    {
        Normal,
        Verbose,
        Debug,
        DebugVerbose,
        WarningsOnly,
        ErrorsOnly
    }
}
