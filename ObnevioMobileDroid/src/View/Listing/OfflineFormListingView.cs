/*
 * Shows offline forms in a grouped list by attaching an OfflineFormGroupListingAdapter that shares
 * this fragment's view model. The flat adapter hook returns nothing, so listing updates from the
 * base view are passed on as a refresh of the grouped adapter.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Constants;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Newtonsoft.Json;
using System.Linq.Expressions;


namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFormListingView : BaseListingView<OfflineFormListingViewModel, OfflineFormListing, OfflineFormEntity>, IFullScreenModalFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.OfflineFormListing, null);

            return view;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // If the layout has no entryListView, no adapter is attached and UpdateListing
            // refreshes nothing.
            _groupListView = View.FindViewById<GroupListView>(Resource.Id.entryListView);
            if (_groupListView != null)
                _groupListView.GroupAdapter = new OfflineFormGroupListingAdapter(Application.Context, BindingContext as IMvxAndroidBindingContext)
                {
                    ViewModel = ViewModel
                };
        }
        /// <summary>
        /// The grouped adapter set in OnActivityCreated takes the place of a flat adapter from this
        /// hook.
        /// </summary>
        protected override BaseListingAdapter<OfflineFormListingViewModel, OfflineFormListing, OfflineFormEntity> NewAdapter()
        {
            return null;
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();
            // The adapter is checked before the refresh, so updates that arrive before
            // OnActivityCreated or without a list are skipped.
            if (_groupListView?.GroupAdapter != null)
            {
                _groupListView?.GroupAdapter.NotifyDataSetChanged();
            }
        }
    }
}
