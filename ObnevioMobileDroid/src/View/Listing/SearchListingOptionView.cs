/*
 * Shows the search listing options as an MvvmCross fragment bound to its view model. When a
 * navigation request arrives, the fragment intercepts it through TryShowFragment and chooses where
 * the requested view appears. That placement depends on the device type and on any panel attribute
 * on the view class registered for the requested view model.
 */
using System;
using System.Reflection;
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using BaseApp = Obnevio.Mobile.Core.BaseApp;

namespace Obnevio.Mobile.Droid.View.Listing
{
    public class SearchListingOptionView :
        BaseFragment<SearchListingOptionViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated through the binding context so its bindings reach the view
            // model; the view from the base call is discarded.
            return this.BindingInflate(Resource.Layout.searchListingOptionFragmentView, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            return TryShowFragment(request);
        }

        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            // The attribute is read from the view type the container maps to the request's view
            // model, which need not be this class.
            BaseFragment.PanelAttribute attribute = (BaseFragment.PanelAttribute)
                Attribute.GetCustomAttribute(Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType),
                    typeof(BaseFragment.PanelAttribute));

            if (attribute == null)
            {
                // Without a panel attribute the screen is a dialog on tablets and full screen on
                // phones.
                return BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
            else
            {
                // Views on the "document" stack always take the full screen, even on tablets.
                if (attribute.StackId == "document")
                {
                    return FragmentPlacement.FullScreen;
                }

                // Any stack other than "document" follows the same device rule as a view without
                // the attribute.
                return BaseApp.Device != Core.DeviceType.Phone ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
            }
        }
    }
}
