// Stands in for MvvmCross 6.4: MvvmCross.Plugin.WebBrowser.Platforms.Android.MvxWebBrowserTask (namespace MvvmCross.Plugin.WebBrowser.Platforms.Android).
using Android.Content;
using MvvmCross.Platforms.Android;

namespace MvvmCross.Plugin.WebBrowser.Platforms.Android
{
    /// <summary>
    /// Opens the page with the host's VIEW intent (whatever browser the host has handles it).
    /// </summary>
    public class MvxWebBrowserTask : MvxAndroidTask, IMvxWebBrowserTask
    {
        public void ShowWebPage(string url)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(url));
            StartActivity(intent);
        }
    }
}
