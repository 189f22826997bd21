/*
 * Provides two Android base classes: a fragment bound to a typed view model that hosts child
 * "panel" fragments in a side panel, and an activity that tracks display metrics, activity results
 * and runtime permissions. On the fragment, TryShowFragment creates a panel fragment from the
 * request's view type and places it in a FrameLayout chosen by the panel's StackId. If that
 * container already shows a fragment, the older one is pushed onto a per-stack list so
 * CloseFragment can bring it back. A view model's CloseView event goes through
 * ConfirmToCloseAsync, which asks open panels first, and then to the parent container's
 * CloseFragment. Dialog tokens requested before OnStart are queued and shown once the fragment
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Droid.View.Dialog;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using AlertDialog = Android.App.AlertDialog;
using Debug = System.Diagnostics.Debug;
using Fragment = AndroidX.Fragment.App.Fragment;
using IMvxView = MvvmCross.Views.IMvxView;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using MvxViewModelRequest = MvvmCross.ViewModels.MvxViewModelRequest;
using Orientation = Android.Content.Res.Orientation;
using DialogInterface = Android.Content.IDialogInterface;
using Application = Android.App.Application;
using RelativeLayout = Android.Widget.RelativeLayout;
using Task = System.Threading.Tasks.Task;
using FrameLayout = Android.Widget.FrameLayout;
using MvvmCross;

namespace Obnevio.Mobile.Droid.View.Base
{
    /// <summary>
    /// Fragment base for a TViewModel that is also a container for panel child fragments. Each
    /// StackId owns one FrameLayout inside the sidePanelContainer RelativeLayout, plus a list of
    /// the fragments currently covered in that container.
    /// </summary>
    public abstract class BaseFragment<TViewModel> : BaseFragment, ISidePanelFragmentContainer, IBaseView<TViewModel>
        where TViewModel : BaseViewModel
    {
        // Fields
        private Dictionary<string, FrameLayout> _stackIdToContainer = new Dictionary<string, FrameLayout>();
        /// <summary>
        /// Starts true, so ShowDialog calls made before the first OnStart are queued. OnStart sets
        /// it to false; nothing in this class sets it back to true.
        /// </summary>
        private bool _instanceSaved = true;
        /// <summary>
        /// Holds tokens of dialogs requested while _instanceSaved is true; OnStart drains it in
        /// FIFO order. It is also the lock object shared by ShowDialog and OnStart.
        /// </summary>
        private readonly Queue<string> _pendingDialogTokens = new Queue<string>();

        public ICommand? DoubleClickCommand 
        {
            get;
            set;
        }

        /// <summary>
        /// Holds one panel fragment per view model type. TryShowFragment only creates a fragment
        /// when the type is absent, so a second request for the same type just shows the existing
        /// one again. CloseFragment removes the entry.
        /// </summary>
        public Dictionary<Type, IPanelFragment>? Fragments
        {
            get;
            set;
        }

        /// <summary>
        /// Maps each stack id to its FrameLayout. OnActivityCreated replaces it with an empty
        /// dictionary whenever any of the three panel dictionaries is null.
        /// </summary>
        public Dictionary<string, FrameLayout>? StackIdToContainer
        {
            get => _stackIdToContainer;
            set => _stackIdToContainer = value!;
        }

        /// <summary>
        /// For each stack id, lists the fragments replaced by a newer one in the same container,
        /// oldest first. CloseFragment restores the last entry and removes the key once the list is
        /// empty.
        /// </summary>
        public Dictionary<string, List<BaseFragment>>? StackIdToStack
        {
            get;
            set;
        }

        // Properties
        protected RelativeLayout? SidePanelContainer => View?.FindViewById<RelativeLayout>(Resource.Id.sidePanelContainer);

        /// <summary>
        /// Returns false when the view is not created or the layout has no sidePanelContainer.
        /// HandleGoBack uses it to close panels before navigating back.
        /// </summary>
        public bool IsSidePanelFragmentContainerShowing 
        {
            get
            {
                return SidePanelContainer != null && SidePanelContainer.Visibility == ViewStates.Visible;
            }
        }

        /// <summary>
        /// The getter casts the base view model. A null value leaves the current view model in
        /// place, but OnViewModelSet runs in either case.
        /// </summary>
        public TViewModel ViewModel
        {
            get
            {
                return (TViewModel)base.ViewModel;
            }
            set
            {
                if(value != null)
                    base.ViewModel = value;
                OnViewModelSet();
            }
        }

        /// <summary>
        /// When no view model was supplied, rebuilds the navigation request from the saved bundle
        /// and asks the presenter for a view model of TViewModel. Otherwise it only subscribes
        /// through OnViewModelSet.
        /// </summary>
        public override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            // HACK - see https://github.com/MvvmCross/MvvmCross/issues/761
            if (ViewModel == null)
            {
                if (bundle != null)
                {
                    // The "request" entry holds the serialized MvxViewModelRequest. When it is
                    // absent, Request keeps its current value.
                    var json = bundle.GetString("request");
                    var navSerializer = Mvx.IoCProvider!.Resolve<IMvxNavigationSerializer>();
                    if (json != null)
                        Request = navSerializer.Serializer.DeserializeObject<MvxViewModelRequest>(json);
                }

                if (Request != null)
                {
                    // The result goes through an "as" cast, so an instance of another type gives
                    // null and the fragment stays without a view model.
                    var viewModel = ViewPresenter.GetFragmentViewModel(typeof(TViewModel)) as TViewModel;
                    if (viewModel != null)
                    {
                        // Assigning through the property subscribes CloseView via OnViewModelSet.
                        ViewModel = viewModel;

                        // Only the home view model gets this handler. It hides the main activity's
                        // menu when a main activity instance exists.
                        if (ViewModel is HomeViewModel homeViewModel)
                            homeViewModel.CloseMenu += () =>
                            {
                                if(MainActivity.InstanceMainActivity != null)
                                    MainActivity.InstanceMainActivity!.HideMenu ();
                            };
                    }
                }
            }
            else
                OnViewModelSet();

            // Debug log under tag "v", using the fragment's ToString.
            Log.Debug("v", "{0} created", this);
        }

        /// <summary>
        /// OnDestroy removes this CloseView subscription, so overrides should call base to keep
        /// closing behaviour working.
        /// </summary>
        protected virtual void OnViewModelSet()
        {
            ViewModel!.CloseView += ViewModelOnCloseView;
        }

        /// <summary>
        /// Called from OnDestroy while the view model is still set, after CloseView is dropped;
        /// subclasses remove the handlers they added to the view model here.
        /// </summary>
        protected virtual void UnsubscribeEvents()
        {
        }

        /// <summary>
        /// Used only when the fragment is shown as a dialog. It removes the title bar, stops the
        /// dialog closing on an outside touch and applies the dialog window animation.
        /// </summary>
        public override Android.App.Dialog? OnCreateDialog(Bundle savedInstanceState)
        {
            Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState)!;
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Window!.SetWindowAnimations(Resource.Animation.dialog_animation);
            return dialog;
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Mvx.IoCProvider!.CanResolve<INLogUtil>())
            {
                // Braces are doubled, the escaping used by composite format strings, so a ToString
                // containing { or } is not read as placeholders.
                Mvx.IoCProvider!.Resolve<INLogUtil>().Trace("OnActivityCreated: " + ToString().Replace("{", "{{").Replace("}", "}}"), "");
            }
            // If any one of the three is null, all three are replaced together. Any previous
            // containers and stacks are dropped with them, so the dictionaries never disagree.
            if(Fragments == null || StackIdToStack == null || StackIdToContainer == null)
            {
                Fragments = new Dictionary<Type, IPanelFragment>();
                StackIdToStack = new Dictionary<string, List<BaseFragment>>();
                StackIdToContainer = new Dictionary<string, FrameLayout>();
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // From here ShowDialog shows dialogs directly instead of queueing them.
            _instanceSaved = false;
            lock (_pendingDialogTokens)
            {
                while (_pendingDialogTokens.Count > 0)
                {
                    var token = _pendingDialogTokens.Dequeue();

                    // A token the presenter no longer returns a dialog for is dropped from the
                    // queue without being shown.
                    var mvxDialogFragment = AndroidDialogViewPresenter.Instance.GetDialog(token);
                    if (mvxDialogFragment != null)
                    {
                        ShowDialog(token, mvxDialogFragment);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the view model's queued InitActions once, skipping nulls, then clears the list.
        /// Each action therefore runs only on the first resume after it was queued.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (ViewModel == null)
            {
                return;
            }

            foreach (var action in ViewModel.InitActions.Where(action => action != null))
            {
                action?.Invoke();
            }

            ViewModel.InitActions.Clear();

            // Resizes the dialog window when the fragment is shown as a dialog.
            SetDialogLayout();
        }

        /// <summary>
        /// Both the dialog size and the side panel width depend on orientation, so both are
        /// recomputed here.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SetDialogLayout();
            LayoutSidePanelContainer();
        }

        /// <summary>
        /// Unsubscribes before disposing. The view model is disposed only when it is neither
        /// preserved nor retained. TryShowFragment sets ShouldPreserveViewModel on a fragment it
        /// covers, and CloseFragment clears it, so covered fragments keep their view models while
        /// their views are replaced.
        /// </summary>
        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.CloseView -= ViewModelOnCloseView;
                UnsubscribeEvents();
            }
            if (!ShouldPreserveViewModel && !RetainInstance && ViewModel != null)
            {
                ViewModel.Dispose();
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Sizes the dialog window to 80% of the screen. For example, with a short edge of 1080 and
        /// a long edge of 1920 px, portrait gives 864×1536 and landscape gives 864×864. Any other
        /// orientation value leaves the size unchanged.
        /// </summary>
        protected void SetDialogLayout()
        {
            if (!ShowsDialog)
            {
                return;
            }

            if (Resources!.Configuration!.Orientation == Orientation.Portrait)
            {
                Dialog!.Window!.SetLayout(System.Convert.ToInt32(0.8 * Setup.ShortEdgePixels), System.Convert.ToInt32(0.8 * Setup.LongEdgePixels));
            }

            if (Resources!.Configuration!.Orientation == Orientation.Landscape)
            {
                Dialog!.Window!.SetLayout(System.Convert.ToInt32(0.8 * Setup.ShortEdgePixels), System.Convert.ToInt32(0.8 * Setup.ShortEdgePixels));
            }
        }

        /// <summary>
        /// Always reports the back press as handled. If panels are showing, they are hidden and the
        /// view model's BackCommand is not run.
        /// </summary>
        public override bool HandleGoBack()
        {
            if (IsSidePanelFragmentContainerShowing)
            {
                HideSidePanelFragments();
                return true;
            }

            ViewModel.BackCommand.Execute(null);

            return true;
        }

        /// <summary>
        /// Returns true when at least one activity matches the intent with the default category.
        /// </summary>
        public static bool IsIntentAvailable(Intent intent)
        {
            var packageManager = Application.Context.PackageManager;
            var list = packageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return list.Count > 0;
        }

        /// <summary>
        /// Open panels are asked first, and any refusal returns false without asking this view
        /// model. Without a view model, or without unsaved data, the result is true and no prompt
        /// is shown.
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
        /// Checks only the fragment currently tagged with each stack id, which is the top of that
        /// stack; covered fragments in StackIdToStack are not asked. Stops at the first refusal and
        /// returns false, so later stacks are not checked.
        /// </summary>
        public override async Task<bool> CloseAllPanelsAsync()
        {
            var ft = ChildFragmentManager;
            foreach (var entry in StackIdToContainer!)
            {
                var fragment = ft!.FindFragmentByTag(entry.Key);
                if (fragment is BaseFragment f)
                {
                    var baseViewModel = f.ViewModel as BaseViewModel;
                    if (baseViewModel != null && baseViewModel.HasUnSavedData)
                    {
                        // HACK: we must set the visibility to VISIBLE in  order to show confirm alert. restore later if not intended to close
                        entry.Value.Visibility = ViewStates.Visible;
                        // Making the container visible is not enough on its own; the side panel
                        // must also be shown and laid out for the panel's alert to appear.
                        TryLayoutFragmentContainer();

                        if (!await f.ConfirmToCloseAsync())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clearing ShouldPreserveViewModel lets the closed fragment's OnDestroy dispose its view
        /// model. Dialogs are dismissed. For full-screen placements, the last covered fragment of
        /// the stack replaces the closed one when it is on top; otherwise the fragment is removed.
        /// ParentContainer is cleared for every placement.
        /// </summary>
        public virtual void CloseFragment(BaseFragment? fragment)
        {
            fragment!.ShouldPreserveViewModel = false;
            if (fragment.Placement == FragmentPlacement.Dialog)
            {
                (fragment as DialogFragment)!.Dismiss();
            }
            else if (fragment.Placement == FragmentPlacement.EmbeddedFullScreen || fragment.Placement == FragmentPlacement.FullScreen)
            {
                // Removing the entry lets TryShowFragment create a fresh fragment the next time
                // this view model type is requested.
                if (Fragments!.ContainsKey(fragment!.ViewModel!.GetType()))
                {
                    Fragments.Remove(fragment!.ViewModel!.GetType());
                }

                AndroidX.Fragment.App.FragmentManager? ft = ChildFragmentManager;
                var currentFragment = ft!.FindFragmentByTag(fragment.StackId);

                var transaction = ChildFragmentManager!.BeginTransaction();
                // Example: in stack "A", opening X and then Y shows Y, with StackIdToStack["A"] =
                // [X]. Closing Y puts X back under tag "A". The list empties, so the key is
                // removed while the container stays visible, showing X.
                if (currentFragment == fragment && StackIdToStack!.ContainsKey(fragment.StackId))
                {
                    transaction.SetCustomAnimations(Resource.Animation.anim_slide_down_out, Resource.Animation.anim_slide_up_out);
                    var previousFragment = StackIdToStack[fragment.StackId].Last();
                    // The restored fragment takes the stack id as its tag, so FindFragmentByTag
                    // finds it as the current top.
                    transaction.Replace(StackIdToContainer![fragment.StackId]!.Id, StackIdToStack[fragment.StackId].Last(), fragment.StackId);
                    StackIdToStack[fragment.StackId].Remove(previousFragment);

                    if (StackIdToStack[fragment.StackId].Count == 0)
                    {
                        StackIdToStack.Remove(fragment.StackId);
                    }
                }
                else
                {
                    // This branch covers a fragment that is not on top, or one with no covered
                    // predecessors. It is removed and dropped from the stack list.
                    transaction.Remove(fragment);

                    if (StackIdToStack!.ContainsKey(fragment.StackId))
                    {
                        StackIdToStack[fragment.StackId].Remove(fragment);
                        if (StackIdToStack[fragment.StackId].Count == 0)
                        {
                            StackIdToStack.Remove(fragment.StackId);
                            // The container is hidden only once its stack has no fragments left to
                            // show.
                            fragment.Container!.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        fragment.Container!.Visibility = ViewStates.Gone;
                    }
                }

                transaction.Commit();

                // Recomputes side panel visibility after a container's visibility may have
                // changed.
                TryLayoutFragmentContainer();
            }
            fragment.ParentContainer = null;
        }

        /// <summary>
        /// Runs on the UI thread because confirmation may show alerts. If confirmation is refused
        /// the view stays open. Without a ParentContainer, nothing closes.
        /// </summary>
        protected virtual void ViewModelOnCloseView(object? sender, EventArgs eventArgs)
        {
            if (Mvx.IoCProvider!.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider!.Resolve<INLogUtil>().Trace("ViewModelOnCloseView: " + ToString().Replace("{", "{{").Replace("}", "}}"), "");
            }
            Activity!.RunOnUiThread(async () =>
            {
                if (!await ConfirmToCloseAsync())
                {
                    return;
                }
                if(ParentContainer != null)
                    ParentContainer.CloseFragment(this);
            });
        }

        /// <summary>
        /// Shows the dialog at once when the fragment has started, and queues the token otherwise.
        /// The lock keeps this check consistent with the drain in OnStart.
        /// </summary>
        public void ShowDialog(String token)
        {
            lock (_pendingDialogTokens)
            {
                if (!_instanceSaved)
                {

                    var mvxDialogFragment = AndroidDialogViewPresenter.Instance.GetDialog(token);
                    if (mvxDialogFragment != null)
                    {
                        ShowDialog(token, mvxDialogFragment);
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
            // Shows the dialog on the activity's SupportFragmentManager, not on
            // ChildFragmentManager, with the token as its tag.
            Activity!.RunOnUiThread(
                () =>
                {
                    dialog.Show(Activity!.SupportFragmentManager, token);
                    Android.Util.Log.Debug("DG", "Did show dialog {0}({1}) on activity {2}", token, typeof(TViewModel), this);
                });
        }

        public virtual bool ShouldIntercept(MvxViewModelRequest request)
        {
            // By default no request is intercepted.
            return false;
        }

        /// <summary>
        /// Returns false for a null request, for a view type that is not an IPanelFragment, and for
        /// placements other than full-screen, embedded full-screen or dialog.
        /// </summary>
        public virtual bool TryShowFragment(MvxViewModelRequest request)
        {
            if(request == null)
            {
                return false;
            }

            FragmentPlacement placement = GetPreferredFragmentPlacement(request);
            if (placement == FragmentPlacement.FullScreen || placement == FragmentPlacement.EmbeddedFullScreen)
            {
                Type? viewModelType = request.ViewModelType;
                if (viewModelType == null)
                {
                    throw new ArgumentNullException();
                }
                // Looks up the view type registered with MvvmCross for the requested view model
                // type.
                Type viewType = Mvx.IoCProvider!.Resolve<MvvmCross.Views.IMvxViewsContainer>().GetViewType(viewModelType);
                if (!typeof(IPanelFragment).IsAssignableFrom(viewType))
                {
                    return false;
                }

                // Activator.CreateInstance needs a public parameterless constructor on the view
                // type and throws when there is none.
                if (Activator.CreateInstance(viewType) is not IPanelFragment fragment)
                {
                    return false;
                }

                fragment.Placement = placement;
                fragment.ParentContainer = this;
                fragment.Request = request;

                // Every container is hidden first, so only the requested stack ends up visible.
                foreach(var entry in StackIdToContainer!)
                {
                    entry.Value.Visibility = ViewStates.Gone;
                }

                // When a fragment for this view model type already exists, the instance created
                // above is not attached; only the existing fragment's container is shown again.
                if (!Fragments!.ContainsKey(viewModelType))
                {
                    var frameLayout = SidePanelContainer;
                    if (!StackIdToContainer.ContainsKey(fragment.StackId))
                    {
                        // The mask keeps the view id in 0..16777215 and non-negative. For example,
                        // a hash of -1 becomes 0x00FFFFFF = 16777215.
                        StackIdToContainer.Add(fragment.StackId, new FrameLayout(Activity!) { Id = fragment.StackId.GetHashCode() & 0x00FFFFFF });
                        StackIdToContainer[fragment.StackId].LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                        frameLayout!.AddView(StackIdToContainer[fragment.StackId]);
                        frameLayout!.RequestLayout();

                        // The side panel is shown as soon as it gets its first container for a
                        // stack.
                        frameLayout!.Visibility = ViewStates.Visible;
                    }

                    fragment.Container = StackIdToContainer[fragment.StackId];


                    AndroidX.Fragment.App.FragmentManager? ft = ChildFragmentManager;
                    var currentFragment = ft!.FindFragmentByTag(fragment.StackId);

                    var transaction = ChildFragmentManager!.BeginTransaction();
                    // If the stack already shows a fragment, that fragment keeps its view model,
                    // is pushed onto the stack list, and is replaced using the slide-up animation.
                    // Otherwise the new fragment is simply added.
                    if (currentFragment != null)
                    {
                        (currentFragment as BaseFragment)!.ShouldPreserveViewModel = true;
                        if (!StackIdToStack!.ContainsKey(fragment.StackId))
                        {
                            StackIdToStack.Add(fragment.StackId, new List<BaseFragment>());
                        }
                        StackIdToStack![fragment.StackId].Add(currentFragment as BaseFragment);
                        transaction.SetCustomAnimations(Resource.Animation.anim_slide_up_in, Resource.Animation.anim_slide_down_in);
                        transaction.Replace(fragment.Container!.Id, (fragment as BaseFragment)!, fragment.StackId);
                    }
                    else
                    {
                        transaction.Add(fragment.Container!.Id, (fragment as BaseFragment)!, fragment.StackId);
                    }
                    transaction.Commit();

                    // Registered after the commit is requested, so a later request for the same
                    // type takes the reuse path.
                    Fragments.Add(viewModelType, fragment);
                }
                Fragments[viewModelType].Container!.Visibility = ViewStates.Visible;

                // Returns true whenever the side panel exists. The visibility update itself is
                // posted to the UI thread and may run after this returns.
                return TryLayoutFragmentContainer();
            }
            else if (placement == FragmentPlacement.Dialog)
            {
                return ShowDialogFragment(request);
            }

            return false;
        }

        public bool ShowDialogFragment(MvxViewModelRequest request)
        {
            // Dialog requests go up the ParentContainer chain. ParentContainer is dereferenced
            // without a check, so it must be set.
            return ParentContainer!.ShowDialogFragment(request);
        }

        /// <summary>
        /// Hides every container and the side panel, but the fragments stay in the fragment manager
        /// and in Fragments. ShowSidePanelFragmentByStackId can bring them back.
        /// </summary>
        public virtual void HideSidePanelFragments()
        {
            if (Activity == null)
            {
                return;
            }
            Activity?.RunOnUiThread(() =>
                  {
                      foreach (var entry in StackIdToContainer!)
                      {
                          entry.Value.Visibility = ViewStates.Gone;
                      }
                      if (SidePanelContainer != null && SidePanelContainer.Visibility != ViewStates.Gone)
                      {
                          SidePanelContainer.Visibility = ViewStates.Gone;
                          LayoutSidePanelContainer();
                      }
                  });
        }

        public string? VisibleSidePanelStackId
        {
            get
            {
               // Gives the first visible container's key in enumeration order, or null when none
               // is visible, since the default pair's key is null.
               return StackIdToContainer!.FirstOrDefault(entry => entry.Value.Visibility == ViewStates.Visible).Key;
            }
        }

        /// <summary>
        /// Shows only the container for stackId and hides the rest. A null or unknown id hides
        /// every container but still makes the side panel visible.
        /// </summary>
        public void ShowSidePanelFragmentByStackId(string? stackId)
        {

            Activity!.RunOnUiThread(() =>
            {
                foreach (var entry in StackIdToContainer!)
                {
                    entry.Value.Visibility = entry.Key == stackId ? ViewStates.Visible : ViewStates.Gone;
                }

                if (SidePanelContainer!.Visibility != ViewStates.Visible)
                {
                    SidePanelContainer.Visibility = ViewStates.Visible;
                    LayoutSidePanelContainer();
                }
            });
        }

        public bool TryLayoutFragmentContainer()
        {
            // Returns false only when the layout has no side panel.
            if (SidePanelContainer == null)
            {
                return false;
            }

            Activity!.RunOnUiThread(() =>
            {
                // The side panel is visible exactly when at least one stack container is visible.
                SidePanelContainer.Visibility = StackIdToContainer!.Values.ToList().Exists(cont => cont.Visibility == ViewStates.Visible) ? ViewStates.Visible : ViewStates.Gone;
                LayoutSidePanelContainer();
            });

            return true;
        }

        /// <summary>
        /// Sizes the side panel from the first panel fragment whose container is visible. On
        /// tablets, a full-screen panel fills the screen in portrait. Other placements always fill
        /// the parent. Phones keep their layout parameters and are only brought to front.
        /// </summary>
        public virtual void LayoutSidePanelContainer()
        {
            var mFragment = SidePanelContainer;

            if (mFragment == null)
            {
                return;
            }

            if (SidePanelContainer!.Visibility == ViewStates.Gone)
            {
                return;
            }

            var panelFragment = Fragments!.Values.FirstOrDefault(f => f.Container!.Visibility == ViewStates.Visible);
            if (panelFragment == null)
            {
                return;
            }

            var placement = panelFragment.Placement;
            if (BaseApp.Device == DeviceType.Tablet)
            {
                RelativeLayout.LayoutParams? layoutParam;
                if (placement == FragmentPlacement.FullScreen)
                {
                    switch (Resources!.Configuration!.Orientation)
                    {
                        case Android.Content.Res.Orientation.Portrait:
                            layoutParam = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                            mFragment.LayoutParameters = layoutParam;
                            break;
                        case Android.Content.Res.Orientation.Landscape:
                            // Half of the view's longer side, aligned right. For example, a
                            // 2560×1600 view gives a 1280 px wide panel.
                            layoutParam = new RelativeLayout.LayoutParams(Math.Max(View!.Width, View.Height) / 2, ViewGroup.LayoutParams.MatchParent);
                            layoutParam.AddRule(Android.Widget.LayoutRules.AlignParentRight);
                            mFragment.LayoutParameters = layoutParam;
                            break;
                    }
                }
                else
                {
                    layoutParam = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    mFragment.LayoutParameters = layoutParam;
                }
            }
            // Brought to front so the panel draws above the fragment's own content.
            mFragment.BringToFront();
        }

        // Virtual methods
        public virtual FragmentPlacement GetPreferredFragmentPlacement(MvxViewModelRequest request)
        {
            // The default is full screen; subclasses override this to choose the dialog or
            // embedded placement per request.
            return FragmentPlacement.FullScreen;
        }

        // Protected methods
        protected T? FindPanelFragment<T>()
            where T : class, IPanelFragment
        {

            // Reads the stack id from the type's PanelAttribute and returns the fragment currently
            // tagged with it. The result is null when the type has no attribute, or when another
            // type is on top of that stack.
            PanelAttribute? attr = Attribute.GetCustomAttribute(typeof(T), typeof(PanelAttribute)) as PanelAttribute;
            if (attr != null)
            {
                string stackId = attr.StackId!;
                return ChildFragmentManager!.FindFragmentByTag(stackId) as T;
            }

            return default(T);
        }


    }//End of class BaseFragment

    /// <summary>
    /// Activity base class. It refreshes Setup's display metrics on create and on configuration
    /// change, and forwards resume and pause to the view model. It also routes activity results to
    /// export actions and turns runtime permission requests into awaitable tasks.
    /// </summary>
    public abstract class BaseView : MvvmCross.Droid.Support.V4.MvxFragmentActivity
    {
        // Fields
        protected BuildVersionCodes TargetSdkVersion;
        /// <summary>
        /// Request code for permission requests; OnRequestPermissionsResult only completes the
        /// pending task for this code.
        /// </summary>
        private const int RequestCode = 500;
        /// <summary>
        /// Completion source of the most recent EnsurePermission call; each new call replaces it.
        /// </summary>
        private TaskCompletionSource<bool>? _pendingTaskCompletionSource;
        public abstract void ShowDialog(string token);

        protected BaseView()
        {
        }

        // Properties
        public bool IsNetworkAvailable
        {
            get
            {
                // Returns true whenever ActiveNetworkInfo is non-null.
                var connectivityManager = (Android.Net.ConnectivityManager)GetSystemService(ConnectivityService)!;
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                if (activeNetworkInfo == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Updates the shared display metrics so later sizing, such as SetDialogLayout, uses the
        /// new screen dimensions.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            var metrics = new DisplayMetrics();
            WindowManager!.DefaultDisplay!.GetMetrics(metrics);
            Setup.UpdateDisplayMetrics(metrics);
        }

        /// <summary>
        /// The view model is told it appeared only after the base resume has run.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            (ViewModel as BaseViewModel)?.DidAppear();
        }

        /// <summary>
        /// The view model is told it disappeared only after the base pause has run.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            (ViewModel as BaseViewModel)?.DidDisappear();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {

            //For certain versions of android, when returning from LormevikPDFActivity,
            //BaseView.OnActivityResult() is called with a null data instead of the expected
            //OnResume() followed by OnActivityResult() calls. This is a problem
            //for FormActionViews,  which require the View.OnActivityResult() to be executed 
            //when LormevikPdfActivity is launched from a FormActionView. This workaround is needed
            //to avoid a possible NullReferenceException in ViewModelCloseBehavior.cs

            bool skipBase = false;
            // With null data, base is skipped unless this is a FragmentContainerView whose current
            // fragment is a FormView.
            if (data == null)
			{
                // A null result is passed on only when a FragmentContainerView is showing a
                // FormView. For all other null results, base is not called.
                if (this is FragmentContainerView)
                {
                    if (!(((FragmentContainerView)this).CurrentFragment is Forms.FormView))
                        skipBase = true;
                }
                else
                    skipBase = true;


            }

            // Request codes 0 to 2 are never looked up as export actions. Example: code 7 with
            // Result.Ok deletes the action's file, invokes Success and removes the entry.
            if (requestCode > 2)
            {
                if (Util.ExportBriefCaseAction.actiondeictionary.TryGetValue(requestCode, out Util.ExportAction? act))
                {
                    try
                    {
                        if (System.IO.File.Exists(act.path))
                            System.IO.File.Delete(act.path);
                        if (resultCode == Result.Ok)
                        {
                            act.Success.Invoke();
                        }
                        else
                        {
                            act.Failure.Invoke();
                        }
                        Util.ExportBriefCaseAction.actiondeictionary.Remove(requestCode);
                    }
                    catch
                    {
                        // On any exception the file is still deleted, Failure runs and the entry
                        // is removed, so an action is never left registered.
                        if (System.IO.File.Exists(act.path))
                            System.IO.File.Delete(act.path);
                        act.Failure.Invoke();
                        Util.ExportBriefCaseAction.actiondeictionary.Remove(requestCode);
                    }
                }
            }
            // The base call runs after export handling, whatever the request code.
            if (!skipBase)
                base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Rethrows any key handling exception wrapped with the view model's ToString as context.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent? e)
        {
            try
            {
                return base.OnKeyDown(keyCode, e);
            }
            catch (Exception ex)
            {
                var builder = new System.Text.StringBuilder();
                builder.AppendLine("Exception in Android OnKeyDown event in BaseView:");
                builder.AppendLine("       ViewModel = ").AppendLine(ViewModel.ToString());
                throw new Exception(builder.ToString(), ex);
            }
        }

        public virtual async Task<bool> ConfirmToCloseAsync()
        {
            // By default an activity may always close.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Reads the target SDK only while the field is still 0. If the package is not found it
        /// stays 0, so the next call tries again.
        /// </summary>
        protected void SetTargetSdkVersion()
        {
            try
            {
                if (this.TargetSdkVersion == 0)
                {
                    var info = this.PackageManager!.GetPackageInfo(this.PackageName!, 0);
                    this.TargetSdkVersion = info.ApplicationInfo.TargetSdkVersion;
                }
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException)
            {
                // Keep default behavior.
            }

        }

        /// <summary>
        /// Metrics are stored before base.OnCreate so Setup already has screen sizes while the view
        /// is being created.
        /// </summary>
        protected override void OnCreate(Bundle? bundle)
        {
            var metrics = new DisplayMetrics();
            WindowManager!.DefaultDisplay!.GetMetrics(metrics);
            Setup.UpdateDisplayMetrics(metrics);
            base.OnCreate(bundle);
            SetTargetSdkVersion();
        }

        /// <summary>
        /// Below Android M, install-time grants apply, so the result is true. Apps targeting M or
        /// later use CheckSelfPermission; older targets use PermissionChecker.
        /// </summary>
        public bool SelfPermissionGranted(string permission)
        {
            SetTargetSdkVersion();

            bool selfPermissionGranted = true;
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
            {
                if (this.TargetSdkVersion >= Android.OS.BuildVersionCodes.M)
                {
                    selfPermissionGranted = this.CheckSelfPermission(permission) == Android.Content.PM.Permission.Granted;
                }
                else
                {
                    selfPermissionGranted = AndroidX.Core.Content.PermissionChecker.CheckSelfPermission(this, permission) == AndroidX.Core.Content.PermissionChecker.PermissionGranted;
                }
            }

            return selfPermissionGranted;
        }

        /// <summary>
        /// Completes at once when the permission is already granted. Otherwise it requests the
        /// permission, and the task completes in OnRequestPermissionsResult.
        /// </summary>
        public Task<bool> EnsurePermission(string permission)
        {
            _pendingTaskCompletionSource = new TaskCompletionSource<bool>();

            if (!SelfPermissionGranted(permission))
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new string[] { permission }, RequestCode);
            }
            else
            {
                _pendingTaskCompletionSource.SetResult(true);
            }

            return _pendingTaskCompletionSource.Task;
        }

        /// <summary>
        /// Only the first grant result is examined, since EnsurePermission requests a single
        /// permission. Other request codes, or an empty result array, go to base.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestCode && grantResults.Length > 0)
            {
                _pendingTaskCompletionSource?.TrySetResult(grantResults[0] == Android.Content.PM.Permission.Granted);
                _pendingTaskCompletionSource = null;
                return;
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


    }//End of class BaseView
}//End of namespace Obnevio.Mobile.Droid.View.Base
