// Stands in for MvvmCross 6.4: MvvmCross.Plugin.WebBrowser.IMvxWebBrowserTask (namespace MvvmCross.Plugin.WebBrowser).
namespace MvvmCross.Plugin.WebBrowser
{
    /// <summary>
    /// Opens a page in the host's browser; the platform provides it.
    /// </summary>
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }
}
