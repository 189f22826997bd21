/*
 * Fragment base that shows a view model's listing in a flat ListView, a GroupListView, or both,
 * depending on what the layout contains. When the view model is set, it subscribes to
 * ListingUpdated and ScrollListToPosition and creates the flat adapter. OnActivityCreated then
 * finds the lists and attaches the adapters and the click and scroll handlers. Each listing update
 * notifies the adapters on the UI thread and reports the visible range back to the view model, and
 * so does every scroll that comes to rest. OnDestroy removes the subscriptions and drops the lists
 * and adapters.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using V = Android.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
    /// <summary>
    /// A view which displays a listing of BaseListing objects.
    /// </summary>
    public abstract class BaseListingView<TViewModel, TListing, TRow> : BaseFragment<TViewModel> where TViewModel : BaseListingViewModel<TListing, TRow>
                                            where TListing : BaseListing<TRow> where TRow : Core.Model.BusinessLayer.UpdatableObject
    {
        /// <summary>
        /// Either list may be null when the layout lacks it, so each use checks for null first.
        /// </summary>
        protected ListView ListingView;
        protected GroupListView _groupListView;
        protected GroupListAdapter<TViewModel, TListing, TRow> ActiveGroupAdapter;
        protected BaseListingAdapter<TViewModel, TListing, TRow> ActiveAdapter;

        protected abstract BaseListingAdapter<TViewModel, TListing, TRow> NewAdapter();

        protected virtual GroupListAdapter<TViewModel, TListing, TRow> NewGroupAdapter()
        {
            // The group adapter shares the fragment's binding context and view model, so group
            // rows read the same listing.
            return new GroupListAdapter<TViewModel, TListing, TRow>(Activity, BindingContext as IMvxAndroidBindingContext) { ViewModel = ViewModel };
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            ViewModel.ScrollListToPosition += ViewModelOnScrollListToPosition;

            ViewModel.ListingUpdated += ViewModelOnListingUpdated;

            ActiveAdapter = NewAdapter();
            // Runs one update straight away so the lists match the current listing without waiting
            // for the next event.
            ViewModelOnListingUpdated(this, System.EventArgs.Empty);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            ListingView = View.FindViewById<ListView>(Resource.Id.LayoutListing_ListView);
            _groupListView = View.FindViewById<GroupListView>(Resource.Id.LayoutListing_MvxExpandableListView);


            if (ListingView != null)
            {
                ListingView.ScrollingCacheEnabled = false;
                // Attaches the adapter that was created in OnViewModelSet.
                ListingView.Adapter = ActiveAdapter;
                ListingView.ItemClick += OnListingViewItemClick;
                ListingView.ItemLongClick += OnListingViewItemLongClick;

                ListingView.ScrollStateChanged += OnListingViewScrollStateChanged;
            }

            if (_groupListView != null)
            {
                ActiveGroupAdapter = NewGroupAdapter();
                _groupListView.GroupAdapter = ActiveGroupAdapter;
                _groupListView.FastScrollEnabled = true;
                _groupListView.ScrollingCacheEnabled = false;
                _groupListView.ScrollStateChanged += OnListingViewScrollStateChanged;

                // Taps on group headers are given a command that does nothing.
                _groupListView.GroupItemClick = new MvvmCross.Commands.MvxCommand<object>(header => { });
            }
        }

        /// <summary>
        /// Visible rows are reported only when scrolling stops, not on every scroll step.
        /// </summary>
        protected void OnListingViewScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == Android.Widget.ScrollState.Idle)
            {
                DisplayVisibleCell();
            }
        }

        protected void OnListingViewItemLongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            // The flat adapter translates the pressed list position into an entry index before the
            // view model sees it.
            ViewModel.EntryLongClick(ActiveAdapter.GetEntryPosition(args.Position));
        }

        protected virtual void OnListingViewItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            ViewModel.EntryClick(ActiveAdapter.GetEntryPosition(args.Position));
        }

        public override void OnDestroy()
        {

            // Unsubscribes from the view model first, so no update or scroll event arrives while
            // the lists are being torn down.
            if (ViewModel != null)
            {
                ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
                ViewModel.ScrollListToPosition -= ViewModelOnScrollListToPosition;
            }

            if (ListingView != null)
            {
                // Note this order and manner of teardown is necessary due to weak references being used between View and ViewModel!
                ListingView.ItemClick -= OnListingViewItemClick;
                ListingView.ItemLongClick -= OnListingViewItemLongClick;
                ListingView.ScrollStateChanged -= OnListingViewScrollStateChanged;

                // Detaches the adapter so the list stops holding it before the references are
                // cleared.
                ListingView.Adapter = null;
                ListingView = null;
            }

            if (_groupListView != null)
            {
                _groupListView.ScrollStateChanged -= OnListingViewScrollStateChanged;
                _groupListView = null;
                ActiveGroupAdapter = null;
            }

            ActiveAdapter = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Adapter changes must be announced on the UI thread, and this method runs there via
        /// ViewModelOnListingUpdated. After each notify the visible range is sent again, because
        /// the rows on screen may now show different entries.
        /// </summary>
        protected virtual void UpdateListing()
        {
            if (ListingView != null)
            {
                ActiveAdapter.NotifyDataSetChanged();
                DisplayVisibleCell();
            }
            if (_groupListView != null && ActiveGroupAdapter != null)
            {
                ActiveGroupAdapter.NotifyDataSetChanged();
                DisplayVisibleCell();
            }
        }

        /// <summary>
        /// Need to let the ViewModel know which items are displayed so that CurrentThumbNails can be updated accordingly
        /// </summary>
        protected virtual void DisplayVisibleCell()
        {
            if (ListingView != null)
            {
                // These are the list's own first and last visible positions and are not mapped
                // through GetEntryPosition. When both lists exist, the view model receives two
                // ranges in turn.
                ViewModel.RefreshPositionRange(ListingView.FirstVisiblePosition, ListingView.LastVisiblePosition);
            }
            if (_groupListView != null)
            {
                ViewModel.RefreshPositionRange(_groupListView.FirstVisiblePosition, _groupListView.LastVisiblePosition);
            }
        }

        private void ViewModelOnScrollListToPosition(object sender, ScollListToPositionEventArgs scollListToPositionEventArgs)
        {
            // When the fragment is not active, the scroll is queued in the view model's
            // InitActions with a 500 ms pause before it scrolls.
            if (!IsActive)
            {
                ViewModel.InitActions.Add(() => { System.Threading.Thread.Sleep(500); ScrollToPosition(scollListToPositionEventArgs.Position); });
                return;
            }

            ScrollToPosition(scollListToPositionEventArgs.Position);
        }

        private void ScrollToPosition(int position)
        {
            if (ListingView != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    var top = ListingView.FirstVisiblePosition;
                    var bottom = ListingView.LastVisiblePosition;

                    // Scrolls only when the target is off screen. Example: top 10, bottom 19 and
                    // position 25 give SetSelection(1 + 25 - 9) = 17, which puts row 25 near the
                    // bottom. A position of 5 is selected directly, which makes it the top row.
                    if (top > position)
                    {
                        ListingView.SetSelection(position);
                    }
                    if (bottom < position && bottom > 0)
                    {
                        ListingView.SetSelection(1 + position - (bottom - top));
                    }
                });
            }
            if (_groupListView != null)
            {
                // The group list uses smooth scrolling instead and does no visibility check.
                Activity.RunOnUiThread(() => _groupListView.SmoothScrollToPosition(position));
            }
        }

        private void ViewModelOnListingUpdated(object sender, System.EventArgs e)
        {
            try
            {
                // RunOnUiThread is called on Activity, which is null once the fragment is
                // detached. The resulting NullReferenceException is rewrapped with a message that
                // records whether ViewModel was null, plus its ToString.
                Activity.RunOnUiThread(UpdateListing);
            }
            catch (System.NullReferenceException ex)
            {
                throw new System.Exception("Null reference ViewModelOnListingUpdated(): This is " + (this == null) + (ViewModel == null) + (this?.ViewModel)?.ToString(), ex);
            }
        }
    }
}
