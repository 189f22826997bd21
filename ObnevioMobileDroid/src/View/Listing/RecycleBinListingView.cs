/*
 * Hosts the recycle-bin listing screen. It inflates the entity listing layout with bindings and
 * wires the title bar's menu and refresh buttons once the activity exists. It also supplies the
 * recycle-bin flat and grouped adapters that the base listing view asks for. A listing update also
 * notifies the grouped adapter, so both lists stay in step.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;

using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class RecycleBinListingView : EntryListingView<RecycleBinListingViewModel, RecycleBinListing>,
        Android.Views.View.IOnClickListener
    {
        ImageButton _refreshButton;

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The Pdf Global is initialised with the activity currently on top, resolved from the
            // IoC container, before any view is created.
            Com.Lormevik.Pdf.Global.Init(MvvmCross.Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);

        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The base result is discarded; the view returned is inflated through this view's
            // binding context with no parent.
            return this.BindingInflate(Resource.Layout.entitylisting, null);
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();
            // After the base has updated the listing, the grouped list is notified only when it
            // exists and has an adapter.
            if (_groupListView?.GroupAdapter != null)
            {
                _groupListView?.GroupAdapter.NotifyDataSetChanged();
            }
        }

        private void ShowSortOption(object sender, EventArgs e)
        {
            ViewModel.ShowSortOptionsCommand.Execute(null);
        }

        private void ChangeDirection(object sender, EventArgs e)
        {
            ViewModel.ChangeDirection();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // When the view model cannot show, the wait spinner is hidden at once.
            if (!ViewModel.CanShow)
            {
                View.FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_WaitSpinner).Visibility = ViewStates.Gone;
            }

            var menuButton = View.FindViewById<ImageButton>(Resource.Id.ImageButton_TitleBarMenu);

            // The menu button and its label may be missing from the layout, so each is
            // null-checked; both toggle the same menu.
            if (menuButton != null)
            {
                menuButton.Click += (s, e) => { MenuOwner.ToggleMenu(); };
            }

            var menuLabelButton = View.FindViewById<TextView>(Resource.Id.TextView_TitleBarMenuLabel);

            if (menuLabelButton != null)
            {
                menuLabelButton.Click += (object sender, EventArgs args) =>
                {
                    MenuOwner.ToggleMenu();
                };
            }

            _refreshButton = View.FindViewById<ImageButton>(Resource.Id.ImageButton_TitleBarRefresh);
            _refreshButton.Click += (s, e) => { ViewModel.RefreshCommand.Execute(null); };
        }

        protected override BaseListingAdapter<RecycleBinListingViewModel, RecycleBinListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry> NewAdapter()
        {
            return new RecycleBinListingAdapter(ViewModel);
        }

        protected override GroupListAdapter<RecycleBinListingViewModel, RecycleBinListing, Obnevio.Mobile.Core.Model.BusinessLayer.Entry> NewGroupAdapter()
        {
            // The binding context is passed only when it is an Android binding context; otherwise
            // the cast yields null.
            return new RecycleBinGroupListingAdapter(ViewModel, Activity, BindingContext as IMvxAndroidBindingContext);
        }

        public void OnClick(Android.Views.View v)
        {
        }
    }
}
