/*
 * Hosts the main screen as a two-pane layout inside a sliding side menu. Each view-model
 * navigation request goes to a left list pane, a right detail pane, or the base class's
 * full-screen and dialog handling. Requests enter through ShouldIntercept or TryShowFragment, and
 * GetPreferredFragmentPlacement picks the placement from fixed type lists and presentation values.
 * ShowFragmentOnLeft and ShowFragmentOnRight push fragments onto two stacks of tagged identifiers,
 * which CloseFragment and ClearRightStackThen pop. The stacks and the last pane request are
 * serialized in OnSaveInstanceState and relinked by tag in OnCreate, while
 * InternalLayoutDoublePane recomputes widths, separator and menu touch mode whenever pane
 * visibility changes.
 */
using AndroidX.Fragment.App;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Widget;
using MvvmCross.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.ViewModel.Help;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core.ViewModel.Settings;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using SlidingMenuSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using AppCompatActivity = AndroidX.AppCompat.App.AppCompatActivity;

namespace Obnevio.Mobile.Droid.View
{
    /// <summary>
    /// Declaring size, orientation and layout changes here keeps Android from recreating the
    /// activity on rotation; OnConfigurationChanged relayouts the panes instead.
    /// </summary>
    [Activity(Label = "MainActivity",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize |
                           Android.Content.PM.ConfigChanges.Orientation |
                           Android.Content.PM.ConfigChanges.ScreenLayout |
                           Android.Content.PM.ConfigChanges.SmallestScreenSize)]
    public class MainActivity : BaseView<HomeMenuViewModel>, IMenuOwner
    {
        /// <summary>
        /// Right-pane view model types. ShouldIntercept handles these itself, and
        /// GetPreferredFragmentPlacement checks this list before anything else, so a type listed
        /// here is always placed right.
        /// </summary>
        private static readonly List<Type> RightLayoutVm = new List<Type>
        {
            typeof(DocumentViewModel)
        };

        /// <summary>
        /// Left-pane view model types. GetPreferredFragmentPlacement checks this list only after
        /// the form, instance-information and onboarding cases, so a type here lands left unless
        /// one of those returns first.
        /// </summary>
        private static readonly List<Type> LeftLayoutVm = new List<Type>
        {
            typeof(FolderListingViewModel),
            typeof(SearchListingViewModel),
            typeof(SearchResultListingViewModel),
            typeof(LibraryListingViewModel),
            typeof(LibraryListViewModel),
            typeof(DraftListingViewModel),
            typeof(WorkerResumeListingViewModel),
            typeof(MainInstanceListingViewModel),
            typeof(UploadListingViewModel),
            typeof(OfflineListingViewModel),
            typeof(DocumentationViewModel),
            typeof(HelpViewModel),
            typeof(AboutViewModel),
            typeof(ConnectionViewModel),
            typeof(CopyrightViewModel),
            typeof(SettingsViewModel),
            typeof(ThirdPartyViewModel),
            typeof(VersionViewModel),
            typeof(SearchListingOptionViewModel),
            typeof(RecentSearchListingViewModel),
            typeof(SavedSearchListingViewModel),
            typeof(TeamListingViewModel),
            typeof(TaskListingViewModel),
            typeof(OfflineFileListingViewModel),
            typeof(LocalFileListingViewModel),
            typeof(RecentListingViewModel),
            typeof(StarredListingViewModel),
            typeof(MapListingViewModel),
            typeof(OfflineFormInstanceListingViewModel),
            typeof(OfflineFormListingViewModel),
            typeof(RecycleBinListingViewModel)
        };

        /// <summary>
        /// Back stack of the left pane; the last entry is the visible top, read through TopLeft.
        /// Each entry pairs a fragment with a random GUID tag that is also its FragmentManager tag,
        /// which is how restoreStackFromBundle finds the recreated fragment after a restore.
        /// </summary>
        private List<FragmentIdentifier> _leftStack;
        /// <summary>
        /// Same structure for the right pane; TopRight reads its last entry.
        /// </summary>
        private List<FragmentIdentifier> _rightStack;
        private Button _settingButton;
        private Button _logOutButton;
        /// <summary>
        /// Set at the start of OnCreate and set back to null on logout and in OnDestroy.
        /// </summary>
        public static MainActivity InstanceMainActivity { get; protected set; }
        /// <summary>
        /// Work deferred while the activity is paused (CloseFragment queues itself here). OnResume
        /// runs every queued action in order and then empties the list, and OnDestroy drops
        /// whatever is still pending. Being static, it is shared by all instances.
        /// </summary>
        public static List<Action> InitActions = new List<Action>();

