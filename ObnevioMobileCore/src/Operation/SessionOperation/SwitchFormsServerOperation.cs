/*
 * Switches the session to another forms server by re-sending the last login profile's credentials
 * to it. Start returns at once when the server is already current; otherwise it shows a progress
 * dialog and Switch sends the request. SwitchRepositoryReceived handles the reply. On success it
 * makes the new server the only selected one, saves a login profile for the resulting repository
 * string, closes the dialog, navigates and runs post-login actions. On failure it closes the
 * dialog and shows the error. IsDone is set on the early return, after the error is dismissed, or
 * in DoPostLogin.
 */
#region

using System;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

#endregion

namespace Obnevio.Mobile.Core.Operation.SessionOperation
{
    /// <summary>
    /// Logs the user into forms server.
    /// </summary>
    public class SwitchFormsServerOperation : ConcurrentOperation
    {
        #region fields

        /// <summary>
        /// Key of the progress dialog opened in Start, used to close it on both reply paths; it
        /// stays null when Start returns early.
        /// </summary>
        private string _token;

        #endregion fields

        #region properties

        public string FormsServer { get; set; }
        /// <summary>
        /// The factory never sets this, so unless a caller assigns it, the success path falls back
        /// to ShowViewModel with the task listing.
        /// </summary>
        public Action ShowFirstView { get; set; }

        /// <summary>
        /// Show a view model with the param(s) passed in
        /// </summary>
        public Action<Type, ViewModel.ContentViewModelParameter> ShowViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Use this to login into the specified forms server after login
        /// </summary>
        public static SwitchFormsServerOperation SwitchToFormsServer
            (string formsServer, Action<Type, ViewModel.ContentViewModelParameter> showViewModel)
        {
            var operation = new SwitchFormsServerOperation() { FormsServer = formsServer, ShowViewModel = showViewModel };

            operation.AddToDefaultQueue();
            return operation;
        }

        #endregion properties

        protected override void Start()
        {
            // Compared with the string form of the current forms server URI; on a match no dialog
            // is opened and no request is sent.
            if (FormsServer == BaseWebService.FormsServerUri.ToString())
            {
                IsDone = true;
                return;
            }

            _token = ShowProgressDialog("", "");

            Switch();
        }

        private void Switch()
        {
            LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;

            // An empty password is sent when the profile neither remembers credentials nor uses
            // SSO.
            string password = "";
            if (profile.RememberMe || profile.LoginType == LoginType.SSO_LOGINTYPE)
            {
                password = SecurityUtil.Decrypt(profile.Password, profile.GetIvString());
            }

            SwitchFormsServerWS swithRepoWs = new SwitchFormsServerWS()
            {
                RequestData = new LoginToFormsRequest()
                {
                    formServer = FormsServer,
                    username = profile.Username,
                    password = password,
                    isAutoLogin = profile.RememberMe
                }
            };

            // The reply is handled by SwitchRepositoryReceived, which runs either the success path
            // or the error path.
            swithRepoWs.AddResponseCallback(SwitchRepositoryReceived);
            swithRepoWs.Send();
        }

        private void SwitchRepositoryReceived(IWebService<LoginToFormsResponse> wsObj)
        {
            if (wsObj.HasError == false)
            {
                ServerContext serverContext = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;

                // Clear before Add, so after a successful switch the selection holds exactly one
                // entry: the AllFormServers entry keyed by FormsServer.
                serverContext.SelectedFormServers.Clear();
                serverContext.SelectedFormServers.Add(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllFormServers[FormsServer]);

                ILoginProfileManager manager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
                LoginProfile lastProfile = manager.LastLoginProfile;
                // Read after the selection changed, so the profile is looked up and saved under
                // the new repository string.
                string newRepo = serverContext.RepoString;

                // An existing profile for the same server and new repository string is reused;
                // otherwise a new one is created with those two values.
                LoginProfile loginProfile = manager.GetLastLoginProfile(lastProfile.Server, newRepo) ?? new LoginProfile
                {
                    Server = lastProfile.Server,
                    Repository = newRepo
                };

                loginProfile.UpdateContractFromRepository();

                loginProfile.Username = lastProfile.Username;
                if (lastProfile.RememberMe || lastProfile.LoginType == LoginType.SSO_LOGINTYPE)
                {
                    string lastPassword = SecurityUtil.Decrypt(lastProfile.Password, lastProfile.GetIvString());
                    // The password is decrypted with the old profile's IV and encrypted again with
                    // the target profile's IV, so Switch can later decrypt it with that profile's
                    // own GetIvString.
                    loginProfile.Password = SecurityUtil.Encrypt(lastPassword, loginProfile.GetIvString());
                }
                loginProfile.RememberMe = lastProfile.RememberMe;
                loginProfile.LoginTime = DateTime.Now.Ticks;

                try
                {
                    // A failed save is ignored, and the switch still goes on to the home view.
                    manager.SaveLoginProfile(loginProfile);
                }
                catch { }

                ShowHomeView();
            }
            else
            {
                if (_token != null)
                {
                    CloseDialog(_token);
                }
                // Suppresses the web service's own alert, so the message appears once, through
                // ShowError.
                wsObj.ShouldShowAlert = false;

                ShowError
                (
                    wsObj.Error.Message,
                    (ignore) =>
                    {
                        // On web service versions below 1010, a failed switch also logs the user
                        // out before the operation finishes.
                        if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp)
                        {
                            LogOutOperation.LogOut();
                        }
                        IsDone = true;
                    }
                );
            }
        }

        private void ShowHomeView(string errorMessageToShow = "")
        {
            ShowHomeViewForFormServer(errorMessageToShow);
        }

        private void ShowHomeViewForFormServer(string errorMessageToShow)
        {
            if (_token != null)
            {
                CloseDialog(_token);
            }

            // ShowFirstView takes precedence. The task listing opens only when it is null, with no
            // highlighted group or child.
            if (ShowFirstView != null)
            {
                ShowFirstView();
            }
            else
            {
                ShowViewModel
                (
                    typeof(ViewModel.Listing.TaskListingViewModel),
                    new ViewModel.Listing.TaskListingViewModelParameter()
                    {
                        HighlightedGroupId = 0,
                        HighlightedChildId = 0,
                        StackType = ViewModelStackType.Tasks,
                        ErrorMessage = errorMessageToShow
                    }
                );
            }

            // Runs on either navigation branch. It executes post-login actions and then marks the
            // operation done.
            DoPostLogin();
        }

        private void DoPostLogin()
        {
            Mvx.IoCProvider.Resolve<IContextManager>().ExecutePostLoginActions();
            IsDone = true;
        }
    }
}
