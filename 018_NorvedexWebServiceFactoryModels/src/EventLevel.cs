/*
 * Severity levels run from LogAlways (0) to Verbose (5); the aliases share those numbers, so Debug
 * equals Verbose.
 */
namespace Norvedex.WebServiceFactory.Models
{
    public enum EventLevel
    {
        LogAlways,
        Critical,
        Error,
        Warning,
        Informational,
        Verbose,
        Emerg = LogAlways,
        Fatal = Critical,
        Warn = Warning,
        Info = Informational,
        Debug = Verbose
    }
}
