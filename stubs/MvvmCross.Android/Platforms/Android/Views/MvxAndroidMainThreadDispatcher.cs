// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxAndroidMainThreadDispatcher (namespace MvvmCross.Platforms.Android.Views).
using MvvmCross.Base;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// The host runs headless with no looper thread, so main-thread work runs at once on the
    /// caller's thread (as RunOnUiThread does in the host stand-in).
    /// </summary>
    public class MvxAndroidMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
    }
}
