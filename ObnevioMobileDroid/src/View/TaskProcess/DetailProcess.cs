/*
 * Shows a task process detail screen in a full-screen window, and swaps in the view model held by
 * the task manager for the one created for the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.TaskProcess;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.View.TaskProcess
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class DetailProcess : BaseView<DetailProcessViewModel>
    {
        #region View Override

        protected override void OnCreate(Bundle bundle)
        {

            // Requests a full-screen window that hides the status bar before the base creation
            // runs.
            this.Window.SetFlags(flags: WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            base.OnCreate(bundle);
            // The view model created for this activity is disposed first, so that only the task
            // manager's shared instance stays attached.
            ViewModel.Dispose();

            ViewModel = Mvx.IoCProvider.Resolve<ITaskManager>()._detailprogressViewModel;
        }


        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The layout is inflated only after the view model is set, so its bindings have a data
            // context.
            SetContentView(Resource.Layout.detail_process_layout);
        }

        #endregion
    }
}
