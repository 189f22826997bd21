/*
 * Shows recently viewed entries with the shared entry listing behavior, using its own layout, an
 * options button that toggles the owner's menu and a standard entry adapter over the view model.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Constants;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    /// <summary>
    /// View for browse actions on recently viewed items
    /// </summary>
    public class RecentListingView : EntryListingView<RecentListingViewModel, RecentListing>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated through the binding context, so its bindings resolve against
            // this view's view model.
            View view = this.BindingInflate(Resource.Layout.RecentListing, null);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // View can be null here, and in that case, or when the layout has no options button,
            // no handler is attached.
            ImageButton optionsButton = View?.FindViewById<ImageButton>(Resource.Id.optionsButton);
            if (optionsButton != null)
                optionsButton.Click += (s, e) =>
                    {
                        // The handler is an anonymous lambda, so it cannot be unsubscribed and
                        // lives as long as the button.
                        MenuOwner.ToggleMenu();
                    };
        }
        /// <summary>
        /// Each call builds a new adapter over the current ViewModel.
        /// </summary>
        protected override BaseListingAdapter<RecentListingViewModel, RecentListing, Entry> NewAdapter()
        {
            return new EntryListingAdapter<RecentListingViewModel, RecentListing>(ViewModel);
        }
    }
}
