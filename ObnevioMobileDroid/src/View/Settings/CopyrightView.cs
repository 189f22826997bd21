using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Settings;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Org.Json;
using System;
using Android.Widget;
using MvvmCross.Platforms.Android;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model;
using Java.IO;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Android.Runtime;
using static Obnevio.Mobile.Core.ViewModel.HomeViewModel;
using Java.Lang.Reflect;
using Math = Java.Lang.Math;

namespace Obnevio.Mobile.Droid.View.Settings
{        
    public class CopyrightView : BaseFragment<CopyrightViewModel>
    {      
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The base result is discarded; the call runs only for the setup the base class does,
            // and the bound layout below is returned in its place.
            base.OnCreateView(inflater, container, savedInstanceState);
            // Passing null as the root leaves the view unattached; the fragment host adds the
            // returned view to the container itself.
            return this.BindingInflate(Resource.Layout.view_settings_copyright, null);
        }        
    }
}
