/*
 * Activity that shows the LocationVolumeView layout once its view model is set, and handles locale
 * and orientation changes itself.
 */
using Android.App;
using Android.Content.PM;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Upload
{
    [Activity(ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation)]
    public class LocationVolumeView : BaseView<LocationVolumeViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            SetContentView(Resource.Layout.LocationVolumeView);
        }
    }
}
