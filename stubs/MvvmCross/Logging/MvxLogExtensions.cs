// Stands in for MvvmCross 6.4: MvvmCross.Logging.MvxLogExtensions (namespace MvvmCross.Logging).
using System;

namespace MvvmCross.Logging
{
    /// <summary>
    /// These stubs always call Log, whereas MvvmCross first checks that the level is enabled.
    /// </summary>
    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog logger, string message, params object[] args) => logger.Log(MvxLogLevel.Trace, () => message, null, args);

        public static void Warn(this IMvxLog logger, string message, params object[] args) => logger.Log(MvxLogLevel.Warn, () => message, null, args);

        public static void Error(this IMvxLog logger, string message, params object[] args) => logger.Log(MvxLogLevel.Error, () => message, null, args);

        public static void ErrorException(this IMvxLog logger, string message, Exception exception, params object[] args) => logger.Log(MvxLogLevel.Error, () => message, exception, args);
    }
}
