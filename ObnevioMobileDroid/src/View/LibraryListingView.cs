/*
 * Fragment for one library's entry listing, built on the generic EntryListingView. It inflates its
 * layout through the binding inflater. After the activity is created, a refresh button runs the
 * view model's RefreshCommand. Through the NewAdapter override it supplies a LibraryListingAdapter
 * tied to the current view model.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.View.Listing;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Android.Content;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Obnevio.Mobile.Droid.View
{
    public class LibraryListingView : EntryListingView<LibraryListingViewModel, LibraryListing>
    {
        /// <summary>
        /// Fragment Lifecycle Method
        /// </summary>
        /// <returns>Android View</returns>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The returned binding-inflated layout is the fragment's view.
            return this.BindingInflate(Resource.Layout.View_LibraryListing, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            var refreshButton = View.FindViewById<ImageButton>(Resource.Id.RefreshButton);
            // Passes null as the command parameter.
            refreshButton.Click += (s, e) => { ViewModel.RefreshCommand.Execute(null); };
        }

        /// <summary>
        /// Each call builds a new adapter over the current ViewModel, so ViewModel must already be
        /// set.
        /// </summary>
        protected override BaseListingAdapter<LibraryListingViewModel, LibraryListing, Core.Model.BusinessLayer.Entry> NewAdapter()
        {
            return new LibraryListingAdapter(ViewModel);
        }
    }
}
