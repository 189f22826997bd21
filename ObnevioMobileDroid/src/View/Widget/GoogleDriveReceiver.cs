/*
 * Starts a new Google Drive flow in a chosen folder and closes at once, as a single-instance
 * activity. On every resume it builds a fresh WidgetViewModel, reads the target folder ID from the
 * intent and runs NewGoogleDriveCommand with it. It then finishes, so it never stays visible.
 */
using Android.App;
using Android.Content.PM;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Droid.View.Widget
{
    [Activity(Label = "@string/open_google_drive", Icon = "@drawable/googleDrive", Name = "com.obnevio.mobile.droid.view.widget.GoogleDriveReceiver", Exported = true, LaunchMode = LaunchMode.SingleInstance)]
    public class GoogleDriveReceiver : Activity, IExemptActivity
    {
        public new WidgetViewModel ViewModel { get; set; }

        public const string ExtraParentFolderId = "android.intent.extra.PARENT_FOLDER_ID";

        protected override void OnResume()
        {
            base.OnResume();

            ViewModel = new WidgetViewModel();
            // If the extra is absent, the root entry's EntryID is used, so a plain launch targets
            // the root folder.
            int currentFolderId = this.Intent.GetIntExtra(ExtraParentFolderId, Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID);
            ViewModel.NewGoogleDriveCommand.Execute(currentFolderId);

            this.Finish();
        }
    }
}
