// Stands in for MvvmCross 6.4: MvvmCross.Logging.MvxLog (namespace MvvmCross.Logging), the framework's own log.
using System;
using System.Diagnostics;

namespace MvvmCross.Logging
{
    /// <summary>
    /// Writes the framework's messages to System.Diagnostics.Trace; warnings and errors also go
    /// to the standard error stream, so a headless run shows them.
    /// </summary>
    public class MvxLog : IMvxLog
    {
        public static IMvxLog Instance { get; set; } = new MvxLog();

        public bool IsLogLevelEnabled(MvxLogLevel logLevel) => true;

        public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
        {
            if (messageFunc == null)
            {
                return true;
            }
            var message = messageFunc();
            if (formatParameters != null && formatParameters.Length > 0)
            {
                message = string.Format(message, formatParameters);
            }
            var line = $"[Mvx {logLevel}] {message}{(exception != null ? Environment.NewLine + exception : string.Empty)}";
            Trace.WriteLine(line);
            if (logLevel >= MvxLogLevel.Warn)
            {
                Console.Error.WriteLine(line);
            }
            return true;
        }
    }
}
