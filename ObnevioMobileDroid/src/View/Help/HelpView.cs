/*
 * Shows the help screen as a fragment and lets the user open and close the app's main menu from
 * it. OnCreateView inflates the bound layout. OnStart wires both the menu button and the help
 * label to one handler that toggles the menu on the main activity. FindViewById returns null when
 * an id is missing from the layout, so each target is optional.
 */
using System;

using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using MvvmCross.Platforms.Android.Binding.BindingContext;

using Obnevio.Mobile.Core.ViewModel.Help;
using Obnevio.Mobile.Droid.View.Base;
using Android.App;

namespace Obnevio.Mobile.Droid.View.Help
{
    /// <summary>
    /// This view is used for displaying help view on the android platform.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class HelpView : BaseFragment<HelpViewModel>
    {
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.HelpView, null);
        }

        public override void OnStart()
        {
            base.OnStart();
            var menuClickTarget = View.FindViewById<ImageButton>(Resource.Id.menuButton);
            if (menuClickTarget != null)
            {
                // Removing the handler before adding it keeps exactly one subscription however
                // often OnStart runs, so one tap never toggles the menu twice.
                menuClickTarget.Click -= OnToggleMenuClick;
                menuClickTarget.Click += OnToggleMenuClick;
            }

            // Provide a way to close the menu by clicking on the help label.
            var menuCloseTarget = View.FindViewById<TextView>(Resource.Id.helpMenu);
            if (menuCloseTarget != null)
            {
                menuCloseTarget.Click -= OnToggleMenuClick;
                menuCloseTarget.Click += OnToggleMenuClick;
            }

        }

        private void OnToggleMenuClick(object sender, EventArgs args)
        {
            // The menu is toggled through the static main activity instance, so that instance must
            // be set before either target can be clicked.
            MainActivity.InstanceMainActivity.ToggleMenu();
        }
    }
}
