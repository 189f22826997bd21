/*
 * Fragment for the about screen. After base setup it inflates view_settings_about through the
 * MvvmCross binding context, so the layout's bindings resolve against AboutViewModel.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Obnevio.Mobile.Core.ViewModel.Settings;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Obnevio.Mobile.Core.ViewModel;
using Android.Widget;
using static Obnevio.Mobile.Core.ViewModel.HomeViewModel;

namespace Obnevio.Mobile.Droid.View.Settings
{        
    public class AboutView : BaseFragment<AboutViewModel>
    {


        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The parent is null, so the container applies none of its layout params to the
            // inflated root.
            return this.BindingInflate(Resource.Layout.view_settings_about, null);
        }
    }
}