        public SlidingMenu Menu { get; set; }
        public FrameLayout RightLayout { get; private set; }
        public FrameLayout LeftLayout { get; private set; }
        /// <summary>
        /// Last request that targeted a pane type; saved under "VMRequest" so OnCreate can replay
        /// it after recreation.
        /// </summary>
        private MvxViewModelRequest _vmRequest;

        /// <summary>
        /// True only while OnCreate replays the first request after a restore, so that
        /// TryShowFragment reuses the recreated top fragment instead of building a new one.
        /// </summary>
        private bool fromRestore = false;
        /// <summary>
        /// Guards the one-time inflation of the side panel in TopLeftOnResumeCalled.
        /// </summary>
        private bool _menuInflated;

        public FragmentIdentifier TopLeft
        {
            get
            {
                // An empty or not yet created stack yields null rather than throwing.
                if (_leftStack != null && _leftStack.Count != 0)
                {
                    return _leftStack[_leftStack.Count - 1];
                }

                return null;
            }
        }

        public FragmentIdentifier TopRight
        {
            get
            {
                // An empty or not yet created stack yields null rather than throwing.
                if (_rightStack != null && _rightStack.Count != 0)
                {
                    return _rightStack[_rightStack.Count - 1];
                }

                return null;
            }
        }

        public static List<Type> LeftLayoutViewModel { get { return LeftLayoutVm; } }
        public static List<Type> RightLayoutViewModel { get { return RightLayoutVm; } }
        private LinearLayout _overlay;

        /// <summary>
        /// The width that matters is measured along the long side in landscape and the short side
        /// in portrait. For example, a 600x960dp tablet gets double pane in landscape only, while
        /// a 360x640dp phone gets it in neither, because the test is strictly greater than 640.
        /// </summary>
        public bool CanSupportDoublePane
        {
            get
            {
                Configuration configuration = Resources.Configuration;
                if (configuration.Orientation != Android.Content.Res.Orientation.Portrait)
                {
                    // ScreenWidthDp is the width in the current orientation, so rotating a device
                    // can flip this result; OnConfigurationChanged calls LayoutDoublePane to apply
                    // it.
                    return configuration.ScreenWidthDp > 640;
                }

                return configuration.ScreenWidthDp > 640;
            }
        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            InstanceMainActivity = this;
            ViewPresenter.IsMainActivityInitializing = false;

            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            // Stacks are restored after base.OnCreate because that call recreates the saved
            // fragments in the FragmentManager, which restoreStackFromBundle looks up by tag. A
            // fresh start has neither key and gets two empty lists.
            _leftStack = restoreStackFromBundle(bundle, "LeftStack");
            _rightStack = restoreStackFromBundle(bundle, "RightStack");

            // A non-empty stack means this is a recreation; the flag stays set only for the
            // ShouldIntercept call below and is reset at the end of OnCreate.
            fromRestore = _rightStack.Count > 0 || _leftStack.Count > 0;

            string vmRequestJson = "";
            var serializer = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();

            // A request saved by OnSaveInstanceState wins over the launching intent's
            // "firstrequest" extra, so after recreation the last pane request is replayed rather
            // than the original one.
            if (bundle != null && bundle.ContainsKey("VMRequest"))
            {
                vmRequestJson = bundle.GetString("VMRequest");
            }
            else
            {
                vmRequestJson = Intent.GetStringExtra("firstrequest");
            }

            var firstRequest = serializer.Serializer.DeserializeObject<MvxViewModelRequest>(vmRequestJson);
            SetContentView(Resource.Layout.Main);
            Menu = FindViewById<SlidingMenu>(Resource.Id.Menu);
            Menu.SetContent(this.BindingInflate(Resource.Layout.LeftLayout, null));
            _overlay = Menu.GetContent().FindViewById<LinearLayout>(Resource.Id.overlay);
            Menu.Opened += OnMenuOpened;
            Menu.Closed += OnMenuClosed;
            Menu.Open += OnMenuOpen;
            Menu.Close += OnMenuClose;

            LeftLayout = FindViewById<FrameLayout>(Resource.Id.fragment_left);
            RightLayout = FindViewById<FrameLayout>(Resource.Id.fragment_right);

            // Both panes start hidden; the replayed request makes the needed one visible through
            // ShowFragmentOnLeft or ShowFragmentOnRight, which also relayout.
            LeftLayout.Visibility = Android.Views.ViewStates.Gone;
            RightLayout.Visibility = Android.Views.ViewStates.Gone;
            ShouldIntercept(firstRequest);
            fromRestore = false;
        }
        /// <summary>
        /// Rebuilds a stack from the JSON written by OnSaveInstanceState and relinks each entry to
        /// the fragment the FragmentManager recreated under the same tag. Placement is recomputed
        /// from the fragment's view model type. Left fragments are again given this activity as
        /// menu owner and the resume hook that drives the side menu. An entry whose tag matches no
        /// fragment is not relinked by this loop.
        /// </summary>
        private List<FragmentIdentifier> restoreStackFromBundle(Bundle bundle, string stackKey)
        {
            List<FragmentIdentifier> identifiers = new List<FragmentIdentifier>();
            if (bundle != null && bundle.ContainsKey(stackKey))
            {
                string ids = bundle.GetString(stackKey);
                identifiers = MvvmCross.Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<List<FragmentIdentifier>>(ids);
                if (identifiers != null)
                {
                    foreach (FragmentIdentifier identifier in identifiers)
                    {
                        AndroidX.Fragment.App.Fragment fragment = this.SupportFragmentManager.FindFragmentByTag(identifier.Tag);
                        if (fragment != null)
                        {
                            identifier.Fragment = (fragment as BaseFragment);
                            identifier.Fragment.ParentContainer = this;
                            identifier.Fragment.Placement = GetPreferredFragmentPlacement(
                                        new MvxViewModelRequest(identifier.Fragment.ViewModel.GetType()));
                            if (identifier.Fragment.Placement == FragmentPlacement.Left)
                            {
                                identifier.Fragment.MenuOwner = this;
                                identifier.Fragment.OnResumeCalled += TopLeftOnResumeCalled;
                            }
                        }
                    }
                }
            }

            return identifiers;
        }

