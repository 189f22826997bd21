/*
 * Fragment for the draft listing. It inflates the bound fragment_listing_draft layout. Once the
 * activity exists, it wires the optional close_entry_button to toggle the menu owner's menu. It
 * also supplies a DraftListingAdapter over its own view model whenever the base class asks for an
 * adapter.
 */
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class DraftListingView : BaseListingView<DraftListingViewModel, DraftListing, Draft>
    {
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs only for its side effects; the view it returns is discarded.
            base.OnCreateView(inflater, container, savedInstanceState);

            Android.Views.View view = this.BindingInflate(Resource.Layout.fragment_listing_draft, null);
          
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // View is available here because OnCreateView has already returned it. Layouts without
            // this button are skipped.
            var toggleButton = View.FindViewById<ImageButton>(Resource.Id.close_entry_button);
            if (toggleButton != null)
            {
                toggleButton.Click += (sender, args) => MenuOwner.ToggleMenu();
            }
         
        }

        /// <summary>
        /// The adapter shares this fragment's ViewModel, so both see the same selection and
        /// highlight state.
        /// </summary>
        protected override BaseListingAdapter<DraftListingViewModel, DraftListing, Draft> NewAdapter()
        {
            return new DraftListingAdapter(ViewModel);
        }
    }
}
