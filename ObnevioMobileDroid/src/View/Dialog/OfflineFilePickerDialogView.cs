/*
 * Dialog listing offline files from the view model and refreshing when that listing changes. The
 * list's items and click command are bound once the content view is set. The dialog subscribes to
 * ListingUpdated when its view model is assigned and unsubscribes on dismiss. Each resume triggers
 * Refresh, and each update redraws the list on the UI thread through its MvxAdapter.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    /// <summary>
    /// Gives the generic list a concrete, non-generic type with the (Context, IAttributeSet)
    /// constructor Android uses when inflating a view from a layout.
    /// </summary>
    public class OfflineFileEntryViewModelListView : MvxListView<OfflineFileEntryViewModel>
    {
        public OfflineFileEntryViewModelListView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class OfflineFilePickerDialogView : BaseDialogView<OfflineFilePickerDialogViewModel, OfflineFilePickerDialogResult>
    {
        protected override int DialogResource
        {
            get { return Resource.Layout.DialogOfflineFilePicker; }
        }

        private OfflineFileEntryViewModelListView _listView;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if(ViewModel != null)
            {
                // Subscribed here and removed in OnDismiss, so each view model assignment must be
                // matched by a dismiss to avoid duplicate handlers.
                ViewModel.ListingUpdated += ViewModelOnListingUpdated;
            }
        }

        protected override void OnContentViewSet()
        {
            base.OnContentViewSet();

            _listView = DialogContentView.FindViewById<OfflineFileEntryViewModelListView>(Resource.Id.listView);
            _listView.ItemsSource = ViewModel.Listing;
            _listView.ItemClick = ViewModel.EntryClickCommand;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The listing is reloaded each time the dialog returns to the foreground, not only on
            // first show.
            ViewModel.Refresh();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            if(ViewModel != null)
            {
                ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
            }

            base.OnDismiss(dialog);
        }

        private void ViewModelOnListingUpdated(object sender, EventArgs e)
        {
            // Adapter notifications must run on the UI thread, so the update is posted there; if
            // the list's adapter is not an MvxAdapter, nothing is redrawn.
            Activity.RunOnUiThread(() =>
            {
                var listViewAdapter = _listView.Adapter as MvvmCross.Platforms.Android.Binding.Views.MvxAdapter;

                if (listViewAdapter != null)
                {
                    listViewAdapter.NotifyDataSetChanged();
                }
            });
        }
    }
}