        /// <summary>
        /// Stacks are written only when non-empty, so an empty stack is absent from the bundle and
        /// restoreStackFromBundle returns a new empty list for it.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            var converter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
            if (_leftStack != null && _leftStack.Count > 0)
            {
                string leftStackJson = converter.SerializeObject(_leftStack);
                outState.PutString("LeftStack", leftStackJson);
            }

            if (_rightStack != null && _rightStack.Count > 0)
            {
                string rightStackJson = converter.SerializeObject(_rightStack);
                outState.PutString("RightStack", rightStackJson);
            }

            if (_vmRequest != null)
            {
                var serializer = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();
                var vmRequestJson = serializer.Serializer.SerializeObject(_vmRequest);
                outState.PutString("VMRequest", vmRequestJson);
            }
        }

        private void OnMenuClose(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The content overlay is shown as soon as the menu starts opening and hidden only once the
        /// menu has fully closed.
        /// </summary>
        private void OnMenuOpen(object sender, EventArgs e)
        {
            _overlay.Visibility = Android.Views.ViewStates.Visible;
        }

        private void OnMenuClosed(object sender, EventArgs eventArgs)
        {
            _overlay.Visibility = Android.Views.ViewStates.Gone;
        }

        private void OnMenuOpened(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The static instance is cleared only after the base class has handled logout.
        /// </summary>
        protected override void LogoutMessageReceived(ClearContentViewMessage message)
        {
            base.LogoutMessageReceived(message);

            InstanceMainActivity = null;
        }

        /// <summary>
        /// Recomputes the pane split for the new width and resets the menu's behind width to 250dp
        /// in pixels, since the activity is not recreated on these changes.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            LayoutDoublePane();
            Menu.BehindWidth = Setup.ConvertDpToPixel(250);
        }

        /// <summary>
        /// Closes an open side menu on stop, so the activity comes back with its content showing.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            if (Menu.IsMenuShowing)
            {
                Menu.ShowContent(true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs, in queue order, the actions queued while paused; the list is cleared only
            // after all of them have run.
            foreach (var action in InitActions)
            {
                action();
            }

            InitActions.Clear();
        }

        protected override void OnDestroy()
        {
            // Unhooks the side-panel button handlers that TopLeftOnResumeCalled attached, before
            // the base teardown.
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

            InitActions.Clear();
            InstanceMainActivity = null;
        }

        public override bool ShouldIntercept(MvxViewModelRequest request)
        {
            Type viewModelType = request.ViewModelType;
            // Pane view models are shown directly and remembered in _vmRequest, so that a
            // recreation can replay them.
            if (RightLayoutViewModel.Contains(viewModelType) || LeftLayoutViewModel.Contains(viewModelType))
            {
                _vmRequest = request;
                return TryShowFragment(request);
            }

            // Any other request is first offered to the top right fragment when it is itself a
            // fragment container, letting it claim the request; only if it declines does the
            // request go to TryShowFragment.
            if (RightLayout.Visibility == Android.Views.ViewStates.Visible
                && RightLayout.Visibility == Android.Views.ViewStates.Visible
                && TopRight != null
                && TopRight.Fragment is IFragmentContainer
                && (TopRight.Fragment as IFragmentContainer).ShouldIntercept(request))
            {
                return true;
            }


            return TryShowFragment(request);
        }

        public override bool TryShowFragment(MvxViewModelRequest request)
        {
            // Locks on the activity, the same lock CloseFragment takes, so the two never run their
            // locked sections at the same time.
            lock (this)
            {
                FragmentPlacement placement = GetPreferredFragmentPlacement(request);

                // right/left panel
                if (placement == FragmentPlacement.Right || placement == FragmentPlacement.Left)
                {
                    IMvxViewsContainer viewsContainer = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
                    Type viewModelType = request.ViewModelType;
                    // The view type registered for the view model is instantiated by reflection.
                    // It must implement IPanelFragment; otherwise the cast yields null, and the
                    // request goes to base.TryShowFragment after a trace.
                    Type viewType = viewsContainer.GetViewType(viewModelType);

                    IPanelFragment viewFragment = null;
                    // During a restore replay, the recreated top fragment of the target pane is
                    // reused with the new request instead of stacking a duplicate.
                    // ShowFragmentOnLeft and ShowFragmentOnRight then see it as the current top
                    // and only reattach it.
                    if (fromRestore && placement == FragmentPlacement.Right && TopRight != null && TopRight.Fragment != null)
                    {
                        viewFragment = TopRight.Fragment;
                    }
                    else if (fromRestore && placement == FragmentPlacement.Left && TopLeft != null && TopLeft.Fragment != null)
                    {
                        viewFragment = TopLeft.Fragment;
                    }
                    if (viewFragment == null)
                    {
                        viewFragment = Activator.CreateInstance(viewType) as IPanelFragment;
                    }

                    if (viewFragment != null)
                    {
                        // Pane, placement, request and container are set before the show action is
                        // handed to RunOrQueuePendingAction.
                        viewFragment.ParentContainer = this;
                        viewFragment.Placement = placement;
                        viewFragment.Request = request;
                        viewFragment.Container = placement == FragmentPlacement.Left ? LeftLayout : RightLayout;

                        if (placement == FragmentPlacement.Left)
                        {
                            // With the side menu open, a left navigation closes the menu, then
                            // clears the whole right stack, where each fragment may refuse through
                            // ConfirmToCloseAsync, and only then shows the left fragment. If any
                            // right fragment refuses, the left fragment is not shown.
                            RunOrQueuePendingAction(() =>
                            {
                                if (Menu.IsMenuShowing)
                                {
                                    Menu.ShowContent(true);
                                    CloseRightPanelThen(() =>
                                    {
                                        ShowFragmentOnLeft((BaseFragment)viewFragment);
                                    });
                                }
                                else
                                {
                                    ShowFragmentOnLeft((BaseFragment)viewFragment);
                                }
                            });
                        }
                        else
                        {
                            // A fragment that can be pushed stacks over the current right top. Any
                            // other fragment first empties the right stack, so it becomes the only
                            // right fragment.
                            if (((BaseFragment)viewFragment).CanBePushedIntoRightPanel())
                            {
                                RunOrQueuePendingAction(() =>
                                {
                                    ShowFragmentOnRight((BaseFragment)viewFragment);
                                });

                            }
                            else
                            {
                                RunOrQueuePendingAction(() =>
                                {
                                    ClearRightStackThen(() =>
                                    {
                                        ShowFragmentOnRight((BaseFragment)viewFragment);
                                    });
                                });
                            }

                        }
                        return true;
                    }
                    // Reached only when the pane view could not be created; the request still goes
                    // to the base class below.
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace("viewFragment in MainActivity tryShowFragment is null", "");
                    }

                }

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Trace(string.Format("Should be Fullscreen: {0} ", placement), "");
                }

                // Full-screen and dialog placements, as well as failed pane creations, are
                // delegated to the base class.
                return base.TryShowFragment(request);
            }
        }

