/*
 * Shows every team in a bound list view and refreshes it whenever the view model reports an
 * updated listing. OnCreateView keeps the list view, OnActivityCreated wires the menu controls,
 * subscribes to ListingUpdated and runs one refresh straight away, and OnDestroy unsubscribes and
 * drops the list reference.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class TeamListingView : BaseFragment<TeamListingViewModel>
    {
        private ListView _listView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.view_listing_teamlisting, null);
            // Kept for the refresh handler, which reaches the list's adapter through it.
            _listView = view.FindViewById<ListView>(Resource.Id.lv_allTeams);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The menu button and label are optional in the layout, so each is checked for null.
            var btnShowMenu = View.FindViewById<ImageButton>(Resource.Id.ib_navMenu_menu);
            if(btnShowMenu != null) {
                btnShowMenu.Click += (sender, args) => this.MenuOwner.ToggleMenu();
            }

            var lblShowMenu = View.FindViewById<TextView>(Resource.Id.lbl_navMenu_menu);
            if(lblShowMenu != null) {
                lblShowMenu.Click += (sender, args) => this.MenuOwner.ToggleMenu();
            }

            // Detached in OnDestroy; removing before adding keeps one subscription when the view
            // is created again.
            this.ViewModel.ListingUpdated -= this.OnViewModelListingUpdated;
            this.ViewModel.ListingUpdated += this.OnViewModelListingUpdated;
            // One immediate refresh covers data the view model loaded before the subscription
            // existed.
            this.OnViewModelListingUpdated(this, EventArgs.Empty);
        }

        private void OnViewModelListingUpdated(object sender, EventArgs e)
        {
            // Adapter notifications must run on the UI thread; an adapter that is not an
            // MvxAdapter is skipped.
            Activity.RunOnUiThread(() =>
            {
                var listAdapter = _listView.Adapter as MvxAdapter;
                listAdapter?.NotifyDataSetChanged();
            });
        }

        public override void OnDestroy()
        {
            if(ViewModel != null) {
                // Pairs with the subscription in OnActivityCreated.
                this.ViewModel.ListingUpdated -= this.OnViewModelListingUpdated;
            }
            _listView = null;

            base.OnDestroy();
        }
    }
}
