/*
 * Hosts the recent-search listing as a fragment bound to RecentSearchListingViewModel and takes
 * part in presenting navigation requests. ShouldIntercept hands each request to TryShowFragment,
 * and GetPreferredFragmentPlacement chooses how it appears from the PanelAttribute on the view
 * type registered for the requested view model.
 */
using System;
using Android.OS;
using Android.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Views;
using System.Reflection;

namespace Obnevio.Mobile.Droid.View.Listing
{
    using View = Android.Views.View;

    public class RecentSearchListingView : BaseFragment<RecentSearchListingViewModel> {
    protected override void OnViewModelSet() {
      base.OnViewModelSet();

    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      base.OnCreateView(inflater, container, savedInstanceState);
      // The base result is discarded; the bound layout is inflated without a parent.
      return this.BindingInflate(Resource.Layout.recent_search_listing, null);
    }

    public override bool ShouldIntercept(MvxViewModelRequest request) {
      return TryShowFragment(request);
    }

    /// <summary>
    /// A StackId of "document" gives full screen; a missing attribute or any other stack gives a
    /// dialog on non-phone devices and full screen on phones, so a tablet request with no attribute
    /// becomes a dialog.
    /// </summary>
    public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request) {
      // GetCustomAttribute returns null when the view type has no PanelAttribute, and the next
      // check handles that case.
      PanelAttribute panel = (PanelAttribute)Attribute.GetCustomAttribute(Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(request.ViewModelType), typeof(PanelAttribute));
      if (panel == null) {
        return (BaseApp.Device != DeviceType.Phone) ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
      }

      if (panel.StackId == "document") {
        return FragmentPlacement.FullScreen;
      } else {
        return (BaseApp.Device != DeviceType.Phone) ? FragmentPlacement.Dialog : FragmentPlacement.FullScreen;
      }
    }
  }
}
