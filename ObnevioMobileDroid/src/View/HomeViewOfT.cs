/*
 * Home screen that hosts a sliding side menu around the bound content. Once the view model is set,
 * it inflates the home layout, attaches the data-bound menu layout to the sliding menu, wires the
 * settings and log-out buttons, and expands every menu group. The lifecycle overrides keep the
 * menu in step: it closes when the activity stops, on a view-model request and on back, and it is
 * resized after configuration changes. Button handlers are removed in OnDestroy.
 */
namespace Obnevio.Mobile.Droid.View
{
	using Android.App;
	using Android.OS;
	using Android.Content.Res;
	using Android.Views;
	using Android.Widget;
	using MvvmCross;
	using MvvmCross.Platforms.Android.Binding.BindingContext;
	using SlidingMenuSharp;
	using Base;
	using Core.ViewModel;
	using SearchView = Android.Widget.SearchView;
	using Obnevio.Mobile.Droid.Bindings.Views;

	public partial class HomeView<TViewModel> : BaseView<TViewModel>, IMenuOwner where TViewModel : HomeViewModel
	{
		public SlidingMenu Menu { get; set; }

		private Button _settingButton;
		private Button _logOutButton;

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			// The content view must be set before the sliding menu can be found in it.
			SetContentView(Resource.Layout.View_Home);
			Menu = FindViewById<SlidingMenu>(Resource.Id.sliding_menu);
            // The buttons below are looked up in the menu's own view tree, so the menu must be
            // attached first.
            Menu.SetMenu(this.BindingInflate(Resource.Layout.View_Menu, null));
			_settingButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.settings_button);
			_settingButton.Click += OnSettingClick;
			_logOutButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.log_out_button);
			_logOutButton.Click += OnLogOutClick;
			ViewModel.CloseMenu += CloseMenu;

            var menuListView = FindViewById<BindableExpandableListView>(Resource.Id.MenuListView);

			// With no menu items, the groups are left collapsed.
			if (ViewModel.MenuItems == null) return;

			if(menuListView != null)
            {
				// Expands one group per menu item, so the list opens fully expanded.
				for(int i =0; i<ViewModel.MenuItems.Count; i++)
                {
					menuListView.ExpandGroup(i);
                }
				menuListView.GroupClick += delegate(object sender, ExpandableListView.GroupClickEventArgs args) {};
            }

		}

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// Recomputes the menu width in pixels from 250 dp for the new configuration.
			Menu.BehindWidth = Setup.ConvertDpToPixel(250);
		}

		protected override void OnStop()
		{
			base.OnStop();

			if (Menu.IsMenuShowing)
			{
				Menu.ShowContent(true);
			}
		}

		protected override void OnDestroy()
		{
			if (_settingButton != null)
			{
				_settingButton.Click -= OnSettingClick;
				_settingButton = null;
			}

			if (_logOutButton != null)
			{
				_logOutButton.Click -= OnLogOutClick;
				_logOutButton = null;
			}

			base.OnDestroy();
		}

		public virtual void ToggleMenu()
		{
			if (!Menu.IsMenuShowing)
			{
				Menu.ShowMenu(true);
			}
			else
			{
				Menu.ShowContent(true);
			}
		}

		protected override bool HandleGoBack()
		{
			if (Menu.IsMenuShowing)
			{
				Menu.ShowContent(true);
				return true;
			}
			else
			{
				return base.HandleGoBack();
			}
		}

		private void CloseMenu()
		{
			if (Menu.IsMenuShowing)
			{
				Menu.ShowContent(true);
			}
		}
    }
}