        protected virtual void ShowFragmentOnLeft(BaseFragment fragment)
        {
            fragment.MenuOwner = this;

            AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

            // A left fragment already showing is detached, with RetainInstance set so the instance
            // survives, rather than removed; CloseFragment reattaches it when the fragment above
            // it is popped. The animation depends on the incoming fragment.
            if (TopLeft != null)
            {
                if (fragment.IsAnimFadeIn())
                {
                    transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                }
                else
                {
                    transaction.SetCustomAnimations(Resource.Animation.right_to_left, Resource.Animation.slide_out_bottom);
                }

                if (TopLeft.Fragment != null)
                {
                    TopLeft.Fragment.RetainInstance = true;
                    transaction.Detach(TopLeft.Fragment);
                }
            }

            // A new fragment is pushed with a fresh GUID tag. After Add, TopLeft is the new entry,
            // so the next two lines hook and add the incoming fragment. A fragment that is already
            // the top, as in a restore replay, is only reattached.
            if (TopLeft == null || (TopLeft != null && TopLeft.Fragment != fragment))
            {
                _leftStack.Add(
                    new FragmentIdentifier()
                    {
                        Fragment = fragment,
                        Tag = Guid.NewGuid().ToString()
                    });

                // The resume hook lets a home-menu view model rebuild the side menu each time this
                // fragment resumes.
                TopLeft.Fragment.OnResumeCalled += TopLeftOnResumeCalled;
                transaction.Add(LeftLayout.Id, TopLeft.Fragment, TopLeft.Tag);
            }
            else
            {
                transaction.Attach(TopLeft.Fragment);
            }

            transaction.Commit();
            // Pending transactions are flushed on the UI thread, so the commit is carried out
            // right away rather than whenever the manager next runs.
            RunOnUiThread(() =>
            {
                SupportFragmentManager.ExecutePendingTransactions();
            });

            // Only a visibility change needs a relayout; a left pane that is already visible keeps
            // its current split.
            if (LeftLayout.Visibility != Android.Views.ViewStates.Visible)
            {
                LeftLayout.Visibility = Android.Views.ViewStates.Visible;
                LayoutDoublePane();
            }
        }

