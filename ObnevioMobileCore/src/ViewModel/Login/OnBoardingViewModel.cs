/*
 * Drives the sign-in screen. It builds the starting login parameter from the navigation Prepare
 * call or from a parameter left on the context manager, and fills in missing credentials from
 * saved login profiles. It keeps the server address, the saved-server history and the detected
 * server version in step. That version decides whether Windows authentication and double
 * authentication are offered. Messenger subscriptions made in the constructor route
 * device-blocked, login, logout and view messages to handlers, and work requested before the view
 * appears is queued until ViewAppearing runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel, IMvxViewModel<LoginParameter>
    {
        /// <summary>
        /// AutoLoginSetup tries to exchange the stored user key for a session key only when UserKey
        /// is exactly this many characters long; any other length skips the exchange.
        /// </summary>
        private const int USER_KEY_LENGTH = 32;
        private readonly ServerContext _context;
        private readonly ILoginProfileManager _profileManager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
        bool _isPasswordEnteredByUser = true;
        readonly object _offlineLock = new object();
        private readonly IOfflineFileManager _offlineFileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();
        private MvxSubscriptionToken _deviceBlockedMessageToken;
        private MvxSubscriptionToken _logoutMessageToken;
        private MvxSubscriptionToken _loginMessageToken;
        private MvxSubscriptionToken _closeOnBoardingViewToken;
        private MvxSubscriptionToken _progressingViewToken;
        private MvxSubscriptionToken _resetEmbeddedWebViewToken;
        /// <summary>
        /// Copied from the context manager in the constructor, which then clears the shared value
        /// so only this instance uses it. Initialize and OldInit fall back to it when no usable
        /// parameter was passed.
        /// </summary>
        private LoginParameter _pendingLoginParameter;
        /// <summary>
        /// Multicast delegate built by SetPostViewAppearedAction. ViewAppearing invokes it once and
        /// then clears it.
        /// </summary>
        private Action _pendingAppearedAction;
        private Func<Task> _pendingAppearedActionAsync;
        private Action _loadRepositoryListPendingAction;
        /// <summary>
        /// Dispose cancels this request and the next two if they are still running.
        /// </summary>
        private GetRepositoryListWS _inflightGetRepositoryListWS;
        private GetRepoAndFormsListWS _GetRepoAndFormsListWS;
        private GetACSResourceListWS _GetFormsListWS;
        private IWebService _inflightWebService;
        private LogInOperation _logInOperation;
        private string _token;
        private string _username;
        private string _password;
        private string _repousername;
        private string _repopassword;
        private string _formsusername;
        private string _formspassword;
        private bool _useWindowsAuthentication;
        private bool _loginWithBiometrics;
        private bool _isLoggingInWithBiometrics;
        private bool _biometricPromptActive;
        private BiometricsProfile _biometricsprofile;
        private bool _shouldShowBiometricOptIn;
        private bool _offlineFlag;

        /// <summary>
        /// Each request is cancelled and its field set to null, so a later call finds nothing left
        /// to cancel. The base class is disposed last.
        /// </summary>
        public override void Dispose()
        {
            if (_inflightGetRepositoryListWS != null)
            {
                _inflightGetRepositoryListWS.Cancel();
                _inflightGetRepositoryListWS = null;
            }
            if (_GetRepoAndFormsListWS != null)
            {
                _GetRepoAndFormsListWS.Cancel();
                _GetRepoAndFormsListWS = null;
            }
            if (_GetFormsListWS != null)
            {
                _GetFormsListWS.Cancel();
                _GetFormsListWS = null;
            }
            base.Dispose();
        }

        public OnBoardingViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The parameter is read and then cleared on the shared context manager, which makes it
            // a one-time hand-off to this view model.
            _pendingLoginParameter = Mvx.IoCProvider.Resolve<IContextManager>()
                .PendingLoginParameter;
            Mvx.IoCProvider.Resolve<IContextManager>()
                .PendingLoginParameter = null;
            // The MvvmCross messenger holds subscriptions weakly by default, so each token is kept
            // in a field to keep its handler subscribed for the life of the view model.
            _deviceBlockedMessageToken = Messenger.Subscribe<DeviceBlockedMessage>(DeviceBlockedMessageReceived);
            _loginMessageToken = Messenger.Subscribe<LoginMessage>(LoginMessageReceived);
            _closeOnBoardingViewToken = Messenger.Subscribe<CloseOnBoardingViewMessage>(CloseOnBoardingViewMessageReceived);
            _progressingViewToken = Messenger.Subscribe<ProgressingViewMessage>(ProgressingViewMessageReceived);
            _resetEmbeddedWebViewToken = Messenger.Subscribe<ResetEmbeddedWebViewMessage>(ResetEmbeddedWebViewMessageReceived);
            _logoutMessageToken = Messenger.Subscribe<LogoutMessage>(LogoutMessageReceived);
            // The ServerContext instance is captured once; later resets and flag writes all go to
            // this same object.
            _context = Mvx.IoCProvider.Resolve<IContextManager>()
                .ServerContext;
        }

        private LoginParameter _parameter;
        private bool _serverInitialized;

        public bool ServerInitialized 
        {
            get => _serverInitialized;
            // ShouldShowRepository and ShouldShowFormServer are re-raised as well, so their
            // bindings are read again whenever this flag changes.
            set
            {
                _serverInitialized = value;
                RaisePropertyChanged(() => ServerInitialized);
                RaisePropertyChanged(() => ShouldShowRepository);
                RaisePropertyChanged(() => ShouldShowFormServer);
            }
        }

        public bool HideForms;

        private LoginParameter _initParameter;
        private bool _appeared;

        #region Overrides

        /// <summary>
        /// MvvmCross navigation calls this before Initialize, passing the navigation parameter,
        /// which may be null.
        /// </summary>
        public void Prepare(LoginParameter parameter)
        {
            _parameter = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize()
                .ConfigureAwait(false);

            // Precedence: the navigation parameter first, then the pending hand-off. If both are
            // null, OldInit is skipped and _initParameter stays null, but OldStart still runs.
            if (_parameter == null)
            {
                _parameter = _pendingLoginParameter;
            }
            if (_parameter != null)
            {
                OldInit(_parameter);
            }

            await OldStart()
                .ConfigureAwait(false);
        }

        public void OldInit(LoginParameter parameter)
        {
            // HideForms comes from the parameter as passed in, before it may be replaced below.
            HideForms = parameter.HideForms;

            // When the parameter names no server and no repository and is not demo mode, the
            // pending parameter is used if one exists and is consumed here. Otherwise one is built
            // from the last login profile. With neither available, the empty parameter is kept.
            if (string.IsNullOrWhiteSpace(parameter.ServerUrl) && string.IsNullOrWhiteSpace(parameter.Repository)
                && !parameter.DemoMode)
            {
                if (_pendingLoginParameter != null)
                {
                    parameter = _pendingLoginParameter;
                    _pendingLoginParameter = null;
                }
                else
                {
                    var profile = ProfileManager.LastLoginProfile;
                    if (profile != null)
                    {
                        parameter = new LoginParameter(profile);
                    }
                }
            }

            // When a server and repository are known but no username is given, the credentials,
            // biometric settings and login type are taken from the last profile saved for that
            // exact server and repository pair.
            if (string.IsNullOrWhiteSpace(parameter.Username) && !string.IsNullOrWhiteSpace(parameter.ServerUrl) &&
                !string.IsNullOrWhiteSpace(parameter.Repository))
            {
                var profile = ProfileManager.GetLastLoginProfile(parameter.ServerUrl, parameter.Repository);
                if (profile != null)
                {
                    parameter.Username = profile.Username;
                    parameter.Password = profile.PasswordString;
                    parameter.RememberMe = profile.RememberMe;
                    parameter.LoginWithBiometrics = profile.LoginWithBiometrics;
                    parameter.ShouldShowBiometricOptIn = profile.ShouldShowBiometricOptIn;
                    parameter.BiometricsProfile = profile.BiometricsProfile;
                    parameter.LoginType = profile.LoginType;
                }
            }
            _initParameter = parameter;
        }
        #endregion

        /// <summary>
        /// The user-key exchange runs only when a cloud redirect is requested, auto-login is
        /// allowed, the key is 32 characters and the last profile has a GlobalTrusteeId. A failed
        /// exchange turns auto-login off before the redirect. TryAutoLogin runs in every case with
        /// the possibly lowered flag, and that flag is returned. Example: inputs true/true,
        /// exchange fails → the redirect and TryAutoLogin get false, and the method returns false.
        /// </summary>
        private async Task<bool> AutoLoginSetup(bool canAutoLogin, string waProfile, bool shouldRedirectToCloudLogin)
        {
            if (shouldRedirectToCloudLogin)
            {
                if (canAutoLogin)
                {
                    if (UserKey?.Length == USER_KEY_LENGTH)
                    {
                        if (!string.IsNullOrEmpty(ProfileManager?.LastLoginProfile?.GlobalTrusteeId))
                        {
                            if (!await GetSessionKeyFromUserKey(ProfileManager?.LastLoginProfile?.GlobalTrusteeId, UserKey)
                                .ConfigureAwait(false))
                            {
                                canAutoLogin = false;
                            }
                        }
                    }
                }
                await RedirectToCloudLogin(canAutoLogin)
                    .ConfigureAwait(false);
            }
            await TryAutoLogin(canAutoLogin, waProfile, shouldRedirectToCloudLogin)
                .ConfigureAwait(false);

            return canAutoLogin;
        }

        /// <summary>
        /// Succeeds only when the call reports Success and the response is non-empty. The session
        /// key is URL-encoded through IStringUtil before it is stored on the shared ServerContext.
        /// On any other outcome it returns false and leaves the context unchanged.
        /// </summary>
        public static async Task<bool> GetSessionKeyFromUserKey(string trusteeID, string userKey)
        {
            LoginWithUserKeyWS _loginWithUserKeyWS = new LoginWithUserKeyWS(trusteeID, userKey);
            if (await _loginWithUserKeyWS.SendAsync()
                .ConfigureAwait(false) == HttpOperationResult.Success)
            {
                var sessionKey = _loginWithUserKeyWS.ResponseData;
                if (!string.IsNullOrEmpty(sessionKey))
                {
                    Mvx.IoCProvider.Resolve<IContextManager>()
                        .ServerContext.CloudSessionKey = Mvx.IoCProvider.Resolve<IStringUtil>()
                        .UrlEncode(sessionKey);
                    return true;
                }
            }
            return false;
        }

        private void GetUserKeyFromProfile(LoginProfile profile)
        {
            try
            {
                // The stored password is decrypted with the profile's IV, and the plaintext goes
                // to SetPACookiesToContext. An exception from either step turns off remembered
                // login and auto-login.
                SetPACookiesToContext(SecurityUtil.Decrypt(profile.Password, profile.GetIvString()));
            }
            catch (Exception)
            {
                RememberMe = false;
                ShouldAutoLogin = false;
            }
        }

        private void SetPostViewAppearedAction(Action action)
        {
            // Once the view has appeared, the action runs at once on the calling thread. Before
            // that, calls are appended and later run in the order they were queued.
            if (_appeared)
            {
                action();
                return;
            }
            _pendingAppearedAction += () => action();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            RaisePropertyChanged(() => Repository);
            RaisePropertyChanged(() => RepoAndFormsString);

            // The field _serverUrl is read here, not the getter. History is prefilled only when
            // the last profile has no customer id and nothing has been entered. Entry 0 is the
            // configured sample URL whenever one exists, because LoadSavedServersList inserts it
            // first.
            if (string.IsNullOrEmpty(ProfileManager.LastLoginProfile?.CustomerId) && string.IsNullOrEmpty(_serverUrl))
            {
                LoadSavedServersList();
                if (_serverUrlHistory.Count > 0)
                {
                    ServerUrl = _serverUrlHistory[0];
                    RaisePropertyChanged(() => ServerUrl);
                }
            }
            // The flag is set before the queued actions run, so an action that calls
            // SetPostViewAppearedAction executes at once instead of being queued again.
            _appeared = true;
            _pendingAppearedAction?.Invoke();
            _pendingAppearedActionAsync?.Invoke();
            // Both queues are cleared after invoking, so each queued action runs only once.
            _pendingAppearedActionAsync = null;
            _pendingAppearedAction = null;
        }

        public override void ShowFromLogOut()
        {
            var profile = ProfileManager.LastLoginProfile;

            // A session timeout takes precedence; the device-blocked and just-logged-out checks
            // run only when there was no timeout. Each warning flag is reset after its dialog so
            // the dialog shows once. JustLoggedOut is not reset here.
            if (ContextManager.AppSessionTimedOut)
            {
                ShowMessageDialog(Strings.UI_WARNING, Strings.MSG_SESSION_TIMED_OUT,
                    null,
                    false);

                ContextManager.AppSessionTimedOut = false;
                RedirectAfterTimeOutOrLogout(profile);
            }
            else
            {
                if (ContextManager.DeviceBlockedOut)
                {
                    ShowMessageDialog(Strings.UI_WARNING, Strings.MSG_DEVICE_BLOCKED,
                        delegate (MessageDialogResult ignore) { Back(); },
                        false);
                    ContextManager.DeviceBlockedOut = false;
                }

                if (ContextManager.JustLoggedOut)
                {
                    RedirectAfterTimeOutOrLogout(profile);
                }
            }

            base.ShowFromLogOut();
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: Windows platform, then
        /// double-authentication support, then LFDS or SSO, then cloud. Otherwise the profile's
        /// data is filled in with an empty password for a returning user. The profile is read only
        /// from the LFDS check on.
        /// </summary>
        private void RedirectAfterTimeOutOrLogout(LoginProfile p)
        {
            if (BaseApp.Platform == PlatformType.Windows)
            {
                CurrentStage = LoginInterfaceStage.ServerInput;
                return;
            }

            if (SupportsDoubleAuthentication)
            {
                CurrentStage = LoginInterfaceStage.ServerInput;
                return;
            }

            if ((!string.IsNullOrEmpty(_context.LFDSServerLoginLink) && p.LoginType == LoginType.LFDS) || RepoOrFormsUsingSSO) // check if login with LFDS/SSO
            {
                CurrentStage = LoginInterfaceStage.LFDSWebView;
                return;
            }

            if (_context.IsConnectingToCloud && p.LoginType == LoginType.CloudLogin)
            {
                CurrentStage = LoginInterfaceStage.ACSWebView;
                return;
            }
            FillDataExceptServer(p);
            Password = string.Empty;
            CurrentStage = LoginInterfaceStage.CredentialInputReturning;
        }

        private void LogoutMessageReceived(LogoutMessage obj)
        {
            // Only a session-timeout message received while a token is held stops the indicator,
            // resets the shared context and navigates back. Every logout message clears the
            // credential fields.
            if (obj.IsSessionTimeout && _token != null)
            {
                StopLoginIndicating();
                _context.Reset();
                ShowFromLogOut();
                Back();
            }
            FillEmptyDateExceptServer();
        }

        public string SignInForFullFeatureText { get { return Strings.UI_SIG_IN_FOR_FULL_FEATURES; } }

        public bool IsConnectingToCloud
        {
            // Reading this property also writes the result into the shared ServerContext. Raising
            // its change notification (as the ServerUrl setter does) therefore refreshes the
            // context flag that SupportsDoubleAuthentication and LoadServerInfo read directly.
            get
            {
                bool isCloud = (CurrentStage == LoginInterfaceStage.ACSWebView);
                _context.IsConnectingToCloud = isCloud;
                return isCloud;
            }
        }

        #region Server input credential

        public bool ShouldShowServerInput
        {
            get { return CurrentStage == LoginInterfaceStage.ServerInput; }
        }

        bool _isCancelable;

        public bool IsCancelable
        {
            get { return _isCancelable; }
            set
            {
                _isCancelable = value;
                RaisePropertyChanged(() => IsCancelable);
            }
        }

        string _cancelButtonText;

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
            set
            {
                _cancelButtonText = value;
                RaisePropertyChanged(() => CancelButtonText);
            }
        }

        public string ServerUrlHint
        {
            get { return Strings.UI_SERVER_URL; }
        }

        string _serverUrl;

        public string ServerUrl
        {
            // A null backing value is replaced with an empty string, so bindings never receive
            // null.
            get
            {
                if (_serverUrl == null)
                {
                    _serverUrl = "";
                }
                return _serverUrl;
            }
            set
            {
                // Assigning the same value returns early, so the resets below run only on a real
                // change.
                if (_serverUrl == value)
                {
                    return;
                }
                // A new address invalidates everything tied to the old server: the account id, the
                // detected version, Windows authentication, the credential fields and
                // ServerInitialized.
                _serverUrl = value;
                RaisePropertyChanged(() => CanNext);
                _context.AccountId = null;
                RaisePropertyChanged(() => IsConnectingToCloud);
                _serverVersion = null;
                UseWindowsAuthentication = false;
                RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox);
                FillEmptyDateExceptServer();
                ServerInitialized = false;
            }
        }

        List<string> _serverUrlHistory;

        public List<string> ServerUrlHistory
        {
            get { return _serverUrlHistory; }
            private set
            {
                _serverUrlHistory = value;
                RaisePropertyChanged(() => ServerUrlHistory);
            }
        }

        public ICommand ShowServerUrlHistoryDialogCommand
        {
            // Each read creates a new MvxCommand instance.
            get { return new MvxCommand(ShowServerUrlHistoryDialog); }
        }

        public ICommand ShowDomainTipsCommand
        {
            get { return new MvxCommand(ShowDomainTipsDialog); }
        }

        private void ShowDomainTipsDialog()
        {
            var dialogViewModel = new MessageDialogViewModel
            {
                Title = Strings.UI_INFORMATION,
                Message = Strings.MSG_TIP_FOR_SIGN_IN,
                ShowCancel = false
            };
            DialogViewPresenter.ShowDialog(dialogViewModel, delegate (MessageDialogResult result) { });
        }

        private void ShowServerUrlHistoryDialog()
        {
            // The list is reloaded on every open, so the sample URL and saved servers are current.
            LoadSavedServersList();
            if (ServerUrlHistory != null && ServerUrlHistory.Count > 0)
            {
                // The copy keeps the same order as ServerUrlHistory.
                List<string> reverseHistoryList = new List<string>();
                reverseHistoryList.AddRange(ServerUrlHistory);
                DialogViewPresenter.ShowDialog(
                    new TextListPickerDialogViewModel
                    {
                        Title = Strings.UI_CHOOSE_A_SERVER,
                        Items = reverseHistoryList.Select(url => new ListPickerDialogItem { ItemText = url }).ToList()
                    },
                    delegate (ListPickerDialogResult<ListPickerDialogItem> result)
                    {
                        if (!result.IsCanceled)
                        {
                            // The choice goes through UpdateServerUrl, so it is validated and
                            // triggers the ServerUrl setter's resets.
                            UpdateServerUrl(result.SelectedItem.ItemText);
                            RaisePropertyChanged(() => CanNext);
                        }
                    }
                );
            }
        }

        private void LoadSavedServersList()
        {
            // Missing saved servers yield an empty list, never null.
            ServerUrlHistory = Mvx.IoCProvider.Resolve<ILoginProfileManager>().SavedServers ?? new List<string>();
            // prepend example url to the front if exists
            string sampleUrl = Mvx.IoCProvider.Resolve<IAppConfigUtil>().MobileServerUrl;
            if (!string.IsNullOrEmpty(sampleUrl))
            {
                var sampleUri = new Uri(sampleUrl);
                // Starts at Count, meaning no match. Only the first entry sharing the sample's
                // scheme and host is recorded.
                int existingOccurrenceIndex = ServerUrlHistory.Count;

                for (int i = 0; i < ServerUrlHistory.Count; i++)
                {
                    // Account-id entries are skipped. Every other entry must parse as an absolute
                    // URI, otherwise new Uri throws UriFormatException.
                    if (!ServerUrlHistory[i].IsValidAccountId())
                    {
                        var serverUrlUri = new Uri(ServerUrlHistory[i]);
                        if (serverUrlUri.Scheme.Equals(sampleUri.Scheme) &&
                            serverUrlUri.Host.Equals(sampleUri.Host))
                        {
                            existingOccurrenceIndex = i;
                            break;
                        }
                    }
                }

                // Example: saved [A, id, B] where B has the sample S's scheme and host gives [S,
                // A, id]. The sample always ends up first and replaces at most one matching entry.
                if (existingOccurrenceIndex < ServerUrlHistory.Count)
                {
                    ServerUrlHistory.RemoveAt(existingOccurrenceIndex);
                }
                ServerUrlHistory.Insert(0, sampleUrl);
            }
        }

        private void UpdateServerUrl(string url)
        {
            if (Uri.IsWellFormedUriString(url, UriKind.Absolute) || Schemes.Contains(url))
            {
                // UpdateServerUrl goes through the ServerUrl setter, so picking a different
                // history entry resets the version and other fields. A value that
                // is neither an absolute URI nor one of Schemes clears the address.
                ServerUrl = url;
                RaisePropertyChanged(() => ServerUrl);
            }
            else
            {
                ServerUrl = "";
                RaisePropertyChanged(() => ServerUrl);
            }
        }

        Version _serverVersion;

        private void StandardizeServerUrl()
        {
            // Cloud addresses are left exactly as entered.
            if (IsConnectingToCloud)
            {
                return;
            }
            _serverUrl = _serverUrl.Trim('/') + "/";
            if (!_serverUrl.ToLower()
                .StartsWith("http"))
            {
                _serverUrl = "http://" + _serverUrl.TrimStart('/');
            }
            if (!_serverUrl.ToLower()
                .EndsWith("mobile/"))
            {
                _serverUrl += "mobile";
            }

            RaisePropertyChanged(() => ServerUrl);
        }

        private bool _isServerVersion103AndUp
        {
            // A null version compares as false here. Version("10.3") has an undefined build and
            // counts as lower than 10.3.0.
            get { return _serverVersion >= new Version("10.3.0"); }
        }

        public bool ServerSupportWindowsAuthentication
        {
            // An unknown version (null) is treated as supporting Windows authentication.
            get { return _serverVersion == null || _serverVersion >= new Version("10.0.1"); }
        }

        public bool IsUsingDoubleAuthentication
        {
            get
            {
                return _serverVersion > new Version("10.4.2") &&
                       (IsUsingFormsSSO &&
                        HasSelectedRepo &&
                        !IsUsingRepoSSO ||
                        HasSelectedForms &&
                        !IsUsingFormsSSO &&
                        IsUsingRepoSSO ||
                        HasSelectedForms &&
                        HasSelectedRepo &&
                        !IsUsingRepoSSO &&
                        !IsUsingFormsSSO) &&
                       !IsConnectingToCloud;
            }
        }
        public bool SupportsDoubleAuthentication
        {
            get
            {
                // Unlike IsUsingDoubleAuthentication, this reads the stored context flag directly
                // instead of recomputing it from the current stage.
                return _serverVersion > new Version("10.4.2") &&
                       !_context.IsConnectingToCloud;
            }
        }

        public async Task LoadServerInfo()
        {
            if (!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                // The request runs without an indicator or alert, so a failure stays silent.
                var _GetServerInfoWS = new GetServerInfoWS
                {
                    ShouldShowIndicator = false,
                    ShouldShowAlert = false
                };
                HttpOperationResult wsResult = await _GetServerInfoWS.SendAsync()
                    .ConfigureAwait(false);

                // On success the version is also persisted to the user settings. On failure the
                // version becomes null, leaving Windows authentication allowed and double
                // authentication off, and the previously persisted value is left unchanged.
                if (wsResult == HttpOperationResult.Success)
                {
                    _serverVersion = new Version(_GetServerInfoWS.ResponseData.WSVersion);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>()
                        .WSVersion = _serverVersion.ToString();
                }
                else
                {
                    _serverVersion = null;
                }
            }
            else
            {
                _serverVersion = new Version("11.0.0.0");
                Mvx.IoCProvider.Resolve<IUserSettingsManager>()
                    .WSVersion = _serverVersion.ToString();
            }
        }
        #endregion

        public Action PostLoginAction;

        private bool isSameIdP;

        public Action<string> EvaluateJavascriptAction;
        public Action<string> LoadUrl;
    }
}
