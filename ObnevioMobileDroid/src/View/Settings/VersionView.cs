/*
 * Shows the version screen and counts taps on the app version row. Every tenth tap runs the view
 * model's ToggleDevelopCommand and starts the count again.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Core.ViewModel.Settings;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using static Android.Graphics.BitmapFactory;
using static Obnevio.Mobile.Core.ViewModel.HomeViewModel;

namespace Obnevio.Mobile.Droid.View.Settings
{
    public class VersionView : BaseFragment<VersionViewModel>
    {

        /// <summary>
        /// Counts taps since the last toggle. It lives only in this fragment instance and is not
        /// saved, so it starts at zero whenever the fragment is recreated.
        /// </summary>
        private int _clickCount;

        private LinearLayout _appVersionLinearLayout;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            Android.Views.View inflatedView = this.BindingInflate(Resource.Layout.view_settings_version, null);

            _appVersionLinearLayout = inflatedView.FindViewById<LinearLayout>(Resource.Id.appVersionLinearLayout);
            // The handler is attached once for each inflated view, in OnCreateView.
            _appVersionLinearLayout.Click += OnAppVersionLinearLayoutClick;

            return inflatedView;
        }

        private void OnAppVersionLinearLayoutClick(object sender, EventArgs e)
        {
            _clickCount++;

            if (_clickCount == 10)
            {
                // The count is reset before the command executes, so the 10th and the 20th tap
                // each fire the command exactly once.
                _clickCount = 0;
                ViewModel.ToggleDevelopCommand.Execute(null);
            }
        }

    }
}
