// Stands in for MvvmCross 6.4: MvvmCross.Base.IMvxResourceLoader (namespace MvvmCross.Base).
namespace MvvmCross.Base
{
    /// <summary>
    /// Reads the app's bundled resources (the Android assets).
    /// </summary>
    public interface IMvxResourceLoader
    {
        bool ResourceExists(string resourcePath);
    }
}
