/*
 * A splash-style activity opened with a "message" extra. It starts the app only if it is not
 * already running, builds a NotificationViewModel from the extra and executes its open command. It
 * then launches AutoCloseView and finishes. It also finishes whenever it is paused, so it never
 * stays in the back stack.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Views;
using Obnevio.Mobile.Core.ViewModel;
using System.Threading.Tasks;
using Java.Lang;
using Android.Content;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View
{
    [Activity]
    public class FormNotificationActivity : MvxSplashScreenActivity, IExemptActivity
    {
        public NotificationViewModel ViewModel { get; set; }


        private string _contract;

        public FormNotificationActivity() : base(Resource.Layout.NotificationHomeView)
        {
        }


        protected override void OnNewIntent(Intent newIntent)
        {
            base.OnNewIntent(newIntent);
        }


        protected override void OnCreate(Bundle bundle)
        {
            // Called before base.OnCreate, which sets the layout passed to the constructor;
            // Android requires window features to be requested before content is set.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            // The screen metrics are handed to Setup before MvvmCross startup begins.
            Setup.UpdateDisplayMetrics(displayMetrics);
            base.OnCreate(bundle);


            // The extra may be null if absent, and it is passed as is to
            // NotificationViewModel.Initialize.
            _contract = Intent.GetStringExtra("message");
        }


        protected override void OnPause()
        {
            base.OnPause();
            // Finishing on pause means leaving this screen always ends it.
            Finish();
        }


        protected override async Task RunAppStartAsync(Bundle bundle)
        {
            // Full MvvmCross startup runs only on a cold start.
            if (!ContextManager.IsAppStarted)
            {
                await base.RunAppStartAsync(bundle);
            }
            ViewModel = new NotificationViewModel();
            ViewModel.Initialize(_contract);
            ViewModel.OpenNotificationCommand.Execute(null);
            // AutoCloseView finishes immediately after it starts.
            StartActivity(typeof(AutoCloseView));
            Finish();
        }
    }
}
