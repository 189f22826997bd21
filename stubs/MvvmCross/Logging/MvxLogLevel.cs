// Stands in for MvvmCross 6.4: MvvmCross.Logging.MvxLogLevel (namespace MvvmCross.Logging).
namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
