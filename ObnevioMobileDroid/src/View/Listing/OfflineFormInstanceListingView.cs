/*
 * Shows offline form instances in a grouped list driven by OfflineFormInstanceListingAdapter
 * instead of the flat adapter hook of the base listing view. OnCreateView inflates the bound
 * layout. OnActivityCreated then finds the list, attaches the adapter and a loading footer, and
 * wires the options and local tab buttons to the menu. Later listing updates refresh the adapter
 * and restore the footer if it was removed. A view-model property listener recolors the menu tabs
 * once the menu is shown.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.Core.Content;
using System.ComponentModel;
using Obnevio.Mobile.Core.Constants;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class OfflineFormInstanceListingView : BaseListingView<OfflineFormInstanceListingViewModel, OfflineFormInstanceListing, FormInstanceEntity>
    {
        /// <summary>
        /// These three views are set in OnActivityCreated, and the first two are cleared again in
        /// OnDestroy.
        /// </summary>
        private OfflineFormInstanceListingAdapter _groupAdapter;
        private View _footerView;
        private LinearLayout _menuTabs;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = this.BindingInflate(Resource.Layout.OfflineFormInstanceListing, null);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            ImageButton optionsButton = View.FindViewById<ImageButton>(Resource.Id.optionsButton);
            if (optionsButton != null)
                optionsButton.Click += OptionsButtonOnClick;

            TextView targetButton = View.FindViewById<TextView>(Resource.Id.local_tab);
            if (targetButton != null)
                targetButton.Click += LocalTabOnClick;

            _groupListView = View.FindViewById<GroupListView>(Resource.Id.entryListView);
            // The adapter shares this fragment's view model, so selection and listing state are
            // read from the same instance the fragment observes.
            _groupAdapter = new OfflineFormInstanceListingAdapter(Activity, BindingContext as IMvxAndroidBindingContext)
            {
                ViewModel = ViewModel
            };

            _groupListView.GroupAdapter = _groupAdapter;

            _footerView = this.BindingInflate(Resource.Layout.ListLoading, null);
            // The footer is added as non-selectable, with null data.
            _groupListView.AddFooterView(_footerView, null, false);

            _menuTabs = View.FindViewById<LinearLayout>(Resource.Id.menu_tabs);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel != null)
            {
                // ViewModelOnPropertyChanged touches _menuTabs, so it depends on OnActivityCreated
                // having already run when ShouldShowMenu changes.
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "ShouldShowMenu":
                    // The same highlight color is applied whichever value ShouldShowMenu changed
                    // to.
                    _menuTabs.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.drawer_item_select)));
                    break;
            }
        }

        /// <summary>
        /// This view supplies its own grouped adapter in OnActivityCreated, so no flat adapter
        /// comes from this hook.
        /// </summary>
        protected override BaseListingAdapter<OfflineFormInstanceListingViewModel, OfflineFormInstanceListing, FormInstanceEntity> NewAdapter()
        {
            return null;
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();

            // Checking FooterViewsCount re-adds the loading footer only when it is missing, so
            // repeated updates never stack several footers.
            if (_groupListView != null && _groupListView.FooterViewsCount == 0)
            {
                _groupListView.AddFooterView(_footerView, null, false);
            }

            if (_groupAdapter != null)
            {
                _groupAdapter.NotifyDataSetChanged();
            }
        }

        public override void OnDestroy()
        {
            // Stop the adapter from being notified of changes
            if (_groupListView != null)
            {
                _groupListView.Adapter = null;
            }

            _groupAdapter = null;
            _footerView = null;

            base.OnDestroy();
        }

        /// <summary>
        /// This handler and LocalTabOnClick both just toggle the owner's menu.
        /// </summary>
        private void OptionsButtonOnClick(object sender, EventArgs args)
        {
            MenuOwner.ToggleMenu();
        }

        private void LocalTabOnClick(object sender, EventArgs args)
        {
            MenuOwner.ToggleMenu();
        }
    }
}
