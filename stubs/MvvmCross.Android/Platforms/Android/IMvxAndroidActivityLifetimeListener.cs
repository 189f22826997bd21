// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.IMvxAndroidActivityLifetimeListener (namespace MvvmCross.Platforms.Android).
using Android.App;
using Android.OS;

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// Told of every lifecycle step of the framework's activities.
    /// </summary>
    public interface IMvxAndroidActivityLifetimeListener
    {
        void OnCreate(Activity activity, Bundle bundle);

        void OnStart(Activity activity);

        void OnRestart(Activity activity);

        void OnResume(Activity activity);

        void OnPause(Activity activity);

        void OnStop(Activity activity);

        void OnDestroy(Activity activity);

        void OnViewNewIntent(Activity activity);
    }
}
