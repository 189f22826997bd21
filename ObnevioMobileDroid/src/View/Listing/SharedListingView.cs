/*
 * Shows shared entries in a grouped list under the base listing view. Rows come from a
 * SharedGroupListAdapter attached to the inherited _groupListView, and NewAdapter supplies no base
 * list adapter. UpdateListing adds a refresh of that group adapter. Turning on the view model's
 * menu mode closes the right panel, and any ShouldShowMenu change recolors the main layout.
 * OnDestroy detaches the adapter and the PropertyChanged handler.
 */
using Android.Content;
using Android.OS;
using AndroidX.Core.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Listing;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using System.ComponentModel;
using Color = Android.Graphics.Color;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class SharedListingView : BaseListingView<SharedListingViewModel, SharedListing, SharedEntry>
    {
        private InputMethodManager _inputMethodManager;
        private SharedGroupListAdapter _groupAdapter;
        private Android.Views.View _footerView;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.share_listing, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

            ImageButton toggleSlidingMenu = View.FindViewById<ImageButton>(Resource.Id.tb_home_toggle);
            if (toggleSlidingMenu != null)
            {
                // The menu toggle button is optional in the layout, and it hands the tap to
                // MenuOwner.
                toggleSlidingMenu.Click += (sender, args) => MenuOwner.ToggleMenu();
            }

            // Menu items are refreshed before the group list and adapter are set up.
            ViewModel.UpdateMenuItems();
            _groupListView = View.FindViewById<GroupListView>(Resource.Id.glv_shared);
            // The group adapter receives the activity, the binding context and this fragment's
            // view model, which it reads when drawing groups.
            _groupAdapter = new SharedGroupListAdapter(Activity, BindingContext as IMvxAndroidBindingContext)
            {
                ViewModel = this.ViewModel
            };
            _groupListView.GroupAdapter = _groupAdapter;
            _footerView = this.BindingInflate(Resource.Layout.cell_loading, null);
            
        }

        protected override void UpdateListing()
        {
            base.UpdateListing();
            // The group adapter is refreshed only after the base update, and only once one has
            // been attached.
            if (_groupListView?.GroupAdapter != null)
            {
                _groupListView?.GroupAdapter.NotifyDataSetChanged();
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "ShouldShowMenu":
                    if (ViewModel.ShouldShowMenu && MainActivity.InstanceMainActivity != null)
                    {
                        MainActivity.InstanceMainActivity.CloseRightPanelThen(null);
                    }
                    // The main layout is set to light blue on every ShouldShowMenu change, whether
                    // menu mode turned on or off.
                    var mainLinearLayout = View.FindViewById<LinearLayout>(Resource.Id.ll_main);
                    mainLinearLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.light_blue)));
                    break;
                default:
                    break;
            }
        }

        public override void OnDestroy()
        {
            if (_groupListView != null)
            {
                // Detaching the adapter and dropping the fields lets the group list, adapter and
                // footer be released before the base teardown.
                _groupListView.Adapter = null;
            }
            _groupAdapter = null;
            _footerView = null;

            if (ViewModel != null)
            {
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
            base.OnDestroy();
        }

        protected override BaseListingAdapter<SharedListingViewModel, SharedListing, SharedEntry> NewAdapter()
        {
            // Returning null means the base class gets no list adapter here, so all rows come from
            // the group adapter set in OnActivityCreated.
            return null;
        }
    }
}
