/*
 * Base view model that gives every screen shared plumbing: closing, error and dialog display,
 * navigation, permission checks, barcode scanning, offline authentication and reaction to network
 * changes. Most services are fetched from the MvvmCross IoC container on each use; the error
 * reporter and the navigation service are resolved once per instance. Closing goes through the
 * CloseView event when a view has subscribed to it, and otherwise falls back to a close
 * presentation hint on the navigation service. Navigation helpers that take a parameter also write
 * it into a presentation bundle when none is given, so the target receives it both as the typed
 * parameter and as bundle data. Subclasses hook in through virtual members such as Back,
 * ActionBeforeBack, DidAppear, HasUnSavedData and ConfirmToCloseAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.BusinessProcess;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Login;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Email;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using ZXing.Mobile;
namespace Obnevio.Mobile.Core.ViewModel
{
    public class BaseViewModel : MvxViewModel, IDisposable
    {
        /// <summary>
        /// Resolved when the instance is created, so an IErrorReporter must be registered in the
        /// container before any view model is constructed, including the static Instance.
        /// </summary>
        private readonly IErrorReporter _errorReporter = Mvx.IoCProvider.Resolve<IErrorReporter>();
        /// <summary>
        /// Created through the parameterless constructor when the class is first initialised, so
        /// IErrorReporter and IMvxNavigationService must both be registered by then; exposed
        /// through Instance.
        /// </summary>
        private static readonly BaseViewModel InstanceViewModel = new BaseViewModel();
        /// <summary>
        /// Set by ReloadFromBundle so subclasses can tell a restored instance from a freshly
        /// navigated one.
        /// </summary>
        protected bool ReloadedFromBundle;
        private readonly IMvxNavigationService _navService;
        /// <summary>
        /// Serialises callers of WifiConnectionStatusChanged while they schedule the delayed upload
        /// check and test the paused-upload dialog flag.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// True while the paused-upload dialog is on screen, so repeated connectivity changes do
        /// not stack copies of it; the dialog's callback resets it.
        /// </summary>
        private bool _isUploadPausedDialogShown;
        /// <summary>
        /// Actions queued for later execution; for example, ContentViewModel.OldInit adds one that
        /// shows the init error message. This class only holds the list.
        /// </summary>
        public List<Action> InitActions = new List<Action>();
        /// <summary>
        /// Set as soon as either close path is requested, and never reset in this class.
        /// </summary>
        public bool IsClosing;

        public BaseViewModel()
        {
            _navService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        /// <summary>
        /// A null service falls back to the container, which lets subclasses such as
        /// ContentViewModel pass an optional argument straight through.
        /// </summary>
        public BaseViewModel(IMvxNavigationService navService)
        {
            if (navService != null)
            {
                _navService = navService;
            }
            else
            {
                _navService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            }
        }

        public static BaseViewModel Instance => InstanceViewModel;

        public event EventHandler<CloseViewEventArgs> CloseView;

        /// <summary>
        /// Routes through FireCloseView, so a subclass that overrides FireCloseView changes this
        /// path as well.
        /// </summary>
        protected virtual void OnCloseView(bool silent = false, bool isLogOut = false)
        {
            FireCloseView(silent, isLogOut);
        }

        /// <summary>
        /// Raises CloseView directly, without the navigation fallback; a null argument becomes a
        /// non-silent, non-logout close. With no subscriber, nothing else happens.
        /// </summary>
        protected virtual void OnCloseView(CloseViewEventArgs e)
        {
            IsClosing = true;
            var handler = CloseView;
            handler?.Invoke(this, e ?? new CloseViewEventArgs { Silent = false, IsLogOut = false });
        }

        /// <summary>
        /// Prefers the view's handler: when CloseView has a subscriber, the event alone does the
        /// close and the method returns. Only without a subscriber does it ask the navigation
        /// service to close this view model.
        /// </summary>
        public virtual void FireCloseView(bool silent = false, bool isLogOut = false)
        {
            IsClosing = true;
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null invocation.
            var handler = CloseView;
            if (handler != null)
            {
                handler(this, new CloseViewEventArgs { Silent = silent, IsLogOut = isLogOut });
                return;
            }

            try
            {
                _navService.ChangePresentation(new MvxClosePresentationHint(this));
            }
            catch (Exception)
            {
                // ignore any exceptions thrown in View
            }
        }

        /// <summary>
        /// Resolved on every access, not cached.
        /// </summary>
        public IDialogViewPresenter DialogViewPresenter => Mvx.IoCProvider.Resolve<IDialogViewPresenter>();

        public IMvxMessenger Messenger => Mvx.IoCProvider.Resolve<IMvxMessenger>();

        public ISecurityUtil SecurityUtil => Mvx.IoCProvider.Resolve<ISecurityUtil>();

        public void ShowWebPage(string webPage)
        {
            Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(webPage);
        }

        /// <summary>
        /// A null error is ignored, and the callback is then never invoked.
        /// </summary>
        public void ShowError(Error error, Action<MessageDialogResult> callback = null)
        {
            if (error != null)
            {
                _errorReporter.ReportError(error, callback);
            }
        }

        /// <summary>
        /// Null or empty text is ignored; otherwise the text is wrapped as an Error with
        /// ErrorSource.App.
        /// </summary>
        public void ShowError(string error, Action<MessageDialogResult> callback = null)
        {
            if (!string.IsNullOrEmpty(error))
            {
                _errorReporter.ReportError(new Error { Message = error, Source = ErrorSource.App }, callback);
            }
        }

        public void ShowWebPageInApp(string url)
        {
            this.NavigatePublic<WebViewModel, WebViewModelParam>(new WebViewModelParam { InitialUrl = url });
        }

        public void ShowBrowserInApp(string initUrl)
        {
            this.NavigatePublic<WebBrowserViewModel, WebBrowserViewModel.Parameter>(new WebBrowserViewModel.Parameter { Url = initUrl });
        }

        /// <summary>
        /// Returns the presenter's token, which can be passed to CloseDialog to dismiss this
        /// dialog. A blank okButtonText keeps the dialog model's default OK caption.
        /// </summary>
        public string ShowMessageDialog(string title, string message, Action<MessageDialogResult> callback = null, bool showCancel = false, string okButtonText = null)
        {
            var messageDialog = new MessageDialogViewModel
            {
                Title = title,
                Message = message,
                ShowCancel = showCancel
            };
            if (!string.IsNullOrWhiteSpace(okButtonText))
            {
                messageDialog.OKText = okButtonText;
            }

            return DialogViewPresenter.ShowDialog(messageDialog, callback: callback);
        }

        /// <summary>
        /// Shows the dialog until the user accepts it once. A non-cancelled result stores the key
        /// in local settings, and later calls with the same key return at once without showing
        /// anything. Cancelling leaves the flag unset, so the dialog appears again next time.
        /// </summary>
        public async Task ShowDismissableMessageDialogAsync(string title, string message, string dialogKey)
        {
            var hideMessageDialog = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.GetDismissableDialog(dialogKey);
            if (hideMessageDialog)
            {
                return;
            }
            var messageDialog = new DismissableMessageDialogViewModel
            {
                Title = title,
                Message = message,
            };
            var result = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(messageDialog);
            if (!result.IsCanceled)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SetDismissableDialog(dialogKey, true);
            }
        }

        /// <summary>
        /// canCancel is inverted into CancelDisabled; the returned token can close this one dialog
        /// through CloseDialog.
        /// </summary>
        public string ShowProgressDialog(string title="", string message="", Action<MessageDialogResult> callback = null, bool canCancel = true)
        {
            var progress = new ProgressDialogViewModel()
            {
                Title = title,
                Message = message,
                CancelDisabled = !canCancel
            };
            return DialogViewPresenter.ShowDialog(progress, callback: callback);
        }

        /// <summary>
        /// The same cancelText fills both CancelButtonText and CancelText, and the title is fixed
        /// to empty.
        /// </summary>
        public string ShowCancelableProgressDialog(string message = "", string cancelText = "", Action<MessageDialogResult> callback = null, bool canCancel = true)
        {
            var progress = new CancelableProgressDialogViewModel()
            {
                Title = "",
                Message = message,
                CancelButtonText = cancelText,
                CancelText = cancelText
            };

            return DialogViewPresenter.ShowDialog(progress, callback: callback);
        }

        public void CloseDialog(string token)
        {
            DialogViewPresenter.CloseDialog(token);
        }

        /// <summary>
        /// Closes every open dialog of type ProgressDialogViewModel rather than a single one, so no
        /// token is needed.
        /// </summary>
        public void CloseProgressDialog()
        {
            DialogViewPresenter.CloseAllDialogs(typeof(ProgressDialogViewModel));
        }

        /// <summary>
        /// A new command is created on each read of the property; it runs the ActionBeforeBack hook
        /// first, then Back.
        /// </summary>
        public IMvxCommand BackCommand => new MvxCommand(() =>
        {
            ActionBeforeBack();
            Back();
        });

        protected virtual void ActionBeforeBack()
        {
        }

        /// <summary>
        /// The default back action performs a non-silent, non-logout close, which ends in
        /// FireCloseView.
        /// </summary>
        public virtual void Back()
        {
            OnCloseView(false);
        }

        public virtual void Dispose()
        {
        }

        public virtual void DidAppear()
        {
        }

        public virtual void DidDisappear()
        {
        }

        public void ShowToast(string text, ToastType tt = ToastType.Default, ToastDuration duration = ToastDuration.Long)
        {
            DialogViewPresenter.ShowToast(text, tt, duration);
        }

        /// <summary>
        /// Called when connectivity changes. It first refreshes the upload queue's paused state.
        /// After a one-second delay, a continuation tries to upload offline forms and sync offline
        /// documents. Meanwhile, the method may show a dialog explaining that uploads are paused.
        /// </summary>
        public void WifiConnectionStatusChanged()
        {
            // Runs before the IsPaused check below, so the dialog decision uses the refreshed
            // state.
            Mvx.IoCProvider.Resolve<IUploadQueueManager>().DefaultUpdateIsPaused();
            lock (_lockObject)
            {
                Task.Delay(1000).ContinueWith(t =>
                {
                    // Forms upload only when no form upload is running, the app is not an
                    // extension and a network is connected. With UploadUsingWifiOnly set, Wi-Fi
                    // must also be connected. Example: Wi-Fi-only on, mobile data up and Wi-Fi
                    // down means no upload.
                    if (!Mvx.IoCProvider.Resolve<IOfflineFormManager>().IsUploadingForms && !BaseApp.IsExtension && Mvx.IoCProvider.Resolve<IDeviceUtil>().IsNetworkConnected)
                    {
                        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly || Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected)
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().UploadAll();
                        }
                    }

                    // Offline document sync only needs some network connection, whatever the
                    // Wi-Fi-only setting is.
                    if (Mvx.IoCProvider.Resolve<IDeviceUtil>().IsNetworkConnected)
                    {
                        Mvx.IoCProvider.Resolve<IOfflineManager>().SyncOfflineDocument(false, false);
                    }
                });

                // Shown only if the queue is paused, some documents are still pending and this
                // dialog is not already open.
                if (!_isUploadPausedDialogShown && Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused && !Mvx.IoCProvider.Resolve<IUploadQueueManager>().AreAllDocumentsUploaded)
                {
                    _isUploadPausedDialogShown = true;
                    // OKText carries the settings label and CancelText the OK label, so the
                    // confirming button leads to settings and the other one just dismisses.
                    Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_UPLOAD,
                        Message = Strings.MSG_NO_WIFI_TO_UPLOAD,
                        OKText = Strings.UI_SETTINGS,
                        CancelText = Strings.UI_OK
                    }, (result) =>
                    {
                        // A non-cancelled result means the settings button was chosen, so the
                        // settings screen opens in the Setting stack.
                        if (!result.IsCanceled)
                        {
                            this.NavigatePublic<SettingsViewModel, ContentViewModelParameter>(new ContentViewModelParameter()
                            {
                                StackType = ViewModelStackType.Setting,
                                HighlightedGroupId = -1,
                                HighlightedChildId = -1
                            });
                        }

                        _isUploadPausedDialogShown = false;
                        // After either choice, the flag is cleared and this view model is closed
                        // as well.
                        OnCloseView(false);
                    });
                }
            }
        }

        /// <summary>
        /// Checks CanSendEmail first and reports a localised error instead of composing. Any
        /// exception from the compose task is reported through ShowError rather than rethrown.
        /// </summary>
        public virtual void ComposeEmail(string to, string cc, string subject, string body, bool isHtml)
        {
            IMvxComposeEmailTaskEx emailTask = Mvx.IoCProvider.Resolve<IMvxComposeEmailTaskEx>();
            if (!emailTask.CanSendEmail)
            {
                ShowError(Strings.MSG_CANNOT_SEND_EMAIL);
                return;
            }
            try
            {
                emailTask.ComposeEmail(to, cc, subject, body, isHtml);
            }
            catch (Exception e)
            {
                ShowError(new Error(e));
            }
        }

        /// <summary>
        /// async void, so callers cannot await the navigation; the method returns to them at the
        /// first await.
        /// </summary>
        public async void NavigatePublic<TViewModel>(IMvxBundle presentationBundle = null) where TViewModel : BaseViewModel
        {
            await _navService.Navigate<TViewModel>(presentationBundle);
        }

        /// <summary>
        /// Takes the view model type as a runtime Type. When no bundle is supplied, one is built by
        /// writing param into a new MvxBundle.
        /// </summary>
        public async void NavigatePublic<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null)
            where TParameter : class
        {
            if (presentationBundle == null)
            {
                IMvxBundle bundle = new MvxBundle();
                bundle.Write(param);
                presentationBundle = bundle;
            }
            await _navService.Navigate(viewModelType, param, presentationBundle);
        }

        /// <summary>
        /// Maps each supported parameter runtime type to a case number for
        /// NavigatePublicWithTypeCast. Lookup needs an exact type match, so subclasses of these
        /// types have no entry.
        /// </summary>
        private readonly IDictionary<Type, int> typeIntDict = new Dictionary<Type, int>
        {
            { typeof(EntryListingViewModelParameter), 1 },
            { typeof(TaskListingViewModelParameter), 2 },
            { typeof(DocumentViewModelParameter), 3 },
            { typeof(FieldsViewModelRequestParameter), 4 },
            { typeof(BusinessProcessDetailViewModel.Request), 5 },
            { typeof(LocalFileListingViewModelParameter), 6 },
            { typeof(EdocPreviewViewModelRequest), 7 },
            { typeof(CustomSearchLandingParameter), 8 }
        };

        /// <summary>
        /// Recovers the concrete parameter type from param.GetType() and calls NavigatePublic with
        /// that type as its type argument. A null param throws NullReferenceException, and a type
        /// missing from typeIntDict throws KeyNotFoundException.
        /// </summary>
        public void NavigatePublicWithTypeCast<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null)
            where TParameter : class
        {
            switch (typeIntDict[param.GetType()])
            {
                case 1:
                    this.NavigatePublic<EntryListingViewModelParameter>(viewModelType, param as EntryListingViewModelParameter, presentationBundle);
                    break;
                case 2:
                    this.NavigatePublic<TaskListingViewModelParameter>(viewModelType, param as TaskListingViewModelParameter, presentationBundle);
                    break;
                case 3:
                    this.NavigatePublic<DocumentViewModelParameter>(viewModelType, param as DocumentViewModelParameter, presentationBundle);
                    break;
                case 4:
                    this.NavigatePublic<FieldsViewModelRequestParameter>(viewModelType, param as FieldsViewModelRequestParameter, presentationBundle);
                    break;
                case 5:
                    this.NavigatePublic<BusinessProcessDetailViewModel.Request>(viewModelType, param as BusinessProcessDetailViewModel.Request, presentationBundle);
                    break;
                case 6:
                    this.NavigatePublic<LocalFileListingViewModelParameter>(viewModelType, param as LocalFileListingViewModelParameter, presentationBundle);
                    break;
                case 7:
                    this.NavigatePublic<EdocPreviewViewModelRequest>(viewModelType, param as EdocPreviewViewModelRequest, presentationBundle);
                    break;
                case 8:
                    this.NavigatePublic<CustomSearchLandingParameter>(viewModelType, param as CustomSearchLandingParameter, presentationBundle);
                    break;
            }
        }

        public virtual async void NavigatePublic<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : BaseViewModel, IMvxViewModel<TParameter>
            where TParameter : class
        {
            if (presentationBundle == null)
            {
                IMvxBundle bundle = new MvxBundle();
                bundle.Write(param);
                presentationBundle = bundle;
            }
            await _navService.Navigate<TViewModel, TParameter>(param, presentationBundle);
        }

        /// <summary>
        /// The base runs first, then the flag records that state came from a saved bundle.
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            ReloadedFromBundle = true;
        }

        /// <summary>
        /// The callback runs only if camera permission is granted; otherwise a permission-denied
        /// error is shown.
        /// </summary>
        public async void EnsureCameraPermission(Action callback = null)
        {
            var granted = await Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.Camera);
            if (granted)
            {
                callback?.Invoke();
            }
            else
            {
                ShowError(Strings.UI_PERMISSION_DENIED);
            }
        }

        /// <summary>
        /// Same flow as the camera check, but for the ReadMediaImages permission.
        /// </summary>
        public async void EnsureGalleryPermission(Action callback = null)
        {
            var granted = await Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.ReadMediaImages);
            if (granted)
            {
                callback?.Invoke();
            }
            else
            {
                ShowError(Strings.UI_PERMISSION_DENIED);
            }
        }

        /// <summary>
        /// On IosOrAndroid, the ZXing scanner is used directly after a camera permission check, and
        /// a null result invokes nothing. Other platforms show a scanner dialog instead, with a
        /// cancel button only on Windows and auto-rotation only on iOS.
        /// </summary>
        public async void ScanBarcodeAsync(Action<string> resultTextAction)
        {
            if (BaseApp.Platform == PlatformType.IosOrAndroid)
            {
                var cameraPermissionGranted = await Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.Camera);
                if (cameraPermissionGranted)
                {
                    var result = await Mvx.IoCProvider.Resolve<IBarcodeScanner>().Scan(new MobileBarcodeScanningOptions
                    {
                        AutoRotate = false
                    });
                    if (result != null)
                    {
                        resultTextAction?.Invoke(result.Text);
                    }
                }
                else
                {
                    ShowError(Strings.UI_PERMISSION_DENIED);
                }
                return;
            }

            var viewModel = new BarcodeScannerDialogViewModel
            {
                ShowTitle = false,
                ShowOK = false,
                ShowCancel = BaseApp.Platform == PlatformType.Windows
            };
            viewModel.ScanningOptions.AutoRotate = (BaseApp.Platform == PlatformType.iOS);
            DialogViewPresenter.ShowDialog(viewModel, (result) =>
            {
                if (!result.IsCanceled)
                {
                    resultTextAction?.Invoke(result.Text);
                }
            });
        }

        /// <summary>
        /// Builds an offline login parameter from the last normal login profile and passes the
        /// highlight ids and shortcut flag on to OnBoardingViewModel.
        /// </summary>
        public void ShowOfflineLoginViewModel(int highlightedGroupId = 0, int highlightedChildId = 0, bool IsFromShortCut = false)
        {
            var para = new LoginParameter(Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastNormalLoginProfile)
            {
                IsOfflineLoggingIn = true,
                HighlightedGroupId = highlightedGroupId,
                HighlightedChildId = highlightedChildId
            };
            para.FromShortCut = IsFromShortCut;
            this.NavigatePublic<OnBoardingViewModel, LoginParameter>(para);
        }

        /// <summary>
        /// Without the passcode setting, succeedAction runs at once. With it,
        /// ISecurityUtil.DeviceAuthentication is called, and the lambda passed third shows the
        /// passcode dialog: a non-cancelled result maps to succeedAction and a cancel maps to
        /// cancelAction.
        /// </summary>
        public void RunOfflineAuthentication(Action succeedAction, Action cancelAction = null, Action<Error> errorAction = null)
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(Mvx.IoCProvider.Resolve<IDeviceUtil>().BiometricString("OFFLINE"), succeedAction, () =>
                {
                    DialogViewPresenter.ShowDialog(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), (result) =>
                    {
                        if (!result.IsCanceled)
                        {
                            succeedAction.Invoke();
                        }
                        else
                        {
                            cancelAction?.Invoke();
                        }
                    });
                }, errorAction, cancelAction);
            }
            else
            {
                succeedAction.Invoke();
            }
        }

        /// <summary>
        /// Wraps the callback version in a task: success completes with true and cancel with false;
        /// an error is shown first and then completes with false.
        /// </summary>
        public Task<bool> RunOfflineAuthenticationAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            RunOfflineAuthentication(() =>
            {
                tcs.SetResult(true);
            }, () =>
            {
                tcs.SetResult(false);
            }, (error) =>
            {
                ShowError(error);
                tcs.SetResult(false);
            });
            return tcs.Task;
        }
        /// <summary>
        /// Defaults for subclasses: the base reports no unsaved data, and ConfirmToCloseAsync below
        /// always completes with true.
        /// </summary>
        public virtual bool HasUnSavedData => false;

        public virtual async Task<bool> ConfirmToCloseAsync()
        {
            return await Task.FromResult(true);
        }
    }
}
