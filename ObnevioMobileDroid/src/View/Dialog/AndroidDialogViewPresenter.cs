/*
 * Shows, tracks and closes dialog fragments for view models, and shows custom toasts. ShowDialog
 * finds the fragment type registered for a view model's type, builds it through the IoC container,
 * and sets its DialogCallback, ViewModel and Token by reflection. It then records the fragment
 * under that GUID token and has the current top activity show it. The token map is guarded by a
 * lock on the dictionary and is the only link between a token and its live fragment.
 * BaseDialogView.OnCreate calls SwitchDialog after a restore, and CloseDialog dismisses and
 * removes an entry on the main thread. Toasts are kept in their own locked list so CancelAllToasts
 * can cancel the ones still showing.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android;
using MvvmCross.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid.View.Dialog
{
    public class AndroidDialogViewPresenter : MvxMainThreadDispatchingObject, IDialogViewPresenter
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed presenter.
        /// </summary>
        public static AndroidDialogViewPresenter Instance;
        /// <summary>
        /// Maps each token returned by ShowDialog to its fragment; each access below locks on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, MvxDialogFragment> _dialogMapping = new Dictionary<string, MvxDialogFragment>();


        public AndroidDialogViewPresenter()
        {
            Instance = this;
        }

        public bool HasProgressDialogRunning
        {
            get
            {
                lock (_dialogMapping)
                {
                    // True when any tracked fragment is a ProgressDialogView or
                    // ProgressBarDialogView.
                    return _dialogMapping.Values.Any((dialog) => (dialog is ProgressDialogView || dialog is ProgressBarDialogView));
                }
            }

        }

        public Task<TResult> ShowDialogAsync<TResult>(BaseDialogViewModel<TResult> vm, CancellationTokenSource cancellationTokenSource = null)
            where TResult : BaseDialogResult, new()
        {
            var tcs = new TaskCompletionSource<TResult>();
            // The task's SetResult becomes the dialog callback, so the task completes only when
            // the dialog invokes its callback with the view model's result.
            var token = ShowDialog(vm, tcs.SetResult);

            if (cancellationTokenSource != null)
            {
                // Cancelling the token source only closes the dialog by its token; it does not
                // complete the task itself.
                cancellationTokenSource.Token.Register(() =>
                {
                    CloseDialog(token);
                });
            }

            return tcs.Task;
        }

        /// <summary>
        /// Returns the new token, or null if any step below fails; on a null return nothing has
        /// been added to the map.
        /// </summary>
        public string ShowDialog<TResult>(BaseDialogViewModel<TResult> vm, Action<TResult> callback)
            where TResult : BaseDialogResult, new()
        {
            lock (_dialogMapping)
            {
                // Instantiate an instance of the dialog fragment that corresponds to the view model supplied
                var dialogType =  LocateDialogFragment(vm.GetType());

                // The located view type must derive from the open generic BaseDialogView<,>;
                // otherwise the reflective property lookups below would have nothing to set.
                if (!ReflectionUtil.IsSubclassOfRawGeneric(dialogType, typeof(BaseDialogView<,>)))
                {
                    return null;
                }

                var dialogInstance = Mvx.IoCProvider.IoCConstruct(dialogType);

                if (dialogInstance == null)
                    return null;

                // Set dialogInstance.DialogCallback = callback;
                var dialogCallback = dialogType.GetProperty("DialogCallback");
                if (dialogCallback == null)
                {
                    return null;
                }

                // The callback type must match the fragment's Action<TResult>, because SetValue
                // does not convert it.
                dialogCallback.SetValue(dialogInstance, callback);

                // Set dialogInstance.ViewModel = vm;
                var viewModelProperty = dialogType.GetProperty("ViewModel", vm.GetType());
                if (viewModelProperty == null)
                {
                    return null;
                }

                viewModelProperty.SetValue(dialogInstance, vm);

                // Give the dialog a unique token, keep track so we can close it later
                var dialogToken = Guid.NewGuid().ToString();
                var tokenProp = dialogType.GetProperty("Token");
                if (tokenProp == null)
                {
                    return null;
                }
                tokenProp.SetValue(dialogInstance, dialogToken);

                // Grab the top activity, so that we can show the dialog
                var currentActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                // Only strict subclasses of FragmentActivity pass; the activity is then cast to
                // the app's BaseView to show the dialog.
                if (!currentActivity.GetType().IsSubclassOf(typeof(AndroidX.Fragment.App.FragmentActivity)))
                {
                    return null;
                }

                var currentBaseView = (BaseView)currentActivity;

                Android.Util.Log.Debug("DG", "Will show dialog {0}({1}) on activity {2}", dialogToken, vm.GetType(), currentBaseView);

                // Show and return the token
                _dialogMapping.Add(dialogToken, (MvxDialogFragment)dialogInstance);
                currentBaseView.ShowDialog(dialogToken);
                return dialogToken;
            }
        }

        public MvxDialogFragment GetDialog(string token)
        {
            lock (_dialogMapping)
            {
                // Returns null for an unknown token.
                return _dialogMapping.ContainsKey(token) ? _dialogMapping[token] : null;
            }
        }

        /// <summary>
        /// Re-points an existing token at a new fragment instance. Unknown tokens and
        /// non-MvxDialogFragment objects are ignored, so this never adds an entry.
        /// </summary>
        public void SwitchDialog(string token, object dialog)
        {
            lock (_dialogMapping)
            {
                if (_dialogMapping.ContainsKey(token) && dialog is MvxDialogFragment)
                {
                   _dialogMapping[token] = (MvxDialogFragment)dialog;
                }
            }
        }

        public void CloseDialog(string token)
        {
            lock (_dialogMapping)
            {
                // Dismissal and removal run on the main thread; the lock is held only while that
                // work is scheduled.
                InvokeOnMainThread(() =>
                {
                    Android.Util.Log.Debug("DG", "Method close dialog {0} called", token);
                    // A null or already-removed token does nothing, so closing the same token
                    // twice is harmless.
                    if (token == null || !_dialogMapping.ContainsKey(token))
                        return;
                    Android.Util.Log.Debug("DG", "Will close dialog {0}", token);
                    var dialog = _dialogMapping[token];
                    Android.Util.Log.Debug("DG", "Find close dialog {0}: {1}", token, dialog.GetType());

                    // We could have been convered with another dialog
                    try
                    {
                        // The dialog is dismissed only while it still shows as a dialog; a failure
                        // is logged and the entry is removed anyway, so the map does not keep a
                        // dead fragment.
                        if (dialog.ShowsDialog)
                        {
                            dialog.Dismiss();
                            Android.Util.Log.Debug("DG", "Did close dialog {0}", token);
                        }
                    } catch(Exception e) 
                    {
                        Android.Util.Log.Debug("DG", "Close dialog {0} exception {1}", token, e);
                    }

                    _dialogMapping.Remove(token);
                }, true);
            }
        }

        /// <summary>
        /// A null type closes every tracked dialog. Otherwise only dialogs whose view model's
        /// runtime type equals viewModelType exactly are closed; subclasses do not match.
        /// </summary>
        public void CloseAllDialogs(Type viewModelType)
        {
            List<string> dialogsToClose;
            lock (_dialogMapping)
            {
                // Keys are copied into a list first because CloseDialog removes entries from the
                // dictionary being enumerated.
                dialogsToClose = viewModelType == null ? 
                    new List<string>(_dialogMapping.Keys) :
                    _dialogMapping
                    .Where(p => p.Value.ViewModel.GetType() == viewModelType)
                    .Select(p => p.Key).ToList();
                dialogsToClose.ForEach(CloseDialog);
            }
        }

        /// <summary>
        /// Toasts shown and not yet expired, guarded by a lock on the list itself.
        /// </summary>
        private readonly List<Toast> _activeToasts = new List<Toast>();

        public void CancelAllToasts()
        {
            lock (_activeToasts)
            {
                // Each tracked toast is cancelled and the list is emptied; toasts already removed
                // by their timer are not touched.
                foreach (var toast in _activeToasts)
                {
                    toast.Cancel();
                }
                _activeToasts.Clear();
            }
        }

        public void ShowToast(string text, ToastType tt = default(ToastType), ToastDuration duration = ToastDuration.Short)
        {
                InvokeOnMainThread(() =>
                {
                    Toast toast;

                    var rootView = LayoutInflater.From(Application.Context).Inflate(Resource.Layout.item_toast, null);
                    // Minimum height is 60 dp, converted to pixels for the current screen.
                    rootView.SetMinimumHeight(Setup.ConvertDpToPixel(60));
                    rootView.FindViewById<TextView>(Resource.Id.toast_text).Text = text;
                    var toastType = rootView.FindViewById<ImageView>(Resource.Id.toast_type);

                    int typeDrawableResid = 0;
                    // Each known ToastType picks a selector drawable; any other value leaves
                    // typeDrawableResid at 0, and the icon is hidden below.
                    switch (tt)
                    {
                        case ToastType.Default:
                            typeDrawableResid = Resource.Drawable.btn_toast_information_selector;
                            break;
                        case ToastType.Warning:
                            typeDrawableResid = Resource.Drawable.btn_toast_warning_selector;
                            break;
                        case ToastType.Error:
                            typeDrawableResid = Resource.Drawable.btn_toast_error_selector;
                            break;
                        case ToastType.Read:
                            typeDrawableResid = Resource.Drawable.btn_toast_read_selector;
                            break;
                        case ToastType.Unread:
                            typeDrawableResid = Resource.Drawable.btn_toast_unread_selector;
                            break;
                        case ToastType.Upload:
                            typeDrawableResid = Resource.Drawable.btn_toast_upload_selector;
                            break;
                        case ToastType.Download:
                            typeDrawableResid = Resource.Drawable.btn_toast_download_selector;
                            break;
                    }
                    if (typeDrawableResid != 0)
                    {
                        toastType.SetBackgroundResource(typeDrawableResid);
                    }
                    else
                    {
                        toastType.Visibility = ViewStates.Gone;
                    }

                    toast = new Toast(Application.Context)
                    {
                        Duration = (ToastLength)duration,
                        View = rootView
                    };

                    // Placed at the top and stretched across the width, 48 dp below the top edge.
                    toast.SetGravity(GravityFlags.Top | GravityFlags.FillHorizontal
                        , 0, Setup.ConvertDpToPixel(48));

                    toast.Show();
                    lock (_activeToasts)
                    {
                        _activeToasts.Add(toast);
                    }

                    // The delays match Android's own toast lengths, 3.5 seconds for long and 2
                    // seconds for short, so the toast leaves the list at about the time it
                    // disappears.
                    Task.Delay(TimeSpan.FromSeconds(duration == ToastDuration.Long ? 3.5 : 2))
                        .ContinueWith((ignore) =>
                        {
                            lock (_activeToasts)
                            {
                                // After CancelAllToasts has cleared the list, the toast is no
                                // longer found and nothing is removed.
                                if (_activeToasts.Contains(toast))
                                {
                                    _activeToasts.Remove(toast);
                                }
                            }
                        });
                }, true);
        }

        private Type LocateDialogFragment(Type viewModel)
        {
            // Asks MvvmCross's views container for the view type registered for this view model
            // type.
            return Mvx.IoCProvider.Resolve<IMvxViewsContainer>().GetViewType(viewModel);
        }
    }
}
