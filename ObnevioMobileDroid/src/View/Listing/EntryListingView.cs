/*
 * Base fragment for entry listings that supplies the flat and grouped entry adapters and adds a
 * bound footer row under the grouped list. It also closes the main activity's right panel when the
 * view model turns its menu on. The footer is inflated in OnActivityCreated and attached in
 * UpdateListing, so it is only non-null once the activity has been created. The property-changed
 * subscription made in OnViewModelSet is removed in OnDestroy.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.Util;
using Obnevio.Mobile.Droid.Util.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.ComponentModel;
using Java.Lang;
using MvvmCross;
using Fragment = AndroidX.Fragment.App.Fragment;
using LinearLayoutManager = AndroidX.RecyclerView.Widget.LinearLayoutManager;
using DividerItemDecoration = AndroidX.RecyclerView.Widget.DividerItemDecoration;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Android.App;
using Android.Content.Res;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public abstract class EntryListingView<TViewModel, TListing> : BaseListingView<TViewModel, TListing, Entry>
            where TViewModel : EntryListingViewModel<TListing> 
            where TListing : EntryListing, new()
    {
        private Android.Views.View _footerView;

        protected override BaseListingAdapter<TViewModel, TListing, Entry> NewAdapter()
        {
            return new EntryListingAdapter<TViewModel, TListing>(ViewModel);
        }

        protected override GroupListAdapter<TViewModel, TListing, Entry> NewGroupAdapter()
        {
            // The grouped adapter gets the fragment's activity as its context and the binding
            // context for inflating bound rows.
            return new EntryListingGroupAdapter<TViewModel, TListing>(ViewModel, Activity, BindingContext as IMvxAndroidBindingContext);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Inflated through the binding context so the footer's bindings attach to this view's
            // view model; it is kept until UpdateListing adds it.
            _footerView = this.BindingInflate(Resource.Layout.EntryListItemFooter, null);
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();
            // Checking FooterViewsCount stops repeated listing updates from stacking more footers;
            // the footer is added as not selectable.
            if (_groupListView != null && _groupListView.FooterViewsCount == 0)
            {
                _groupListView.AddFooterView(_footerView, null, false);
            }
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
            _footerView = null;
            base.OnDestroy();
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a switch to the menu being shown closes the right panel, with no follow-up
            // action, and nothing happens when there is no main activity instance.
            if (propertyChangedEventArgs.PropertyName == nameof(ViewModel.ShouldShowMenu) && ViewModel.ShouldShowMenu)
            {
                if(MainActivity.InstanceMainActivity != null)
                    MainActivity.InstanceMainActivity.CloseRightPanelThen(null);
            }
        }
    }
}
