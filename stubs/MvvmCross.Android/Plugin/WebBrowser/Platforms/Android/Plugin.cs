// Stands in for MvvmCross 6.4: MvvmCross.Plugin.WebBrowser.Platforms.Android.Plugin (namespace MvvmCross.Plugin.WebBrowser.Platforms.Android).
namespace MvvmCross.Plugin.WebBrowser.Platforms.Android
{
    /// <summary>
    /// Registers the host browser task as IMvxWebBrowserTask.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterType<IMvxWebBrowserTask, MvxWebBrowserTask>();
        }
    }
}
