/*
 * Holds the onboarding screen's credential state and starts the login call. Setters copy the
 * generic Username and Password into the repository or forms fields, depending on CurrentStage,
 * and re-raise CanLogin and CanNext so bound controls re-check. FillData, FillDataExceptServer and
 * FillCredentials fill this state from a LoginParameter, or from a LoginProfile wrapped in one.
 * Each level resets its own part on null input and then calls the next level; FillCredentials may
 * end by starting DoLogin. DoLogin sets the web service base URI, picks the credentials for the
 * login type, may decrypt a stored profile password, then builds and runs the login operation.
 */
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using static Obnevio.Mobile.Core.Operation.LogInOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel, IMvxViewModel<LoginParameter>
    {
        /// <summary>
        /// Reading this raises change notifications for the three stage-specific flags, so any read
        /// also refreshes their bindings. It is true whenever the current stage is one of the four
        /// credential input stages.
        /// </summary>
        public bool ShouldShowCredentials
        {
            get
            {
                RaisePropertyChanged(() => ShouldShowCredentialsForms);
                RaisePropertyChanged(() => ShouldShowCredentialsRepo);
                RaisePropertyChanged(() => ShouldShowCredentialsDefault);
                return ShouldShowCredentialsForms || ShouldShowCredentialsRepo || ShouldShowCredentialsDefault;
            }
        }
        /// <summary>
        /// The plain and returning-user input stages are the only ones where Username and Password
        /// are not copied into the repository or forms fields.
        /// </summary>
        public bool ShouldShowCredentialsDefault { get => CurrentStage==LoginInterfaceStage.CredentialInput||CurrentStage==LoginInterfaceStage.CredentialInputReturning; }
        public bool ShouldShowCredentialsForms { get => CurrentStage==LoginInterfaceStage.CredentialInputForms; }
        public bool ShouldShowCredentialsRepo { get => CurrentStage==LoginInterfaceStage.CredentialInputRepo; }
        /// <summary>
        /// True for the three LFDS web view stages and the four credential input stages.
        /// </summary>
        public bool ShouldShowRepoAndFormStringInLFDSRepo { get => CurrentStage==LoginInterfaceStage.LFDSWebViewRepo|| CurrentStage==LoginInterfaceStage.LFDSWebViewForms|| CurrentStage==LoginInterfaceStage.LFDSWebView|| CurrentStage==LoginInterfaceStage.CredentialInput|| CurrentStage==LoginInterfaceStage.CredentialInputForms|| CurrentStage==LoginInterfaceStage.CredentialInputRepo || CurrentStage==LoginInterfaceStage.CredentialInputReturning; }
        /// <summary>
        /// Example: Windows authentication off, one repository and no forms server selected in
        /// _context gives true; turning Windows authentication on gives false whatever is selected.
        /// </summary>
        public bool ShouldAllowCredentialInput { get=> !UseWindowsAuthentication && (_context.SelectedFormServers.Count>0 ||  _context.SelectedRepositories.Count > 0); }
        /// <summary>
        /// A new repository username clears RepoPassword, so no password carries over to another
        /// account. That assignment goes through the RepoPassword setter, which also marks the
        /// password as entered by the user.
        /// </summary>
        public string RepoUsername
        {
            get => _repousername;
            set
            {
                _repousername = value;
                RepoPassword = string.Empty;
                RaisePropertyChanged(() => RepoPassword);
                RaisePropertyChanged(() => ShowDomainTip);
                RaisePropertyChanged(() => RepoUsername);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
            }
        }
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                // In the repository and forms stages the generic fields copy the specific ones, so
                // a new username first empties every password field. The RepoUsername or
                // FormsUsername setter below then clears its own password again.
                if (CurrentStage == LoginInterfaceStage.CredentialInputRepo || CurrentStage == LoginInterfaceStage.CredentialInputForms)
                {
                    RepoPassword = string.Empty;
                    FormsPassword = string.Empty;
                    Password = string.Empty;
                    RaisePropertyChanged(() => Password);
                }
                // Only these two stages copy the name; in the other stages the repository and
                // forms usernames keep their values.
                if (CurrentStage == LoginInterfaceStage.CredentialInputRepo)
                    RepoUsername = value;
                else if(CurrentStage == LoginInterfaceStage.CredentialInputForms)
                    FormsUsername = value;
                RaisePropertyChanged(() => ShowDomainTip);
                RaisePropertyChanged(() => Username);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
            }
        }
        
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                // Like Username, the value is copied into the specific field only in the
                // repository or forms stage.
                if (CurrentStage == LoginInterfaceStage.CredentialInputRepo)
                    RepoPassword = value;
                else if(CurrentStage == LoginInterfaceStage.CredentialInputForms)
                    FormsPassword = value;
                RaisePropertyChanged(() => Password);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
                // Every assignment, including FillCredentials filling from a profile, sets this
                // flag. FillCredentials overwrites it afterwards. DoLogin reuses a stored profile
                // password only while the flag is false.
                _isPasswordEnteredByUser = true;
            }
        }
        
        /// <summary>
        /// Also marks the password as user entered. Username and RepoUsername reach this setter
        /// when they clear it.
        /// </summary>
        public override string RepoPassword
        {
            get => _repopassword;
            set
            {
                _repopassword = value;
                RaisePropertyChanged(() => RepoPassword);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
                _isPasswordEnteredByUser = true;
            }
        }

        /// <summary>
        /// Works like RepoUsername for the forms server: a new name clears FormsPassword through
        /// its setter.
        /// </summary>
        public string FormsUsername
        {
            get => _formsusername;
            set
            {
                _formsusername = value;
                FormsPassword = string.Empty;
                RaisePropertyChanged(() => FormsPassword);
                RaisePropertyChanged(() => ShowDomainTip);
                RaisePropertyChanged(() => FormsUsername);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
            }
        }
        
        /// <summary>
        /// Works like RepoPassword, including setting _isPasswordEnteredByUser.
        /// </summary>
        public string FormsPassword
        {
            get => _formspassword;
            set
            {
                _formspassword = value;
                RaisePropertyChanged(() => FormsPassword);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
                _isPasswordEnteredByUser = true;
            }
        }

        /// <summary>
        /// In cloud mode CanLogin depends only on this value. DoLogin also sends it as the password
        /// when _isServerVersion103AndUp is set and cloud mode is on.
        /// </summary>
        public string UserKey { get; set; }
        
        public bool ShouldAutoLogin { get; set; }
        public bool IsRememberMeVisible => false;
        public string UseWindowsAuthenticationString => Obnevio.Mobile.Core.Resources.Strings.UI_USE_WINDOWS_AUTHENTICATION;

        /// <summary>
        /// Re-raises ShouldAllowCredentialInput because that property reads this flag.
        /// </summary>
        public bool UseWindowsAuthentication
        {
            get => _useWindowsAuthentication; set
            {
                _useWindowsAuthentication = value;
                RaisePropertyChanged(() => UseWindowsAuthentication);
                RaisePropertyChanged(() => ShouldAllowCredentialInput);
                RaisePropertyChanged(() => CanLogin);
                RaisePropertyChanged(() => CanNext);
            }
        }

        /// <summary>
        /// The getter reads UseBiometrics from the resolved IUserSettingsManager's LocalRepo on
        /// each access. DoLogin reads it to set _isLoggingInWithBiometrics.
        /// </summary>
        public bool LoginWithBiometrics
        {
            get => Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics;
            set
            {
                _loginWithBiometrics = value;

            }
        }
        public bool ShouldShowBiometricOptIn
        {
            get => _shouldShowBiometricOptIn;
            set => _shouldShowBiometricOptIn = value;
        }
        public BiometricsProfile BiometricsProfile
        {
            get => _biometricsprofile;
            set
            {
                _biometricsprofile = value;
            }
        }

        /// <summary>
        /// Both setters ignore the assigned value and only raise a change notification, so
        /// assigning anything makes bindings re-read the device flag.
        /// </summary>
        public bool HasFaceID { get => Mvx.IoCProvider.Resolve<IDeviceUtil>().HasFaceID; set => RaisePropertyChanged(() => HasFaceID); }
        public bool HasTouchID { get => Mvx.IoCProvider.Resolve<IDeviceUtil>().HasTouchID; set => RaisePropertyChanged(()=> HasTouchID); }
        public bool ShowBiometricIcon => HasTouchID || HasFaceID;
        public string GetBiometricString(string input) => Mvx.IoCProvider.Resolve<IDeviceUtil>().BiometricString(input);
        /// <summary>
        /// True only on a Windows pad, outside cloud mode, when the server supports Windows
        /// authentication, and in the repository or forms credential stage.
        /// </summary>
        public bool ShouldShowWindowsAuthenticationCheckbox => BaseApp.Platform == PlatformType.Windows &&
            BaseApp.Device == DeviceType.Pad && !IsConnectingToCloud && ServerSupportWindowsAuthentication &&
            (CurrentStage == LoginInterfaceStage.CredentialInputForms || CurrentStage == LoginInterfaceStage.CredentialInputRepo);

        /// <summary>
        /// Within each group of stages, any one of these counts as complete: a non-blank username,
        /// Windows authentication, a non-blank password, or a non-blank UserKey. For example, the
        /// repository stage with RepoPassword "x" and an empty RepoUsername counts as complete. A
        /// stage not listed, such as server input, leaves it false.
        /// </summary>
        public override bool CanLogin
        {
            get
            {
                bool credentialEntryComplete = false;
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.CredentialInputRepo:
                    case LoginInterfaceStage.LFDSWebViewRepo:
                        credentialEntryComplete = !string.IsNullOrWhiteSpace(RepoUsername) ||
                        UseWindowsAuthentication ||
                        !string.IsNullOrWhiteSpace(RepoPassword) ||
                        !string.IsNullOrWhiteSpace(UserKey);
                        break;
                    case LoginInterfaceStage.CredentialInputForms:
                    case LoginInterfaceStage.LFDSWebViewForms:
                        credentialEntryComplete = !string.IsNullOrWhiteSpace(FormsUsername) ||
                        UseWindowsAuthentication ||
                        !string.IsNullOrWhiteSpace(FormsPassword) ||
                        !string.IsNullOrWhiteSpace(UserKey);
                        break;
                    case LoginInterfaceStage.CredentialInput:
                    case LoginInterfaceStage.LFDSWebView:
                    case LoginInterfaceStage.CredentialInputReturning:
                        credentialEntryComplete = !string.IsNullOrWhiteSpace(Username) ||
                        UseWindowsAuthentication ||
                        !string.IsNullOrWhiteSpace(Password) ||
                        !string.IsNullOrWhiteSpace(UserKey);
                        break;
                }

                // A repository counts as selected when RepoString is non-blank and differs from
                // the string the profile manager builds from two null arguments.
                bool isARepoSelected = !(string.IsNullOrWhiteSpace(_context.RepoString) || _context.RepoString == _profileManager.GetRepoStringFrom(null,null));

                // Cloud mode returns before the flags above are used; only UserKey decides the
                // result.
                if (IsConnectingToCloud)
                {
                    return !string.IsNullOrWhiteSpace(UserKey);
                }

                return !string.IsNullOrEmpty(ServerUrl) && isARepoSelected && credentialEntryComplete;
            }
        }

        /// <summary>
        /// Clears the server URL, then everything else through the next level.
        /// </summary>
        private void FillEmptyData()
        {
            ServerUrl = string.Empty;
            FillEmptyDateExceptServer();
        }

        /// <summary>
        /// Clears the repository and forms server selections in the shared _context before
        /// resetting credentials.
        /// </summary>
        private void FillEmptyDateExceptServer()
        {
            _context.SelectedFormServers.Clear();
            _context.SelectedRepositories.Clear();
            FillEmptyCredentials();
        }

        /// <summary>
        /// Resets the repository credential pair and the remember, auto-login and biometric
        /// options. The biometric opt-in goes back to being shown.
        /// </summary>
        private void FillEmptyCredentials()
        {
            
            RepoUsername = string.Empty;
            RepoPassword = string.Empty;
            RememberMe = false;
            ShouldAutoLogin = false;
            LoginWithBiometrics = false;
            ShouldShowBiometricOptIn = true;
            BiometricsProfile = null;

            RaisePropertyChanged(() => IsRememberMeVisible);
            // Windows authentication is kept only while its checkbox can still be shown.
            if (!ShouldShowWindowsAuthenticationCheckbox)
                UseWindowsAuthentication = false;
            // Marking the password as user entered means a later DoLogin will not try to decrypt a
            // saved profile password.
            _isPasswordEnteredByUser = true;
            RaisePropertyChanged(()=> CanNext);
        }


        /// <summary>
        /// Null input resets all data, including the server URL.
        /// </summary>
        private void FillData(LoginParameter parameter, bool tryAutoLogin = false)
        {
            if (parameter == null)
            {
                FillEmptyData();
                return;
            }
            // Cloud sessions leave ServerUrl alone; in cloud mode DoLogin takes its base URI from
            // CloudServerBaseUrl instead.
            if ((LoginProfileManager.LoginType)parameter.LoginType is not LoginProfileManager.LoginType.CloudSession)
                UpdateServerUrl(parameter.ServerUrl);
            FillDataExceptServer(parameter, tryAutoLogin);
        }

        /// <summary>
        /// Parses parameter.Repository into repository and forms server entries. Only the first
        /// entry of each list is selected, and both selections are cleared first, so an empty list
        /// leaves nothing selected.
        /// </summary>
        private void FillDataExceptServer(LoginParameter parameter, bool tryAutoLogin = false)
        {
            if (parameter == null)
            {
                FillEmptyDateExceptServer();
                return;
            }
            var stringContract = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetEntriesFromRepoString(parameter.Repository);
            _context.SelectedRepositories.Clear();
            if (stringContract.Repositories != null && stringContract.Repositories.Count > 0)
            {

                _context.SelectedRepositories.Add(stringContract.Repositories[0]);
                RaisePropertyChanged(() => Repository);
            }

            _context.SelectedFormServers.Clear();
            // Forms servers are skipped when HideForms is set. A known URL selects the full entry
            // from AllFormServers. An unknown URL selects a new FormServer carrying only that Url,
            // and no FormServer notification is raised for it.
            if (!HideForms && stringContract.FormServers != null && stringContract.FormServers.Count > 0)
            {
                var url = stringContract.FormServers[0];
                if (_context.AllFormServers.ContainsKey(url))
                {
                    _context.SelectedFormServers.Add(_context.AllFormServers[url]);
                    RaisePropertyChanged(() => FormServer);
                }
                else
                {
                    _context.SelectedFormServers.Add(new FormServer { Url = url });
                }
            }
            RaisePropertyChanged(() => RepoAndFormsString);
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
            FillCredentials(parameter, tryAutoLogin);
        }

        private void FillCredentials(LoginParameter parameter, bool tryAutoLogin = false)
        {
            if (parameter == null)
            {
                FillEmptyCredentials();
                return;
            }
            // Windows authentication is inferred only for a saved profile of Default login type
            // whose username is blank; every other case turns it off.
            if (parameter.FromProfile && string.IsNullOrWhiteSpace(parameter.Username) && parameter.LoginType == (int)LoginProfileManager.LoginType.Default)
            {
                UseWindowsAuthentication = true;
            }
            else
            {
                UseWindowsAuthentication = false;
            }
            // Order matters. UseWindowsAuthentication must be set first because the password lines
            // read it. Each username is assigned before its password because username setters
            // clear passwords.
            Username = parameter.Username ?? string.Empty;
            // Worked cases: Windows authentication gives an empty password; RememberMe gives
            // PASSWORD_PLACEHOLDER; otherwise the parameter's password, with null becoming empty.
            // The same rule is applied to the repository and forms passwords.
            Password = UseWindowsAuthentication ? string.Empty : (parameter.RememberMe ? PASSWORD_PLACEHOLDER : parameter.Password ?? string.Empty);
            RepoUsername = parameter.RepoUsername ?? string.Empty;
            RepoPassword = UseWindowsAuthentication ? string.Empty : (parameter.RememberMe ? PASSWORD_PLACEHOLDER : parameter.RepoPassword ?? string.Empty);
            FormsUsername = parameter.FormsUsername ?? string.Empty;
            FormsPassword = UseWindowsAuthentication ? string.Empty : (parameter.RememberMe ? PASSWORD_PLACEHOLDER : parameter.FormsPassword ?? string.Empty);
            RememberMe = parameter.RememberMe;
            LoginWithBiometrics = parameter.LoginWithBiometrics;
            BiometricsProfile = parameter.BiometricsProfile;
            ShouldShowBiometricOptIn = parameter.ShouldShowBiometricOptIn;
            RaisePropertyChanged(() => IsRememberMeVisible);
            // This overrides the flag the setters above just set, so a remembered password (shown
            // as the placeholder) or a parameter without one counts as saved credentials.
            _isPasswordEnteredByUser = parameter.Password != null && !parameter.RememberMe;
            // A web access profile takes precedence for auto-login; otherwise auto-login needs
            // CanLogin. The context manager's ShouldCancelAutoLogIn blocks both. DoLogin is async
            // void, so CanNext is raised without waiting for the login to finish.
            if (tryAutoLogin && !string.IsNullOrWhiteSpace(parameter.WebAccessProfile) && !Mvx.IoCProvider.Resolve<IContextManager>().ShouldCancelAutoLogIn)
            {
                DoLogin(parameter.WebAccessProfile);
            }
            else if (tryAutoLogin && CanLogin && !Mvx.IoCProvider.Resolve<IContextManager>().ShouldCancelAutoLogIn)
            {
                DoLogin();
            }
            RaisePropertyChanged(() => CanNext);
        }

        /// <summary>
        /// These LoginProfile overloads reset on null input like the parameter versions. Otherwise
        /// they wrap the profile in a LoginParameter and delegate.
        /// </summary>
        private void FillData(Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.LoginProfile profile, bool tryAutoLogin = false)
        {
            if (profile == null)
            {
                FillEmptyData();
                return;
            }
            FillData(new LoginParameter(profile), tryAutoLogin);
        }

        private void FillDataExceptServer(Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.LoginProfile profile, bool tryAutoLogin = false)
        {
            if (profile == null)
            {
                FillEmptyDateExceptServer();
                return;
            }
            FillDataExceptServer(new LoginParameter(profile), tryAutoLogin);
        }

        private void FillCredentials(Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.LoginProfile profile, bool tryAutoLogin = false)
        {
            if (profile == null)
            {
                FillEmptyCredentials();
                return;
            }
            FillCredentials(new LoginParameter(profile), tryAutoLogin);
        }

        /// <summary>
        /// A pending parameter is saved as a profile stamped with the current time in ticks, then
        /// used to run OldInit and OldStart again. The pending value is cleared either way, so each
        /// one is handled once.
        /// </summary>
        public void LoginMessageReceived(LoginMessage message)
        {
            if (Mvx.IoCProvider.Resolve<IContextManager>().PendingLoginParameter != null)
            {
                var pendingLoginParameter = Mvx.IoCProvider.Resolve<IContextManager>().PendingLoginParameter;
                ProfileManager.SaveLoginProfile(new Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.LoginProfile(pendingLoginParameter)
                {
                    LoginTime = DateTime.Now.Ticks
                });
                OldInit(pendingLoginParameter);
                OldStart();
            }
            Mvx.IoCProvider.Resolve<IContextManager>().PendingLoginParameter = null;
        }

        /// <summary>
        /// Both shortcuts pass an empty web access profile and choose which server gets the login.
        /// </summary>
        public void DoLoginForms(bool showHomeView)
            => DoLogin("",showHomeView,DoLoginType.Forms);

        public void DoLoginRepo(bool showHomeView)
            => DoLogin("",showHomeView,DoLoginType.Repo);

        /// <summary>
        /// The early return needs both parts: either the server URL is blank or CanLogin is false,
        /// and, outside cloud mode, some SSO flag is set with no CloudSessionKey. So a blank URL
        /// without SSO still continues and fails the URL check below.
        /// </summary>
        protected async void DoLogin(string waProfile = "", bool showHomeView = true, DoLoginType loginType = DoLoginType.Default)
        {
            if ((string.IsNullOrWhiteSpace(ServerUrl) || !CanLogin) && (
                !IsConnectingToCloud && (RepoOrFormsUsingSSO || IsUsingFormsSSO || IsUsingRepoSSO) 
                && string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey)))
                return;

            //如果是使用 PA 登入 必須先將 base url 進行修改
            if (IsConnectingToCloud)
            {
                await RaisePropertyChanged(() => IsConnectingToCloud).ConfigureAwait(false);
                // In cloud mode Windows authentication is switched off before the base URI is set
                // from the server context.
                UseWindowsAuthentication = false;
                await RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox).ConfigureAwait(false);
                BaseWebService.ServerUri = new Uri(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudServerBaseUrl);
            }
            else
            {
                // The URL is standardized before validation. An invalid URL shows an error, turns
                // Windows authentication off and returns the user to the server input stage.
                StandardizeServerUrl();
                if (!Uri.IsWellFormedUriString(ServerUrl, UriKind.Absolute)) //url is not correct
                {
                    HandleErrorForInvalidServerUrl();
                    UseWindowsAuthentication = false;
                    await RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox).ConfigureAwait(false);
                    CurrentStage= LoginInterfaceStage.ServerInput;
                    return;
                }
                else
                {
                    BaseWebService.ServerUri = new Uri(ServerUrl);
                }

            }

            // No post-login action means the home view is shown. The extension case is checked
            // before the offline case, and either replaces PostLoginAction.
            Action action = null;
            if (!showHomeView) {
                action = PostLoginAction;
            }

            if (BaseApp.IsExtension && Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel != null)
            {
                action = () =>
                {
                    Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel.UpdateLoginInformation();
                    Back();
                };
            }
            else if (_initParameter?.IsOfflineLoggingIn ?? false)
            {
                action = () =>
                {
                    CloseCommand.Execute(null);
                    Mvx.IoCProvider.Resolve<ILoginProfileManager>().OfflineLoggedInAction?.Invoke();
                };
            }

            // The stored profile for this server and repository provides the encrypted passwords
            // used on the relogin path.
            var profile = GetProfileForServerRepo();
            string realPassword = "";
            string username = "";
            bool tryRelogin = false;
            // This only sets the flag; it is reset further down only on the relogin path.
            if (LoginWithBiometrics)
            {
                _isLoggingInWithBiometrics = true;
            }

            // tryRelogin is true only when the password was not typed by the user, and the case is
            // neither Windows authentication without a stored password nor a blank password with
            // no biometrics and no SSO. Example: a remembered profile fills the placeholder and
            // the flag is false, Windows authentication is off and the password is non-blank, so
            // tryRelogin becomes true.
            switch (loginType)
            {
                case DoLoginType.Forms:
                    realPassword = IsUsingFormsSSO ? "": FormsPassword;
                    username = IsUsingFormsSSO ? "": FormsUsername;
                    tryRelogin = !_isPasswordEnteredByUser &&
                    !((UseWindowsAuthentication && (profile?.FormsPassword == null || profile.FormsPassword.Length == 0)) ||
                    (string.IsNullOrWhiteSpace(FormsPassword) && !_isLoggingInWithBiometrics && !IsUsingFormsSSO));
                    break;

                case DoLoginType.Repo:
                    realPassword = IsUsingRepoSSO ? "" : RepoPassword;
                    username = IsUsingRepoSSO ? "": RepoUsername;
                    tryRelogin = !_isPasswordEnteredByUser &&
                    !((UseWindowsAuthentication && (profile?.RepoPassword == null || profile.RepoPassword.Length == 0)) ||
                    (string.IsNullOrWhiteSpace(RepoPassword) && !_isLoggingInWithBiometrics && !IsUsingRepoSSO));
                    break;

                case DoLoginType.Default:
                    realPassword = RepoOrFormsUsingSSO ? "" : Password;
                    username = RepoOrFormsUsingSSO ? "": Username;
                    tryRelogin = !_isPasswordEnteredByUser &&
                    !((UseWindowsAuthentication && (profile?.Password == null || profile.Password.Length == 0)) ||
                    (string.IsNullOrWhiteSpace(Password) && !_isLoggingInWithBiometrics && !RepoOrFormsUsingSSO));
                    break;
            }

            if (UseWindowsAuthentication) // 在上行判斷之後 所以不影響判斷
            {
                realPassword = "";
                username = "";
            }


            // On relogin, Windows authentication and the biometric flag are switched off. The
            // stored password is decrypted with the profile's IV only when the stored username
            // matches the one chosen above; otherwise the method returns without logging in.
            if (tryRelogin)
            {
                UseWindowsAuthentication = false;
                _isLoggingInWithBiometrics = false;
                if (profile != null)
                {
                    try
                    {
                        switch (loginType)
                        {
                            case DoLoginType.Forms:
                                if (profile.FormsUsername == username)
                                    realPassword = SecurityUtil.Decrypt(profile.FormsPassword, profile.GetIvString());
                                else return;
                                break;

                            case DoLoginType.Repo:
                                if (profile.RepoUsername == username)
                                    realPassword = SecurityUtil.Decrypt(profile.RepoPassword, profile.GetIvString());
                                else if (!IsUsingFormsSSO || !IsUsingRepoSSO)
                                    return;
                                break;

                            case DoLoginType.Default:
                                // In cloud mode the stored password is decrypted whatever the
                                // username.
                                if (profile.Username == username || IsConnectingToCloud)
                                    realPassword = SecurityUtil.Decrypt(profile.Password, profile.GetIvString());
                                else
                                    return;
                                break;
                        }

                        //取得 CloudSessionKey / REST cookies[STSAuth,WFED,WFED~...] / RestSessionKey
                        SetCookiesToContext(realPassword);

                        // Cloud mode needs a session key. It is fetched from UserKey when the
                        // profile has a GlobalTrusteeId, none is cached yet, and the decrypted
                        // password has USER_KEY_LENGTH characters. A failed fetch shows an error
                        // and stops.
                        if (IsConnectingToCloud
                            && !string.IsNullOrEmpty(profile.GlobalTrusteeId)
                            && string.IsNullOrEmpty(_context.CloudSessionKey)
                            && realPassword.Length == USER_KEY_LENGTH)
                        {
                            if (!await GetSessionKeyFromUserKey(profile.GlobalTrusteeId, UserKey).ConfigureAwait(false)) // failed to get session key. 
                            {
                                ShowError(GetBiometricString("CLOUD_SESSIONKEY_ERROR"));
                                return;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from decrypting, setting cookies or fetching the key
                        // clears RememberMe and ShouldAutoLogin and abandons the login.
                        RememberMe = false;
                        ShouldAutoLogin = false;
                        return;
                    }
                }
            }

            // The biometric opt-in is hidden when the selected known repository or forms server
            // has DisableRememberMe set.
            bool showBiometricOptIn = true;
            bool allowedRemember = _context.SelectedRepositories.Count > 0 && _context.AllRepositories.ContainsKey(_context.SelectedRepositories[0]);
            // Forms servers are never considered when the user settings report IsPA.
            bool useForms = !Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && _context.SelectedFormServers.Count > 0 && _context.AllFormServers.ContainsKey(_context.SelectedFormServers[0].Url);
            if (allowedRemember)
            {
                var repository = _context.AllRepositories[_context.SelectedRepositories.First()];
                if (repository.DisableRememberMe)
                {
                    showBiometricOptIn = false;
                }
            }

            if (useForms)
            {
                var formServer = _context.AllFormServers[_context.SelectedFormServers.First().Url];
                if (formServer.DisableRememberMe)
                {
                    showBiometricOptIn = false;
                }
            }


            // With _isServerVersion103AndUp set in cloud mode, UserKey replaces the password and
            // the username is sent empty.
            if (_isServerVersion103AndUp && !string.IsNullOrEmpty(UserKey) && IsConnectingToCloud)
            {
                username = "";
                realPassword = UserKey;
            }

            // Set before the operation is built, from the same SSO flags used in the checks above.
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication =
                       RepoOrFormsUsingSSO || IsUsingFormsSSO || IsUsingRepoSSO;

            // Default logs in to both the repository and the forms server. Repo returns silently
            // under repository SSO without an STSAuth cookie. Forms returns silently under forms
            // SSO until all LFDS cookies are found.
            var builder = StartLoginOperationBuilder(showHomeView, action, realPassword, username, showBiometricOptIn);
            switch (loginType)
            {
                case DoLoginType.Default:
                    builder.SetRepository().SetFormsServer().Build().LogIn();
                    break;
                case DoLoginType.Repo:
                    if (IsUsingRepoSSO && _context.LFDSCookies.STSAuth == null)
                        return;
                    builder.SetRepository().Build().LogIn();
                    break;
                case DoLoginType.Forms:
                    if (IsUsingFormsSSO && !_context.LFDSCookies.FoundAllCookies)
                        return;
                    builder.SetFormsServer().Build().LogIn();
                    break;
            }
        }

        /// <summary>
        /// Chooses the PA cookie setter in cloud mode and the LFDS one otherwise, passing the
        /// resolved password.
        /// </summary>
        private void SetCookiesToContext(string realPassword)
        {
            if (IsConnectingToCloud) SetPACookiesToContext(realPassword);
            else SetLFDSCookiesToContext(realPassword);
        }
    }
}
