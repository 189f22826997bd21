/*
 * Log severities ascending from Off at 0 to Fatal at 6.
 */
namespace Obnevio.Mobile.Core.Util
{
    public enum AppLogLevel
    {
        Off = 0,
        Trace = 1,
        Debug = 2,
        Info = 3,
        Warn = 4,
        Error = 5,
        Fatal = 6,
    }
}
