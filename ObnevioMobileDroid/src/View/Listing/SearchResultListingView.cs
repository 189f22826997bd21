/*
 * Hosts a search result ListView and keeps it in step with its view model. PropertyChanged is
 * subscribed when the view model is set, and ListingUpdated when the activity is created.
 * OnDestroy detaches both and drops the adapter and list. Row taps are turned into entry indexes
 * through the adapter. A shared loading footer is added or removed as CanLoadMore and IsStreamed
 * change. Settling after a scroll reports the visible range back to the view model. Nested
 * navigation requests are placed either full screen or as a dialog, depending on device type and
 * the target view's Panel attribute.
 */
using System;
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System.Reflection;

namespace Obnevio.Mobile.Droid.View.Listing
{
    /// <summary>
    /// Listing view for search result
    /// </summary>
    public class SearchResultListingView : BaseFragment<SearchResultListingViewModel>
    {
        private ListView _listView;
        private SearchResultListingAdapter _adapter;
        private Android.Views.View _footerView;

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The binding inflater is used so MvvmCross bindings in the layout attach to this
            // fragment's view model.
            return this.BindingInflate(Resource.Layout.data_listing, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // One loading cell is inflated once and reused as the paging footer.
            _footerView = this.BindingInflate(Resource.Layout.cell_loading, null);
            _adapter = new SearchResultListingAdapter(ViewModel);

            _listView = View.FindViewById<ListView>(Resource.Id.lv_generic_listing);
            _listView.ScrollingCacheEnabled = false;
            _listView.Adapter = _adapter;
            _listView.ScrollStateChanged += (sender, e) =>
            {
                // The visible range is reported only when scrolling stops, not on each scroll
                // step.
                if (e.ScrollState == ScrollState.Idle)
                {
                    DisplayVisibleCell();
                }
            };
            _listView.ItemClick += (sender, args) =>
            {
                // List positions are mapped to entry indexes by the adapter, and any negative
                // result is ignored.
                int entryPosition = _adapter.GetEntryPosition(args.Position);
                if (entryPosition >= 0)
                {
                    ViewModel.EntryClick(entryPosition);
                }
            };
            _listView.ItemLongClick += (sender, args) =>
            {
                int entryPosition = _adapter.GetEntryPosition(args.Position);
                if (entryPosition >= 0)
                {
                    ViewModel.EntryLongClick(entryPosition);
                }
            };
            // Removing before adding keeps a single ListingUpdated subscription if
            // OnActivityCreated runs again on the same view model.
            ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
            ViewModel.ListingUpdated += ViewModelOnListingUpdated;
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.ListingUpdated -= ViewModelOnListingUpdated;
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                _adapter = null;
                _listView = null;
            }
            base.OnDestroy();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // Entering menu mode closes the main activity's right panel when that activity
                // exists.
                case "ShouldShowMenu":
                    if (ViewModel.ShouldShowMenu)
                    {
                        if (MainActivity.InstanceMainActivity != null)
                        {
                            MainActivity.InstanceMainActivity.CloseRightPanelThen(null);
                        }
                    }
                    break;
                case "IsStreamed":
                    // When streaming ends, the footer is removed only if it is the single footer
                    // present.
                    if (!ViewModel.IsStreamed && _listView.FooterViewsCount == 1)
                    {
                        _listView.RemoveFooterView(_footerView);
                    }
                    break;
                case "CanLoadMore":
                    if (ViewModel.CanLoadMore)
                    {
                        if (_listView.FooterViewsCount == 0)
                        {
                            // Passing false for isSelectable keeps the loading footer from being
                            // clicked. The count check stops the footer from being added twice.
                            _listView.AddFooterView(_footerView, null, false);
                        }
                    }
                    else
                    {
                        if (_listView.FooterViewsCount > 0)
                        {
                            _listView.RemoveFooterView(_footerView);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        private void ViewModelOnListingUpdated(object sender, System.EventArgs e)
        {
            // The adapter refresh is posted to the UI thread, because Android list adapters must
            // notify from there. The null check covers an adapter already cleared in OnDestroy.
            Activity.RunOnUiThread(() => _adapter?.NotifyDataSetChanged());
        }

        private void DisplayVisibleCell()
        {
            if (_listView != null)
            {
                // Passes the ListView's first and last visible positions as-is, so header and
                // footer positions are not mapped to entry indexes.
                ViewModel.RefreshPositionRange(_listView.FirstVisiblePosition, _listView.LastVisiblePosition);
            }
        }

        /// <summary>
        /// This determine whether we should let the listing fragment to use this view model as a fragment, if not we want it to either 
        /// decline this request or let the stack navigation fragment handle this nested request.
        /// </summary>
        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            // Whether this fragment takes the nested request is decided entirely by
            // TryShowFragment.
            return TryShowFragment(request);
        }

        /// <summary>
        /// This is the default behavior to place content fragment for a nested stack navigation view.
        /// </summary>
        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
           // Reads the Panel attribute from the view type registered for the requested view model.
           // Without it, non-phone devices get a dialog and phones get full screen. A "document"
           // stack is always full screen.
           var panelAttribute = (BaseFragment.PanelAttribute)Attribute.GetCustomAttribute(Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType), typeof(BaseFragment.PanelAttribute));
            if (panelAttribute == null)
            {
                return Core.BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
            else
            {
                //treat document viewer as full screen view
                if (panelAttribute.StackId == "document")
                {
                    return FragmentPlacement.FullScreen;
                }
                return Core.BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
        }
    }
}
