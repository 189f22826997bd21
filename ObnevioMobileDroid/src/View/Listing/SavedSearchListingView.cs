/*
 * Hosts the saved-search listing as a fragment bound to SavedSearchListingViewModel and helps
 * present navigation requests. ShouldIntercept passes each request to TryShowFragment, while
 * GetPreferredFragmentPlacement reads the PanelAttribute of the view type registered for the
 * requested view model to choose dialog or full screen.
 */
using System;
using Android.OS;
using Android.Views;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using Obnevio.Mobile.Core;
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

    public class SavedSearchListingView : BaseFragment<SavedSearchListingViewModel> {
    protected override void OnViewModelSet() {
      base.OnViewModelSet();

    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      base.OnCreateView(inflater, container, savedInstanceState);
      // The bound layout is inflated without a parent, and the base result is not used.
      return this.BindingInflate(Resource.Layout.saved_search_listing, null);
    }

    public override bool ShouldIntercept(MvxViewModelRequest request) {
      return TryShowFragment(request);
    }

    /// <summary>
    /// Placement is decided by the requested view model's view, not this fragment's: "document"
    /// stacks go full screen, and everything else is a dialog off phones and full screen on phones.
    /// </summary>
    public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request) {
      // A null result means the view type carries no PanelAttribute.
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
