/*
 * Location-picker dialog that hosts a ClusterMapView with its controls and search-area button
 * hidden, and centers the map on the view model's initial point and zoom. The dialog lifecycle is
 * forwarded to the map provider: OnCreate with the saved state, then OnResume, OnPause and
 * OnDestroy.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class GeoLocationPickerDialogView : BaseDialogView<GeoLocationPickerDialogViewModel, GeoLocationPickerDialogResult>
    {
        protected override int DialogResource => Resource.Layout.dialog_geo_location_picker;

        private ClusterMapView _mapView;

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var cachedIMM = base.OnCreateDialog(savedState);
            // AdjustResize lets the window resize for the keyboard, and StateHidden keeps the
            // keyboard hidden when the dialog opens.
            cachedIMM.Window.SetSoftInputMode(SoftInput.AdjustResize | SoftInput.StateHidden);

            _mapView = DialogContentView.FindViewById<ClusterMapView>(Resource.Id.locationPickerMap);
            _mapView.ShowControls = false;
            _mapView.ShowSearchInCurrentAreaButton = false;
            // The provider receives the saved state before any of the later lifecycle calls
            // forwarded below.
            _mapView.MapProvider.OnCreate(savedState);
            // Runs on a thread-pool task; the returned task is discarded, so dialog creation does
            // not wait for the map to move.
            _ = System.Threading.Tasks.Task.Run(async () => await _mapView.SetMapViewRegionAsync(ViewModel.InitMapCenter, ViewModel.InitZoomLevel));
            return cachedIMM;
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapView.MapProvider.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            _mapView.MapProvider.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The provider's OnDestroy runs after the base teardown, so _mapView must still be set
            // at that point.
            _mapView.MapProvider.OnDestroy();
        }
    }
}
