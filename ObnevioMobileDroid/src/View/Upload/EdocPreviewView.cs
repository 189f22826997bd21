/*
 * Activity for EdocPreviewViewModel that sets view_edoc_preview as its content once the view model
 * is set, and handles size and orientation changes itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Views;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Upload
{
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class EdocPreviewView : BaseView<EdocPreviewViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            this.SetContentView(Resource.Layout.view_edoc_preview);
        }
    }
}
