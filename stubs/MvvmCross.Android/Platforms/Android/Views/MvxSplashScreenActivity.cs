// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity (namespace MvvmCross.Platforms.Android.Views).
using System.Threading.Tasks;
using Android.OS;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// The launcher activity: creating it runs the app's setup (MvxAndroidSetupSingleton); once
    /// it is resumed the registered app start runs with GetAppStartHint, unless the app has
    /// started already (the activity stays; the app's own code finishes it).
    /// </summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        protected const int NoContent = 0;

        private readonly int _resourceId;
        private Bundle _bundle;
        private bool _isResumed;

        protected MvxSplashScreenActivity(int resourceId = NoContent)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            _bundle = bundle;
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            if (_resourceId != NoContent)
            {
                SetContentView(_resourceId);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            _isResumed = true;
            RunAppStartAsync(_bundle).ContinueWith(
                task => MvxLog.Instance.ErrorException("The app start failed", task.Exception),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void OnPause()
        {
            _isResumed = false;
            base.OnPause();
        }

        /// <summary>
        /// Starts the app (and completes when its first view model is shown and initialized);
        /// when the app has started already, it does nothing.
        /// </summary>
        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (!_isResumed || !Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var startup))
            {
                return;
            }
            if (!startup.IsStarted)
            {
                await startup.StartAsync(GetAppStartHint(bundle));
            }
        }

        /// <summary>
        /// The hint handed to the app start; by default none.
        /// </summary>
        protected virtual object GetAppStartHint(object hint = null)
        {
            return null;
        }
    }
}
