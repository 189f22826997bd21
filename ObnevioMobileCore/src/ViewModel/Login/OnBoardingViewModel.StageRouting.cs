/*
 * Runs the staged onboarding login flow. Next reads CurrentStage, validates the server URL or
 * credentials, loads the repository list, and moves CurrentStage among server input,
 * repository/forms selection, credential entry, embedded web-view and ACS stages. Every assignment
 * to CurrentStage raises change notifications for the stage-dependent properties so bound views
 * refresh. When both a forms and a repository login are needed, the forms login runs first and
 * PostLoginAction chains the repository step after it. Cookie and key strings arrive
 * semicolon-separated and are split into the shared _context under a lock, and
 * StartLoginOperationBuilder wires this view model's callbacks into a LogInOperationBuilder.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using static Obnevio.Mobile.Core.Operation.LogInOperation;
using Newtonsoft.Json.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel, IMvxViewModel<LoginParameter>
    {
        /// <summary>
        /// Splits the string on ';' and copies the parts into _context.LFDSCookies. Five parts such
        /// as "a;b;c;d;e" set STSAuth=a, LFFormsAuth=b, ASPXAuth=c, LMAuth=d and ASPNetSessionId=e,
        /// but only while forms or repository SSO is in use. A split that yields any count other
        /// than one or five leaves every cookie unchanged.
        /// </summary>
        private void SetLFDSCookiesToContext(string realPassword)
        {
            var cookieSplit = realPassword.Split(new[]
                {
                    ';'
                });

            if (cookieSplit.Length == 5)
            {
                lock (_context)
                {
                    // When neither SSO mode is on, each ternary writes the cookie's current value
                    // back, so the five-part case changes nothing in that mode.
                    _context.LFDSCookies.STSAuth = IsUsingFormsSSO || IsUsingRepoSSO
                        ? cookieSplit[0]
                        : _context.LFDSCookies.STSAuth;

                    _context.LFDSCookies.LFFormsAuth = IsUsingFormsSSO || IsUsingRepoSSO
                        ? cookieSplit[1]
                        : _context.LFDSCookies.LFFormsAuth;

                    _context.LFDSCookies.ASPXAuth = IsUsingFormsSSO || IsUsingRepoSSO
                        ? cookieSplit[2]
                        : _context.LFDSCookies.ASPXAuth;

                    _context.LFDSCookies.LMAuth = IsUsingFormsSSO || IsUsingRepoSSO
                        ? cookieSplit[3]
                        : _context.LFDSCookies.LMAuth;

                    _context.LFDSCookies.ASPNetSessionId = IsUsingFormsSSO || IsUsingRepoSSO
                        ? cookieSplit[4]
                        : _context.LFDSCookies.ASPNetSessionId;
                }
            }

            // A single part, meaning the string had no ';', is accepted only on the repository
            // web-view stage with repository SSO, and it updates STSAuth alone.
            if (cookieSplit.Length == 1 && CurrentStage == LoginInterfaceStage.LFDSWebViewRepo)
            {
                lock (_context)
                {
                    _context.LFDSCookies.STSAuth = IsUsingRepoSSO
                                                       ? cookieSplit[0]
                                                       : _context.LFDSCookies.STSAuth;
                }
            }
        }

        /// <summary>
        /// A four-part string "k;s;a;i" sets UserKey to k and stores s, a and i as the PA forms
        /// cookies APPSTS, APIKEY and APIID. Any other part count makes the whole string the
        /// UserKey and leaves the PA cookies as they were.
        /// </summary>
        public void SetPACookiesToContext(string realPassword)
        {
            var splitText = realPassword.Split(new[]
            {
                ';'
            });

            if (splitText.Length == 4)
            {
                UserKey = splitText[0];
                // The cookie writes are grouped under a lock on _context, the same object the LFDS
                // cookie writes lock.
                lock (_context)
                {
                    _context.PAFormsCookies.APPSTS = splitText[1];
                    _context.PAFormsCookies.APIKEY = splitText[2];
                    _context.PAFormsCookies.APIID = splitText[3];
                }
            }
            else
            {
                UserKey = realPassword;
            }
        }

        /// <summary>
        /// Builds the login operation without starting it. The three callbacks close over this view
        /// model, so they act on its current state whenever the operation invokes them.
        /// </summary>
        public LogInOperationBuilder StartLoginOperationBuilder(bool showHomeView, Action action, string realPassword, string username, bool remMe)
        {
            LogInOperationBuilder logInOperationBuilder = new LogInOperationBuilder();
            // For a cloud connection the feature flags are fetched before navigation, and this
            // fetch happens even when showHomeView is false. When navigation does happen, the
            // parameter is flagged as the first view.
            Func<Type, ContentViewModelParameter, Task> showFirstViewFunc = async (type, o) =>
            {
                if (IsConnectingToCloud)
                {
                    await GetRequiredFeatureFlags();
                }
                if (showHomeView)
                {
                    o.IsFirst = true;
                    NavigatePublicWithTypeCast(type, o);
                }
            };

            // Acts only if RememberMe was on: it turns off remember-me and auto-login and
            // refreshes the remember-me visibility. Under Windows authentication it then starts a
            // new login at once through DoLogin.
            Action disableRememberMeAction = () =>
            {
                if (RememberMe)
                {
                    RememberMe = false;
                    ShouldAutoLogin = false;
                    RaisePropertyChanged(() => IsRememberMeVisible);
                    if (UseWindowsAuthentication)
                    {
                        DoLogin("", true);
                    }
                }
            };

            // Clears remember-me, auto-login and all three password fields. On any of the three
            // embedded web-view stages it also resets the embedded page so the user signs in again
            // there.
            Action passwordWrongAction = () =>
            {
                RememberMe = false;
                ShouldAutoLogin = false;
                RepoPassword = "";
                Password = "";
                FormsPassword = "";
                if (CurrentStage == LoginInterfaceStage.LFDSWebView
                    || CurrentStage == LoginInterfaceStage.LFDSWebViewForms
                    || CurrentStage == LoginInterfaceStage.LFDSWebViewRepo)
                {
                    OnResetLFDSEmbeddedPage();
                    RaisePropertyChanged(() => ShouldShowEmbeddedView);
                }
            };
            // Auto-login is requested only when the password was not typed by the user and
            // RememberMe is set. Because && binds tighter than ||, double authentication is on
            // when it is already in use, or when it is supported and both repository and forms use
            // SSO.
            logInOperationBuilder
                .SetUser(username)
                .SetPassword(realPassword)
                .SetRememberMe(remMe)
                .SetAutoLogin(!_isPasswordEnteredByUser && RememberMe)
                .SetBiometrics(LoginWithBiometrics)
                .SetShouldShowBiometricOptIn(ShouldShowBiometricOptIn)
                .SetDoubleAuthentication(IsUsingDoubleAuthentication || SupportsDoubleAuthentication && IsUsingRepoSSO && IsUsingFormsSSO)
                .SetShowViewModelFunc(showFirstViewFunc)
                .SetDisableRememberMeAction(disableRememberMeAction)
                .SetPasswordWrongAction(passwordWrongAction)
                .SetShowFirstViewAction(action);
            return logInOperationBuilder;
        }

        /// <summary>
        /// Shows the invalid-URL error, resets the shared context and the cloud flag, and clears
        /// every field except the server. It also drops any pending repository-list action so it
        /// cannot run against the discarded server.
        /// </summary>
        private void HandleErrorForInvalidServerUrl()
        {
            ShowError(Strings.MSG_SERVER_URL_INVALID);
            _context.Reset();
            RaisePropertyChanged(() => IsConnectingToCloud);
            ServerInitialized = false;
            FillEmptyDateExceptServer();
            _loadRepositoryListPendingAction = null;
        }

        /// <summary>
        /// Handles device-blocked messages from any IWebService sender except the repository-list
        /// request currently in flight. It suppresses that service's own alert and shows its error
        /// instead, going Back when the dialog closes.
        /// </summary>
        private void DeviceBlockedMessageReceived(DeviceBlockedMessage message)
        {
            IWebService webservice = message.Sender as IWebService;
            if (webservice != null && !object.ReferenceEquals(message.Sender, _inflightGetRepositoryListWS))
            {
                webservice.ShouldShowAlert = false;
                ShowError(webservice.Error.Message, ignore =>
                {
                    Back();
                });
            }
        }

        #region properties
        /// <summary>
        /// The flow always begins on the server input stage.
        /// </summary>
        private LoginInterfaceStage _currentStage = LoginInterfaceStage.ServerInput;

        /// <summary>
        /// Picks the header from the current stage. With double authentication, the forms stages
        /// read as step one and the repository stages as step two. Stages with no case here fall
        /// back to the base title.
        /// </summary>
        public override string Title
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ServerInput:
                        {
                            // Blank to not show text on the text
                            return "";
                        }
                    case LoginInterfaceStage.RepoFormsSelect:
                        {
                            // HideForms selects the repository-only wording over the
                            // repository-and-forms wording.
                            return HideForms? Strings.UI_REPOSITORY : Strings.UI_REPO_AND_FORMS;
                        }
                    case LoginInterfaceStage.CredentialInputForms:
                    case LoginInterfaceStage.LFDSWebViewForms:
                        {
                            return IsUsingDoubleAuthentication
                                ? Strings.UI_LOGIN_STEP_ONE_FORMS
                                : Strings.UI_LOG_IN;
                        }
                    case LoginInterfaceStage.CredentialInputRepo:
                    case LoginInterfaceStage.LFDSWebViewRepo:
                        {
                            return IsUsingDoubleAuthentication
                                ? Strings.UI_LOGIN_STEP_TWO_REPO
                                : Strings.UI_LOG_IN;
                        }
                    case LoginInterfaceStage.ACSWebView:
                        return Strings.UI_AUTHORIZATION;
                    default:
                        {
                            return base.Title;
                        }
                }
            }
        }

        /// <summary>
        /// The setter has no equality check, so assigning the same stage still raises every
        /// notification. Any new property whose value depends on the stage must be added to this
        /// list, or bound views will keep showing its old value.
        /// </summary>
        public LoginInterfaceStage CurrentStage
        {
            get => _currentStage;
            set
            {
                _currentStage = value;
                RaisePropertyChanged(() => CurrentStage);
                RaisePropertyChanged(() => ShouldShowServerInput);
                RaisePropertyChanged(() => ShouldShowDemo);
                RaisePropertyChanged(() => ShouldShowOfflineAccess);
                RaisePropertyChanged(() => ShouldShowAcs);
                RaisePropertyChanged(() => ShouldShowRepository);
                RaisePropertyChanged(() => ShouldShowFormServer);
                RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
                RaisePropertyChanged(() => ShouldShowRepoAndFormStringInLFDSRepo);
                RaisePropertyChanged(() => ShouldShowCredentials);
                RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox);
                RaisePropertyChanged(() => CanNext);
                RaisePropertyChanged(() => CanBack);
                RaisePropertyChanged(() => NextText);
                RaisePropertyChanged(() => Title);
                RaisePropertyChanged(() => StageTitle);
                RaisePropertyChanged(() => StageInstruction);
                RaisePropertyChanged(() => ShouldShowOrganization);
                RaisePropertyChanged(() => StageInstructionAlign);
                RaisePropertyChanged(() => EmbeddedCloudLink);
                RaisePropertyChanged(() => ShouldShowEmbeddedView);
                RaisePropertyChanged(() => IsRememberMeVisible);
                RaisePropertyChanged(() => IsConnectingToCloud);
                RaisePropertyChanged(() => ChangeRepoAndFormsText);
                RaisePropertyChanged(() => ShouldShowBiometricOption);
                RaisePropertyChanged(() => ShouldShowOnPremBiometric);
            }
        }

        /// <summary>
        /// Next writes the stage it is leaving here before it routes to a new one.
        /// </summary>
        public LoginInterfaceStage PreviousStage { get; set; }

        /// <summary>
        /// Decides whether Next is enabled. Server input needs a non-blank URL. Repository
        /// selection needs a repository string that is not blank and differs from the one built for
        /// no selection. Credential stages need a username, a password or Windows authentication.
        /// The web-view and ACS stages always return false.
        /// </summary>
        public bool CanNext
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ServerInput:
                        {
                            return !String.IsNullOrWhiteSpace(ServerUrl);
                        }
                    case LoginInterfaceStage.RepoFormsSelect:
                        {
                            // Comparing with GetRepoStringFrom(null, null) treats the string that
                            // stands for "nothing selected" as if it were empty.
                            return !string.IsNullOrWhiteSpace(_context.RepoString) && _context.RepoString != _profileManager.GetRepoStringFrom(null, null);
                        }
                    case LoginInterfaceStage.CredentialInputForms:
                        {
                            // Either field alone is enough; a username with an empty password
                            // still enables Next.
                            return
                                !String.IsNullOrWhiteSpace(FormsUsername)
                                || !String.IsNullOrWhiteSpace(FormsPassword)
                                || UseWindowsAuthentication;
                        }
                    case LoginInterfaceStage.CredentialInputRepo:
                        {
                            return
                                !String.IsNullOrWhiteSpace(RepoUsername)
                                || !String.IsNullOrWhiteSpace(RepoPassword)
                                || UseWindowsAuthentication;
                        }
                    case LoginInterfaceStage.CredentialInput:
                    case LoginInterfaceStage.CredentialInputReturning:
                        {
                            return
                                !String.IsNullOrWhiteSpace(Username)
                                || !String.IsNullOrWhiteSpace(Password)
                                || UseWindowsAuthentication;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// Builds script that attaches a click handler to the ChangeAccountIdStr element. The
        /// handler navigates to BiometricEventHandlerUrl and then calls goToCustomerIdStep. The
        /// doubled braces are String.Format escapes that become single braces in the script.
        /// </summary>
        public String BiometricEventListenerJS => String.Format("document.getElementById('ChangeAccountIdStr').onclick = function() {{ window.location = '{0}'; goToCustomerIdStep(); }}", BiometricEventHandlerUrl);

        public String BiometricEventHandlerUrl => "obnevio-app://biometricEventHandler";

        /// <summary>
        /// Joins the sign-in prefix and the biometric title with a space.
        /// </summary>
        public string CloudBiometricsText => Strings.UI_SIGN_IN_WITH + " " + GetBiometricString("TITLE");

        /// <summary>
        /// Exclusive-or: true when exactly one of forms or repository is selected, and false when
        /// both or neither are.
        /// </summary>
        public bool ShouldShowBiometricOption => HasSelectedForms ^ HasSelectedRepo;

        /// <summary>
        /// Requires the change-repo-and-forms control to be visible and every selected side to use
        /// SSO. That means repository only with repository SSO, forms only with forms SSO, or both
        /// selected with both using SSO.
        /// </summary>
        public bool ShouldShowOnPremBiometric => ShouldShowChangeRepoAndForms && ((IsUsingRepoSSO && HasSelectedRepo && !HasSelectedForms || IsUsingFormsSSO && HasSelectedForms && !HasSelectedRepo) || IsUsingFormsSSO && HasSelectedForms && IsUsingRepoSSO && HasSelectedRepo);

        /// <summary>
        /// Each read creates a new MvxAsyncCommand that awaits DoBiometricLogin.
        /// </summary>
        public ICommand BiometricLoginCommand
        {
            get
            {
                return new MvxAsyncCommand((async () =>
                {
                    await DoBiometricLogin();
                }));
            }
        }

        /// <summary>
        /// Picks the account and customer ids, runs the passwordless script in the web view, waits
        /// five seconds, and then autofills. With double authentication the script runs a second
        /// time before autofill. Otherwise autofill runs first and then the submit-trigger script.
        /// Without a last login profile both ids are empty strings.
        /// </summary>
        private async Task DoBiometricLogin()
        {
            var loginManager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
            var lastLoginProfile = loginManager.LastLoginProfile;
            var trimmedAccountId = GetCloudIdFromProfile(lastLoginProfile);
            var accountId = string.Empty;
            var customerId = string.Empty;
            if (lastLoginProfile != null)
            {
                // The edited flags only ever turn on here. For example, with a stored account
                // "acme" and ServerUrl "acme2", AccountIdHasBeenEdited becomes true and "acme2" is
                // sent, and it stays true even if ServerUrl later matches again.
                AccountIdHasBeenEdited = (AccountIdHasBeenEdited || !Equals(trimmedAccountId, ServerUrl));
                accountId = AccountIdHasBeenEdited ? ServerUrl : trimmedAccountId;
                CustomerIdHasBeenEdited = CustomerIdHasBeenEdited || !Equals(lastLoginProfile.CustomerId, _context.CloudCustomerId);
                customerId = CustomerIdHasBeenEdited ? _context.CloudCustomerId : lastLoginProfile.CustomerId;
            }
            var pageCommands = new List<string>
            {
                PasswordlessJavascriptString(accountId, customerId)
            };
            await JavascriptRunner.RunCommands(RunWebviewJavascript, pageCommands);
            // This fixed 5000 ms pause gives the page time to react to the first script before the
            // next scripts run.
            await Task.Delay(5000);
            if (IsUsingDoubleAuthentication)
            {
                await JavascriptRunner.RunCommands(RunWebviewJavascript, pageCommands);
                RunWebviewAutoFill(lastLoginProfile);
            }
            else
            {
                RunWebviewAutoFill(lastLoginProfile);
                await JavascriptRunner.RunCommands(RunWebviewJavascript, new List<string>() { PasswordlessTriggerSubmitJSString });
            }
        }

        /// <summary>
        /// Chooses the autofill step from the credential manager's current web-view page. The
        /// default case injects the manager's fill-credential script built from the profile.
        /// </summary>
        private void RunWebviewAutoFill(LoginProfile profile)
        {
            var webviewManager = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>();
            switch (webviewManager.CurrentPage)
            {
                case WebviewCredentialManager.LoginPage.AccountId:
                {
                    if (profile != null)
                    {
                        // A profile with customer id "123" gives the sign-in base URL plus
                        // "?customerId=123". Without a customer id the base URL is loaded
                        // unchanged.
                        var customerIdStr = (!string.IsNullOrEmpty(profile.CustomerId)) ? "?customerId=" + profile.CustomerId : "";
                        var url = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSigninBaseUrl + customerIdStr;
                        LoadUrl(url);
                    }
                    break;
                }
                case WebviewCredentialManager.LoginPage.Credential:
                {
                    if (profile.SSOProvider == "ADFS")
                    {

                    }
                    else if (profile.SSOProvider == "Azure")
                    {

                    }
                    break;
                }
                default:
                {
                    EvaluateJavascriptAction(webviewManager.GetFillCredentialJavascript(profile));
                    break;
                }
            }
        }
        /// <summary>
        /// Acts only when biometric login is on. It turns off biometric use and the has-prompted
        /// flag in the local settings, clears the biometric flag on the last login profile, and
        /// shows an information dialog without a cancel button. The dialog result is not handled.
        /// </summary>
        public void ResetBiometricsCloud()
        {
            if (LoginWithBiometrics)
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = false;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = false;
                Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile.LoginWithBiometrics = false;
                var dialogVm = new MessageDialogViewModel
                {
                    Title = GetBiometricString("TITLE"),
                    Message = GetBiometricString("CHANGED_LOGIN"),
                    ShowCancel = false
                };
                DialogViewPresenter.ShowDialog<MessageDialogResult>(dialogVm, null);
            }
        }

        /// <summary>
        /// The async lambda is passed as a plain action, so executing the command returns at the
        /// first await inside Next, not after Next finishes.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    await Next();
                });
            }
        }

        private bool ShouldTriggerAutoLogin
        {
            get
            {
                // Only if the currently logged in server is the same as the previous one and... 
                // The user:
                //      1. HAS NOT pressed log out before (wasn't prompted to log in manually e.g. starting without logging out)
                //      2. HAS network failures or user has force quit the app without logging out previously (is prompted login page)

                var autoLogin = false;

                LoginProfile profile = ProfileManager.LastNormalLoginProfile;

                if (profile == null)
                {
                    return false;
                }

                if (profile.LoginType == LoginType.Demo)
                {
                    // we don't care if it's demo
                    return false;
                }

                // Not last used server url
                if (!profile.Server.Equals(ServerUrl, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                if (ContextManager.JustNetworkFailed)
                {
                    // Without a usable init parameter, or after a reload from a bundle, the stored
                    // profile's remember-me decides. Otherwise the init parameter's remember-me
                    // decides, and an offline login in progress blocks auto-login. In both cases a
                    // recent logout blocks it.
                    if (_initParameter == null || ReloadedFromBundle || String.IsNullOrWhiteSpace(_initParameter.ServerUrl))
                    {
                        autoLogin = !ContextManager.JustLoggedOut && profile != null && profile.RememberMe;
                    }
                    else
                    {
                        // force quit case or logout case
                        autoLogin = !_initParameter.IsOfflineLoggingIn && !ContextManager.JustLoggedOut && _initParameter.RememberMe;
                    }

                    // Both flags are consumed here so the auto-login check fires once per failure.
                    ReloadedFromBundle = false;
                    ContextManager.JustNetworkFailed = false;
                }

                return autoLogin;
            }
        }

        /// <summary>
        /// Records the stage being left, then acts on the current stage. A step may show an error
        /// and return, leaving CurrentStage unchanged.
        /// </summary>
        public async Task Next()
        {
            PreviousStage = CurrentStage;
            switch (CurrentStage)
            {
                case LoginInterfaceStage.ServerInput:
                    {
                        // A pending auto-login takes the older start path and skips all server
                        // validation below.
                        if (ShouldTriggerAutoLogin)
                        {
                            await OldStart();
                            return;
                        }
                        // Cancels and forgets any earlier repository-list request.
                        // DeviceBlockedMessageReceived compares senders against this reference, so
                        // clearing it stops that request's messages from being ignored.
                        if (_inflightGetRepositoryListWS != null)
                        {
                            _inflightGetRepositoryListWS.Cancel();
                            _inflightGetRepositoryListWS = null;
                        }


                        // Invalid url resets everything
                        if (ServerUrl.IsValidAccountId() || String.IsNullOrWhiteSpace(ServerUrl) || Schemes.Contains(ServerUrl))
                        {
                            // Reached when the entry parses as an account id, is blank, or is only
                            // a scheme. The whole context and Windows-auth state are reset,
                            // because this server stage accepts only a server address.
                            _context.Reset();
                            RaisePropertyChanged(() => IsConnectingToCloud);
                            UseWindowsAuthentication = false;
                            RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox);
                            FillEmptyDateExceptServer();
                            ServerInitialized = false;
                            ShowError(Strings.MSG_SERVER_URL_INVALID);
                            return;
                        }

                        // The URL is standardized first, and only that result must be an absolute
                        // well-formed URI.
                        StandardizeServerUrl();

                        var serverIsWellFormedUrl = Uri.IsWellFormedUriString(ServerUrl, UriKind.Absolute);
                        if (!serverIsWellFormedUrl)
                        {
                            ShowError(Strings.MSG_SERVER_URL_INVALID);
                            return;
                        }

                        // The stored profile for the new server is applied before the repository
                        // list loads.
                        FindAndFillProfileForNewServer();

                        // When the list fails to load, the stage stays on server input.
                        if (!(await LoadRepositoryList(true)))
                        {
                            return;
                        }

                        // When the first selected repository is a domain repository and no
                        // repository password is present, the username gets exactly one leading
                        // backslash. "bob" becomes "\bob", and "\\bob" with two backslashes also
                        // becomes "\bob".
                        if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Count > 0
                            && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.ContainsKey(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0])
                            && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0]].Domain
                            && string.IsNullOrEmpty(RepoPassword))
                        {
                            RepoUsername = "\\" + RepoUsername.TrimStart('\\');
                        }

                        // Clearing this flag lets Windows authentication log in automatically
                        // again after an explicit server change.
                        ContextManager.ShouldPreventWindowsAuthAutologin = false;

                        // With double authentication support, the forms-then-repository routing
                        // takes over. Otherwise a single combined login stage is chosen from the
                        // SSO setting.
                        if (SupportsDoubleAuthentication)
                        {
                            HandleDoubleAuthLoginStageRouting();
                        }
                        else
                        {
                            if (!RepoOrFormsUsingSSO)
                            {
                                RaisePropertyChanged(() => ShowBiometricIcon);
                                // Biometric login starts only when exactly one of forms or
                                // repository is selected. Otherwise an empty repository username
                                // is prefilled from the app configuration.
                                CurrentStage = LoginInterfaceStage.CredentialInput;
                                if (LoginWithBiometrics && HasSelectedRepo ^ HasSelectedForms)
                                {
                                    await DoBiometricLogin();
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(RepoUsername))
                                    {
                                        RepoUsername = Mvx.IoCProvider.Resolve<IAppConfigUtil>().Username;
                                    }
                                }
                            }
                            else
                            {
                                // With SSO, credentials are entered in the embedded web page
                                // rather than in the app's own fields.
                                CurrentStage = LoginInterfaceStage.LFDSWebView;
                            }
                        }
                        break;
                    }
                // Signs in to forms from the embedded page. With repository SSO, PostLoginAction
                // runs the repository login right after. With a non-SSO repository it moves to
                // repository credential input. The forms login gets false whenever a repository
                // step follows and true when forms is the only login.
                case LoginInterfaceStage.LFDSWebViewForms:
                    {
                        if (IsUsingRepoSSO)
                        {
                            PostLoginAction = (() => {
                                DoLoginRepo(true);
                            });
                            DoLoginForms(false);
                        }
                        else if (HasSelectedRepo)
                        {
                            PostLoginAction = (() => {
                                              CurrentStage = LoginInterfaceStage.CredentialInputRepo;
                                              bool rememberMeAllowed = false;
                                              if (HasSelectedRepo)
                                              {
                                                  // Here "rememberMeAllowed" is true when remember-me is allowed
                                                  // for the first selected repository. The repository
                                                  // login then runs automatically only when
                                                  // remember-me is on and allowed.
                                                  rememberMeAllowed = !_context.AllRepositories[_context.SelectedRepositories.First()].DisableRememberMe;
                                              }
                                              // The repository login runs by itself only when
                                              // remember-me is on, login is possible, and the
                                              // first selected repository does not disable
                                              // remember-me.
                                              if (RememberMe && CanLogin && rememberMeAllowed)
                                              {
                                                  DoLoginRepo(true);
                                              }
                                              else
                                              {
                                                  // Otherwise the shared username and password fields
                                                  // are cleared and announced, so the repository step
                                                  // starts blank.
                                                  Username = "";
                                                  Password = "";
                                                  RaisePropertyChanged(() => Username);
                                                  RaisePropertyChanged(() => Password);
                                              }
                                          });
                            DoLoginForms(false);
                        }
                        else
                        {
                            DoLoginForms(true);
                        }
                        break;
                    }
                case LoginInterfaceStage.LFDSWebViewRepo:
                    {
                        // Only the repository login remains at this stage.
                        DoLoginRepo(true);
                        break;
                    }
                case LoginInterfaceStage.RepoFormsSelect:
                    {
                        // Marking the password as user-entered makes StartLoginOperationBuilder
                        // request no auto-login.
                        _isPasswordEnteredByUser = true;
                        // if repo only and domain repo is not empty which means it was auto-filled and it's user not typed.
                        if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Count > 0 && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.ContainsKey(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0]) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0]].Domain && string.IsNullOrEmpty(RepoPassword))
                        {
                            // Same single-backslash rule as on the server stage, applied when a
                            // domain repository was auto-filled without a password.
                            RepoUsername = "\\" + RepoUsername.TrimStart('\\');
                        }

                        if (HasSelectedForms && HasSelectedRepo)
                        {
                            // With both sides selected, biometrics count as already prompted, and
                            // ShouldShowBiometricOption is false in that case.
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = true;
                        }
                        // The forms SSO check must finish before routing, because both routing
                        // paths read IsUsingFormsSSO.
                        await CheckIfFormsSSO();
                        if (SupportsDoubleAuthentication)
                        {
                            HandleDoubleAuthLoginStageRouting();
                        }
                        else
                        {
                            // Now we can tell if we need to, or need not to, show login embedded page based off of SSO
                            if (!RepoOrFormsUsingSSO)
                            {
                                RaisePropertyChanged(() => ShowBiometricIcon);

                                CurrentStage = LoginInterfaceStage.CredentialInput;
                                if (LoginWithBiometrics && HasSelectedForms ^ HasSelectedRepo)
                                {
                                    await DoBiometricLogin();
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(RepoUsername))
                                    {
                                        RepoUsername = Mvx.IoCProvider.Resolve<IAppConfigUtil>().Username;
                                    }
                                }
                            }
                            else
                            {
                                CurrentStage = LoginInterfaceStage.LFDSWebView;
                            }
                        }

                        break;
                    }
                // Forms only logs in to forms directly. With repository SSO, the forms login is
                // followed by the repository web-view stage, where the repository login runs by
                // itself only under the remember-me rule and the fields are not cleared. A non-SSO
                // repository follows the same path as the embedded forms stage.
                case LoginInterfaceStage.CredentialInputForms:
                    {
                        if (!HasSelectedRepo)
                        {
                            DoLoginForms(true);
                        }
                        else if (IsUsingRepoSSO)
                        {
                            PostLoginAction = (() => {
                                CurrentStage = LoginInterfaceStage.LFDSWebViewRepo;
                                bool rememberMeAllowed = false;
                                if (HasSelectedRepo)
                                {
                                    // HasSelectedRepo guards First(), so SelectedRepositories is
                                    // expected to be non-empty whenever a repository is selected.
                                    rememberMeAllowed = !_context.AllRepositories[_context.SelectedRepositories.First()].DisableRememberMe;
                                }
                                if (RememberMe && CanLogin && rememberMeAllowed)
                                {
                                    DoLoginRepo(true);
                                }
                            });
                            DoLoginForms(false);
                        }
                        else
                        {
                            PostLoginAction = (() => {
                                              CurrentStage = LoginInterfaceStage.CredentialInputRepo;
                                              bool rememberMeAllowed = false;
                                              if (HasSelectedRepo)
                                              {
                                                  rememberMeAllowed = !_context.AllRepositories[_context.SelectedRepositories.First()].DisableRememberMe;
                                              }
                                              if (RememberMe && CanLogin && rememberMeAllowed)
                                              {
                                                  DoLoginRepo(true);
                                              }
                                              else
                                              {
                                                  Username = "";
                                                  Password = "";
                                                  RaisePropertyChanged(() => Username);
                                                  RaisePropertyChanged(() => Password);
                                              }
                                          });
                            DoLoginForms(false);
                        }

                        break;
                    }
                case LoginInterfaceStage.CredentialInputRepo:
                    {
                        // Only the repository login remains at this stage.
                        DoLoginRepo(true);
                        break;
                    }
                case LoginInterfaceStage.CredentialInput:
                case LoginInterfaceStage.LFDSWebView:
                case LoginInterfaceStage.CredentialInputReturning:
                    {
                        // One login call covers the combined credential stages and the single
                        // embedded SSO page.
                        DoLogin("", true);
                        break;
                    }
                case LoginInterfaceStage.ACSWebView:
                    {
                        // If biometrics are on and a user key and trustee id exist but no cloud
                        // session key is set, the user key is exchanged for a session key first.
                        // When that exchange fails, an error is shown and the login stops before
                        // the repository list loads.
                        var profile = ProfileManager.LastLoginProfile;
                        // have user key but no webview Data.
                        if (string.IsNullOrEmpty(_context.CloudSessionKey) && !string.IsNullOrEmpty(UserKey) && LoginWithBiometrics && !string.IsNullOrEmpty(profile?.GlobalTrusteeId))
                        {
                            if (!await GetSessionKeyFromUserKey(profile?.GlobalTrusteeId, UserKey))
                            {
                                ShowError(GetBiometricString("CLOUD_SESSIONKEY_ERROR"));
                                return;
                            }
                        }
                        // The repository list must load before the final login; on failure the
                        // stage stays on ACS.
                        if (!(await LoadRepositoryList(true)))
                        {
                            return;
                        }
                        DoLogin("", true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Routes double authentication with forms first. Forms SSO goes to the forms web view,
        /// forms without SSO go to forms credential input, and otherwise the repository goes to its
        /// web view or its credential input. An SSO web view is reset, and the password marked as
        /// user-entered, when the stored profile has a null or empty password for that side.
        /// </summary>
        private void HandleDoubleAuthLoginStageRouting()
        {
            var profile = GetProfileForServerRepo();
            if (IsUsingFormsSSO)
            {

                if (profile == null || profile.FormsPassword == null || profile.FormsPassword.Length == 0)
                {
                    OnResetLFDSEmbeddedPage();
                    _isPasswordEnteredByUser = true;
                }
                CurrentStage = LoginInterfaceStage.LFDSWebViewForms;
            }
            else if (!IsUsingFormsSSO && HasSelectedForms)
            {
                // The old stage is captured before the setter overwrites it, so the username
                // hand-over can see where the user came from.
                var oldSTage = CurrentStage;
                CurrentStage = LoginInterfaceStage.CredentialInputForms;

                // Repo -> forms
                if (oldSTage == LoginInterfaceStage.CredentialInputRepo)
                {
                    // Coming from repository credentials, the repository username carries over to
                    // the forms field.
                    _formsusername = _repousername;
                }
            }
            else
            {
                if (IsUsingRepoSSO)
                {
                    if (profile == null || profile.RepoPassword == null || profile.RepoPassword.Length == 0)
                    {
                        OnResetLFDSEmbeddedPage();
                        _isPasswordEnteredByUser = true;
                    }
                    CurrentStage = LoginInterfaceStage.LFDSWebViewRepo;
                }
                else
                {
                    var oldSTage = CurrentStage;
                    CurrentStage = LoginInterfaceStage.CredentialInputRepo;

                    // Forms -> Repo
                    if (oldSTage == LoginInterfaceStage.CredentialInputForms)
                    {
                        // Coming from forms credentials, the forms username carries over to the
                        // repository field.
                        _repousername = _formsusername;
                    }
                }
            }
        }

        public bool ShouldShowAcs
        {
            get
            {
                // The ACS option shares the server input's visibility and is refreshed by the same
                // CurrentStage notifications.
                return ShouldShowServerInput;
            }
        }
        #endregion
    }
}