        protected virtual void ShowFragmentOnRight(BaseFragment fragment)
        {
            AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

            // Only pushable fragments detach the current right top for later reattachment. On the
            // TryShowFragment path, other fragments arrive after the right stack was emptied, so
            // TopRight is null there.
            if (fragment.CanBePushedIntoRightPanel() && TopRight != null)
            {

                if (fragment.IsAnimFadeIn())
                {
                    transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                }
                else
                {
                    transaction.SetCustomAnimations(Resource.Animation.right_to_left, Resource.Animation.slide_out_bottom);
                }

                if (TopRight.Fragment != null)
                {
                    TopRight.Fragment.RetainInstance = true;
                    transaction.Detach(TopRight.Fragment);
                }
            }

            // As on the left, Add makes TopRight the new entry, so its fragment and tag are the
            // ones added to the right container.
            if (TopRight == null || (TopRight != null && TopRight.Fragment != fragment))
            {
                _rightStack.Add(
                    new FragmentIdentifier()
                    {
                        Fragment = fragment,
                        Tag = Guid.NewGuid().ToString()
                    });

                var fragments = SupportFragmentManager.Fragments;
                transaction.Add(RightLayout.Id, TopRight.Fragment, TopRight.Tag);
            }
            else
            {
                transaction.Attach(TopRight.Fragment);
            }


            transaction.Commit();

            // The first right fragment makes the right pane visible; on a narrow screen the
            // relayout then hides the left pane.
            if (RightLayout.Visibility == Android.Views.ViewStates.Gone)
            {
                RightLayout.Visibility = Android.Views.ViewStates.Visible;
                LayoutDoublePane();
            }
        }

