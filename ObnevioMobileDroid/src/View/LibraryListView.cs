/*
 * Fragment showing the library list, inflated through the data-binding inflater. After the
 * activity is created, the menu button and the logo text both toggle the side menu through
 * MenuOwner, the IMenuOwner role that HomeView fills.
 */
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Obnevio.Mobile.Droid.View
{
    public class LibraryListView : BaseFragment<LibraryListViewModel>
    {
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Returns the binding-inflated layout in place of the base result.
            return this.BindingInflate(Resource.Layout.View_LibraryList, null);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            var menuButton = View.FindViewById<ImageButton>(Resource.Id.MenuButton);
            // Each control is wired only if the layout contains it.
            if (menuButton != null)
            {
                menuButton.Click += (object sender, EventArgs args) => { MenuOwner.ToggleMenu(); };
            }
            var menuLogoButton = View.FindViewById<TextView>(Resource.Id.MenuLogoButton);
            if (menuLogoButton != null)
            {
                menuLogoButton.Click += (object sender, EventArgs args) => { MenuOwner.ToggleMenu(); };
            }
        }
    }
}
