/*
 * Shows the albums as a grid in a PhotoRecyclerView, using an AlbumListRecyclerViewAdapter and a
 * GridLayoutManager in which header rows span the full width. OnViewModelSet does the setup, and
 * after that every layout pass of the list resets the column count from the list's current width.
 * If read access to external storage is missing, it asks for it and reloads the albums once it is
 * granted. The top bar colour follows the view model's NumSelected, and each resume refreshes the
 * view model and rebinds every item.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using NLog;
using System.ComponentModel;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;

namespace Obnevio.Mobile.Droid.View.Upload
{
    /// <summary>
    /// The running activity handles the listed configuration changes itself instead of being
    /// recreated, so the grid is not rebuilt on rotation and OnGlobalLayout adjusts the column
    /// count instead.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class AlbumListView : BaseView<AlbumListViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private const int REQUEST_CODE_READ_EXTERNAL_STORAGE = 1;
        private PhotoRecyclerView _photoRecyclerView;
        private RelativeLayout _topBar;
        private AlbumListRecyclerViewAdapter _recyclerViewAdapter;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            this.SetContentView(Resource.Layout.view_album_list);
            this._topBar = this.FindViewById<RelativeLayout>(Resource.Id.topbar);
            this._photoRecyclerView = this.FindViewById<PhotoRecyclerView>(Resource.Id.photoRecyclerView);
            this._recyclerViewAdapter = new AlbumListRecyclerViewAdapter(this.ViewModel, this._photoRecyclerView);
            // Four columns is only the starting value; OnGlobalLayout replaces it with
            // GetSpanCount once the list has a width.
            GridLayoutManager layoutManager = new GridLayoutManager(this, 4);
            // The lookup gets this same layout manager, so header rows always span its current
            // SpanCount.
            layoutManager.SetSpanSizeLookup(new AlbumListGridLayoutManagerSpanSizeLookup(this.ViewModel, layoutManager));
            this._photoRecyclerView.SetLayoutManager(layoutManager);
            this._photoRecyclerView.SetAdapter(this._recyclerViewAdapter);
            this.ViewModel.PropertyChanged += new PropertyChangedEventHandler(this.ViewModelOnPropertyChanged);
            // Sets the starting colour, since PropertyChanged reports only later changes.
            this.UpdateTopBar();
            // The activity is the listener itself; OnGlobalLayout runs on each layout pass of the
            // list.
            this._photoRecyclerView.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            // The answer comes back through OnRequestPermissionsResult with request code 1.
            if (!this.SelfPermissionGranted(Android.Manifest.Permission.ReadExternalStorage))
                ActivityCompat.RequestPermissions(this, new string[1]
                {
                    Android.Manifest.Permission.ReadExternalStorage
                }, REQUEST_CODE_READ_EXTERNAL_STORAGE);

            if (this.ViewModel != null)
                this.ViewModel.EnsureAuthenticated();
        }

        public override void OnRequestPermissionsResult(
          int requestCode,
          string[] permissions,
          Permission[] grantResults)
        {
            // The literal 1 matches REQUEST_CODE_READ_EXTERNAL_STORAGE, and other codes go to the
            // base class. An empty grantResults, as for a cancelled request, leaves the albums
            // unchanged.
            if (requestCode == 1)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    this.ViewModel.ReloadAlbums();
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private int GetSpanCount()
        {
            // One column per 192 pixels, e.g. a 1080 px wide list gives 5 columns; a width under
            // 192 gives 1.
            return System.Math.Max(1, this._photoRecyclerView.Width / 192);
        }

        public void OnGlobalLayout()
        {
            if (!(this._photoRecyclerView.GetLayoutManager() is GridLayoutManager))
                return;
            (this._photoRecyclerView.GetLayoutManager() as GridLayoutManager).SpanCount = this.GetSpanCount();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The view model is refreshed first and then every item is rebound, since the data may
            // have changed while another screen was shown.
            this.ViewModel.Update();
            this._recyclerViewAdapter.NotifyDataSetChanged();
        }

        protected override void AppearTransition()
        {
            this.OverridePendingTransition(Resource.Animation.AppearTransitionFragment, Resource.Animation.ZTransition);
        }

        protected override void DisappearTransition()
        {
            this.OverridePendingTransition(Resource.Animation.ZTransition, Resource.Animation.DisappearTransitionFragment);
        }

        private void OnLastSelectedChanged(object sender, System.EventArgs args)
        {
            this._recyclerViewAdapter.NotifyItemChanged(this.ViewModel.LastSelected[0]);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NumSelected changes touch the top bar; every other property is ignored.
            if (!(e.PropertyName == "NumSelected"))
                return;
            this.UpdateTopBar();
        }

        private void UpdateTopBar()
        {
            if (this._topBar == null)
                return;
            // With no selection the bar uses albumListTopBarPrimaryDarkColor, and one or more
            // selected items switch it to primaryDarkColor.
            this._topBar.SetBackgroundResource(ViewModel.NumSelected == 0 ? Resource.Color.albumListTopBarPrimaryDarkColor : Resource.Color.primaryDarkColor);
        }
    }
}
