/*
 * Shows the third-party settings screen. OnCreateView inflates a bound layout. OnStart, once the
 * view exists, opens or closes each group of the expandable menu as HomeViewModel reports, and
 * loads the view model's InitialUrl into the web view. The web view is assigned to CallbackWebView
 * before the base OnStart runs.
 */
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel.Settings;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View.Base;
using Android.Webkit;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Core.ViewModel;
using static Obnevio.Mobile.Core.ViewModel.HomeViewModel;

namespace Obnevio.Mobile.Droid.View.Settings
{        
    public class ThirdPartyView : BaseWebView<ThirdPartyViewModel>
    {      
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return this.BindingInflate(Resource.Layout.view_settings_thirdparty, null);
        }

        public override void OnStart()
        {

            //set up the expandable view
            var expandView = View.FindViewById<BindableExpandableListView>(Resource.Id.ThirdPartyMenu);
            // The menu is optional in the layout; without it, only the web view is set up.
            if (expandView != null)
            {
                // For each index from 0 to MenuItemCount - 1, the group is expanded when
                // ShouldExpandItem returns true and collapsed otherwise.
                for (int i = 0; i < HomeViewModel.MenuItemCount; i++)
                {
                    if (HomeViewModel.ShouldExpandItem(i))
                    {
                        expandView.ExpandGroup(i);
                    }
                    else
                    {
                        expandView.CollapseGroup(i);
                    }
                }
                expandView.GroupClick += (sender, args) =>
                {
                };
            }

            CallbackWebView = View.FindViewById<WebView>(Resource.Id.loadthirdparty);
            // View is only available after OnCreateView has returned, which is why this lookup
            // happens in OnStart.
            CallbackWebView.LoadUrl(this.ViewModel.InitialUrl);

            base.OnStart();
        }

    }
}
