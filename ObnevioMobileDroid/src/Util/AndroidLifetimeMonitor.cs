using Android.App;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The app's lifetime monitor: the current top activity, activity lifetime events and the
    /// app's lifetime events from one object. Entry activities marked IExemptActivity (link,
    /// widget, notification and cloud-drive receivers that finish at once) still count as top
    /// activity while they run, but their start and stop do not count as the app coming to the
    /// foreground or going to the background.
    /// </summary>
    public class AndroidLifetimeMonitor : MvxAndroidLifetimeMonitor
    {
        public override void OnStart(Activity activity)
        {
            if (activity is IExemptActivity)
            {
                return;
            }
            base.OnStart(activity);
        }

        public override void OnStop(Activity activity)
        {
            if (activity is IExemptActivity)
            {
                return;
            }
            base.OnStop(activity);
        }
    }
}
