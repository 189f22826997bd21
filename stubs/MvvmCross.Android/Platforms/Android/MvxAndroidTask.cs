// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.MvxAndroidTask (namespace MvvmCross.Platforms.Android).
using Android.App;
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// Base of the host tasks (open a file, share): starts activities from the top activity, or
    /// from the application context as a new task when no activity is running.
    /// </summary>
    public class MvxAndroidTask
    {
        protected void StartActivity(Intent intent)
        {
            var activity = Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;
            if (activity != null)
            {
                activity.StartActivity(intent);
                return;
            }
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
