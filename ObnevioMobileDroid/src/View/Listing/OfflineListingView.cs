namespace Obnevio.Mobile.Droid.View.Listing
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Obnevio.Mobile.Core.Model.BusinessLayer;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
    using Obnevio.Mobile.Core.ViewModel;
    using Obnevio.Mobile.Core.ViewModel.Listing;
    using MvvmCross;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using System;

    /// <summary>
    /// This is the view that holds offline entries.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Droid.View.Listing.EntryListingView{TVM, TM}" />
    public class OfflineListingView : EntryListingView<OfflineListingViewModel, OfflineListing>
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
            // The base view is discarded; the bound layout below is the fragment's view.
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.offlinelisting_view, null);
            // The grouped list is looked up here because the group adapter is attached only after
            // the view model is ready.
            _groupListView = view.FindViewById<Bindings.Views.GroupListView>(Resource.Id.offlineEntryListView);
            return view;
        }

        /// <summary>
        /// Called when the activity has been created.
        /// </summary>
        /// <param name="savedInstanceState">A bundle containing the current state of the fragment.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            var menuBut = this.View.FindViewById<ImageButton>(Resource.Id.listing_menu);
            if (menuBut != null)
            {
                menuBut.Click += (object sender, EventArgs args) => this.MenuOwner.ToggleMenu();
            }

            var titleText = this.View.FindViewById<TextView>(Resource.Id.listing_title);
            if (titleText != null)
            {
                titleText.Click += (object sender, EventArgs args) => this.MenuOwner.ToggleMenu();
            }

            // When all entries are shown, swiping on the content is disabled so the sliding menu
            // opens only from the button or title.
            if (this.ViewModel.ShowAllEntries)
            {
                this.MenuOwner.Menu.TouchModeAbove = SlidingMenuSharp.TouchMode.None;
            }

            if (this._groupListView != null)
            {
                // The group adapter needs the binding context so child rows can be data-bound;
                // without it children render unbound.
                this._groupListView.GroupAdapter = new OfflineGroupListingAdapter(Application.Context, this.BindingContext as IMvxAndroidBindingContext)
                {
                    ViewModel = this.ViewModel,
                };
            }
        }

        /// <summary>
        /// Called when the Fragment is visible to the user.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (ViewModel != null)
            {
                // Authentication is checked on every resume, not only on first creation.
                ViewModel.EnsureAuthenticated();
            }
        }

        /// <summary>
        /// Returns the default adapter.
        /// </summary>
        /// <returns>
        /// The default adapter.
        /// </returns>
        protected override BaseListingAdapter<OfflineListingViewModel, OfflineListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry> NewAdapter()
        {
            // Offline rows use the generic entry adapter; grouped rendering goes through the group
            // adapter set above.
            return new EntryListingAdapter<OfflineListingViewModel, OfflineListing>(this.ViewModel);
        }
    }
}
