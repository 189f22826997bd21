/*
 * Shows the processing profile preferences screen and tells the user settings manager which
 * profile to use.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Upload
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class ProcessingProfileView : BaseView<ProcessingProfileViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.preference_profile_layout);

            var mUsermanager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            // The flag is the inverse of availability: when image processing is unavailable, the
            // unsaved processing profile is used, and otherwise it is not.
            mUsermanager.UseUnsavedProcessingProfile = !ViewModel.IsImageProcessingAvailable;
        }
    }
}
