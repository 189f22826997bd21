using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Operation.OfflineOperation;
using Obnevio.Mobile.Core.ViewModel.Login;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Holds the signed-in session state shared across the app: the server context, the folder
    /// navigation stack and the actions deferred until login completes.
    /// </summary>
    public class ContextManager : IContextManager
    {

        //Singleton
        private static ContextManager _instance;

        public static ContextManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ContextManager();
                }

                return _instance;
            }
        }

        private ServerContext _serverContext;
        private readonly Stack<Entry> _folderStack = new Stack<Entry>();
        private readonly List<Action> _postLoginActions = new List<Action>();


        private string _matchServer, _matchRepository, _matchFormsServer;
        private bool _matchDemoMode;

        public ContextManager()
        {
            // The strong reference keeps this handler subscribed for the life of the messenger.
            // The subscription token is not kept, so it is never removed.
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<LogoutMessage>(HandleLogout, MvxReference.Strong);
        }

        private void HandleLogout(LogoutMessage message)
        {
            // This uses the same lock as every folder stack member, so a logout cannot interleave
            // with a push or pop.
            lock (_folderStack)
            {
                _folderStack.Clear();
            }
            PollDocChangeOperation.StopPolling();
        }

        /// <summary>
        /// The context is created on first read, so this getter never returns null.
        /// </summary>
        public ServerContext ServerContext
        {
            get
            {
                if (_serverContext == null)
                {
                    _serverContext = new ServerContext();
                }
                return _serverContext;
            }
            private set { ;}
        }

        public static bool JustLoggedOut { get; set; }

        public static bool ShouldPreventWindowsAuthAutologin { get; set; }

        public static bool AppSessionTimedOut { get; set; }

        public static bool DeviceBlockedOut { get; set; }

        public bool ShouldCancelAutoLogIn { get; set; }

        public static bool IsAppStarted { get; set; }

        public bool ShouldLogOutImmediately { get; set; }

        public Entry CurrentlyOpenedEntry { get; set; }

        //this is entry ID 1. This gets replaced only when multiple repositories are on the repository page
        public Entry RootEntry { get; set; }

        public static bool JustNetworkFailed { get; set; }

        public void PushFolder(Entry entry)
        {
            lock (_folderStack)
            {
                _folderStack.Push(entry);
            }
        }

        /// <summary>
        /// Precondition: the stack is not empty. Peek throws InvalidOperationException otherwise,
        /// so check FolderStackEmpty first.
        /// </summary>
        public Entry CurrentFolder
        {
            get
            {
                lock (_folderStack)
                {
                    return _folderStack.Peek();
                }
            }
        }

        /// <summary>
        /// Pop also throws InvalidOperationException on an empty stack.
        /// </summary>
        public void PopFolder()
        {
            lock (_folderStack)
            {
                _folderStack.Pop();
            }
        }

        public bool FolderStackEmpty
        {
            get
            {
                lock (_folderStack)
                {
                    return _folderStack.Count == 0;
                }
            }
        }

        public LoginParameter PendingLoginParameter { get; set; }

        public int NewRootIdFromUrl { get; set; }

        /// <summary>
        /// Clear actions that need to happen after login.
        /// </summary>
        public void ClearPostLoginActions()
        {
            _postLoginActions.Clear();
        }

        /// <summary>
        /// Executes after the login process has completed. This method does not get called if login
        /// fails. This clears post login actions after in all cases.
        /// </summary>
        public void ExecutePostLoginActions()
        {
            //support for login intent. Do this before executing post login actions because we check those and clear
            //them relative to the login intent.
            var criteriumMatched = IsCriteriumMatched(_matchServer, _matchRepository, _matchFormsServer, _matchDemoMode);

            // Only the server and repository criteria are reset here. The forms server and demo
            // mode criteria stay until the next SetMatchCriterium call.
            _matchServer = null;
            _matchRepository = null;

            if (criteriumMatched)
            {
                try
                {
                    // One throwing action ends the loop. The later actions are skipped and the
                    // exception is swallowed.
                    foreach (var action in _postLoginActions)
                    {
                        action();
                    }
                }
                catch
                {
                    //Do nothing.
                }
            }

            // This runs whether or not the criteria matched, so unmatched actions are discarded
            // rather than kept for the next login.
            ClearPostLoginActions();
        }

        /// <summary>
        /// Adds an action to execute after the login process.
        /// </summary>
        /// <param name="action"></param>
        public void AddPostLoginAction(Action action)
        {
            // Actions run in the order they were added.
            _postLoginActions.Add(action);
        }

        /// <summary>
        ///     Sets the criteria that the server context must match before the post login actions run.
        /// </summary>
        /// <param name="server">Server name, e.g., "foo"</param>
        /// <param name="repo">Repository name, e.g., "bar"</param>
        /// <param name="formsServer">Forms server name, e.g., "bob"</param>
        public void SetMatchCriterium(string server, string repo, string formsServer, bool demoMode)
        {
            _matchServer = server;
            _matchRepository = repo;
            _matchFormsServer = formsServer;
            _matchDemoMode = demoMode;
        }

        /// <summary>
        /// Checks whether the server context matches the given parameters. Returns true if and only if
        /// all of the given parameters matches the server context. If multiple parameters are given,
        /// they must all match the server context.
        /// For example, if the server context is "bar" on "foo", then "foo", will cause match.
        /// "foo/bar" will match and "bar" will match as well.
        /// </summary>
        /// <param name="server">The server to check.</param>
        /// <param name="repo">The repo to check.</param>
        /// <param name="formsServer">The forms server to check.</param>
        public bool IsCriteriumMatched(string server, string repo, string formsServer, bool demoMode)
        {
            var serverHost = "";
            var accountId = "";
            if (!string.IsNullOrWhiteSpace(server))
            {
                if (server.IsValidAccountId())
                {
                    // If server contains account id, we are in Cloud
                    accountId = server;
                }
                else
                {
                    // Else, we are in LFDS, get the Uri of the server
                    try
                    {
                        // A relative or malformed string throws here and is treated as no match.
                        var uriBuilder = new Uri(server);
                        serverHost = uriBuilder.Host;
                    }
                    catch (Exception)
                    {
                        // this string doesn't parse as an URI.
                        return false;
                    }
                }
            }

            var repoName = repo;
            var formsServerUri = formsServer;
            var demoUsed = demoMode;
            // When the criteria host is a cloud host, the host comparison below is skipped.
            var isCloudCriteria = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.IsCloudHost(serverHost);
            // When server, repository and forms server are all blank, nothing is compared, not
            // even demo mode, and the method returns true.
            if (!string.IsNullOrWhiteSpace(serverHost) || !string.IsNullOrWhiteSpace(repoName) || !string.IsNullOrWhiteSpace(accountId) || !string.IsNullOrWhiteSpace(formsServerUri))
            {
                if (!string.IsNullOrWhiteSpace(accountId) && Instance.ServerContext.AccountId != accountId)
                {
                    return false;
                }
                if (!isCloudCriteria && !string.IsNullOrWhiteSpace(serverHost) && !string.Equals(BaseWebService.ServerUri.Host, serverHost, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(repoName) && !string.Equals(MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, repoName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(formsServerUri))
                {
                    var isPersonalAdministration = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;
                    // Form server uri matching is only need when we logged in through form server.
                    var isFormsServer = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn;
                    // The addresses are compared by scheme, server and path, without a trailing
                    // slash. Both Uri constructors throw UriFormatException on an unparseable
                    // address, which is treated as a different address.
                    var compareResult = -1;
                    try
                    {
                        var serverUriInUserSetting = new Uri(MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl.TrimEnd('/'));
                        var formsServerInCriteria = new Uri(formsServerUri.TrimEnd('/'));
                        compareResult = Uri.Compare(serverUriInUserSetting, formsServerInCriteria, UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.CurrentCultureIgnoreCase);
                    }
                    catch (UriFormatException)
                    {
                    }

                    // Personal administration matches any forms server. Otherwise the user must be
                    // logged in through forms and the two addresses must compare equal.
                    if (!isPersonalAdministration && !(isFormsServer && compareResult == 0))
                    {
                        return false;
                    }
                }
                if (MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode != demoUsed)
                {
                    return false;
                }
            }
            return true;
        }

        public void EnsureFormsLFDSCookiesAreSet()
        {
            // Only the first selected forms server's SSO setting is checked, and every cookie must
            // have been found before any is copied.
            if (ServerContext.SelectedFormServers.Count > 0 &&
                BaseWebService.FormsServerUri != null &&
                ServerContext.SelectedFormServers[0].UseSSO && ServerContext.LFDSCookies.FoundAllCookies)
            {
                var cookieManager = Mvx.IoCProvider.Resolve<IHttpService>();

                // Each cookie is copied only when the forms server has none or an empty one, so
                // cookies it already holds are never overwritten.
                if (string.IsNullOrEmpty(cookieManager.GetCookie(BaseWebService.FormsServerUri, "STSAuth")))
                {
                    cookieManager.SetCookie(BaseWebService.FormsServerUri, "STSAuth", ServerContext.LFDSCookies.STSAuth);
                }

                if (string.IsNullOrEmpty(cookieManager.GetCookie(BaseWebService.FormsServerUri, ".LFFORMSAUTH")))
                {
                    cookieManager.SetCookie(BaseWebService.FormsServerUri, ".LFFORMSAUTH", ServerContext.LFDSCookies.LFFormsAuth);
                }

                if (string.IsNullOrEmpty(cookieManager.GetCookie(BaseWebService.FormsServerUri, ".ASPXAUTH")))
                {
                    cookieManager.SetCookie(BaseWebService.FormsServerUri, ".ASPXAUTH", ServerContext.LFDSCookies.ASPXAuth);
                }

                if (string.IsNullOrEmpty(cookieManager.GetCookie(BaseWebService.FormsServerUri, "LMAuth")))
                {
                    cookieManager.SetCookie(BaseWebService.FormsServerUri, "LMAuth", ServerContext.LFDSCookies.LMAuth);
                }

                if (string.IsNullOrEmpty(cookieManager.GetCookie(BaseWebService.FormsServerUri, "ASP.NET_SessionId")))
                {
                    cookieManager.SetCookie(BaseWebService.FormsServerUri, "ASP.NET_SessionId", ServerContext.LFDSCookies.ASPNetSessionId);
                }
            }
        }
    }
}