        /// <summary>
        /// Pops the right stack from the top down, one fragment per pass, and asks each fragment
        /// through ConfirmToCloseAsync before removing it. CommitNow removes the fragment
        /// synchronously before the recursive call reads the next top. If any fragment declines,
        /// the chain stops: the remaining fragments stay and action never runs. With an empty
        /// stack, action runs at once. Because the method is async void, callers continue before
        /// the awaits complete.
        /// </summary>
        protected async void ClearRightStackThen(Action action)
        {
            if (_rightStack.Count > 0)
            {
                var lastOne = _rightStack[_rightStack.Count - 1];
                if (!(await lastOne.Fragment.ConfirmToCloseAsync()))
                {
                    return;
                }

                _rightStack.Remove(lastOne);
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                transaction.Remove(lastOne.Fragment);
                transaction.CommitNow();
                ClearRightStackThen(action);
            }
            else if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Runs when a left fragment resumes. Only a top-left view model implementing IHomeMenu
        /// rebuilds the activity's HomeMenuViewModel. The side panel layout is inflated and its
        /// buttons are wired only on the first such call that gets past the menu-item check, as
        /// tracked by _menuInflated.
        /// </summary>
        private void TopLeftOnResumeCalled(object sender, EventArgs e)
        {
            if (!(TopLeft?.Fragment.ViewModel is IHomeMenu))
            {
                return;
            }
            ViewModel = new HomeMenuViewModel(TopLeft.Fragment.ViewModel as IHomeMenu);
            if (_menuInflated)
            {
                return;
            }

            Menu.SetMenu(this.BindingInflate(Resource.Layout.SidePanel, null));
            _settingButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.settings);
            _settingButton.Click += OnSettingClick;

            _logOutButton = Menu.GetMenu().FindViewById<Button>(Resource.Id.logout);
            _logOutButton.Click += OnLogOutClick;

            var expandableListView = FindViewById<BindableExpandableListView>(Resource.Id.expandableListView);

            if (ViewModel.MenuItems == null)
            {
                return;
            }
            if (expandableListView != null)
            {
                // Every group in the side menu list starts expanded.
                for (int i = 0; i < ViewModel.MenuItems.Count; i++)
                {
                    expandableListView.ExpandGroup(i);
                }

                expandableListView.GroupClick += (o, args) =>
                {
                };
            }

            _menuInflated = true;

        }

        /// <summary>
        /// Posts the relayout to the UI thread, so it can be called from any thread; the change
        /// applies after the current UI work.
        /// </summary>
        public void LayoutDoublePane()
        {
            RunOnUiThread(InternalLayoutDoublePane);
        }

        /// <summary>
        /// Derives the pane arrangement from the two visibilities. Example: on a 360dp-wide phone
        /// opening a document, the right pane becomes visible and CanSupportDoublePane is false, so
        /// the left pane is hidden; the else branch then finds left gone and sets TouchMode None,
        /// so the menu cannot be swiped open. On a 900dp-wide tablet both panes stay visible, the
        /// left pane is fixed at 320dp and the separator shows.
        /// </summary>
        protected void InternalLayoutDoublePane()
        {
            if (!CanSupportDoublePane && RightLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                LeftLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            if (LeftLayout.Visibility == Android.Views.ViewStates.Visible && RightLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                LeftLayout.LayoutParameters = new LinearLayout.LayoutParams(Setup.ConvertDpToPixel(320), Android.Views.ViewGroup.LayoutParams.MatchParent);
                // Swiping the menu open is enabled only for a logged-in user; otherwise the
                // current touch mode is left unchanged.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
                {
                    Menu.TouchModeAbove = TouchMode.Margin;
                }
                TogglePanelSeparator(true);
            }
            else
            {
                TogglePanelSeparator(false);

                if (LeftLayout.Visibility == Android.Views.ViewStates.Visible && RightLayout.Visibility == Android.Views.ViewStates.Gone)
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
                    {
                        Menu.TouchModeAbove = TouchMode.Fullscreen;
                    }
                    // A left pane shown alone takes the full width.
                    LeftLayout.LayoutParameters = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                }
                else
                {
                    // With neither pane, or only the right pane, visible, menu swiping is disabled
                    // whatever the login state.
                    Menu.TouchModeAbove = TouchMode.None;
                }
            }
        }

