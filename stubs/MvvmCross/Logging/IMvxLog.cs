// Stands in for MvvmCross 6.4: MvvmCross.Logging.IMvxLog (namespace MvvmCross.Logging).
using System;

namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);

        bool IsLogLevelEnabled(MvxLogLevel logLevel);
    }
}
