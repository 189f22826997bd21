// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity (namespace MvvmCross.Platforms.Android.Views).
using Android.OS;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// The launcher activity: creating it runs the app's setup (MvxAndroidSetupSingleton); once
    /// it is resumed the registered app start runs with GetAppStartHint.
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
            RunAppStart(_bundle);
        }

        protected override void OnPause()
        {
            _isResumed = false;
            base.OnPause();
        }

        protected virtual void RunAppStart(Bundle bundle)
        {
            if (!_isResumed || IsFinishing)
            {
                return;
            }
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var startup) && !startup.IsStarted)
            {
                startup.Start(GetAppStartHint(bundle));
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
