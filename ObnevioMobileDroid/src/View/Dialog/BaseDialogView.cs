/*
 * Hosts a view-model-driven AppCompat AlertDialog inside an MvvmCross dialog fragment, built from
 * a layout that each subclass supplies. The presenter sets DialogCallback, ViewModel and Token
 * before the fragment is shown. Setting the ViewModel subscribes to its Close event, which closes
 * the dialog through the presenter by token and then passes ViewModel.Result to the callback. A
 * dismissal that does not start from the view model runs its CancelCommand. When the fragment is
 * recreated, the view model and callback are carried in a static in-memory cache keyed by a GUID
 * stored in the saved state, and the token is re-registered with the presenter.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public abstract class BaseDialogView<TViewModel, TResult> : MvxDialogFragment, IDialogInterfaceOnKeyListener, IDialogInterfaceOnShowListener
        where TViewModel : BaseDialogViewModel<TResult>
       where TResult : BaseDialogResult, new()
    {


        protected AlertDialog AlertDialogView { get; set; }
        protected Android.Views.View DialogContentView { get; set; }
        protected string Title { get; set; }
        /// <summary>
        /// Set by the presenter; Close invokes it with the view model's result.
        /// </summary>
        public Action<TResult> DialogCallback { get; set; }
        /// <summary>
        /// Key under which the presenter tracks this fragment; saved and restored with the instance
        /// state.
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// Hides the base ViewModel with the typed one; the setter also attaches the Close handler
        /// through OnViewModelSet.
        /// </summary>
        public new TViewModel ViewModel
        {
            get
            {
                return (TViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
                OnViewModelSet();
            }
        }
        protected Context CurrentContext
        {
            get
            {
                // Always the current top activity, not necessarily the activity the fragment is
                // attached to.
                return Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            }
        }

        protected virtual bool CanceledOnTouchOutside => ViewModel.CanCancelFromOutside;
        /// <summary>
        /// With the dialog not cancelable, the Back key is handled by OnKey instead, which runs
        /// CancelCommand.
        /// </summary>
        protected virtual bool IsCancellable => false;
        protected virtual int DialogTheme => 2;
        /// <summary>
        /// When false, the dialog width becomes 80% of Setup.ShortEdgePixels; for example, 1080
        /// becomes 864 pixels.
        /// </summary>
        protected virtual bool ExtendFullWidth => true;

        protected abstract int DialogResource { get; }
        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            // Needs the binding context set before BindingInflate, so the inflated layout binds to
            // ViewModel.
            this.EnsureBindingContextIsSet();

            var alertDialogBuilder = new AlertDialog.Builder(new AndroidX.AppCompat.View.ContextThemeWrapper(CurrentContext, 2131624149));

            DialogContentView = this.BindingInflate(DialogResource, null);
            // The hook runs right after inflation, so subclasses can look up views in
            // DialogContentView before the builder uses it.
            OnContentViewSet();

            if (ViewModel.ShowTitle)
            {
                Title = ViewModel.Title;
                alertDialogBuilder.SetTitle(Title);
            }

            if (ViewModel.ShowOK)
            {
                // The OK button runs OKCommand and the Cancel button runs CancelCommand through
                // the handlers below.
                alertDialogBuilder.SetPositiveButton(ViewModel.OKText, OKAction);
            }

            if (ViewModel.ShowCancel)
            {
                alertDialogBuilder.SetNegativeButton(ViewModel.CancelText, CancelAction);
            }

            alertDialogBuilder.SetView(DialogContentView);
            alertDialogBuilder.SetOnKeyListener(this);

            AlertDialogView = alertDialogBuilder.Create();

            // Routes the dialog's dismissal to OnDismiss below, and its show to OnShow.
            AlertDialogView.SetOnDismissListener(this);
            AlertDialogView.SetOnShowListener(this);

            AlertDialogView.SetCanceledOnTouchOutside(CanceledOnTouchOutside);

            AlertDialogView.SetCancelable(IsCancellable);

            AlertDialogView.Show();

            // The window size is set once the dialog has been shown: full width, or 80% of the
            // short screen edge, with height wrapping the content.
            AlertDialogView.Window.SetLayout(ExtendFullWidth ? ViewGroup.LayoutParams.MatchParent : Convert.ToInt32(Setup.ShortEdgePixels * 0.8), ViewGroup.LayoutParams.WrapContent);

            // Observe property for toggling the OK button
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            return AlertDialogView;
        }


        protected virtual void OnContentViewSet()
        {
        }

        // Save ViewModel in Memory
        static Dictionary<string, KeyValuePair<BaseViewModel, object>> _vmCache = new Dictionary<string, KeyValuePair<BaseViewModel, object>>();
        private const string SavedViewModelKey = "SavedViewModelToken";
        private const string DialogTokenKey = "DialogTokenKey";
        private string _savedViewModelToken;

        public override void OnCreate(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                // Restore the previously saved ViewModel from memory
                if (savedInstanceState.ContainsKey(SavedViewModelKey))
                {
                    var vmToken = savedInstanceState.GetString(SavedViewModelKey);
                    // The saved token is missing from the in-memory cache if the process was restarted.
                    if (_vmCache.TryGetValue(vmToken, out var cached))
                    {
                        ViewModel = (TViewModel)cached.Key;
                        DialogCallback = (Action<TResult>)cached.Value;
                        _vmCache.Remove(vmToken);
                    }
                    else
                    {
                        // Without its view model the dialog cannot be shown, so it goes.
                        ShowsDialog = false;
                        DismissAllowingStateLoss();
                    }
                }

                if (savedInstanceState.ContainsKey(DialogTokenKey))
                {
                    Token = savedInstanceState.GetString(DialogTokenKey);
                    // The presenter's token now points at this recreated instance instead of the
                    // old one, so CloseDialog dismisses the live fragment.
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().SwitchDialog(Token, this);
                }
            }
            base.OnCreate(savedInstanceState);
        }

        protected virtual void Close()
        {
            Android.Util.Log.Debug("DG", "Close Method on dialog {0}", Token);
            var presenter = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
            // The fragment is removed through the presenter when one resolves, so its map entry
            // goes too. The callback then runs after dismissal with the view model's current
            // Result.
            if (presenter != null)
            {
                presenter.CloseDialog(Token);
            }
            else
                this.Dismiss();

            if (DialogCallback != null && ViewModel != null)
            {
                DialogCallback(ViewModel.Result);
            }
        }

        protected virtual void OnViewModelSet()
        {
            // A null view model, as set in OnDestroy, attaches nothing.
            if (ViewModel != null)
            {
                ViewModel.Close += ViewModel_Close;
            }
        }

        private bool _dismissedByViewModel;

        void ViewModel_Close(object sender, EventArgs e)
        {
            // Set before Close so that OnDismiss, reached through the dismissal, does not run
            // CancelCommand a second time.
            _dismissedByViewModel = true;
            Close();
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // If the dialog is not being dismissed from the ViewModel.Cancel, we need to
            // make sure the ViewModel takes the proper action
            if (!_dismissedByViewModel && ViewModel != null && !IsViewModelCached())
            {
                ViewModel.CancelCommand.Execute(null);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Save the ViewModel in Memory, to save time from the overhead of re-constructing it
            _savedViewModelToken = Guid.NewGuid().ToString("N");
            outState.PutString(SavedViewModelKey, _savedViewModelToken);
            _vmCache.Add(_savedViewModelToken, new KeyValuePair<BaseViewModel, object>(ViewModel, DialogCallback));

            outState.PutString(DialogTokenKey, Token);
        }

        /// <summary>
        /// Started again without being recreated, the dialog keeps the view model it saved.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (_savedViewModelToken != null)
            {
                // Dropping the entry makes IsViewModelCached false again, so OnDismiss and
                // OnDestroy treat the view model as this instance's own.
                _vmCache.Remove(_savedViewModelToken);
                _savedViewModelToken = null;
            }
        }

        private bool IsViewModelCached()
        {
            // A reference comparison across every cache entry.
            return _vmCache.Values.Any(v => ReferenceEquals(v.Key, ViewModel));
        }

        /// <summary>
        /// Disposes the view model unless it is cached for a restored instance.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (ViewModel != null)
            {
                ViewModel.Close -= ViewModel_Close;
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                if (!IsViewModelCached())
                    ViewModel.Dispose();
                // This goes through the setter, which calls OnViewModelSet with null and attaches
                // nothing.
                ViewModel = null;
            }
        }

        private void CancelAction(object sender, DialogClickEventArgs e)
        {
            ViewModel.CancelCommand.Execute(null);
        }

        protected void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The positive button follows OKEnabled whenever it changes; a Title change updates
            // the dialog title.
            if (e.PropertyName == nameof(ViewModel.OKEnabled) && AlertDialogView != null)
            {
                AlertDialogView.GetButton((int)DialogButtonType.Positive).Enabled = ViewModel.OKEnabled;
            }
            else if (e.PropertyName == nameof(ViewModel.Title))
            {
                Title = ViewModel.Title;
                AlertDialogView.SetTitle(Title);
            }
        }

        public virtual bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Only key-up events are handled; key-down and other keys return false, so default
            // handling applies.
            if (e.Action == KeyEventActions.Up)
            {
                if (keyCode == Keycode.Back)
                {
                    if (AlertDialogView != null && AlertDialogView.IsShowing && ViewModel != null)
                    {
                        ViewModel.CancelCommand.Execute(null);
                    }
                    // Back is always consumed, even when the dialog is not showing, so the
                    // framework's own back handling does not dismiss it.
                    return true;
                }
                else if (keyCode == Keycode.Enter)
                {
                    if (AlertDialogView != null && AlertDialogView.IsShowing && ViewModel != null)
                    {
                        // Enter triggers OK only while OKEnabled is true, but it is consumed in
                        // either case.
                        if (ViewModel.OKEnabled)
                        {
                            ViewModel.OKCommand.Execute(null);
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        protected void OKAction(object sender, EventArgs e)
        {
            ViewModel.OKCommand.Execute(null);
        }

        #region alertdialog IDialogOnShowListener

        public virtual void OnShow(IDialogInterface dialog)
        {
            // Gray out OK button immediately if OKEnabled is false
            if (ViewModel != null && !ViewModel.OKEnabled && ViewModel.ShowOK)
            {
                AlertDialogView.GetButton((int)DialogButtonType.Positive).Enabled = ViewModel.OKEnabled;
            }
        }
        #endregion
    }
}