        public void TogglePanelSeparator(bool toShow)
        {
            var separator = FindViewById<LinearLayout>(Resource.Id.separator);
            separator.Visibility = toShow ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Placement rules, checked in order: document view models go right, then the special cases
        /// for forms and instance info, then the left-list set, then fixed full screen types, and
        /// anything else is a dialog. Order matters because OfflineFormInstanceListingViewModel and
        /// OfflineFormListingViewModel are in the left set, so their later full screen checks are
        /// never reached.
        /// </summary>
        public override FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            Type viewModelType = request.ViewModelType;


            if (RightLayoutViewModel.Contains(viewModelType))
            {
                return FragmentPlacement.Right;
            }
            // On tablets, a form goes right only when requested by the worker-resume or task
            // listing, and full screen for any other requester or for none. A request from
            // WorkerInstanceHistoryEntryViewModel falls through every later check and ends up as a
            // Dialog.
            if (viewModelType == typeof(FormViewModel))
            {
                if (BaseApp.Device == DeviceType.Phone) return FragmentPlacement.FullScreen;

                if (request.PresentationValues != null && request.PresentationValues.ContainsKey("RequestedBy"))
                {
                    if (request.PresentationValues["RequestedBy"] == nameof(WorkerResumeListingViewModel) ||
                        request.PresentationValues["RequestedBy"] == nameof(TaskListingViewModel))

                    {
                        return FragmentPlacement.Right;
                    }

                    if (request.PresentationValues["RequestedBy"] != nameof(WorkerInstanceHistoryEntryViewModel))
                    {
                        return FragmentPlacement.FullScreen;
                    }
                }
                else
                {
                    return FragmentPlacement.FullScreen;
                }
            }

            // On tablets, instance information requested by the main instance listing goes right.
            // Any other requester falls through, and since no later check matches this type, it
            // becomes a Dialog.
            if (viewModelType == typeof(InstanceInformationViewModel))
            {
                if (BaseApp.Device == DeviceType.Phone) return FragmentPlacement.FullScreen;
                if (request.PresentationValues != null && request.PresentationValues.ContainsKey("RequestedBy") &&
                    request.PresentationValues["RequestedBy"] == nameof(MainInstanceListingViewModel))
                {
                    return FragmentPlacement.Right;
                }
            }
            if (viewModelType == typeof(OnBoardingViewModel))
            {
                return FragmentPlacement.FullScreen;
            }
            if (LeftLayoutViewModel.Contains(viewModelType))
            {
                return FragmentPlacement.Left;
            }

            if (viewModelType == typeof(MetadataViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(FieldsViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(WebBrowserViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(FormListingViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(OfflineFormInstanceListingViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(OfflineFormListingViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            if (viewModelType == typeof(SharedListingViewModel))
            {
                return FragmentPlacement.FullScreen;
            }

            return FragmentPlacement.Dialog;
        }

        /// <summary>
        /// Back is consumed in priority order: the top dialog, an open menu, the right pane's top
        /// fragment, the left pane's top fragment, the side panel container, and finally finishing
        /// the activity. Every path returns true.
        /// </summary>
        protected override bool HandleGoBack()
        {
            //close dialog
            if (DialogStack != null && DialogStack.Count > 0 && DialogStack[DialogStack.Count - 1].HandleGoBack())
            {
                return true;
            }

            if (Menu.IsMenuShowing)
            {
                Menu.ShowContent(true);
                return true;
            }

            //close right panel
            if (RightLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                if (TopRight != null)
                {
                    if (TopRight.Fragment.HandleGoBack())
                    {
                        return true;
                    }
                }
                else
                {
                    // A visible right pane with an empty stack is simply hidden, and handling
                    // continues with the left pane.
                    RightLayout.Visibility = Android.Views.ViewStates.Gone;
                }
            }

            //close and pop to parent fragment
            if (LeftLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                if (TopLeft != null)
                {
                    if (TopLeft.Fragment.HandleGoBack())
                    {
                        return true;
                    }
                }
                else
                {
                    // A visible left pane with no fragment has nothing to go back to, so the
                    // activity finishes.
                    Finish();
                    return true;
                }
            }

            if (IsSidePanelFragmentContainerShowing)
            {
                HideSidePanelFragments();
                return true;
            }

            Finish();
            return true;
        }

        public override void CloseFragment(BaseFragment fragment)
        {
            // While paused, the close is deferred to InitActions; OnResume replays it, and this
            // method then runs again.
            if (isPaused)
            {
                InitActions.Add(() =>
                {
                    CloseFragment(fragment);
                });
                return;
            }
            base.CloseFragment(fragment);

            lock (this)
            {
                if (fragment == null)
                {
                    return;
                }

                // The fragment is looked up in the right stack first, then in the left; a fragment
                // found in neither is ignored after the base close.
                if (_rightStack.Exists(id => id.Fragment == fragment) && TopRight != null)
                {
                    // isTop is read before removal. After Remove, TopRight is the fragment
                    // beneath, which ShowFragmentOnRight had detached, and it is reattached with
                    // the reverse animation. Closing a fragment that is not the top only removes
                    // it.
                    var isTop = TopRight.Fragment == fragment;
                    _rightStack.Remove(_rightStack.First(id => id.Fragment == fragment));
                    AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                    if (isTop && TopRight != null)
                    {
                        if (fragment.IsAnimFadeIn())
                        {
                            transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                        }
                        else
                        {
                            transaction.SetCustomAnimations(Resource.Animation.left_to_right, Resource.Animation.slide_out_top);
                        }
                        transaction.Attach(TopRight.Fragment);
                    }
                    transaction.Remove(fragment);
                    transaction.Commit();

                    RunOnUiThread(() =>
                        {
                            // An emptied right stack returns the screen to the left pane alone.
                            if (_rightStack.Count == 0)
                            {
                                LeftLayout.Visibility = Android.Views.ViewStates.Visible;
                                RightLayout.Visibility = Android.Views.ViewStates.Gone;
                                LayoutDoublePane();
                            }
                        });
                }
                else if (_leftStack.Exists(id => id.Fragment == fragment) && TopLeft != null)
                {
                    var isTop = TopLeft.Fragment == fragment;
                    _leftStack.Remove(_leftStack.First(id => id.Fragment == fragment));
                    // Closing the last left fragment finishes the activity instead of leaving an
                    // empty pane.
                    if (_leftStack.Count == 0)
                    {
                        // No more fragments in the left stack, exit app
                        Finish();
                    }
                    else
                    {
                        AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                        if (isTop && TopLeft != null)
                        {
                            if (fragment.IsAnimFadeIn())
                            {
                                transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                            }
                            else
                            {
                                transaction.SetCustomAnimations(Resource.Animation.left_to_right, Resource.Animation.slide_out_top);
                            }
                            transaction.Attach(TopLeft.Fragment);
                        }
                        // RetainInstance was set when this fragment was covered; it is reset so
                        // that the removed instance is not retained.
                        fragment.RetainInstance = false;
                        transaction.Remove(fragment);
                        transaction.Commit();

                        RunOnUiThread(() =>
                        {
                            SupportFragmentManager.ExecutePendingTransactions();
                        });
                    }
                }
            }
        }

        public void ToggleExpandEvent(object sender, EventArgs eventArgs)
        {
            ToggleExpand();
        }

        public void ToggleExpand()
        {
            if (IsExpand())
            {
                HandleShrink();
            }
            else
            {
                HandleExpand();
            }
        }
        /// <summary>
        /// Expanded means the left list pane is hidden.
        /// </summary>
        public bool IsExpand()
        {
            return LeftLayout.Visibility == Android.Views.ViewStates.Gone;
        }
        /// <summary>
        /// Hides the left pane so the right pane has the full width; does nothing when the left
        /// pane is already hidden.
        /// </summary>
        public void HandleExpand()
        {
            if (LeftLayout.Visibility == Android.Views.ViewStates.Visible)
            {
                LeftLayout.Visibility = Android.Views.ViewStates.Gone;
                LayoutDoublePane();
            }
        }


        /// <summary>
        /// Empties the right stack with per-fragment confirmation, then shows the left pane alone
        /// and runs action; a refusal stops everything, including action.
        /// </summary>
        public void CloseRightPanelThen(Action action = null)
        {
            ClearRightStackThen(() =>
            {
                if (RightLayout.Visibility != Android.Views.ViewStates.Gone)
                {
                    RightLayout.Visibility = Android.Views.ViewStates.Gone;
                    LeftLayout.Visibility = Android.Views.ViewStates.Visible;
                    LayoutDoublePane();
                }
                if (action != null)
                {
                    action();
                }
            });
        }
        /// <summary>
        /// Leaves expanded mode only if the top right fragment agrees to close all its panels;
        /// otherwise the left pane stays hidden. Nothing happens when the left pane is already
        /// visible.
        /// </summary>
        public async void HandleShrink()
        {
            // collapse on right, 2 panel mode
            if (LeftLayout.Visibility != Android.Views.ViewStates.Visible)
            {
                if (!(await TopRight.Fragment.CloseAllPanelsAsync()))
                {
                    return;
                }
                LeftLayout.Visibility = Android.Views.ViewStates.Visible;
                LayoutDoublePane();
            }
        }

        public virtual void ToggleMenu()
        {
            if (Menu.IsMenuShowing)
            {
                Menu.ShowContent(true);
            }
            else
            {
                Menu.ShowMenu(true);
            }
        }
        public void HideMenu()
        {
            if (Menu.IsMenuShowing)
            {
                Menu.ShowContent(true);
            }
        }
        public void OnOpened()
        {
        }
    }
}
