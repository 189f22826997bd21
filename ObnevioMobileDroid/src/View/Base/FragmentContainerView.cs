/*
 * Activity that hosts one full-screen BaseFragment for a view-model request passed as a serialized
 * MvxViewModelRequest in the "request" intent extra. OnCreate deserializes the request, resolves
 * the fragment type registered for its view model and applies that type's orientation attribute.
 * It then inflates either a plain container or a sliding-menu layout, the menu layout when the
 * view model derives from HomeViewModel but not MetadataViewModel. The fragment is either found
 * again in the FragmentManager after recreation or created and added with its type name as tag,
 * and it gets this activity as menu owner and parent container. When the fragment resumes in the
 * menu layout, the activity adopts its HomeViewModel to fill and close the menu, while back
 * presses, navigation interception, placement and modal slide transitions are passed among the
 * menu, the fragment and the base view.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Android.Content;
using Android.Content.Res;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Droid.Bindings.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using SlidingMenuSharp;

namespace Obnevio.Mobile.Droid.View.Base
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public partial class FragmentContainerView : BaseView<BaseViewModel>, IMenuOwner
    {
        
        /// <summary>
        /// Request deserialized in OnCreate; fragment type, menu choice and modal transitions are
        /// all read from it.
        /// </summary>
        private MvxViewModelRequest Request { get; set; }
        /// <summary>
        /// The single fragment shown by this activity.
        /// </summary>
        private BaseFragment _viewFragment;
        private FrameLayout _container;
        /// <summary>
        /// Fragment type registered for Request.ViewModelType; its ToString also serves as the
        /// fragment tag.
        /// </summary>
        private Type _fragmentType;

        public BaseFragment CurrentFragment
        {
            get { return _viewFragment; }
        }

        public SlidingMenu Menu { get; set; }
        /// <summary>
        /// True when the sliding-menu layout was inflated; Menu and the menu buttons are only set
        /// in that case.
        /// </summary>
        private bool hasMenu;
        private Button _settingButton;
        private Button _logOutButton;
        private BindableExpandableListView _listView;
        private LinearLayout _overlay;

        /// <summary>
        /// Opens the menu when it is hidden and closes it when it is showing; does nothing without
        /// a menu.
        /// </summary>
        public void ToggleMenu()
        {
            if (Menu == null)
            {
                return;
            }

            if (!Menu.IsMenuShowing)
            {
                Menu.ShowMenu();
            }
            else
            {
                Menu.ShowContent();
            }
        }
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                // A missing or unreadable extra ends up as an exception here or below.
                // Any exception thrown here is caught and routes to the home screen.
                string jsonString = Intent.GetStringExtra("request");
                IMvxNavigationSerializer serializer = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();
                Request = serializer.Serializer.DeserializeObject<MvxViewModelRequest>(jsonString);
            }
            catch (Exception e)
            {
                // An unknown exception has occurred. Route to home screen
                base.OnCreate(bundle);
                
                // MvvmCross setup is initialized before the splash screen is started, then this
                // activity finishes; ClearTop closes any activities above an existing splash
                // screen in the task.
                MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(Application.Context).EnsureInitialized();
             
                Intent intent = new Intent(Application.Context, typeof(SplashScreenView));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
                return;
            }

            var modelType = Request.ViewModelType;
            
            // A null view model type or an unregistered view type throws instead of routing home.
            if (modelType == null)
            {
                throw new ArgumentNullException("model");
            }

            // Find View according to ViewModelType
            _fragmentType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(modelType);
            if (_fragmentType == null)
            {
                throw new ArgumentNullException("viewType");
            }

            // An optional FullScreenFragmentOrientation attribute on the fragment type can lock
            // orientation, with separate requirements for phones and tablets.
            var requirements =
                Attribute.GetCustomAttribute(_fragmentType, typeof(BaseFragment.FullScreenFragmentOrientation)) as
                    BaseFragment.FullScreenFragmentOrientation;
            if (requirements != null)
            {
                // The device is compared with DeviceType.Phone as integers, and any other device
                // uses TabletRequirement; requirement values other than Portrait or Landscape
                // leave orientation unchanged.
                if ((int) BaseApp.Device == (int) DeviceType.Phone)
                {
                    switch (requirements.PhoneRequirement)
                    {
                        case FullScreenFragmentOrientationSupport.Portrait:
                            this.RequestedOrientation = ScreenOrientation.Portrait;
                            break;
                        case FullScreenFragmentOrientationSupport.Landscape:
                            this.RequestedOrientation = ScreenOrientation.Landscape;
                            break;
                    }
                }
                else
                {
                    switch (requirements.TabletRequirement)
                    {
                        case FullScreenFragmentOrientationSupport.Portrait:
                            this.RequestedOrientation = ScreenOrientation.Portrait;
                            break;
                        case FullScreenFragmentOrientationSupport.Landscape:
                            this.RequestedOrientation = ScreenOrientation.Landscape;
                            break;
                    }
                }
            }

            // base.OnCreate runs after the orientation request and before any content view is set.
            base.OnCreate(bundle);

            // IsSubclassOf is strict, so a request for exactly HomeViewModel gets no menu, and
            // neither does any view model derived from MetadataViewModel.
            hasMenu = Request.ViewModelType.IsSubclassOf(typeof(HomeViewModel)) && !Request.ViewModelType.IsSubclassOf(typeof(MetadataViewModel));
            if (!hasMenu)
            {
                this.SetContentView(Resource.Layout.v_fragment_container);
                _container = FindViewById<FrameLayout>(Resource.Id.container);
            }
            else
            {
                this.SetContentView(Resource.Layout.v_fragment_sliding_container);
                Menu = FindViewById<SlidingMenu>(Resource.Id.slidingMenu);
                // Menu and content are inflated with binding support, and the content holds the
                // same container id as the plain layout, so the fragment transaction below works
                // for both.
                Menu.SetMenu(this.BindingInflate(Resource.Layout.v_menu));
                _listView = FindViewById<BindableExpandableListView>(Resource.Id.listview);
                _settingButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.settingButton);
                _settingButton.Click += OnSettingClick;
                _logOutButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.logOutButton);
                _logOutButton.Click += OnLogOutClick;
                Menu.SetContent(this.BindingInflate(Resource.Layout.v_fragment_container));
                _container = Menu.GetContent().FindViewById<FrameLayout>(Resource.Id.container);
                // Opening the menu refreshes its items and shows an overlay over the content;
                // closing it hides the overlay.
                Menu.Open += MenuOnOpen;

                _overlay = Menu.GetContent().FindViewById<LinearLayout>(Resource.Id.overlayLinearLayout);
                Menu.Closed += OnMenuClosed;                
            }

            
            if (bundle != null)
            {
                // the fragment was recreated by the system.  FragmentManager has taken care of its recreation
                // so we just need to find the reference to it and use that - without resubmitting a ShowRequest
                var fragment = SupportFragmentManager.FindFragmentByTag(_fragmentType.ToString());
                // The tag matches the one given to transaction.Add below.
                _viewFragment = Convert.ChangeType(fragment, _fragmentType) as BaseFragment;
            }

            // A restored fragment is already attached, so only its event and references are wired
            // again; this transaction commits without adding anything.
            if (_viewFragment != null)
            {
                var transaction = this.SupportFragmentManager.BeginTransaction();
                try
                {
                    _viewFragment.OnResumeCalled += ViewFragment_OnResumeCalled;
                    _viewFragment.MenuOwner = this;
                    _viewFragment.Container = _container;
                    _viewFragment.Request = this.Request;
                    _viewFragment.ParentContainer = this;
                    _viewFragment.Placement = FragmentPlacement.FullScreen;
                    _viewFragment.Container.Visibility = ViewStates.Visible;
                    transaction.Commit();
                }
                finally
                {
                    transaction.Dispose();
                }
            }
            else
            {
                if (_viewFragment == null)
                {
                    _viewFragment = Activator.CreateInstance(_fragmentType) as BaseFragment;
                }

                // If the created object is not a BaseFragment, the activity stays with an empty
                // container.
                if (_viewFragment == null)
                {
                    return;
                }

                var transaction = this.SupportFragmentManager.BeginTransaction();
                try
                {
                    _viewFragment.OnResumeCalled += ViewFragment_OnResumeCalled; 
                    _viewFragment.MenuOwner = this;
                    _viewFragment.Container = _container;
                    _viewFragment.Request = this.Request;
                    _viewFragment.ParentContainer = this;
                    _viewFragment.Placement = FragmentPlacement.FullScreen;
                    // Tagging with the type name lets a recreated activity find this fragment
                    // again.
                    transaction.Add(Resource.Id.container, _viewFragment, _fragmentType.ToString());
                    _viewFragment.Container.Visibility = ViewStates.Visible;
                    transaction.Commit();
                }
                finally
                {
                    transaction.Dispose();
                }
            }
        }


        /// <summary>
        /// Modal slide transitions apply only to fragment types implementing
        /// IFullScreenModalFragment; for OnBoardingViewModel they also need an IsOfflineLoggingIn
        /// presentation value of true.
        /// </summary>
        protected bool ShouldShowAsModal() 
        {
            if (!typeof(IFullScreenModalFragment).IsAssignableFrom(_fragmentType))
            {
                return false;   
            }

            if (Request.ViewModelType == typeof(OnBoardingViewModel))
            {
                if (Request.PresentationValues == null || !Request.PresentationValues.ContainsKey("IsOfflineLoggingIn"))
                {
                    return false;
                }

                // A value other than "true" or "false" (case-insensitive) makes bool.Parse throw.
                if (!bool.Parse(Request.PresentationValues["IsOfflineLoggingIn"]))
                {
                    return false;
                }
            }

            return true; 
        }

        protected override void LogoutMessageReceived(ClearContentViewMessage message)
        {
            // For sub ViewModels of ContentViewModel, finish this view. 
            if (Request.ViewModelType.IsSubclassOf(typeof(ContentViewModel)))
            {
                this.Finish();
            }
        }
        
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }


        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
        }

        /// <summary>
        /// Refreshes the menu items on the view model, then rebinds the list adapter and log-out
        /// text on the UI thread.
        /// </summary>
        private void MenuOnOpen(object sender, EventArgs e)
        {
            HomeViewModel homeViewModel = ViewModel as HomeViewModel;
            if (homeViewModel != null)
            {
                homeViewModel.UpdateMenuItems();
                RunOnUiThread(() =>
                {
                    if (_listView != null)
                    {
                        MvxExpandableListAdapter adapter = _listView.ExpandableListAdapter as MvxExpandableListAdapter;
                        if (adapter != null)
                        {
                            adapter.ItemsSource = homeViewModel.MenuItems;
                        }
                    }

                    if (_logOutButton != null)
                    {
                        _logOutButton.Text = homeViewModel.LogOutText;
                    }
                });
            }

            // The overlay is shown on every open, even when the view model is not a HomeViewModel.
            _overlay.Visibility = ViewStates.Visible;
        }

        private void OnMenuClosed(object sender, EventArgs eventArgs)
        {
            _overlay.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Button handlers are detached before teardown so the buttons no longer hold delegates to
        /// this activity.
        /// </summary>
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
        

        /// <summary>
        /// In the menu layout only, this takes the fragment's view model as this activity's
        /// HomeViewModel, closes the menu when the view model asks, and expands every menu group.
        /// </summary>
        private void ViewFragment_OnResumeCalled(object sender, EventArgs e)
        {
            if (hasMenu)
            {
                this.ViewModel = _viewFragment.ViewModel as HomeViewModel;
                (this.ViewModel as HomeViewModel).CloseMenu += () =>
                {
                    if (Menu.IsMenuShowing)
                    {
                        Menu.ShowContent();
                    }
                };
                // Without menu items there are no groups to expand.
                if ((this.ViewModel as HomeViewModel).MenuItems == null)
                {
                    return;
                }
                BindableExpandableListView listView = FindViewById<BindableExpandableListView>(Resource.Id.listview);
                if (listView != null)
                {
                    for (int i = 0; i < (this.ViewModel as HomeViewModel).MenuItems.Count; i++)
                    {
                        listView.ExpandGroup(i);
                    }

                    listView.GroupClick += (o, args) => { };
                }
            }
        }
        
        protected override void OnStop()
        {
            base.OnStop();

            // close menu before finish activity
            if (Menu != null && Menu.IsMenuShowing)
            {
                Menu.ShowContent();
            }
        }



        /// <summary>
        /// Back presses first close an open menu, then go to the fragment, which may consume them,
        /// and finally to the base view.
        /// </summary>
        protected override bool HandleGoBack()
        {
            if (Menu != null && Menu.IsMenuShowing)
            {
                Menu.ShowContent();
                return true;
            }
            

            if (_viewFragment != null && _viewFragment.HandleGoBack())
            {
                return true;
            }

            return base.HandleGoBack();
        }

        /// <summary>
        /// A fragment that is itself an IFragmentContainer gets the first chance to intercept
        /// navigation and chooses placements; otherwise the base view decides.
        /// </summary>
        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            if (_viewFragment is IFragmentContainer && (_viewFragment as IFragmentContainer).ShouldIntercept(request))
            {
                return true;
            }

            return base.ShouldIntercept(request);
        }

        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            if ((_viewFragment is IFragmentContainer))
            {
                return (_viewFragment as IFragmentContainer).GetPreferredFragmentPlacement(request);
            }

            return base.GetPreferredFragmentPlacement(request);
        }


        public override void CloseFragment(BaseFragment fragment)
        {
            // If the single child view is closed, this activity's container is also going to close.
            if (_viewFragment == fragment)
            {
                // The parent link is cleared before finishing so the fragment no longer points at
                // this activity.
                _viewFragment.ParentContainer = null;
                this.Finish();
            }
    
            base.CloseFragment(fragment);
        }

        /// <summary>
        /// Modal fragments slide up from the bottom over an unchanged screen instead of using the
        /// base transition; DisappearTransition slides them back down.
        /// </summary>
        protected override void AppearTransition()
        {
            if (ShouldShowAsModal())
            {
                this.OverridePendingTransition(Resource.Anim.slide_in_bottom_full, Resource.Anim.no_change);
                return;
            }
            
            base.AppearTransition();
        }

        protected override void DisappearTransition()
        {
            if (ShouldShowAsModal())
            {
                this.OverridePendingTransition(Resource.Anim.no_change, Resource.Anim.slide_out_bottom_full);
                return;
            }
            
            base.DisappearTransition();
        }

        /// <summary>
        /// The declared ConfigurationChanges keep this activity alive across rotation and screen
        /// changes, so the menu width is recomputed here as 250 dp converted to pixels.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (hasMenu)
            {
                Menu.BehindWidth = Setup.ConvertDpToPixel(250);
            }
            // When the new configuration reports the keyboard hidden, the fragment drops its
            // focus.
            if (newConfig.KeyboardHidden == KeyboardHidden.Yes)
            {
                _viewFragment.DismissFocus();   
            }
            
        }
    }
}
