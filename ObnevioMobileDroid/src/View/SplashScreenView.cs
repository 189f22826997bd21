/*
 * Launcher splash activity that prepares the app before MvvmCross navigates to the first screen.
 * It records display metrics, exits at once when the launcher reopens an existing task, and
 * initializes the ZXing barcode scanner. GetAppStartHint turns the last login profile, if there is
 * one, into the start parameter. The activity finishes itself when paused.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using Java.Lang;

using ZXing.Mobile;

namespace Obnevio.Mobile.Droid.View
{
    [Activity(Label = "Obnevio", Icon = "@drawable/icon", MainLauncher = true)]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    public class SplashScreenView : MvxSplashScreenActivity
    {
        public SplashScreenView() : base(Resource.Layout.splashscreen)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            // Window features must be requested before content is added, so this comes before
            // base.OnCreate.
            RequestWindowFeature(WindowFeatures.NoTitle);
            var displayDimension = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayDimension);
            Setup.UpdateDisplayMetrics(displayDimension);

            base.OnCreate(bundle);
            // Not being the task root on a launcher MAIN intent means the app's task already
            // exists; finishing returns the user to it and skips scanner initialization.
            if (!IsTaskRoot && Intent.HasCategory(Intent.CategoryLauncher) && Intent.Action != null && Intent.Action.Equals(Intent.ActionMain))
            {
                Finish();
                return;
            }
            MobileBarcodeScanner.Initialize(Application);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Finishing on pause keeps the splash screen out of the back stack.
            Finish();
        }

        protected override object GetAppStartHint(object hint = null)
        {
            // If there is no stored profile the hint is null and the default start applies;
            // otherwise the profile is wrapped in a LoginParameter.
            LoginProfile lastLoginProfile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
            if (lastLoginProfile != null)
            {
                return new LoginParameter(lastLoginProfile);
            }

            return null;
        }

        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, Android.Runtime.RaiseThrowableEventArgs e)
        {
            e.Handled = true;
            // Re-throw the exception from outside the exception handler frame.
            throw new Java.Lang.RuntimeException($"Re-throw {nameof(RuntimeException)}");
        }
    }
}
