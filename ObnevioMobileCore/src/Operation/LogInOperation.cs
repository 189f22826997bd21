/*
 * Runs a user login as a queued operation and carries it through to the first screen. Callers fill
 * in credentials, flags and UI callbacks, either through the nested builder or the static LogIn
 * helpers, and then queue the operation. Start picks one of two paths. The first logs into a
 * single form server directly and then, if needed, a repository. The second sends one login web
 * service chosen by how many repositories and form servers are listed. Responses meet in
 * LoginResponseReceivedAsync, which applies server settings, handles password expiry and errors,
 * fills and saves an encrypted LoginProfile, and shows the home view. The ServerContext, the
 * static BaseWebService URIs, the progress messages and IsDone are the state shared along the way.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Network.WOPI;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Every input lives in a public property or field, so an instance can be fully configured
    /// before it runs. Nothing is sent until AddToDefaultQueue is called. Start is the
    /// ConcurrentOperation override where the work begins, and IsDone is set on each terminal
    /// branch the code reaches.
    /// </summary>
    public class LogInOperation : ConcurrentOperation
    {
        /// <summary>
        /// A fluent builder that changes one LogInOperation held in _op. Each setter returns the
        /// builder so calls can be chained. Build hands back that same instance without queueing
        /// it, so the caller must still call LogIn on the result. Calling Build twice without Reset
        /// returns the same object both times.
        /// </summary>
        public class LogInOperationBuilder
        {
            public void Reset()
            {
                // Replaces the held instance with a new one, dropping every value set so far. This
                // lets one builder produce several independent operations. Operations already
                // returned by Build keep their own values.
                _op = new LogInOperation();
            }

            /// <summary>
            /// Set username
            /// </summary>
            /// <param name="user"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetUser(string user)
            {
                _op.Username = user;
                return this;
            }

            /// <summary>
            /// Set password
            /// </summary>
            /// <param name="pwd"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetPassword(string pwd)
            {
                _op.Password = pwd;
                return this;
            }

            /// <summary>
            /// Set remember me
            /// </summary>
            /// <param name="remember"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetRememberMe(bool remember)
            {
                _op.RememberMe = remember;
                return this;
            }

            /// <summary>
            /// Set if it is auto login
            /// </summary>
            /// <param name="isAutoLogin"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetAutoLogin(bool isAutoLogin)
            {
                _op.IsAutoLogin = isAutoLogin;
                return this;
            }

            /// <summary>
            /// Set biometrics.
            /// </summary>
            /// <param name="biometrics"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetBiometrics(bool biometrics)
            {
                _op.LoginWithBiometrics = biometrics;
                return this;
            }

            /// <summary>
            /// Set should show biometric opt in dialog.
            /// </summary>
            /// <param name="shouldShowBiometricOptIn"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetShouldShowBiometricOptIn(bool shouldShowBiometricOptIn)
            {
                _op.ShouldShowBiometricOptIn = shouldShowBiometricOptIn;
                return this;
            }

            /// <summary>
            /// Set show view model func
            /// </summary>
            /// <param name="showViewModel"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetShowViewModelFunc(Func<Type, ContentViewModelParameter, Task> showViewModel)
            {
                _op.ShowViewModel = showViewModel;
                return this;
            }

            /// <summary>
            /// Set disable remember me action
            /// </summary>
            /// <param name="disableRememberMe"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetDisableRememberMeAction(Action disableRememberMe)
            {
                _op.DisableRememberMe = disableRememberMe;
                return this;
            }

            /// <summary>
            /// Set password wrong action
            /// </summary>
            /// <param name="passwordWrong"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetPasswordWrongAction(Action passwordWrong)
            {
                _op.PasswordWrong = passwordWrong;
                return this;
            }

            /// <summary>
            /// Set show first view action
            /// </summary>
            /// <param name="showFirstViewAction"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetShowFirstViewAction(Action showFirstViewAction)
            {
                _op.ShowFirstView = showFirstViewAction;
                return this;
            }

            /// <summary>
            /// Set demo account has expired.
            /// </summary>
            /// <param name="accountExpired"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetAccountExpired(Action accountExpired)
            {
                _op.AccountExpired = accountExpired;
                return this;
            }

            /// <summary>
            /// Set if double authentication.
            /// </summary>
            /// <param name="isUsingDoubleAuthentication"></param>
            /// <returns></returns>
            public LogInOperationBuilder SetDoubleAuthentication(bool isUsingDoubleAuthentication)
            {
                _op.IsUsingDoubleAuthentication = isUsingDoubleAuthentication;
                return this;
            }

            /// <summary>
            /// Set Repository
            /// </summary>
            /// <returns></returns>
            public LogInOperationBuilder SetRepository()
            {
                // Appends the repositories currently selected in ServerContext. AddRange does not
                // remove duplicates, so calling this twice lists each repository twice. That
                // matters because the counts choose the login path: one selected repository added
                // twice gives Count 2, and DoLogin then sends the combined LoginToServersWS
                // instead of LoginWithDeviceTypeWS.
                _op.Repositories.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories);
                return this;

            }

            /// <summary>
            /// Set Forms server
            /// </summary>
            /// <returns></returns>
            public LogInOperationBuilder SetFormsServer()
            {
                // Only the Url of each selected form server is kept, because the login requests
                // and BaseWebService.FormsServerUri work with address strings. The same duplicate
                // rule as SetRepository applies.
                _op.FormServers.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Select(fs => fs.Url));
                return this;
            }

            /// <summary>
            /// builds up the login operation
            /// </summary>
            /// <returns></returns>
            public LogInOperation Build()
            {
                return _op;
            }

            private LogInOperation _op = new LogInOperation();
        }

        #region Login

        /// <summary>
        /// Start the login operation
        /// </summary>
        public void LogIn()
        {
            // Queues this operation. This is the required last step for an operation made by the
            // builder. The static helpers below queue for themselves.
            AddToDefaultQueue();
        }

        /// <summary>
        /// Log in with a username, password, remember me, is auto
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="remember"></param>
        /// <param name="isAutoLogin"></param>
        /// <param name="showViewModel"></param>
        /// <param name="disableRememberMe"></param>
        /// <param name="passwordWrong"></param>
        /// <param name="showFirstViewAction"></param>
        /// <returns></returns>
        public static LogInOperation LogIn(string user, string pwd, bool remember, bool isAutoLogin
            , Func<Type, ContentViewModelParameter, Task> showViewModel, Action disableRememberMe
            , Action passwordWrong, Action showFirstViewAction = null)
        {
            // Builds the operation, copies the selected form server URLs and repositories from
            // ServerContext as they are at the moment of the call, and queues the operation before
            // returning it. Later changes to the selection in ServerContext are not reflected in
            // these lists.
            var op = new LogInOperation
            {
                Username = user,
                Password = pwd,
                RememberMe = remember,
                IsAutoLogin = isAutoLogin,
                ShowViewModel = showViewModel,
                DisableRememberMe = disableRememberMe,
                PasswordWrong = passwordWrong,
                ShowFirstView = showFirstViewAction,
            };

            op.FormServers.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Select(fs => fs.Url));
            op.Repositories.AddRange(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories);

            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Log in with a username, password, remember me, is auto, biometrcs, should show biometrics, show view model, disable remember me, password wrong, and show first view action
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="remember"></param>
        /// <param name="isAutoLogin"></param>
        /// <param name="biometrics"></param>
        /// <param name="shouldShouldBiometricOptIn"></param>
        /// <param name="showViewModel"></param>
        /// <param name="disableRememberMe"></param>
        /// <param name="passwordWrong"></param>
        /// <param name="showFirstViewAction"></param>
        /// <returns></returns>
        public static LogInOperation LogIn(string user, string pwd, bool remember, bool isAutoLogin, bool biometrics, bool shouldShouldBiometricOptIn
            , Func<Type, ContentViewModelParameter, Task> showViewModel, Action disableRememberMe
            , Action passwordWrong, Action showFirstViewAction = null)
        {
            // Reuses the basic overload, which has already queued the operation, and then sets the
            // two biometric flags on that same returned instance.
            var op = LogIn(user, pwd, remember, isAutoLogin, showViewModel, disableRememberMe, passwordWrong, showFirstViewAction);
            op.LoginWithBiometrics = biometrics;
            op.ShouldShowBiometricOptIn = shouldShouldBiometricOptIn;

            return op;
        }

        /// <summary>
        /// Log in with a username, password, remember me, is auto, biometrcs, should show biometrics, show view model, disable remember me, password wrong, and show first view action. Only logs in to a repo, not a REST server.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="remember"></param>
        /// <param name="isAutoLogin"></param>
        /// <param name="biometrics"></param>
        /// <param name="shouldShouldBiometricOptIn"></param>
        /// <param name="showViewModel"></param>
        /// <param name="disableRememberMe"></param>
        /// <param name="passwordWrong"></param>
        /// <param name="showFirstViewAction"></param>
        /// <returns></returns>
        public static LogInOperation LogInRepo(string user, string pwd, bool remember, bool isAutoLogin, bool biometrics, bool shouldShouldBiometricOptIn
            , Func<Type, ContentViewModelParameter, Task> showViewModel, Action disableRememberMe
            , Action passwordWrong, Action showFirstViewAction = null)
        {
            var op = LogIn(user, pwd, remember, isAutoLogin, biometrics, shouldShouldBiometricOptIn, showViewModel, disableRememberMe, passwordWrong, showFirstViewAction);
            // Emptying the form server list leaves only repositories for the count-based dispatch.
            // Example: with one repository and one form server selected, the lists become
            // Repositories 1 and FormServers 0, which DoLogin sends through LoginWithDeviceTypeWS.
            op.FormServers.Clear();
            return op;
        }

        /// <summary>
        /// Log in with a username, password, remember me, is auto, biometrcs, should show biometrics, show view model, disable remember me, password wrong, and show first view action. Only logs in to a REST server, not a repo
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pwd"></param>
        /// <param name="remember"></param>
        /// <param name="isAutoLogin"></param>
        /// <param name="biometrics"></param>
        /// <param name="shouldShouldBiometricOptIn"></param>
        /// <param name="showViewModel"></param>
        /// <param name="disableRememberMe"></param>
        /// <param name="passwordWrong"></param>
        /// <param name="showFirstViewAction"></param>
        /// <returns></returns>
        public static LogInOperation LogInForms(string user, string pwd, bool remember, bool isAutoLogin, bool biometrics, bool shouldShouldBiometricOptIn
            , Func<Type, ContentViewModelParameter, Task> showViewModel, Action disableRememberMe
            , Action passwordWrong, Action showFirstViewAction = null)
        {
            var op = LogIn(user, pwd, remember, isAutoLogin, biometrics, shouldShouldBiometricOptIn, showViewModel, disableRememberMe, passwordWrong, showFirstViewAction);
            // The mirror of LogInRepo. Emptying Repositories turns a selection of one repository
            // and one form server into FormServers 1 and Repositories 0, which DoLogin sends
            // through LoginToFormServerWS.
            op.Repositories.Clear();
            return op;
        }

        /// <summary>
        /// Log in to demo with email, password, remember me, show view model, disable remember me, password wrong, and account expired
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="remember"></param>
        /// <param name="showViewModel"></param>
        /// <param name="disableRememberMe"></param>
        /// <param name="passwordWrong"></param>
        /// <param name="accountExpired"></param>
        /// <returns></returns>
        public static LogInOperation LogInDemo(string email, string password, bool remember
            , Func<Type, ContentViewModelParameter, Task> showViewModel, Action disableRememberMe
            , Action passwordWrong, Action accountExpired)
        {
            // Neither server list is filled for a demo login. IsDemo alone makes both Start paths
            // point BaseWebService.ServerUri at the demo server and send LoginDemoWS.
            // CacheProfileData later stores the fixed demo server and repository on the profile.
            var op = new LogInOperation
            {
                Username = email,
                Password = password,
                RememberMe = remember,
                IsDemo = true,
                ShowViewModel = showViewModel,
                DisableRememberMe = disableRememberMe,
                PasswordWrong = passwordWrong,
                AccountExpired = accountExpired
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Check if the login queue is empty
        /// </summary>
        public static bool IsQueueEmpty
        {
            get
            {
                // Creates a throwaway instance only to read IsIdle, which ConcurrentOperation
                // provides. Building it runs the field initializers, so IContextManager must
                // already be registered in the IoC container before this property is read.
                var tmp = new LogInOperation();
                return tmp.IsIdle;
            }
        }
        #endregion

        #region Members

        //global variables
        private readonly ServerContext _context = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;

        /// <summary>
        /// Form server URLs for this login. The count of 0, 1 or more picks the path in Start and
        /// DoLogin, and entry 0 is the server that single-forms logins use.
        /// </summary>
        public List<string> FormServers = new List<string>();

        /// <summary>
        /// Repository names for this login. As with FormServers, the count picks the path, and
        /// entry 0 is the target of LoginWithDeviceTypeWS.
        /// </summary>
        public List<string> Repositories = new List<string>();
        #endregion

        #region Properties
        /// <summary>
        /// The root folder listing. ShowHomeViewForRepository creates it and downloads its first
        /// page after navigating to it.
        /// </summary>
        private FolderListing _folderListing;
        public BiometricsProfile BiometricsProfile;

        /// <summary>
        /// The login web service sent most recently. The Create…WS senders set it right after Send,
        /// and LoginResponseReceivedAsync clears it first thing. StartIndicating puts it in the
        /// start-progress message.
        /// </summary>
        private Obnevio.Mobile.Core.Network.IWebService _inflightWebService;

        /// <summary>
        /// An empty Username marks a web or SAML login. On those paths DoLogin and
        /// DoLoginDirectlyToForms fill Password from a stored session key or cookie, and
        /// CacheProfileData picks the CloudLogin or LFDS profile type.
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Holds plain text until CacheProfileData encrypts it onto the profile. It may be replaced
        /// by a session key, by a new password after ChangePassword, or by an empty string after a
        /// failed auto-login.
        /// </summary>
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public bool IsAutoLogin { get; set; }
        public bool IsDemo { get; set; }
        public bool LoginWithBiometrics { get; set; }
        public bool ShouldShowBiometricOptIn { get; set; }
        /// <summary>
        /// Navigates to a view model type with its parameter. The home view methods call it only
        /// when ShowFirstView is null.
        /// </summary>
        public Func<Type, ContentViewModelParameter, Task> ShowViewModel { get; set; }
        /// <summary>
        /// When set, this replaces the default home navigation on both the repository and forms
        /// paths. The repository path then also skips downloading the first folder page.
        /// </summary>
        public Action ShowFirstView { get; set; }
        public Action DisableRememberMe { get; set; }
        /// <summary>
        /// Called on credential-type failures: failed forms validation or cookie retrieval, failure
        /// to read user settings, error code 2 without auto-login, and the permission error branch.
        /// </summary>
        public Action PasswordWrong { get; set; }
        /// <summary>
        /// Only called when the error message contains "expired". If it is null, the web service's
        /// alert is not suppressed for that case.
        /// </summary>
        public Action AccountExpired { get; set; }
        /// <summary>
        /// Changes which repository string is used as the profile key. Both the forms-first path
        /// and LoginResponseReceivedAsync take form servers from elsewhere when this is set.
        /// </summary>
        public bool IsUsingDoubleAuthentication { get; set; }

        /// <summary>
        /// Resolved from the IoC container on each read, so no messenger reference is held by the
        /// operation.
        /// </summary>
        protected IMvxMessenger Messenger
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IMvxMessenger>();
            }
        }

        private MvxSubscriptionToken _resetEmbeddedViewToken;

        /// <summary>
        /// Resolved on each read. Every profile lookup and save in this class goes through whatever
        /// ILoginProfileManager is registered at that moment.
        /// </summary>
        protected ILoginProfileManager ProfileManager
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ILoginProfileManager>();
            }
        }

        /// <summary>
        /// Syncs the ASP session cookie first, so the web services sent later on either path use
        /// it.
        /// </summary>
        protected override void Start()
        {
            Mvx.IoCProvider.Resolve<IHttpService>().SyncASPSessionCookie();
            var tmpSettings = (Mvx.IoCProvider.Resolve<IUserSettingsManager>());
            // The forms-first path is taken only when the server supports double authentication
            // and the login is not to the cloud. Cloud logins and servers without double
            // authentication always go through DoLogin.
            if (tmpSettings.ServerSupportDoubleAuthentication && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                DoLoginDirectlyToForms();
            }
            else
            {
                DoLogin();
            }
        }

        /// <summary>
        /// A shortcut to the shared static cookie setter. It takes a key (here the forms server URI
        /// string), a cookie name and its value.
        /// </summary>
        private Action<string, string, string> SetCookie { get { return LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie; } }

        /// <summary>
        /// Logs into the single form server first and saves its session information. If there are
        /// no repositories it finishes the login itself. Otherwise it sends a repository login,
        /// whose response then arrives in LoginResponseReceivedAsync. Because the method is async
        /// void, Start returns before any of this finishes.
        /// </summary>
        private async void DoLoginDirectlyToForms()
        {
            #region set up the forms server before log in
            // A forms URI that is already set is kept as is. The first listed form server is used
            // only when none is set yet.
            if (BaseWebService.FormsServerUri == null && FormServers.Count > 0)
            {
                BaseWebService.FormsServerUri = new Uri(FormServers[0]);
            }
            // An HTTPS forms host is added to the trusted host list before any forms request is
            // sent. A null URI makes the comparison null, so the step is skipped.
            if (BaseWebService.FormsServerUri?.Scheme?.ToLower() == "https")
            {
                await Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddToTrustedHostListAsync(BaseWebService.FormsServerUri?.Host);
            }
            if (IsDemo)
            {
                BaseWebService.ServerUri = new Uri("https://webdemo2.example/mobile/");
            }
            #endregion

            #region prepare login credentials
            // The STSAuth cookie captured by the web login. When present, it stands in for a
            // password.
            string lfdsKey = _context.LFDSCookies.STSAuth;
            LoginProfile prevProfile = ProfileManager.LastLoginProfile;
            // A web (LFDS) login needs a captured cookie, LFDS authentication on, and no typed
            // username. Example: Username empty and STSAuth set give isLFDSLogin true, and an
            // empty Password is then replaced by the cookie value.
            bool isLFDSLogin = !string.IsNullOrEmpty(lfdsKey) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication && string.IsNullOrEmpty(Username);
            if (isLFDSLogin && string.IsNullOrEmpty(Password))
            {
                Password = lfdsKey;
            }
            var formsSupported = _context.IsFormsSupportInCloudRegion(_context.AWSRegion) || _context.IsFormsSupportInCloudRegion(prevProfile?.Region);
            #endregion

            // No web service has been sent on this path yet, so the start message carries whatever
            // _inflightWebService holds, which is null on a new operation.
            StartIndicating(_inflightWebService);

            // An operation made by LogInDemo has empty FormServers and Repositories, so after the
            // demo request is sent neither count check below matches.
            if (IsDemo)
            {
                CreateAndSendLoginWithDemoWS();
            }

            // The forms steps run only for exactly one form server. With zero or several, this
            // path goes straight to the repository check below.
            if (FormServers.Count == 1)
            {
                // The version is fetched first and the CSRF token second. .Result blocks until the
                // token request completes. Each helper returns an empty string when its request
                // fails, and that empty value is stored as is.
                string versionStr = await ParseFormsVersion();
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsXsrfToken = ParseFormsCSRFToken().Result;
                if (!isLFDSLogin)
                {
                    var validateWs = new IsFormAccountAllowedWS(Username, Password, RememberMe)
                    {
                        RequestData = new IsFormAccountAllowedRequest()
                        {
                            username = Username,
                            formserver = FormServers[0]
                        }
                    };

                    // The code treats a false result from SendAsync as "no error". The boolean
                    // ResponseData must also be true, meaning the server allowed this account on
                    // the form server. If either check fails, the login ends as a wrong password.
                    if (!await validateWs.SendAsync() && validateWs.ResponseData)
                    {
                        // username and password are valid
                        string sessionIdCookie, formsAuthCookie;
                        try
                        {
                            // Fetches the session id and forms auth cookies for a non-SSO login.
                            // These are written onto loginParams below.
                            await FormsLoginHelper.GetNonSSOFormsCookies(Username, Password, RememberMe, out sessionIdCookie, out formsAuthCookie);
                        }
                        catch (Exception e)
                        {
                            // A WebException or FormsLoginException shows its message and ends the
                            // login as a wrong password. Any other exception is rethrown.
                            if (e is WebException || e is FormsLoginHelper.FormsLoginException)
                            {
                                ShowError(e.Message);
                                IsDone = true;
                                PasswordWrong?.Invoke();
                                StopIndicating();
                                return;
                            }
                            else
                            {
                                throw;
                            }
                        }

                        // ParseFormsUserSettings has already saved a minimal record for this
                        // server. The fuller record built here, with the version and both cookies,
                        // is saved afterwards and replaces it. That order decides which record
                        // remains.
                        var loginParams = await ParseFormsUserSettings();
                        if (loginParams != null)
                        {
                            loginParams.Version = versionStr;
                            loginParams.AuthCookie = formsAuthCookie;
                            loginParams.SessionCookie = sessionIdCookie;
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInFormsInformation = Newtonsoft.Json.JsonConvert.SerializeObject(loginParams);
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingForFormServer(FormServers[0], loginParams);
                            // Neither the offline forms sync nor SyncForms is awaited, so both run
                            // alongside the rest of the login.
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().HandleOfflineSyncFormsAsync();
                            LoginCommon<LoginCommonRequest, LoginCommonResponse>.SyncForms();
                        }
                        else
                        {
                            IsDone = true;
                            PasswordWrong?.Invoke();
                            StopIndicating();
                            return;
                        }
                    }
                    else
                    {
                        IsDone = true;
                        PasswordWrong?.Invoke();
                        StopIndicating();
                        return;
                    }
                }
                else
                {
                    //coming from web login (LFDS) and setting session key
                    if (!_context.HasSetSessionKey)
                    {
                        // Locks on the shared context while the five web-login cookies are
                        // applied, keyed by the forms server URI. HasSetSessionKey is set only
                        // when all cookies were found, so a later operation skips this block.
                        lock (_context)
                        {
                            if (_context.LFDSCookies.FoundAllCookies)
                            {
                                var key = BaseWebService.FormsServerUri?.ToString();
                                SetCookie(key, "STSAuth", _context.LFDSCookies.STSAuth);
                                SetCookie(key, ".LFFORMSAUTH", _context.LFDSCookies.LFFormsAuth);
                                SetCookie(key, ".ASPXAUTH", _context.LFDSCookies.ASPXAuth);
                                SetCookie(key, "LMAuth", _context.LFDSCookies.LMAuth);
                                SetCookie(key, "ASP.NET_SessionId", _context.LFDSCookies.ASPNetSessionId);
                                _context.HasSetSessionKey = true;
                            }
                            else
                            {
                                // Ends the operation without calling PasswordWrong when the web
                                // login did not capture every cookie.
                                IsDone = true;
                                StopIndicating();
                                return;
                            }
                        }
                    }

                    // Same as the typed-password branch, except the auth and session cookies come
                    // from the captured LFDS cookies.
                    var loginParams = await ParseFormsUserSettings();
                    if (loginParams != null)
                    {
                        loginParams.Version = versionStr;
                        loginParams.AuthCookie = _context.LFDSCookies.LFFormsAuth;
                        loginParams.SessionCookie = _context.LFDSCookies.ASPNetSessionId;
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInFormsInformation = Newtonsoft.Json.JsonConvert.SerializeObject(loginParams);
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingForFormServer(FormServers[0], loginParams);
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().HandleOfflineSyncFormsAsync();
                        LoginCommon<LoginCommonRequest, LoginCommonResponse>.SyncForms();
                    }
                    else
                    {
                        IsDone = true;
                        PasswordWrong?.Invoke();
                        StopIndicating();
                        return;
                    }
                }
                // With no repository to log into, this path finishes the login itself. It caches
                // the profile and shows the home view without going through
                // LoginResponseReceivedAsync.
                if (Repositories.Count == 0)
                {
                    // The profile key for the repository side. Cloud uses an empty string. An
                    // auto-login with double authentication builds it from the repositories and
                    // form servers selected in ServerContext. Every other case uses the context's
                    // RepoString.
                    var expectedRepoString = _context.IsConnectingToCloud ? "" :
                        IsAutoLogin && IsUsingDoubleAuthentication ? ProfileManager.GetRepoStringFrom(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories, Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Select(fs => fs.Url).ToList()) :
                        Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.RepoString;
                    // AccountId, when not blank, identifies the server. Otherwise the server URI
                    // string does. The same rule picks the profile key in several places below.
                    var expectedServer = string.IsNullOrWhiteSpace(_context.AccountId) ? BaseWebService.ServerUri.ToString() : _context.AccountId;
                    var profile = IsDemo ? ProfileManager.LastDemoLoginProfile : ProfileManager.GetLastLoginProfile(expectedServer, expectedRepoString);
                    if (profile == null)
                    {
                        profile = new LoginProfile();
                    }

                    // CacheProfileData fills and encrypts the profile in memory, and
                    // CacheCredentialData then saves it. The order matters because the save stores
                    // whatever the first call wrote.
                    await CacheProfileData(expectedRepoString, profile, expectedServer);
                    CacheCredentialData(profile);
                    ShowHomeView();
                }
            }

            if (Repositories.Count == 1)
            {
                // Password here may already be the LFDS cookie. The sender uses its argument when
                // it is non-empty and Password otherwise, so in both cases it sends the current
                // Password.
                CreateAndSendLoginWithDeviceTypeWS(Password);
            }

            return;
        }

        /// <summary>
        /// Parse the user settings for forms
        /// </summary>
        /// <returns></returns>
        private async Task<FormsLoginParam> ParseFormsUserSettings()
        {
            // Success is a false SendAsync result together with non-null response data. A minimal
            // forms record (logged in, Sid, email, name) is then built, stored and saved for
            // FormServers[0], which must exist.
            var wsObj = new Network.Forms.GetUserSettingsWS();

            if (!await wsObj.SendAsync() && wsObj.ResponseData != null)
            {
                #region handle responding to forms user settings
                FormsLoginParam param = new FormsLoginParam
                {
                    LoggedIn = true,
                    Sid = wsObj.ResponseData.Sid,
                    Email = wsObj.ResponseData.Email,
                    FullName = wsObj.ResponseData.Name
                };

                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.LoggedInFormsInformation = Newtonsoft.Json.JsonConvert.SerializeObject(param);
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().SaveSettingForFormServer(FormServers[0], param);
                return param;
                #endregion
            }
            else
            {
                //stop indicating the load
                StopIndicating();
                // On failure, the indicator stops and HasSetSessionKey is cleared. The next web
                // login then applies its cookies again instead of relying on a session that could
                // not be read.
                _context.HasSetSessionKey = false;
                return null;
            }
        }

        /// <summary>
        /// Parse the forms version
        /// </summary>
        /// <returns></returns>
        private async Task<string> ParseFormsVersion()
        {
            #region handle parsing forms version
            // Starts as an empty string, so a failed request gives "" rather than null.
            var responseData = "";
            var getFormsVersion = new GetFormsVersionWS();
            if (!await getFormsVersion.SendAsync())
            {
                responseData = getFormsVersion.ResponseData;
            }

            return responseData;
            #endregion
        }

        /// <summary>
        /// Parse the foorms CSRF token
        /// </summary>
        /// <returns></returns>
        private async Task<string> ParseFormsCSRFToken()
        {
            #region handle parsing forms CSRF Token
            // Like ParseFormsVersion, this returns the token only when the request succeeds and an
            // empty string otherwise.
            var responseData = "";
            var ws = new GetCSRFTokenWS();
            if (!await ws.SendAsync())
            {
                responseData = ws.ResponseData;
            }

            return responseData;
            #endregion
        }



        /// <summary>
        /// The dispatch path used for cloud logins, for servers without double authentication, and
        /// after a password change. The checks run in a fixed order: demo first, then one
        /// repository only, then one form server only, then neither with PA forms, and otherwise
        /// the combined request.
        /// </summary>
        private async void DoLogin()
        {
            if (IsDemo)
            {
                BaseWebService.ServerUri = new Uri("https://webdemo2.example/mobile/");
            }

            // The cloud session key stands in for Password when LFDS authentication is on and no
            // username was typed. The senders below also prefer a non-empty sessionKey over
            // Password even when a username was typed.
            string sessionKey = _context.CloudSessionKey;
            LoginProfile prevProfile = ProfileManager.LastLoginProfile;
            if (!string.IsNullOrEmpty(sessionKey) && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication && string.IsNullOrEmpty(Username))
            {
                Password = sessionKey;
            }
            // Forms count as supported if either the current region or the previous profile's
            // region supports them. When this is false on a cloud login, the senders clear the
            // forms target before sending.
            var formsSupported = _context.IsFormsSupportInCloudRegion(_context.AWSRegion) || _context.IsFormsSupportInCloudRegion(prevProfile?.Region);
            if (IsDemo)
            {
                CreateAndSendLoginWithDemoWS();
            }
            else if (Repositories.Count == 1 && FormServers.Count == 0)
            {
                CreateAndSendLoginWithDeviceTypeWS(sessionKey);
            }
            else if (FormServers.Count == 1 && Repositories.Count == 0)
            {
                CreateAndSendLoginToFormServerWs(sessionKey, formsSupported);
            }
            else if (FormServers.Count == 0 && Repositories.Count == 0 && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ShouldConnectToPaForms)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    var expectedServer = string.IsNullOrWhiteSpace(_context.AccountId) ? BaseWebService.ServerUri.ToString() : _context.AccountId;
                    var profile = ProfileManager.GetLastLoginProfile(expectedServer, "") ?? new LoginProfile();
                    await CacheProfileData("", profile, expectedServer);
                    CacheCredentialData(profile);
                    ShowHomeView();
                }
            }
            else
            {
                CreateAndSendLoginToServersWS(sessionKey, formsSupported);
            }
            // Indicating starts after dispatch, so the start message carries the web service the
            // sender has just stored in _inflightWebService.
            StartIndicating(_inflightWebService);
        }

        /// <summary>
        /// Sends a login to the one listed form server. ShouldUseAsync is false. The response goes
        /// to LoginResponseReceivedAsync, which is registered before Send.
        /// </summary>
        private void CreateAndSendLoginToFormServerWs(string sessionKey, bool formsSupportedInCloud)
        {
            var wsObj = new LoginToFormServerWS()
            {
                RequestData = new LoginToFormsRequest()
                {
                    formServer = FormServers[0],
                    username = Username,
                    password = !string.IsNullOrEmpty(sessionKey) ? sessionKey : Password,
                    isAutoLogin = IsAutoLogin
                },
                ShouldUseAsync = false
            };

            wsObj.AddResponseCallback(LoginResponseReceivedAsync);

            // On a cloud login to a region without forms support, formServer is cleared after the
            // request is built but before it is sent, so the request goes out without a forms
            // target.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && !formsSupportedInCloud)
            {
                wsObj.RequestData.formServer = null;
            }

            wsObj.Send();
            _inflightWebService = wsObj;
        }

        private void CreateAndSendLoginToServersWS(string sessionKey, bool formsSupportedInCloud)
        {
            // Sends one login covering both lists. The request refers to the same List objects as
            // FormServers and Repositories, not copies.
            var wsObj = new LoginToServersWS()
            {
                RequestData = new LoginToServersRequest()
                {
                    formServers = FormServers,
                    repositories = Repositories,
                    username = Username,
                    password = !string.IsNullOrEmpty(sessionKey) ? sessionKey : Password,
                    isAutoLogin = IsAutoLogin
                },
                ShouldUseAsync = false
            };

            wsObj.AddResponseCallback(LoginResponseReceivedAsync);

            // The same cloud rule as the single-forms sender, applied to the whole form server
            // list.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && !formsSupportedInCloud)
            {
                wsObj.RequestData.formServers = null;
            }

            wsObj.Send();
            _inflightWebService = wsObj;
        }

        private void CreateAndSendLoginWithDeviceTypeWS(string sessionKey)
        {
            // When RWS is on, an extra silent request is sent first, with CallLFMS set, no alert
            // and no callback. Only the second request reports back through
            // LoginResponseReceivedAsync and is stored as the in-flight service.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().IsRwsOn)
            {
                //Send RWS version with ShouldShowAlert set to false
                new LoginWithDeviceTypeWS()
                {
                    RequestData = new LoginRequest()
                    {
                        repository = Repositories[0],
                        username = Username,
                        password = !string.IsNullOrEmpty(sessionKey) ? sessionKey : Password,
                        isAutoLogin = IsAutoLogin
                    },
                    ShouldUseAsync = false,
                    ShouldShowAlert = false,
                    CallLFMS = true,
                }.Send();
            }

            //Send normal version that should show alert on error
            var wsObj = new LoginWithDeviceTypeWS()
            {
                RequestData = new LoginRequest()
                {
                    repository = Repositories[0],
                    username = Username,
                    password = !string.IsNullOrEmpty(sessionKey) ? sessionKey : Password,
                    isAutoLogin = IsAutoLogin
                },
                ShouldUseAsync = false
            };

            wsObj.AddResponseCallback(LoginResponseReceivedAsync);

            wsObj.Send();
            _inflightWebService = wsObj;
        }

        private void CreateAndSendLoginWithDemoWS()
        {
            // A demo login always targets the fixed demo repository and sends Password as typed.
            // Unlike the other senders, no session key is used.
            var wsObj = new LoginDemoWS
            {
                RequestData = new LoginRequest()
                {
                    repository = "LFMobileDemo2",
                    username = Username,
                    password = Password,
                    isAutoLogin = IsAutoLogin
                },
                ShouldUseAsync = false
            };
            wsObj.AddResponseCallback(LoginResponseReceivedAsync);
            wsObj.Send();
            _inflightWebService = wsObj;
        }

        /// <summary>
        /// The shared response handler for every login service sent here. It clears the in-flight
        /// service, works out the profile key, turns partial LoginToServersWS errors into a full
        /// error, and then either finishes a successful login or handles the error by its code or
        /// message.
        /// </summary>
        private async void LoginResponseReceivedAsync(IWebService wsObj = null)
        {
            _inflightWebService = null; //to clear the inflight webservice
            // The profile key. Cloud uses an empty string. Double authentication with one
            // repository pairs Repositories with the form servers stored in the last profile's
            // contract, so a LogInRepo login, whose form list was cleared, still finds the
            // combined profile. Otherwise the key comes from the current lists.
            string expectedRepoString = _context.IsConnectingToCloud ? "" :
                IsUsingDoubleAuthentication && Repositories.Count == 1 ? ProfileManager.GetRepoStringFrom(Repositories, ProfileManager.LastLoginProfile.Contract.FormServers) :
                ProfileManager.GetRepoStringFrom(Repositories, FormServers);
            // A LoginToServersWS reply can succeed as a call yet carry a combined error string. In
            // that case the session is logged out before the first repository's error is examined.
            if (wsObj.HasError == false && wsObj is LoginToServersWS && !string.IsNullOrWhiteSpace((wsObj as LoginToServersWS).ResponseData.CombinedErrorString))
            {
                //this has at least one non-retriable error
                LogOutOperation.LogOutActionAsync();

                var repo = (wsObj as LoginToServersWS)?.ResponseData.Repositories.FirstOrDefault();
                // Only the first repository's first error is checked. Source LAUTHSERV with code 8
                // sends the user to change their password instead of failing.
                if (repo != null && repo.Errors != null && repo.Errors.Count > 0 && repo.Errors[0].Source == ErrorSource.LAUTHSERV && repo.Errors[0].Code == 8)
                {
                    //someone needs to change password, hide the loading indicator and show the password dialog
                    StopIndicating();
                    ChangePassword();
                    return;
                }
                else
                {
                    // Any other partial error becomes a full error, with the combined string as
                    // the message and AddOn as the source. Because every LoginToServersWS error
                    // goes to the permission branch below, this ends as a wrong-password outcome.
                    wsObj.HasError = true;
                    wsObj.Error = new Model.Error()
                    {
                        Message = (wsObj as LoginToServersWS)?.ResponseData.CombinedErrorString,
                        Source = ErrorSource.AddOn
                    };
                }
            }

            if (wsObj.HasError == false)
            {
                #region set segment values
                // tmp holds the repository settings: the first repository of a combined reply, or
                // the device-type reply itself. The "is" checks also match subclasses. Services of
                // other types leave tmp null, which resets the settings below to their defaults.
                IRepositoryDC tmp = null;
                if (wsObj is LoginToServersWS)
                {
                    tmp = (wsObj as LoginToServersWS).ResponseData.Repositories?.FirstOrDefault();
                }
                if (wsObj is LoginWithDeviceTypeWS)
                {
                    tmp = (wsObj as LoginWithDeviceTypeWS).ResponseData;
                }

                // HideSearchStreaming is written on every successful login, true only when the
                // server says so. A value from an earlier login therefore does not carry over.
                if (tmp != null && tmp.HideSearchStreaming == true)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().HideSearchStreaming = true;
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().HideSearchStreaming = false;
                }
                #endregion

                #region Office Integration
                // When the repository reports a WOPI host, its settings are stored. The port
                // defaults to 80 and TLS to false when missing, and both are set only when a
                // repository server is given. Discovery is sent without waiting, and ExtList is
                // filled only when its reply succeeds.
                if (tmp != null && !string.IsNullOrEmpty(tmp.WOPIHost))
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost = tmp.WOPIHost;
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoServer = tmp.RepoServer ?? "";
                    if (!string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoServer))
                    {
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoPort = tmp.RepoPort.HasValue ? tmp.RepoPort.Value : 80;
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoUseTls = tmp.RepoUseTls.GetValueOrDefault();
                    }

                    //starting this non waitable call because it is not critical to app to get discoveryAction back synchronously
                    WOPIDiscoveryWS wsObj2 = new WOPIDiscoveryWS();
                    wsObj2.AddResponseCallback(delegate (IWebService<List<OfficeActionModel>> res)
                    {
                        if (!res.HasError)
                        {
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.ExtList = res.ResponseData.Select(oam => oam.Extension).ToList();
                        }
                    });
                    wsObj2.Send();

                    await Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddToTrustedHostListAsync(new Uri(tmp.WOPIHost).Host);
                }
                else
                {
                    // Without a WOPI host, host and repository server are reset to empty strings.
                    // The port and TLS values from a previous login stay as they were.
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.WOPIHost = "";
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().WOPISetting.RepoServer = "";
                }
                #endregion

                // A password warning with a positive day count asks the user whether to change the
                // password now. Example: 5 days fills the formatter with 5. Choosing Yes opens the
                // change dialog and returns before the profile is cached or any view is shown. No
                // continues the login.
                if (tmp != null && tmp.PasswordWarning == true && tmp.PasswordExpireDays > 0)
                {
                    // show warning, "your password will expire in X days"
                    var result = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = Strings.UI_WARNING,
                        Message = string.Format(Strings.UI_YOUR_PASSWORD_WILL_EXPIRE_IN_X_DAYS_WARNING_FORMATTER, tmp.PasswordExpireDays),
                        OKText = Strings.UI_YES,
                        CancelText = Strings.UI_NO
                    });

                    if (!result.IsCanceled)
                    {
                        //go to change password webview
                        StopIndicating();
                        ChangePassword();
                        return;
                    }
                }

                // The type must match exactly, so only a LoginWithProfileWS itself skips caching.
                // Every other response, including subclasses of that type, stores a fresh profile.
                if (wsObj.GetType() != typeof(LoginWithProfileWS))
                {
                    //logged in for the first time. Set up a profile for future login (Biometrics doesn't handle the initial login, so we will store a profile here)
                    var expectedServer = string.IsNullOrWhiteSpace(_context.AccountId) ? BaseWebService.ServerUri.ToString() : _context.AccountId;
                    // Picks the profile to update. Demo logins use the last demo profile. Double
                    // authentication with one repository uses the last profile as is. Otherwise
                    // the profile is looked up by server and repository key, and a new one is made
                    // when none exists.
                    var profile = IsDemo ? ProfileManager.LastDemoLoginProfile :
                        IsUsingDoubleAuthentication && Repositories.Count == 1 ? ProfileManager.LastLoginProfile :
                        ProfileManager.GetLastLoginProfile(expectedServer, expectedRepoString);
                    if (profile == null)
                    {
                        profile = new LoginProfile();
                    }

                    await CacheProfileData(expectedRepoString, profile, expectedServer);
                    CacheCredentialData(profile);
                }

                if (wsObj is LoginToServersWS && !string.IsNullOrWhiteSpace((wsObj as LoginToServersWS).ResponseData.CombinedErrorString))
                {
                    ShowHomeView((wsObj as LoginToServersWS).ResponseData.CombinedErrorString);
                }
                else
                {
                    ShowHomeView();
                }
            }
            else
            {
                if (wsObj.HasError)
                {
                    // Messages containing 9010 or 9534, and every LoginToServersWS error, are
                    // handled as lost access. The matching saved profile loses remember-me, and
                    // its password is also cleared unless biometrics still need it.
                    if (wsObj.Error.Message.Contains("9010") || wsObj is LoginToServersWS || wsObj.Error.Message.Contains("9534"))
                    {
                        //user no longer has permission to the server
                        var expectedServer = string.IsNullOrWhiteSpace(_context.AccountId) ? BaseWebService.ServerUri.ToString() : _context.AccountId;
                        var profile = ProfileManager.GetLastLoginProfile(expectedServer, expectedRepoString);
                        // Only a saved profile for the same username with remember-me on is
                        // changed. A profile for another user stays as it is.
                        if (profile != null && profile.Username == Username && profile.RememberMe)
                        {
                            profile.RememberMe = false;
                            if (!profile.LoginWithBiometrics)
                            {
                                profile.Password = null;
                            }
                            ProfileManager.SaveLoginProfile(profile);
                        }
                        if (PasswordWrong != null)
                        {
                            PasswordWrong.Invoke();
                        }
                        StopIndicating();
                        IsDone = true;
                    }
                    else if (wsObj.Error.Code == 2)
                    {
                        //the login credential is wrong
                        // if the user entered password, clear everything, if the user is using an existing password, clear remember me
                        foreach (var repo in _context.SelectedRepositories)
                        {
                            // Marks every selected repository found in AllRepositories so
                            // remember-me is turned off for it. Selected names missing from the
                            // dictionary are skipped.
                            if (_context.AllRepositories.ContainsKey(repo))
                            {
                                _context.AllRepositories[repo].DisableRememberMe = true;
                            }
                        }

                        if (DisableRememberMe != null)
                        {
                            DisableRememberMe.Invoke();
                        }

                        RememberMe = false;
                        // A failed auto-login is stopped quietly. Its alert is suppressed,
                        // auto-login and the stored password are cleared, and the saved profile is
                        // changed in the same way as the branch above, so the next attempt asks
                        // the user again.
                        if (IsAutoLogin)
                        {
                            wsObj.ShouldShowAlert = false;
                            IsAutoLogin = false;
                            Password = "";
                            var expectedServer = string.IsNullOrWhiteSpace(_context.AccountId) ? BaseWebService.ServerUri.ToString() : _context.AccountId;
                            var profile = ProfileManager.GetLastLoginProfile(expectedServer, expectedRepoString);
                            if (profile != null && profile.Username == Username && profile.RememberMe)
                            {
                                profile.RememberMe = false;
                                if (!profile.LoginWithBiometrics)
                                {
                                    profile.Password = null;
                                }
                                ProfileManager.SaveLoginProfile(profile);
                            }

                            StopIndicating();
                            IsDone = true;
                        }
                        else
                        {
                            // A typed password that the server rejects ends the login here, and the
                            // server's message is shown.
                            PasswordWrong?.Invoke();
                            StopIndicating();
                            IsDone = true;
                        }
                    }
                    else if (wsObj.Error.Code == 8)
                    {
                        //someone needs to change password, hide the loading indicator and show the password dialog
                        wsObj.ShouldShowAlert = false;
                        StopIndicating();
                        ChangePassword();
                    }
                    else if (wsObj.Error.Message.Contains("expired"))
                    {
                        // Only when an AccountExpired handler exists is the alert suppressed and
                        // the handler called. Either way the operation ends.
                        if (AccountExpired != null)
                        {
                            wsObj.ShouldShowAlert = false;
                            AccountExpired.Invoke();
                        }
                        StopIndicating();
                        IsDone = true;
                    }
                    else
                    {
                        StopIndicating();
                        IsDone = true;
                    }
                    // Every error outcome ends by publishing ResetEmbeddedWebViewMessage with
                    // HasError set, including the code 8 case that goes on to the change-password
                    // dialog.
                    Messenger.Publish(new ResetEmbeddedWebViewMessage(this) { HasError = true });
                }
            }

        }

        /// <summary>
        /// Fills the profile in memory: server, repository, username, flags, login type, encrypted
        /// credentials, and the SAML or web-login details. It may ask the user about biometrics
        /// first. It does not save the profile; CacheCredentialData does that.
        /// </summary>
        public async Task CacheProfileData(string repoString, LoginProfile profile, string normalServer)
        {
            // An empty server key falls back to AccountId, or to the server URI when AccountId is
            // blank.
            if (string.IsNullOrEmpty(normalServer))
            {
                normalServer = !string.IsNullOrWhiteSpace(_context.AccountId) ? _context.AccountId : BaseWebService.ServerUri.ToString();
            }

            profile.Server = IsDemo ? "https://webdemo2.example/mobile/" : normalServer;
            profile.Repository = IsDemo ? "LFMobileDemo2" : repoString;
            // Must run after Repository is set, because it updates the contract from that value.
            profile.UpdateContractFromRepository();

            profile.Username = Username;

            // Requests the fingerprint permission before deciding on the opt-in prompt. The result
            // is only one of the conditions below.
            var useBiometrics = await Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.UseFingerprint);

            var hasPromptedBiometrics = false;
            // The biometric prompt is considered only when biometrics are off, this is not an
            // auto-login, and the user was never prompted before. In addition, either exactly one
            // of the typed username and the web-view cloud username is set and a password exists,
            // or this is a cloud login. Example: username set, no cloud username, password set
            // gives true. Both usernames set gives false.
            var shouldCheckBiometrics = !profile.LoginWithBiometrics && !IsAutoLogin && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics
                    && (((!string.IsNullOrEmpty(Username) ^ !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudUserName)) && !string.IsNullOrEmpty(Password)) || Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud);

            if (shouldCheckBiometrics && useBiometrics && (HasFaceID || HasTouchID) && !IsDemo)
            {
                // HasPromptedBiometrics is set before the dialog appears, so the user is asked at
                // most once, even after declining.
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = hasPromptedBiometrics = true;
                var response = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                {
                    Title = GetBiometricString("TITLE"),
                    Message = GetBiometricString("OPTIN"),
                    OKText = Strings.UI_YES,
                    CancelText = Strings.UI_NO,
                });

                if (!response.IsCanceled)
                {
                    // Biometrics are set up only after the user agrees to both the opt-in and the
                    // terms dialog. Cancelling either leaves the profile unchanged.
                    var tacResponse = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new TACDialogViewModel()
                    {
                        Title = Strings.UI_TERMS_CONDITIONS_TITLE,
                        Message = Strings.MSG_TERMS_CONDITIONS_NOTE,
                        OKText = Strings.UI_ACCEPT,
                        CancelText = Strings.UI_CANCEL,
                    });
                    if (!tacResponse.IsCanceled)
                    {
                        await CheckBiometricsAsync(profile);
                    }
                }
            }

            // Computed before the lock. LoginWithBiometrics may have just been set to true by
            // CheckBiometricsAsync, and if so, enrolment alone is enough to keep the password.
            var shouldRememberPassword = RememberMe || IsAutoLogin || LoginWithBiometrics;

            // Locks the profile so these changes do not overlap with CacheCredentialData, which
            // locks the same object while saving it.
            lock (profile)
            {
                profile.RememberMe = RememberMe || IsAutoLogin;
                profile.LoginTime = DateTime.Now.Ticks;
                // Copies the operation's flag onto the profile. After a successful enrolment
                // above, both already hold true.
                profile.LoginWithBiometrics = LoginWithBiometrics;
                profile.ShouldShowBiometricOptIn = ShouldShowBiometricOptIn;
                profile.IsDemo = IsDemo;
                profile.LoginType = LoginType.Normal;

                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.ShowToggleBiometrics = true;

                // Read before anything is saved, so this is still the previous login's profile.
                // The reset checks below compare against it.
                var prevProfile = ProfileManager.LastLoginProfile;

                // A cloud login without a typed username is a SAML login. Web-view credentials are
                // stored only when both the username and the password are present, and the
                // password is encrypted with the profile's IV.
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && string.IsNullOrEmpty(Username))
                {
                    //using saml login
                    profile.LoginType = LoginType.CloudLogin;
                    var loginCloudUsername = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudUserName;
                    var loginCloudPassword = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudPassword;
                    if (!string.IsNullOrEmpty(loginCloudUsername) && !string.IsNullOrEmpty(loginCloudPassword))
                    {
                        profile.WebViewUsername = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudUserName;
                        profile.SSOProvider = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider;
                        profile.WebViewPassword = SecurityUtil.Encrypt(Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudPassword, profile.GetIvString());
                    }

                    if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SamlToken != null)
                    {
                        var newGlobalTrusteeId = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/globalid");
                        // When the SAML global id differs from the previous cloud profile's id,
                        // and biometrics were in use without being chosen during this login,
                        // biometrics are switched off and the user is told why.
                        if (prevProfile != null && prevProfile.LoginType == LoginType.CloudLogin && prevProfile?.GlobalTrusteeId != newGlobalTrusteeId && LoginWithBiometrics && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics && !hasPromptedBiometrics)
                        {
                            profile.LoginWithBiometrics = LoginWithBiometrics = false;
                            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = false;
                            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
                            {
                                Title = GetBiometricString("TITLE"),
                                Message = GetBiometricString("CHANGED_LOGIN_CLOUD"),
                                ShowCancel = false,
                            });
                        }
                        // Copies the identity, customer, email and region claims from the SAML
                        // token, plus the ACS endpoint, onto the profile for later logins.
                        profile.GlobalTrusteeId = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/globalid");
                        profile.CustomerId = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/customerid");
                        profile.CustomerEmail = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress");
                        profile.Region = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/awsregion");
                        profile.AcsEndPoint = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServiceEndpoints.ACS;
                    }
                }
                else if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication && string.IsNullOrEmpty(Username))
                {
                    //using web login
                    profile.LoginType = LoginType.LFDS;
                    var loginCloudUsername = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudUserName;
                    var loginCloudPassword = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudPassword;
                    // Web-login biometrics in use (not just enabled during this login) are reset
                    // when the previous login was a different type, a different web-view user, or a
                    // different server. Any of these means the stored credential no longer matches.
                    var newReset = prevProfile != null && LoginWithBiometrics && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics && !hasPromptedBiometrics
                        && (prevProfile.LoginType != LoginType.LFDS
                        || (!string.IsNullOrEmpty(loginCloudUsername) && (loginCloudUsername != prevProfile.WebViewUsername))
                        || prevProfile.Server != Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ServerUrl);
                    if (!string.IsNullOrEmpty(loginCloudUsername) && !string.IsNullOrEmpty(loginCloudPassword))
                    {
                        profile.WebViewUsername = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudUserName;
                        profile.SSOProvider = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider;
                        profile.WebViewPassword = SecurityUtil.Encrypt(Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CloudPassword, profile.GetIvString());
                        // Only the LFDS provider also stores the organization on the profile.
                        if (Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider == "LFDS")
                        {
                            profile.LFDSOrganization = Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().Organization;
                        }
                    }

                    if (newReset)
                    {
                        profile.LoginWithBiometrics = LoginWithBiometrics = false;
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = false;
                        DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel()
                        {
                            Title = GetBiometricString("TITLE"),
                            Message = GetBiometricString("CHANGED_LOGIN"),
                            ShowCancel = false,
                        });
                    }
                }

                // The encrypted password is kept unless Password is blank, or it should not be
                // remembered and the type is not LFDS. Example: RememberMe, auto-login and
                // biometrics all off with type Normal gives null. The same flags with type LFDS
                // still store the encrypted value.
                profile.Password = string.IsNullOrWhiteSpace(Password) || (!shouldRememberPassword && profile.LoginType != LoginType.LFDS) ? null
                    : SecurityUtil.Encrypt(Password, profile.GetIvString());
                // With double authentication on a server other than the cloud, the repository
                // credentials copy the main username and the already-encrypted password.
                if (Repositories.Count > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportDoubleAuthentication && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
                {
                    profile.RepoUsername = profile.Username;
                    profile.RepoPassword = profile.Password;
                }
                if (FormServers.Count > 0 && Mvx.IoCProvider.Resolve<IUserSettingsManager>().ServerSupportDoubleAuthentication && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
                {
                    profile.FormsUsername = profile.Username;
                    // For an LFDS web login with cookies applied, the forms password is the five
                    // LFDS cookies joined by semicolons in a fixed order (STSAuth, forms auth,
                    // ASPX auth, LM auth, session id) and then encrypted. Code reading it must
                    // split it in that order.
                    if (profile.Password != null && _context.IsUsingLfdsAuthentication && _context.HasSetSessionKey)
                    {
                        //using web login to login to forms
                        StringBuilder sb = new StringBuilder();
                        sb.Append(_context.LFDSCookies.STSAuth).Append(";").Append(_context.LFDSCookies.LFFormsAuth).Append(";").Append(_context.LFDSCookies.ASPXAuth).Append(";")
                            .Append(_context.LFDSCookies.LMAuth).Append(";").Append(_context.LFDSCookies.ASPNetSessionId);
                        profile.FormsPassword = SecurityUtil.Encrypt(sb.ToString(), profile.GetIvString());
                    }
                    else
                    {
                        profile.FormsPassword = profile.Password;
                    }
                }
                else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && profile.Password != null)
                {
                    profile.Password = EncryptPAPassword(profile);
                }
            }

        }

        private void CacheCredentialData(LoginProfile profile)
        {
            lock (profile)
            {
                try
                {
                    // Cloud logins also store the serialized repository list response on the
                    // profile, when one is available, before saving.
                    if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
                    {
                        var repoListResponse = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetRepoListResponse();

                        if (repoListResponse != null)
                        {
                            profile.LoginRepoAndFormsInfo = Newtonsoft.Json.JsonConvert.SerializeObject(repoListResponse);
                        }
                    }

                    ProfileManager.SaveLoginProfile(profile);
                }
                catch (Exception)
                {
                    // Failed to save login profile - Biometrics not saved, but regular login still works.
                }
            }
        }

        /// <summary>
        /// Finishes the login and navigates. It starts forms polling, fills in empty server
        /// selections from settings, sends the Segment events for cloud logins, and then shows the
        /// repository home or the forms home. errorMessageToShow is passed to the first view.
        /// </summary>
        private void ShowHomeView(string errorMessageToShow = "")
        {
            Mvx.IoCProvider.Resolve<IFormManager>().Poll(null);
            // The task-count polling starts only when forms are logged in and the app is not
            // running as an extension.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn && !BaseApp.IsExtension)
            {
                PollTaskCountOperation.StartPolling();
            }

            // A repository login with nothing selected records the logged-in repository name, so
            // later code sees a selection.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn && _context.SelectedRepositories.Count == 0)
            {
                _context.SelectedRepositories.Add(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName);
            }

            // Locks the logged-in servers collection while reading it. Each key becomes the known
            // FormServer from AllFormServers, or a new FormServer holding only that URL.
            lock (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers)
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0 && _context.SelectedFormServers.Count == 0)
                {
                    _context.SelectedFormServers.AddRange(Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Select(fss =>
                        Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers.ContainsKey(fss.Key)
                            ? Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers[fss.Key]
                            : new FormServer() { Url = fss.Key }));
                }
            }

            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetSegmentAccessKey();
                var segment = Mvx.IoCProvider.Resolve<ISegmentService>();
                segment.UpdateIds();

                IDictionary<string, object> trackProperties = new Dictionary<string, object>
                {
                    { "accountId", segment.GroupId },
                    { "UserId", segment.UserId },
                };
                // The event type comes from the selection counts. Example: no form servers and one
                // repository gives Repo. One form server and no repositories gives Form. Any other
                // mix, such as two repositories and no form servers, gives Both.
                if (_context.SelectedFormServers.Count == 0 && _context.SelectedRepositories.Count == 1)
                {
                    trackProperties.Add("Type", "Repo");
                    trackProperties.Add("RepoId", segment.RepositoryId);
                    trackProperties.Add("Mobile OS", BaseApp.Platform.ToString());
                }
                else if (_context.SelectedFormServers.Count == 1 && _context.SelectedRepositories.Count == 0)
                {
                    trackProperties.Add("Type", "Form");
                    trackProperties.Add("FormId", segment.FormId);
                    trackProperties.Add("Mobile OS", BaseApp.Platform.ToString());
                    trackProperties.Add("Forms Type", Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA ? "PA" : "Legacy");
                }
                else
                {
                    trackProperties.Add("Type", "Both");
                    trackProperties.Add("RepoId", segment.RepositoryId);
                    trackProperties.Add("FormId", segment.FormId);
                    trackProperties.Add("Mobile OS", BaseApp.Platform.ToString());
                    trackProperties.Add("Forms Type", Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA ? "PA" : "Legacy");
                }
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(segment.UserId, "LoggedInMobile", trackProperties, segment.AccessKey);

                IDictionary<string, object> screenProperties = new Dictionary<string, object>
                {
                    { "accountId", segment.GroupId },
                    { "UserId", segment.UserId },
                };
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Screen(segment.UserId, "MobileLoginPageViewer", screenProperties);
            }

            if (BaseApp.Platform == PlatformType.Windows)
            {
                Mvx.IoCProvider.Resolve<IContextManager>().EnsureFormsLFDSCookiesAreSet();
            }

            // Repository logins and demo logins open the repository home. Every other login opens
            // the forms task list.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn || IsDemo)
            {
                ShowHomeViewForRepository(errorMessageToShow);
            }
            else
            {
                ShowHomeViewForFormServer(errorMessageToShow);
            }
        }

        /// <summary>
        /// Shows ShowFirstView if set, otherwise the task list with the error message. It then runs
        /// the post-login steps, and PclTimer schedules one more StopIndicating later on.
        /// </summary>
        private async void ShowHomeViewForFormServer(string errorMessageToShow)
        {
            if (ShowFirstView != null)
            {
                ShowFirstView.Invoke();
            }
            else
            {
                await ShowViewModel.Invoke(typeof(TaskListingViewModel), new TaskListingViewModelParameter()
                {
                    HighlightedGroupId = 0,
                    HighlightedChildId = 0,
                    StackType = ViewModelStackType.Tasks,
                    ErrorMessage = errorMessageToShow
                });
            }

            DoPostLogin();
            new PclTimer(state => StopIndicating(), null, 1000, 0);
        }

        private void ShowHomeViewForRepository(string errorMessageToShow)
        {
            // The view is built only after the root entry has been resolved, shortcuts included,
            // so the listing below uses the real root folder.
            GetRootEntryInfoThen(async () =>
            {
                var rootEntry = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry;
                if (Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel != null)
                {
                    Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel.RepositoryFolder = rootEntry;
                }

                // Gets the root folder's listing sorted by name. The root entry is set as its
                // parent when the listing has none.
                _folderListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(rootEntry.Entity.EntryID), true, true, null, SortType.Name_Asc_Repo);
                if (_folderListing.ParentEntry == null)
                {
                    _folderListing.ParentEntry = rootEntry;
                }

                if (ShowFirstView != null)
                {
                    ShowFirstView.Invoke();
                }
                else
                {
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsLandingPageEnabled)
                    {
                        await ShowViewModel.Invoke(typeof(CustomSearchLandingViewModel), new CustomSearchLandingParameter()
                        {
                            StackType = ViewModelStackType.CustomSearchLanding,
                            HighlightedGroupId = 0,
                            HighlightedChildId = 0,
                            ErrorMessage = errorMessageToShow
                        });
                    }
                    else
                    {
                        await ShowViewModel.Invoke(typeof(FolderListingViewModel), new EntryListingViewModelParameter()
                        {
                            ErrorMessage = errorMessageToShow,
                            ShowDocument = true,
                            ShowFolder = true,
                            ListingID = _folderListing.ListingID,
                            HighlightedGroupId = _context.SelectedFormServers.Count,
                            HighlightedChildId = 0,
                            StackType = ViewModelStackType.Browser
                        });
                    }
                    // Downloads the first page only when the default view was shown. A custom
                    // ShowFirstView skips it.
                    _folderListing.DownloadPage(0);
                }

                DoPostLogin();
                new PclTimer(state => StopIndicating(), null, 1000, 0);
            });
        }

        /// <summary>
        /// Requests the root entry's info. On each reply, if the root is a shortcut with a positive
        /// target, the root is replaced by the target entry and the request is sent again. Example:
        /// a root that is a shortcut to entry 42 is swapped for entry 42 and checked again. The
        /// action runs once a non-shortcut root is reached, and the reply's error state is not
        /// checked.
        /// </summary>
        private void GetRootEntryInfoThen(Action action)
        {
            var wsObj = new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest()
                {
                    entryIds = new List<int>() { Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID }
                },
                ShouldUseAsync = false,
                ShouldShowAlert = false
            };
            wsObj.AddResponseCallback((IWebService<GetListingPageResponse> result) =>
            {
                if (Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.IsShortcut && Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.ShortcutTgtID > 0)
                {
                    Mvx.IoCProvider.Resolve<IContextManager>().RootEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.ShortcutTgtID, null);
                    GetRootEntryInfoThen(action);
                    return;
                }
                action.Invoke();
            });
            wsObj.Send();
        }

        /// <summary>
        /// The shared end of a successful login. It runs the registered post-login actions, stores
        /// the PA forms cookies, fetches PA account info without waiting on cloud logins, and marks
        /// the operation done.
        /// </summary>
        private void DoPostLogin()
        {
            Mvx.IoCProvider.Resolve<IContextManager>().ExecutePostLoginActions();
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.PAFormsCookies.StoreCookies();
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                new GetPAAccountInfoWS().Send();
            }
            StopIndicating();
            IsDone = true;
        }

        /// <summary>
        /// Publishes a start-progress message that holds _inflightWebService and a reference to
        /// this operation. The message takes the service from the field.
        /// </summary>
        public void StartIndicating(Obnevio.Mobile.Core.Network.IWebService ws)
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ProgressingViewMessage(this)
            {
                action = ProgressingViewMessage.ProgressAction.StartProgress,
                InflightWebService = _inflightWebService,
                logInOperation = this,
            });
        }

        /// <summary>
        /// Publishes an end-progress message. Several paths call it more than once, for example
        /// DoPostLogin and then the delayed timer.
        /// </summary>
        public void StopIndicating()
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ProgressingViewMessage(this)
            {
                action = ProgressingViewMessage.ProgressAction.EndProgress,
            });
        }

        // when the password has expired, show a dialog on top of this instance of the login webview
        private void ChangePassword()
        {
            // Shows the change-password dialog. Cancel ends the operation. Otherwise the change is
            // sent. A failure opens the dialog again, which repeats until success or cancel.
            // Success stores the new password and calls DoLogin directly, not Start, so the
            // forms-first path and the cookie sync are not run again.
            DialogViewPresenter.ShowDialog<ChangePasswordDialogResult>(new ChangePasswordDialogViewModel(), async delegate (ChangePasswordDialogResult result)
            {
                if (result.IsCanceled)
                {
                    IsDone = true;
                }
                else
                {
                    //send the change password request behind the scene
                    ChangePasswordWS wsObj = new ChangePasswordWS()
                    {
                        RequestData = new ChangePasswordRequest()
                        {
                            username = Username,
                            newpassword = result.NewPassword,
                            oldpassword = result.OldPassword
                        }
                    };
                    await wsObj.SendAsync();
                    if (wsObj.HasError)
                    {
                        ChangePassword();
                    }
                    else
                    {
                        Password = result.NewPassword;
                        DoLogin();
                    }
                }
            });
        }

        /// <summary>
        /// Attempt to check biometrics
        /// </summary>
        /// <param name="profile"></param>
        /// <returns>True when the biometric check succeeded or the platform is iOS.</returns>
        private async Task<bool> CheckBiometricsAsync(LoginProfile profile)
        {
            bool success = false;
            // On iOS the result counts as success before device authentication is asked, according
            // to the existing comment.
            if (BaseApp.Platform == PlatformType.iOS)
            {
                //for iOS, we disable in device touchid, we just need the result from app.
                success = true;
            }
            // Callbacks in order: success, cancel, error, not enrolled, too many tries. Only
            // success changes the profile, and only cancel ends the operation. Too many tries
            // starts this check again, so it can repeat until another callback is reached.
            await Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(
                GetBiometricString("CHECK"),
                () =>
                {
                    success = true;
                    profile.LoginWithBiometrics = LoginWithBiometrics = true;
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UseBiometrics = true;
                    // On success the password is encrypted for storage: the PA bundle for PA
                    // users, the plain password when it is non-blank or the type is LFDS, and null
                    // otherwise. The profile is then saved, and any save error is ignored.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                    {
                        profile.Password = EncryptPAPassword(profile);
                    }
                    else if (!string.IsNullOrWhiteSpace(Password) || profile.LoginType == LoginType.LFDS)
                    {
                        profile.Password = SecurityUtil.Encrypt(Password, profile.GetIvString());
                    }
                    else
                    {
                        profile.Password = null;
                    }

                    try
                    {
                        ProfileManager.SaveLoginProfile(profile);
                    }
                    catch (Exception) { }

                    ShowToast(GetBiometricString("OPTION_ENABLE"), ToastType.Default, ToastDuration.Long);
                },
                () =>
                {
                    //user canceled login
                    StopIndicating();
                    IsDone = true;
                },
                error =>
                {
                    //user has an error
                },
                () =>
                {
                    //user has not enrolled
                },
                async () =>
                {
                    //user has tried to many times
                    await CheckBiometricsAsync(profile);
                }
            );

            return success;
        }

        /// <summary>
        /// Passes the key, such as "TITLE" or "OPTIN", to IDeviceUtil and returns the text it gives
        /// for that key.
        /// </summary>
        public string GetBiometricString(string input)
        {
            return Mvx.IoCProvider.Resolve<IDeviceUtil>().BiometricString(input);
        }

        /// <summary>
        /// Property for if the device has FaceID
        /// </summary>
        public bool HasFaceID
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IDeviceUtil>().HasFaceID;
            }
        }

        /// <summary>
        /// Property for if the device has smartlock or touchid
        /// </summary>
        public bool HasTouchID
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IDeviceUtil>().HasTouchID;
            }
        }

        /// <summary>
        /// Encrypt a PA account Username/Password in LoginProfile to store in the keyring
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        private byte[] EncryptPAPassword(LoginProfile profile)
        {
            // Joins the password and the three PA cookies (APPSTS, API key, API id) with
            // semicolons, then encrypts the result with the profile's IV. Example: password "p"
            // gives the plaintext "p;" followed by the three cookie values separated by
            // semicolons. Code reading it must split it in the same order.
            StringBuilder sb = new StringBuilder();
            sb.Append(this.Password).Append(";").Append(_context.PAFormsCookies.APPSTS).Append(";").Append(_context.PAFormsCookies.APIKEY).Append(";").Append(_context.PAFormsCookies.APIID);
            return SecurityUtil.Encrypt(sb.ToString(), profile.GetIvString());
        }

        #endregion
    }
}
