/*
 * An Android activity base for MvvmCross views that shows panel fragments inside a side-panel
 * area. It groups them into stacks keyed by each fragment's StackId, with one FrameLayout per
 * stack and a history list of covered fragments, and keeps a separate stack of dialog fragments.
 * While the activity's state is saved (from construction until the first OnResume, and again after
 * OnSaveInstanceState), dialogs and actions are queued and run on the next OnResume. The Back key
 * and the view model's CloseView event both pass through HandleGoBack or ConfirmToCloseAsync,
 * which give open panels, dialogs and unsaved data a chance to stop the close before Finish runs.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Base;
using Obnevio.Mobile.Droid.View.Dialog;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AndroidX.Fragment.App;
using System.ComponentModel;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Droid.Support.V4;
using Android.Runtime;
using Java.Lang;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Obnevio.Mobile.Droid.View;
using Obnevio.Mobile.Droid;
using System.Collections;
using Android.Views.InputMethods;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Obnevio.Mobile.Droid.View.Base
{
    public abstract class BaseView<TViewModel> : BaseView, ISidePanelFragmentContainer, IBaseView<TViewModel> where TViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts true, so any dialog or action requested before the first OnResume is queued
        /// rather than shown; isPaused exposes this same flag.
        /// </summary>
        private bool _instanceSaved = true;
        public ICommand DoubleClickCommand { get; set; }
        /// <summary>
        /// Maps a view model type to the panel fragment now registered for it; while a type is
        /// present, TryShowFragment reuses the existing fragment instead of creating a new one.
        /// </summary>
        public Dictionary<Type, IPanelFragment> Fragments { get; set; }
        /// <summary>
        /// One FrameLayout per stack id, each added as a child of the side panel container the
        /// first time a fragment with that stack id is shown.
        /// </summary>
        public Dictionary<string, FrameLayout> StackIdToContainer { get; set; }
        /// <summary>
        /// History of each stack: the fragments covered by later ones, oldest first. The visible
        /// top fragment is not in this list; it is found in the fragment manager by its stack id
        /// tag.
        /// </summary>
        public Dictionary<string, List<BaseFragment>> StackIdToStack { get; set; }
        /// <summary>
        /// Actions deferred by RunOrQueuePendingAction and drained in order on the next OnResume.
        /// </summary>
        protected Queue<Action> _pendingActions = new Queue<Action>();
        /// <summary>
        /// Dialog tokens whose display was asked for while the state was saved.
        /// </summary>
        private readonly Queue<string> _pendingDialogTokens = new Queue<string>();
        /// <summary>
        /// Set when the activity is being recreated for a configuration change, so OnDestroy keeps
        /// the view model instead of disposing it.
        /// </summary>
        private bool _isChangingConfigurations = false;
        private MvxSubscriptionToken _logoutMessageToken;
        /// <summary>
        /// Dialog fragments opened by ShowDialogFragment, newest last; HandleGoBack and
        /// CloseAllDialogsThen act on the last entry.
        /// </summary>
        protected List<BaseFragment> DialogStack;
        protected bool isPaused => _instanceSaved;

        /// <summary>
        /// Looked up on every access, so it is null whenever the current layout has no view with
        /// this id.
        /// </summary>
        protected RelativeLayout SidePanelContainer => FindViewById<RelativeLayout>(Resource.Id.sidePanelContainer);
        public bool IsSidePanelFragmentContainerShowing => SidePanelContainer != null && SidePanelContainer.Visibility == ViewStates.Visible;

        /// <summary>
        /// Lets OnStart tell the first start apart from later restarts.
        /// </summary>
        private bool _started;


        protected BaseView()
        {

        }

        /// <summary>
        /// OnCreate keeps the collections only when Fragments and both stack maps are all non-null.
        /// Otherwise it replaces all four, including a map passed in here.
        /// </summary>
        protected BaseView(Dictionary<Type, IPanelFragment> fragments)
        {
            this.Fragments = fragments;
        }

        /// <summary>
        /// TryShowFragment branches on this value; subclasses override it to send a request to a
        /// dialog or an embedded panel instead.
        /// </summary>
        public virtual FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            return FragmentPlacement.FullScreen;
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Called before base.OnCreate, because Android only accepts window feature requests
            // before content is added.
            this.RequestWindowFeature(WindowFeatures.NoTitle);

            if (Fragments == null || StackIdToStack == null || StackIdToContainer == null)
            {
                Fragments = new Dictionary<Type, IPanelFragment>();
                StackIdToStack = new Dictionary<string, List<BaseFragment>>();
                StackIdToContainer = new Dictionary<string, FrameLayout>();
                DialogStack = new List<BaseFragment>();
            }
            base.OnCreate(bundle);
            AppearTransition();
            Log.Debug("v", "{0} created", this);
            // Subscribes only when a messenger is registered; the token is kept so OnDestroy can
            // unsubscribe.
            if (Mvx.IoCProvider.CanResolve<IMvxMessenger>())
            {
                _logoutMessageToken = Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<ClearContentViewMessage>(LogoutMessageReceived);
            }
        }

        protected virtual void LogoutMessageReceived(ClearContentViewMessage message)
        {
            // IsSubclassOf is false for ContentViewModel itself, so only views of derived view
            // model types finish on this message.
            if (typeof(TViewModel).IsSubclassOf(typeof(ContentViewModel)))
            {
                Finish();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The first OnStart only sets the flag. Each later start, such as coming back from
            // another activity, asks the offline manager to sync.
            if (_started)
            {
                Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineDocument(true, false);
            }
            _started = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Cleared before the queues are drained, so dialogs and actions run here are shown at
            // once instead of being queued again.
            _instanceSaved = false;

            if (ViewModel != null)
            {
                // Init actions queued on the view model run once, on the first resume after they
                // were added, and are then cleared.
                foreach (var initAction in ViewModel.InitActions)
                {
                    initAction?.Invoke();
                }
                ViewModel.InitActions.Clear();
            }

            lock (_pendingDialogTokens)
            {
                while (_pendingDialogTokens.Count > 0)
                {
                    var dialogToken = _pendingDialogTokens.Dequeue();
                    // A token whose dialog the presenter no longer returns is dropped rather than
                    // requeued.
                    var dialog = AndroidDialogViewPresenter.Instance.GetDialog(dialogToken);
                    if (dialog != null)
                    {
                        this.ShowDialog(dialogToken, dialog);
                    }
                }
            }

            lock (_pendingActions)
            {
                while (_pendingActions.Count > 0)
                {
                    // Actions run while the lock is held. An action that calls
                    // RunOrQueuePendingAction on the same thread re-enters the lock and runs
                    // immediately, because the flag is already false.
                    _pendingActions.Dequeue().Invoke();
                }
            }
        }

        /// <summary>
        /// Null is ignored. While the state is saved the action is queued; otherwise it runs at
        /// once on the caller's thread, outside the lock.
        /// </summary>
        protected void RunOrQueuePendingAction(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (_pendingActions)
            {
                if (_instanceSaved)
                {
                    _pendingActions.Enqueue(action);
                    return;
                }
            }

            action();
        }

        public new TViewModel ViewModel
        {
            // A hard cast, so it throws if the base view model is not a TViewModel.
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Paired with the unsubscribe in OnDestroy.
            ViewModel.CloseView += this.ViewModelOnCloseView;
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // When nobody is logged in, only the base handling runs. Otherwise each interaction
            // restarts the idle timer and dismisses open toasts.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
            {
                return;
            }
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().CancelIdleTimer();
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().StartIdleTimer();
            AndroidDialogViewPresenter.Instance.CancelAllToasts();
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                // The base HandleGoBack returns true on every path, so Back reaches the base key
                // handling only when an override returns false.
                if (HandleGoBack())
                {
                    return true;
                }
            }
            return base.OnKeyDown(keyCode, e);
        }

        protected virtual void AppearTransition()
        {
            this.OverridePendingTransition(Resource.Animation.slide_from_right_anim, Resource.Animation.slide_to_left_anim);
        }

        protected virtual void DisappearTransition()
        {
            this.OverridePendingTransition(Resource.Animation.slide_from_left_anim, Resource.Animation.slide_to_right_anim);
        }

        /// <summary>
        /// True when at least one activity matches the intent with the default-only flag.
        /// </summary>
        public static bool IsIntentAvailable(Intent intent)
        {
            return (Application.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).Count > 0);
        }

        public override void ShowDialog(string token)
        {
            lock (_pendingDialogTokens)
            {
                // When the activity is resumed and the presenter has no dialog for the token,
                // nothing is shown and nothing is queued.
                if (!this._instanceSaved)
                {
                    var dialog = AndroidDialogViewPresenter.Instance.GetDialog(token);
                    if (dialog != null)
                    {
                        this.ShowDialog(token, dialog);
                        return;
                    }
                }
                else
                {
                    _pendingDialogTokens.Enqueue(token);
                }
            }
        }

        private void ShowDialog(string token, DialogFragment dialog)
        {
            // Checked again because the show is posted to the UI thread. The fragment manager does
            // not allow showing a dialog after the state is saved.
            if (_instanceSaved)
            {
                return;
            }
            this.RunOnUiThread(() =>
            {
                dialog.Show(this.SupportFragmentManager, token);
                Log.Debug("DG", "Did show dialog {0}({1}) on activity {2}", token, typeof(TViewModel), this);
            });
        }

        /// <summary>
        /// Dialogs are dismissed and leave DialogStack. A panel fragment is unregistered from
        /// Fragments by its view model type, so a later request can create it again, and it is then
        /// removed from its stack. Example: stack A has history [f1, f2] and top f3. Closing f3
        /// puts f2 back into A's FrameLayout under tag A, and the history becomes [f1].
        /// </summary>
        public virtual void CloseFragment(BaseFragment fragment)
        {
            // Undoes the retain flag that TryShowFragment sets on a fragment it covers.
            fragment.RetainInstance = false;
            if (fragment.Placement == FragmentPlacement.Dialog)
            {
                fragment.Dismiss();
                DialogStack.Remove(fragment);
            }
            else if (fragment.Placement == FragmentPlacement.EmbeddedFullScreen || fragment.Placement == FragmentPlacement.FullScreen)
            {
                if (Fragments.ContainsKey(fragment.ViewModel.GetType()))
                {
                    Fragments.Remove(fragment.ViewModel.GetType());
                }
                var lastFragment = this.SupportFragmentManager.FindFragmentByTag(fragment.StackId);
                FragmentTransaction fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                if (lastFragment == fragment && StackIdToStack.ContainsKey(fragment.StackId))
                {
                    // (lastFragment == fragment) means "fragment" is at top of frame stack
                    fragmentTransaction.SetCustomAnimations(Resource.Animation.slide_from_left_anim, Resource.Animation.slide_to_right_anim);

                    // The same entry used in the Replace below; it is removed from the history
                    // once it is back on top.
                    var newLastFragment = StackIdToStack[fragment.StackId].Last();
                    fragmentTransaction.Replace(StackIdToContainer[fragment.StackId].Id, StackIdToStack[fragment.StackId].Last(), fragment.StackId);
                    StackIdToStack[fragment.StackId].Remove(newLastFragment);
                    // With the history empty, the key is dropped, so closing the restored top
                    // later goes through the other branch and hides the container.
                    if (StackIdToStack[fragment.StackId].Count == 0)
                    {
                        StackIdToStack.Remove(fragment.StackId);
                    }
                }
                else
                {
                    // Reached for a fragment that is not the tagged top, or a top with no history.
                    // The container is hidden once nothing is left in its stack.
                    fragmentTransaction.Remove(fragment);
                    if (StackIdToStack.ContainsKey(fragment.StackId))
                    {
                        StackIdToStack[fragment.StackId].Remove(fragment);
                        if (StackIdToStack[fragment.StackId].Count == 0)
                        {
                            StackIdToStack.Remove(fragment.StackId);
                            fragment.Container.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        fragment.Container.Visibility = ViewStates.Gone;
                    }
                }
                // The commit runs later on the main thread; the layout pass then recomputes side
                // panel visibility from the stack containers.
                fragmentTransaction.Commit();
                TryLayoutFragmentContainer();
            }
            fragment.ParentContainer = null;
        }

        /// <summary>
        /// Order matters: the newest dialog gets the first chance to consume Back, then an open
        /// side panel is hidden, and only then does the view model's BackCommand run.
        /// </summary>
        protected virtual bool HandleGoBack()
        {
            //if top fragment of current frame stack is dialog, close dialog
            if (DialogStack != null && DialogStack.Count > 0 && DialogStack[DialogStack.Count - 1].HandleGoBack())
            {
                return true;
            }

            if (IsSidePanelFragmentContainerShowing)
            {
                HideSidePanelFragments();
                return true;
            }

            this.ViewModel.BackCommand.Execute(null);
            return true;
        }

        public override void Finish()
        {
            base.Finish();
            DisappearTransition();
        }

        /// <summary>
        /// Panels are checked first, and a refusal there stops the close. With no view model or no
        /// unsaved data, the close is allowed without asking.
        /// </summary>
        public override async Task<bool> ConfirmToCloseAsync()
        {
            if (!await CloseAllPanelsAsync())
            {
                return false;
            }

            if (ViewModel == null)
            {
                return true;
            }

            if (!ViewModel.HasUnSavedData)
            {
                return true;
            }

            return await ViewModel.ConfirmToCloseAsync();
        }

        /// <summary>
        /// If a child panel has unsaved data
        /// shows child panel to confirm
        /// returns false is not confirmed
        /// </summary>
        /// <returns></returns>
        protected async Task<bool> CloseAllPanelsAsync()
        {
            // Only the top fragment of each stack is checked and closed. When that stack has
            // history, CloseFragment restores the previous fragment, and this loop does not visit
            // it again.
            var ft = SupportFragmentManager;
            foreach (var kvp in StackIdToContainer)
            {
                if (ft.FindFragmentByTag(kvp.Key) is BaseFragment fragment)
                {
                    if (fragment.ViewModel is BaseViewModel frViewModel && frViewModel.HasUnSavedData)
                    {
                        // The panel is made visible and laid out before asking, so the user sees
                        // the content being confirmed. A refusal returns at once and leaves the
                        // remaining panels open.
                        kvp.Value.Visibility = ViewStates.Visible;
                        TryLayoutFragmentContainer();
                        if (!await fragment.ConfirmToCloseAsync())
                        {
                            return false;
                        }
                    }
                    CloseFragment(fragment);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs as an async event handler; Finish is reached only after every confirmation agrees.
        /// </summary>
        protected virtual async void ViewModelOnCloseView(object sender, EventArgs eventArgs)
        {
            if (!await ConfirmToCloseAsync())
            {
                return;
            }
            Finish();
        }

        public override Java.Lang.Object OnRetainCustomNonConfigurationInstance()
        {
            // Android calls this when the activity is being recreated for a configuration change,
            // before OnDestroy.
            _isChangingConfigurations = true;
            return base.OnRetainCustomNonConfigurationInstance();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Set after the base saves state, so from here on dialogs and actions are queued until
            // the next OnResume.
            _instanceSaved = true;
        }

        protected override void OnDestroy()
        {
            if (_logoutMessageToken != null)
            {
                Mvx.IoCProvider.Resolve<IMvxMessenger>().Unsubscribe<ClearContentViewMessage>(_logoutMessageToken);
                _logoutMessageToken = null;
            }

            if (ViewModel != null)
            {
                ViewModel.CloseView -= this.ViewModelOnCloseView;
            }

            // The view model is disposed only on a real destroy, not during a configuration
            // change. The flag is then reset for the next instance.
            if (!_isChangingConfigurations && ViewModel != null)
            {
                ViewModel.Dispose();
            }

            _isChangingConfigurations = false;
            base.OnDestroy();
        }

        public virtual bool ShouldIntercept(MvxViewModelRequest request)
        {
            return false;
        }


        /// <summary>
        /// Full screen and embedded requests become panel fragments in the side panel. Dialog
        /// requests go to ShowDialogFragment, and any other placement returns false. A view model
        /// type already in Fragments is not recreated; its existing container is made visible
        /// again.
        /// </summary>
        public virtual bool TryShowFragment(MvxViewModelRequest request)
        {
            var preferredFragmentPlacement = GetPreferredFragmentPlacement(request);

            if (preferredFragmentPlacement == FragmentPlacement.FullScreen || preferredFragmentPlacement == FragmentPlacement.EmbeddedFullScreen)
            {
                var type = request.ViewModelType;
                if (type == null)
                {
                    throw new ArgumentNullException();
                }

                // The view type comes from MvvmCross's view registry and must implement
                // IPanelFragment to be hosted here.
                var viewType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(type);
                if (!typeof(IPanelFragment).IsAssignableFrom(viewType))
                {
                    return false;
                }

                // Requires a public parameterless constructor on the view type.
                var fragment = Activator.CreateInstance(viewType) as IPanelFragment;

                if (fragment == null)
                {
                    return false;
                }

                fragment.Placement = preferredFragmentPlacement;

                fragment.ParentContainer = this;
                fragment.Request = request;
                // Every stack is hidden first, so only the requested fragment's stack ends up
                // visible.
                foreach (var kvp in StackIdToContainer)
                {
                    kvp.Value.Visibility = ViewStates.Gone;
                }

                if (!Fragments.ContainsKey(type))
                {
                    // Creating a new stack requires the current layout to contain the side panel
                    // container.
                    var container = SidePanelContainer;

                    if (!StackIdToContainer.ContainsKey(fragment.StackId))
                    {
                        // Masking keeps the view id to the lower 24 bits of the stack id's hash,
                        // so it is never negative.
                        StackIdToContainer.Add(fragment.StackId, new FrameLayout(this) { Id = fragment.StackId.GetHashCode() & 0xFFFFFF });
                        StackIdToContainer[fragment.StackId].LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

                        container.AddView(StackIdToContainer[fragment.StackId]);
                        container.RequestLayout();
                        container.Visibility = ViewStates.Visible;
                    }
                    fragment.Container = StackIdToContainer[fragment.StackId];

                    var lastFragment = this.SupportFragmentManager.FindFragmentByTag(fragment.StackId);
                    FragmentTransaction fragmentTransaction = this.SupportFragmentManager.BeginTransaction();

                    // An existing fragment under the same tag is the stack's current top. It is
                    // retained, pushed onto the history and replaced with a slide animation;
                    // otherwise the new fragment is simply added.
                    if (lastFragment != null)
                    {
                        lastFragment.RetainInstance = true;
                        if (!StackIdToStack.ContainsKey(fragment.StackId))
                        {
                            StackIdToStack.Add(fragment.StackId, new List<BaseFragment>());
                        }
                        StackIdToStack[fragment.StackId].Add(lastFragment as BaseFragment);
                        fragmentTransaction.SetCustomAnimations(Resource.Animation.slide_from_right_anim, Resource.Animation.slide_to_left_anim);
                        fragmentTransaction.Replace(fragment.Container.Id, fragment as BaseFragment, fragment.StackId);
                    }
                    else
                    {
                        fragmentTransaction.Add(fragment.Container.Id, fragment as BaseFragment, fragment.StackId);
                    }

                    fragmentTransaction.Commit();
                    Fragments.Add(type, fragment);
                }

                Fragments[type].Container.Visibility = ViewStates.Visible;

                // Returns false only when the layout has no side panel container.
                return TryLayoutFragmentContainer();
            }

            if (preferredFragmentPlacement == FragmentPlacement.Dialog)
            {
                return ShowDialogFragment(request);
            }

            return false;
        }

        /// <summary>
        /// Returns true even when no fragment could be created, so the request counts as handled.
        /// Dialog fragments all use the tag "viewFragment" and do not enter Fragments or the stack
        /// maps.
        /// </summary>
        public bool ShowDialogFragment(MvxViewModelRequest request)
        {
            var type = request.ViewModelType;
            if (type == null)
            {
                throw new ArgumentNullException();
            }

            var viewType = Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(type);
            var fragment = Activator.CreateInstance(viewType) as IPanelFragment;

            if (fragment == null)
            {
                return true;
            }

            fragment.Request = request;
            fragment.Placement = FragmentPlacement.Dialog;
            fragment.ParentContainer = this;

            var baseFragment = fragment as BaseFragment;
            if (baseFragment == null)
            {
                return true;
            }
            ShowDialog("viewFragment", baseFragment);
            DialogStack.Add(baseFragment);
            return true;
        }

        /// <summary>
        /// Changes sizes only on phones, using the first registered fragment whose container is
        /// visible. For a FullScreen panel in portrait, the panel is full width and half the
        /// display height tall at the bottom. In landscape it is right-aligned and full height,
        /// with a width also of half the display height; for example, 1920 height pixels gives 960.
        /// Other placements fill the parent. Tablets and other orientations leave the layout
        /// unchanged.
        /// </summary>
        protected virtual void LayoutSidePanelContainer()
        {
            var sidePanelContainer = SidePanelContainer;
            if (sidePanelContainer == null)
            {
                return;
            }

            if (SidePanelContainer.Visibility == ViewStates.Gone)
            {
                return;
            }

            var fragment = this.Fragments.Values.FirstOrDefault(f => f.Container.Visibility == ViewStates.Visible);
            if (fragment == null)
            {
                return;
            }

            var placement = fragment.Placement;

            if (BaseApp.Device == DeviceType.Phone)
            {
                if (placement == FragmentPlacement.FullScreen)
                {
                    switch (Resources.Configuration.Orientation)
                    {
                        case Android.Content.Res.Orientation.Portrait:
                            {
                                RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, Setup.DisplayHeightPixels / 2);
                                rlp.AddRule(LayoutRules.AlignParentBottom);
                                sidePanelContainer.LayoutParameters = rlp;
                                sidePanelContainer.BringToFront();
                                break;
                            }
                        case Android.Content.Res.Orientation.Landscape:
                            {
                                RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(Setup.DisplayHeightPixels / 2, RelativeLayout.LayoutParams.MatchParent);
                                rlp.AddRule(LayoutRules.AlignParentRight);
                                sidePanelContainer.LayoutParameters = rlp;
                                sidePanelContainer.BringToFront();
                                break;
                            }
                    }
                }
                else
                {
                    RelativeLayout.LayoutParams rlp = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
                    sidePanelContainer.LayoutParameters = rlp;
                    sidePanelContainer.BringToFront();
                }
            }
        }

        /// <summary>
        /// Dismisses dialogs newest first, one per recursive call, and runs the action once
        /// DialogStack is empty; with no dialogs open, it runs at once.
        /// </summary>
        public virtual void CloseAllDialogsThen(Action action)
        {
            if (DialogStack.Count > 0)
            {
                var dialog = DialogStack[DialogStack.Count - 1];
                DialogStack.Remove(dialog);
                dialog.Dismiss();
                CloseAllDialogsThen(action);
            }
            else
            {
                action?.Invoke();
            }
        }

        public virtual void HideSidePanelFragments()
        {
            // Posted to the UI thread because visibility and layout changes must happen there;
            // every stack container is hidden along with the side panel.
            RunOnUiThread(() =>
            {
                foreach (var kvp in StackIdToContainer)
                {
                    kvp.Value.Visibility = ViewStates.Gone;
                }
                if (SidePanelContainer.Visibility != ViewStates.Gone)
                {
                    SidePanelContainer.Visibility = ViewStates.Gone;
                    LayoutSidePanelContainer();
                }
            });
        }

        /// <summary>
        /// Null when no stack container is visible, because the default key of an empty match is
        /// null.
        /// </summary>
        public string VisibleSidePanelStackId => StackIdToContainer.FirstOrDefault(entry => entry.Value.Visibility == ViewStates.Visible).Key;

        /// <summary>
        /// Shows exactly one stack and hides the others, then makes the side panel visible and lays
        /// it out if it was hidden.
        /// </summary>
        public void ShowSidePanelFragmentByStackId(string stackId)
        {
            RunOnUiThread(() =>
            {
                foreach (var kvp in StackIdToContainer)
                {
                    kvp.Value.Visibility = kvp.Key == stackId ? ViewStates.Visible : ViewStates.Gone;
                }
                if (SidePanelContainer.Visibility != ViewStates.Visible)
                {
                    SidePanelContainer.Visibility = ViewStates.Visible;
                    LayoutSidePanelContainer();
                }
            });
        }


        /// <summary>
        /// The side panel stays visible exactly when at least one stack container is visible. The
        /// returned true means only that the work was posted, not that the layout has run.
        /// </summary>
        public virtual bool TryLayoutFragmentContainer()
        {
            var container = SidePanelContainer;
            if (container == null)
            {
                return false;
            }

            RunOnUiThread(() =>
            {
                container.Visibility = StackIdToContainer.Values.ToList().Exists(cont => cont.Visibility == ViewStates.Visible) ?
                    ViewStates.Visible : ViewStates.Gone;
                LayoutSidePanelContainer();
            });
            return true;
        }

        /// <summary>
        /// These menu handlers forward to the IHomeMenu commands when the view model implements
        /// that interface; for other view models they do nothing.
        /// </summary>
        protected void OnLogOutClick(object sender, EventArgs e)
        {
            if (ViewModel is IHomeMenu treeMenu)
            {
                treeMenu.LogoutCommand.Execute(null);
            }
        }

        protected void OnSettingClick(object sender, EventArgs e)
        {
            if (ViewModel is IHomeMenu treeMenu)
            {
                treeMenu.ShowSettingCommand.Execute(null);
            }
        }

        protected void OnChangeRepoClick(object sender, EventArgs e)
        {
            if (ViewModel is IHomeMenu treeMenu)
            {
                treeMenu.ShowRepoListInDialogCommand.Execute(null);
            }
        }

    }
}
