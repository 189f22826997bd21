/*
 * Recovers from an expired session by either signing in again with the last login profile or
 * logging the user out. Start ends at once when there is no profile, and otherwise hands the
 * profile to ShowLoginDialog. LoginWithProfile picks the server URI and one of four login web
 * services from whatever is currently logged in. LoginReceived loops back to the dialog on
 * failure, and on success replays failed requests before ending. The operation finishes only
 * through Logout, LoginSucceed or the missing-profile case, and each of these sets IsDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Operation.SessionOperation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class SessionTimeoutOperation : ConcurrentOperation
    {
        /// <summary>
        /// Creates the operation and adds it to the default queue before returning it.
        /// </summary>
        public static SessionTimeoutOperation HandleSesionTimeout()
        {
            var operation = new SessionTimeoutOperation();
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            var profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
            if (profile == null)
            {
                IsDone = true;
                return;
            }
            ShowLoginDialog(profile);
        }

        /// <summary>
        /// When no profile is passed, LastLoginProfile is used, although every caller here passes
        /// one. For other login types the timeout flag is set and a LogoutMessage marked as a
        /// session timeout is published before logout starts. For Obnevio logins, cancelling the
        /// dialog logs out and the typed text goes to LoginWithProfile.
        /// </summary>
        private void ShowLoginDialog(LoginProfile profile = null)
        {
            if (profile == null)
            {
                profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
            }

            // Only Obnevio logins get a password prompt; every other login type is logged out.
            if (profile.LoginType != LoginType.ObnevioLogin)
            {
                // The PA and Forms session will be invalidate if we log out of RWS.
                // No point of prompting the password here, just logout.
                ContextManager.AppSessionTimedOut = true;
                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new LogoutMessage(this)
                {
                    IsSessionTimeout = true,
                });
                Logout();
            }
            else
            {
                var profileSelectionDialog = new TextboxDialogViewModel
                {
                    Title = Resources.Strings.UI_LOG_IN,
                    Message = string.Format(Resources.Strings.UI_LOG_IN_AS_FORMATTER, profile.Username),
                    Hint = Resources.Strings.UI_PASSWORD,
                    Type = TextboxType.Password,
                    OKText = Resources.Strings.UI_LOG_IN,
                    EmptyErrorMessage = Resources.Strings.MSG_PASSWORD_EMPTY,
                    PreventDismissWhenOpenMobileLink = true
                };

                DialogViewPresenter.ShowDialog(profileSelectionDialog,
                    result =>
                    {
                        if (result.IsCanceled)
                        {
                            Logout();
                            return;
                        }
                        LoginWithProfile(profile, result.Text);
                    });
            }
        }


        /// <summary>
        /// repositoryName is set only while RepositoryLoggedIn is true, taking the profile's first
        /// repository or, if that is missing or blank, the current RepoName. formServerName is set
        /// only when LoggedInFormServers has entries, taking the profile's first form server or
        /// else the first logged-in key. For example, if only a repository is logged in and the
        /// profile lists "Main", repositoryName is "Main", formServerName stays empty, and
        /// LoginWithDeviceTypeWS is used.
        /// </summary>
        private void LoginWithProfile(LoginProfile profile, string password = null)
        {
            var repositoryContract = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetEntriesFromRepoString(profile.Repository);

            string repositoryName = "";
            string formServerName = "";

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
            {
                if (repositoryContract.Repositories == null || repositoryContract.Repositories.Count == 0 || string.IsNullOrWhiteSpace(repositoryContract.Repositories[0]))
                {
                    repositoryName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
                }
                else
                {
                    repositoryName = repositoryContract.Repositories[0];
                }
            }

            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Count > 0)
            {
                if (repositoryContract.FormServers == null || repositoryContract.FormServers.Count == 0 || string.IsNullOrWhiteSpace(repositoryContract.FormServers[0]))
                {
                    formServerName = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedInFormServers.Keys.ToList()[0];
                }
                else
                {
                    formServerName = repositoryContract.FormServers[0];
                }
            }

            // A null password means the stored password is decrypted with the profile's IV. For
            // this request isAutoLogin also requires RememberMe, while the form-server requests
            // below set it from a blank password alone.
            var loginRequest = new LoginRequest
            {
                repository = repositoryName,
                isAutoLogin = string.IsNullOrWhiteSpace(password) && profile.RememberMe,
                username = profile.Username,
                password = password ?? SecurityUtil.Decrypt(profile.Password, profile.GetIvString())
            };

            // ServerUri must be set before any Send below. Demo profiles use the fixed demo
            // address, servers that pass IsValidAccountId use the cloud base URL from the server
            // context, and any other server string is parsed as a URI.
            if (profile.IsDemo)
            {
                BaseWebService.ServerUri = new Uri("https://webdemo.example/mobile/");
            }
            else if (profile.Server.IsValidAccountId())
            {
                BaseWebService.ServerUri = new Uri(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudServerBaseUrl);
            }
            else
            {
                BaseWebService.ServerUri = new Uri(profile.Server);
            }

            // Demo is checked first, so a demo profile always uses LoginDemoWS with loginRequest,
            // whatever is logged in. The other branches cover repository only, form server only,
            // and both, and with neither there is nothing to restore, so the user is logged out.
            // Alerts are suppressed on each request whenever password is null.
            if (profile.IsDemo)
            {
                var loginDemoWebService = new LoginDemoWS { RequestData = loginRequest };
                if (password == null)
                {
                    loginDemoWebService.ShouldShowAlert = false;
                }
                loginDemoWebService.AddResponseCallback((response) =>
                {
                    LoginReceived(response, profile);
                });
                loginDemoWebService.Send();
            }
            else if (!string.IsNullOrWhiteSpace(repositoryName) && string.IsNullOrWhiteSpace(formServerName))
            {
                var loginWebService = new LoginWithDeviceTypeWS { RequestData = loginRequest };
                if (password == null)
                {
                    loginWebService.ShouldShowAlert = false;
                }
                loginWebService.AddResponseCallback((response) =>
                {
                    LoginReceived(response, profile);
                });
                loginWebService.Send();
            }
            else if (!string.IsNullOrWhiteSpace(formServerName) && string.IsNullOrWhiteSpace(repositoryName))
            {
                var loginToFormServerWebService = new LoginToFormServerWS
                {
                    RequestData = new LoginToFormsRequest
                    {
                        formServer = formServerName,
                        isAutoLogin = string.IsNullOrWhiteSpace(password),
                        username = profile.Username,
                        password = password ?? SecurityUtil.Decrypt(profile.Password, profile.GetIvString())
                    },
                };

                if (password == null)
                {
                    loginToFormServerWebService.ShouldShowAlert = false;
                }
                loginToFormServerWebService.AddResponseCallback((response) =>
                {
                    LoginReceived(response, profile);
                });
                loginToFormServerWebService.Send();
            }
            else if (!string.IsNullOrWhiteSpace(formServerName) && !string.IsNullOrWhiteSpace(repositoryName))
            {
                var loginWebService = new LoginToServersWS
                {
                    RequestData = new LoginToServersRequest
                    {
                        formServers = new List<string> { formServerName },
                        repositories = new List<string> { repositoryName },
                        isAutoLogin = string.IsNullOrWhiteSpace(password),
                        username = profile.Username,
                        password = password ?? SecurityUtil.Decrypt(profile.Password, profile.GetIvString())
                    },
                };

                if (password == null)
                {
                    loginWebService.ShouldShowAlert = false;
                }
                loginWebService.AddResponseCallback((response) =>
                {
                    LoginReceived(response, profile);
                });
                loginWebService.Send();
            }
            else
            {
                Logout();
            }
        }

        /// <summary>
        /// On failure the service's own alert is turned off and the dialog is shown again, so the
        /// user can retry until success or cancel. Error code 2 reopens the prompt at once. Any
        /// other code first shows its message and reopens the prompt when that message is
        /// dismissed.
        /// </summary>
        private void LoginReceived(IWebService response, LoginProfile profile)
        {
            if (response.HasError)
            {
                response.ShouldShowAlert = false;
                if (response.Error.Code != 2)
                {
                    ShowError(response.Error.Message, (ignore) =>
                    {
                        ShowLoginDialog(profile);
                    });
                }
                else
                {
                    ShowLoginDialog(profile);
                }
            }
            else
            {
                LoginSucceed();
            }
        }

        /// <summary>
        /// Starts a separate LogOutOperation and marks this operation done without waiting for the
        /// logout to finish.
        /// </summary>
        private void Logout()
        {
            LogOutOperation.LogOut();
            IsDone = true;
        }

        /// <summary>
        /// Resends the requests that failed while the session was expired; LogOutActionAsync clears
        /// that same store instead. The operation then ends.
        /// </summary>
        private void LoginSucceed()
        {
            BaseWebService.ResendFailedRequest();
            IsDone = true;
        }
    }
}
