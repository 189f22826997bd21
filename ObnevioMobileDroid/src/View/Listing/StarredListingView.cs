/*
 * Shows starred entries with the shared entry listing behavior. It reuses the BrowseListing
 * layout, wires an options button to toggle the owner's menu and supplies a standard entry adapter
 * over the view model.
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
    /// View for browse actions on starred items
    /// </summary>
    public class StarredListingView : EntryListingView<StarredListingViewModel, StarredListing>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is shared with browsing and is bound to this view's view model through
            // the binding context.
            View view = this.BindingInflate(Resource.Layout.BrowseListing, null);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The null-conditional covers a missing root view, and the check below covers a layout
            // without an options button.
            ImageButton optionsButton = View?.FindViewById<ImageButton>(Resource.Id.optionsButton);

            if (optionsButton != null)
                optionsButton.Click += (s, e) =>
                {
                    // The handler is an anonymous lambda, so it cannot be removed later.
                    MenuOwner.ToggleMenu();
                };
        }

        protected override BaseListingAdapter<StarredListingViewModel, StarredListing, Entry> NewAdapter()
        {
            // Each call builds a new adapter over the current ViewModel.
            return new EntryListingAdapter<StarredListingViewModel,StarredListing>(ViewModel);
        }
    }
}
