/*
 * Folder picker dialog that binds the view model's listing and item-click command to a list and
 * enables the move and copy options from the view model. It reports the visible row range to the
 * view model when scrolling stops and on resume. View model events are subscribed when the view
 * model is set and removed on dismiss: one scrolls the list to a requested position, the other
 * tells the adapter the listing changed.
 */
using System;

using Android.App;
using Android.Content;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing.Entry;
using Obnevio.Mobile.Droid.Bindings;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Commands;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class FolderPickerDialogView : BaseDialogView<FolderPickerDialogViewModel, FolderPickerDialogResult>
    {
        EntryViewModelListView _listView;

        private RadioButton _moveRadioButton;
        private RadioButton _copyRadioButton;

        protected override int DialogResource => Resource.Layout.MvxDialogFolderPicker;

        protected override void OnContentViewSet()
        {
            _listView = DialogContentView.FindViewById<EntryViewModelListView>(Resource.Id.listview);
            // Only the idle state counts, so the range is reported once when motion stops, not on
            // every intermediate scroll state.
            _listView.ScrollStateChanged += (sender, e) =>
            {
                if (e.ScrollState == ScrollState.Idle)
                {
                    DisplayVisibleCell();
                }
            };

            _moveRadioButton = DialogContentView.FindViewById<RadioButton>(Resource.Id.moveRadio);
            // Enabled states are read once here, from CanMove and CanCopy.
            _moveRadioButton.Enabled = ViewModel.CanMove;

            _copyRadioButton = DialogContentView.FindViewById<RadioButton>(Resource.Id.copyRadio);
            _copyRadioButton.Enabled = ViewModel.CanCopy;

            _listView.ItemsSource = ViewModel.Listing;
            _listView.ItemClick = ViewModel.EntryClickCommand;

        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel != null)
            {
                ViewModel.ScrollListToPosition += ViewModelOnScrollListToPosition;
                ViewModel.ListingUpdated += ViewModel_ListingUpdated;
            }
        }

        private void ViewModel_ListingUpdated(object sender, EventArgs e)
        {
            // ListingUpdated may arrive off the UI thread, and the adapter must be notified on it;
            // before the dialog is attached there is no adapter yet (it takes the listing then).
            Activity?.RunOnUiThread(() => { ((MvvmCross.Platforms.Android.Binding.Views.MvxAdapter)_listView.Adapter).NotifyDataSetChanged(); });
        }

        /// <summary>
        /// Smooth-scrolls to the requested position; expects OnContentViewSet to have found
        /// _listView already.
        /// </summary>
        private void ViewModelOnScrollListToPosition(object sender, Core.ViewModel.ScollListToPositionEventArgs scollListToPositionEventArgs)
        {
            _listView.SmoothScrollToPosition(scollListToPositionEventArgs.Position);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Reports the visible range on resume, without waiting for the user to scroll.
            DisplayVisibleCell();
        }

        /// <summary>
        /// Unsubscribes before the base dismissal, so a dismissed dialog no longer receives view
        /// model events.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            if (ViewModel != null)
            {
                ViewModel.ScrollListToPosition -= ViewModelOnScrollListToPosition;
                ViewModel.ListingUpdated -= ViewModel_ListingUpdated;
            }

            base.OnDismiss(dialog);
        }

        /// <summary>
        /// Example: with rows 5 to 12 on screen, this calls RefreshPositionRange(5, 12). Nothing is
        /// sent before the list view has been found.
        /// </summary>
        private void DisplayVisibleCell()
        {
            if (_listView != null)
            {
                int firstVisiblePosition = _listView.FirstVisiblePosition;
                int lastVisiblePosition = _listView.LastVisiblePosition;
                ViewModel.RefreshPositionRange(firstVisiblePosition, lastVisiblePosition);
            }
        }
    }
}
