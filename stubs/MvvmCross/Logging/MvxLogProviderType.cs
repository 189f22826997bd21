// Stands in for MvvmCross 6.4: MvvmCross.Logging.MvxLogProviderType (namespace MvvmCross.Logging).
namespace MvvmCross.Logging
{
    public enum MvxLogProviderType
    {
        None,
        Console,
        EntLib,
        Log4Net,
        Loupe,
        NLog,
        Serilog
    }
}
