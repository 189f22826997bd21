using System;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Navigation;
using static Obnevio.Mobile.Core.Operation.LogInOperation;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    /// <summary>
    /// Base of the sign-in screens. It holds what every sign-in screen shares: the remember-me
    /// flag, the saved profiles, the progress shown while a request runs, the repository and forms
    /// server items a user picks to sign in, the automatic sign-in with a remembered profile, and
    /// the scripts sent to the embedded cloud sign-in page.
    /// </summary>
    public abstract class BaseLoginViewModel : BaseViewModel, IWebServiceIndicator
    {
        /// <summary>
        /// Shown in a password box in place of a remembered password. The real password never
        /// reaches the screen; a sign-in that still carries the placeholder decrypts the saved one.
        /// </summary>
        public const string PASSWORD_PLACEHOLDER = "**********";

        private bool _rememberMe;
        private string _repoPassword;
        private string _indicatorToken;

        protected BaseLoginViewModel(IMvxNavigationService navigationService = null)
            : base(navigationService)
        {
        }

        /// <summary>
        /// Resolves a registered manager or service.
        /// </summary>
        protected T GetObjectManager<T>() where T : class
        {
            return Mvx.IoCProvider.Resolve<T>();
        }

        /// <summary>
        /// The saved sign-in profiles.
        /// </summary>
        public ILoginProfileManager ProfileManager => GetObjectManager<ILoginProfileManager>();

        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                _rememberMe = value;
                RaisePropertyChanged(() => RememberMe);
            }
        }

        public virtual string Title => Strings.UI_LOG_IN;

        /// <summary>
        /// Label of the button that signs in.
        /// </summary>
        public virtual string LoginText => Strings.UI_LOG_IN;

        public virtual string RepoPassword
        {
            get => _repoPassword;
            set
            {
                _repoPassword = value;
                RaisePropertyChanged(() => RepoPassword);
                RaisePropertyChanged(() => CanLogin);
            }
        }

        /// <summary>
        /// True when the entered credentials are enough to sign in. A screen that collects more
        /// than the repository password says so itself.
        /// </summary>
        public virtual bool CanLogin => !string.IsNullOrWhiteSpace(RepoPassword);

        /// <summary>
        /// Set once the user has changed the cloud account id that the last profile held.
        /// </summary>
        public bool AccountIdHasBeenEdited { get; set; }

        /// <summary>
        /// Set once the user has changed the cloud customer id that the last profile held.
        /// </summary>
        public bool CustomerIdHasBeenEdited { get; set; }

        #region Web service indicator

        /// <summary>
        /// Shows one progress dialog while requests run; a second request reuses the open one.
        /// </summary>
        public virtual void StartIndicating(IWebService ws)
        {
            if (_indicatorToken == null)
            {
                _indicatorToken = ShowProgressDialog(Strings.UI_CONNECTING, "", null, false);
            }
        }

        public virtual void StopIndicating(IWebService ws)
        {
            if (_indicatorToken != null)
            {
                var token = _indicatorToken;
                _indicatorToken = null;
                CloseDialog(token);
            }
        }

        #endregion

        /// <summary>
        /// Called by the view when it comes back after a sign-out or an expired session; every
        /// binding is refreshed, since the sign-out cleared the state behind them.
        /// </summary>
        public virtual void ShowFromLogOut()
        {
            RaiseAllPropertiesChanged();
        }

        #region Repository and forms server items

        private ServerContext Context => GetObjectManager<IContextManager>().ServerContext;

        /// <summary>
        /// Position of the selected repository among the repositories the server listed, or -1
        /// when none is selected.
        /// </summary>
        public int SelectedRepositoryIndex
        {
            get
            {
                var context = Context;
                if (context.SelectedRepositories.Count == 0)
                {
                    return -1;
                }
                return context.AllRepositories.Values.ToList()
                    .FindIndex(r => string.Equals(r.Name, context.SelectedRepositories[0], StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Position of the selected forms server among the forms servers the server listed, or -1
        /// when none is selected.
        /// </summary>
        public int SelectedFormsServerIndex
        {
            get
            {
                var context = Context;
                if (context.SelectedFormServers.Count == 0)
                {
                    return -1;
                }
                return context.AllFormServers.Values.ToList()
                    .FindIndex(s => string.Equals(s.Url, context.SelectedFormServers[0].Url, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Selects the repository at <paramref name="index"/> and signs in to it with the
        /// remembered profile. An index outside the list does nothing.
        /// </summary>
        protected void OnRepositoryItemClicked(int index)
        {
            var context = Context;
            var repositories = context.AllRepositories.Values.ToList();
            if (index < 0 || index >= repositories.Count)
            {
                return;
            }
            context.SelectedRepositories.Clear();
            context.SelectedRepositories.Add(repositories[index].Name);
            RaisePropertyChanged(() => SelectedRepositoryIndex);

            var profile = ProfileManager.LastLoginProfile;
            if (profile == null)
            {
                return;
            }
            LogInWithProfile(profile.RepoUsername ?? profile.Username, profile.RepoPassword ?? profile.Password, profile.GetIvString())
                ?.SetRepository().Build().LogIn();
        }

        /// <summary>
        /// Selects the forms server at <paramref name="index"/> and signs in with the remembered
        /// profile to it and to the selected repository, if any. Without a forms server (index -1)
        /// the automatic sign-in goes to the selected repository.
        /// </summary>
        protected void OnFormsServerItemClicked(int index)
        {
            var context = Context;
            var formServers = context.AllFormServers.Values.ToList();
            if (index < 0 || index >= formServers.Count)
            {
                TryAutoLogin(index < 0, null, false);
                return;
            }
            context.SelectedFormServers.Clear();
            context.SelectedFormServers.Add(formServers[index]);
            BaseWebService.FormsServerUri = new Uri(formServers[index].Url);
            RaisePropertyChanged(() => SelectedFormsServerIndex);

            var profile = ProfileManager.LastLoginProfile;
            if (profile == null)
            {
                return;
            }
            LogInWithProfile(profile.FormsUsername ?? profile.Username, profile.FormsPassword ?? profile.Password, profile.GetIvString())
                ?.SetFormsServer().SetRepository().Build().LogIn();
        }

        /// <summary>
        /// Prepares a sign-in with a saved user name and encrypted password. When the saved
        /// password cannot be decrypted, remember-me is turned off and null is returned, so the
        /// user signs in by hand.
        /// </summary>
        private LogInOperationBuilder LogInWithProfile(string username, byte[] encryptedPassword, string iv)
        {
            string password;
            try
            {
                password = encryptedPassword == null ? "" : SecurityUtil.Decrypt(encryptedPassword, iv);
            }
            catch (Exception)
            {
                RememberMe = false;
                return null;
            }

            Func<Type, ContentViewModelParameter, Task> showFirstView = (type, parameter) =>
            {
                parameter.IsFirst = true;
                NavigatePublicWithTypeCast(type, parameter);
                return Task.CompletedTask;
            };

            return new LogInOperationBuilder()
                .SetUser(username)
                .SetPassword(password)
                .SetRememberMe(RememberMe)
                .SetAutoLogin(true)
                .SetShowViewModelFunc(showFirstView)
                .SetDisableRememberMeAction(() => RememberMe = false)
                .SetPasswordWrongAction(() =>
                {
                    RememberMe = false;
                    RepoPassword = "";
                });
        }

        /// <summary>
        /// Signs in with the remembered profile when automatic sign-in is allowed: to the selected
        /// repository, else to the selected forms server. A cloud sign-in goes through the cloud
        /// page instead, so nothing is started here for it.
        /// </summary>
        protected Task TryAutoLogin(bool canAutoLogin, string waProfile, bool shouldRedirectToCloudLogin)
        {
            if (!canAutoLogin || !RememberMe || shouldRedirectToCloudLogin)
            {
                return Task.CompletedTask;
            }

            if (SelectedRepositoryIndex >= 0)
            {
                OnRepositoryItemClicked(SelectedRepositoryIndex);
            }
            else if (SelectedFormsServerIndex >= 0)
            {
                OnFormsServerItemClicked(SelectedFormsServerIndex);
            }
            return Task.CompletedTask;
        }

        #endregion

        #region Cloud sign-in page

        /// <summary>
        /// The cloud account id a profile was saved with: the server it signed in to, without
        /// surrounding blanks and slashes.
        /// </summary>
        protected string GetCloudIdFromProfile(LoginProfile profile)
        {
            return profile?.Server?.Trim().Trim('/') ?? string.Empty;
        }

        /// <summary>
        /// Script that starts the passwordless sign-in on the cloud sign-in page for the given
        /// account and customer. Values are escaped, as they sit in single-quoted strings.
        /// </summary>
        protected string PasswordlessJavascriptString(string accountId, string customerId)
        {
            return string.Format("document.getElementById('accountIdField').value = '{0}'; document.getElementById('customerIdField').value = '{1}'; goToCustomerIdStep();",
                EscapeForScript(accountId), EscapeForScript(customerId));
        }

        /// <summary>
        /// Script that submits the cloud sign-in page.
        /// </summary>
        protected string PasswordlessTriggerSubmitJSString => "document.forms[0].submit();";

        /// <summary>
        /// Runs a script in the sign-in web view, through the action the view gave the web view
        /// credential manager.
        /// </summary>
        protected Task RunWebviewJavascript(string script)
        {
            GetObjectManager<IWebViewCredentialManager>().EvaluateJavascriptAction?.Invoke(script);
            return Task.CompletedTask;
        }

        private static string EscapeForScript(string value)
        {
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #endregion
    }
}
