namespace Obnevio.Mobile.Droid.View.Listing
{
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
    using Obnevio.Mobile.Core.ViewModel.Listing;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System;

    /// <summary>
    /// This is the view that holds the uploading entries.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Droid.View.Listing.EntryListingView{TVM, TM}" />
    public class UploadListingView : EntryListingView<UploadListingViewModel, UploadListing>
    {
        /// <summary>
        /// Initialize a view
        /// </summary>
        /// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment.</param>
        /// <param name="container">The container that the view will be attached to.</param>
        /// <param name="savedInstanceState">Any saved state that the Fragment can use to resume.</param>
        /// <returns>A created view.</returns>
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs for its side effects; its returned view is discarded and the
            // bound layout is returned instead.
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.uploadlisting_view, null);
        }

        /// <summary>
        /// Called when the activity has been created.
        /// </summary>
        /// <param name="savedInstanceState">A bundle containing the current state of the fragment.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The menu button and title are optional in the layout, so each is wired only when
            // present.
            var menuBut = this.View.FindViewById<ImageButton>(Resource.Id.listing_menu);
            if (menuBut != null)
            {
                // Handlers are added each time the activity is created, on a view inflated fresh
                // in OnCreateView, so they do not stack on one view.
                menuBut.Click += (object sender, EventArgs args) => this.MenuOwner.ToggleMenu();
            }

            var titleText = this.View.FindViewById<TextView>(Resource.Id.listing_title);
            if (titleText != null)
            {
                titleText.Click += (object sender, EventArgs args) => this.MenuOwner.ToggleMenu();
            }
        }

        /// <summary>
        /// Returns the default adapter.
        /// </summary>
        /// <returns>
        /// The default adapter.
        /// </returns>
        protected override BaseListingAdapter<UploadListingViewModel, UploadListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry> NewAdapter()
        {
            // Upload rows need the progress and status columns, so this adapter replaces the
            // generic entry adapter.
            return new UploadListingAdapter(this.ViewModel);
        }
    }
}
