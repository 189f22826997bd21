/*
 * Switches the session to another repository. Start returns at once if that repository is already
 * the current one. Otherwise it opens a progress dialog and cancels every uploading document, and
 * the login request is sent only from that cancellation's callback, UploadingCanceled. On success
 * the new repository becomes the only selected one, a login profile is saved, and root entry info
 * is fetched before the root folder listing is shown and post-login actions run. For one class of
 * error the user is asked for a password and the request is sent again into the same reply
 * handler. Every other error is shown and ends the operation.
 */
#region

using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Operation.SessionOperation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Collections.Generic;

#endregion

namespace Obnevio.Mobile.Core.Operation.SessionOperation
{
    public class SwitchRepositoryOperation : ConcurrentOperation
    {
        #region Properties

        public string Repository { get; set; }
        public Action ShowFirstView { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// True only when a non-empty username was given, normally through the second factory
        /// overload. It decides which password and which isAutoLogin value UploadingCanceled sends.
        /// </summary>
        public bool ShouldUseCredentials
        {
            get
            {
                return !string.IsNullOrEmpty(Username);
            }
        }

        /// <summary>
        /// Show a view model with the param(s) passed in
        /// </summary>
        public Action<Type, ViewModel.ContentViewModelParameter> ShowViewModel
        {
            get;
            set;
        }

        #endregion properties

        #region fields

        /// <summary>
        /// Resolved once, when the operation is constructed. UploadingCanceled reads repository
        /// settings from it, while the reply handler resolves the context again.
        /// </summary>
        private ServerContext _serverContext = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;
        private string _token;

        #endregion fields

        #region Factory Methods

        /// <summary>
        /// Use this to login into the specified repository after login
        /// </summary>
        public static SwitchRepositoryOperation SwitchToRepository
            (string repository, Action<Type, ViewModel.ContentViewModelParameter> showViewModel)
        {
            var operation = new SwitchRepositoryOperation() { Repository = repository, ShowViewModel = showViewModel };

            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// Like the overload above, but explicit credentials replace the last profile's username,
        /// and for non-SSO repositories its password too.
        /// </summary>
        public static SwitchRepositoryOperation SwitchToRepository
            (string repository, Action<Type, ViewModel.ContentViewModelParameter> showViewModel, string username, string password)
        {
            var operation = new SwitchRepositoryOperation() { Repository = repository, ShowViewModel = showViewModel, Username = username, Password = password };

            operation.AddToDefaultQueue();
            return operation;
        }

        #endregion Factory Methods

        protected override void Start()
        {
            // Compared with the current repository name; on a match no dialog is opened and
            // nothing is sent.
            if (Repository == Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName)
            {
                IsDone = true;
                return;
            }

            _token = ShowProgressDialog("", "");

            // Uploads are cancelled before the switch, and the request is sent only once the
            // callback reports that cancellation has finished.
            Mvx.IoCProvider.Resolve<IUploadQueueManager>().CancelAllUploadingDocuments(UploadingCanceled);
        }

        private void UploadingCanceled()
        {
            LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;

            string password = "";
            if (profile.RememberMe || profile.LoginType == LoginType.SSO_LOGINTYPE)
            {
                // The stored password is decrypted only for remembered or SSO profiles; otherwise
                // it stays empty.
                password = SecurityUtil.Decrypt(profile.Password, profile.GetIvString());
            }

            SwitchRepositoryWS swithRepoWs = new SwitchRepositoryWS()
            {
                RequestData = new LoginRequest()
                {
                    repository = Repository,
                    username = !String.IsNullOrEmpty(Username) ? Username : profile.Username,
                    password = _serverContext.AllRepositories[Repository].UseSSO || !ShouldUseCredentials ? password : Password,
                    isAutoLogin = ShouldUseCredentials ? !_serverContext.AllRepositories[Repository].DisableRememberMe : profile.RememberMe
                }
            };

            swithRepoWs.AddResponseCallback(SwitchRepositoryReceived);
            swithRepoWs.Send();
        }

        private void SwitchRepositoryReceived(IWebService<LoginResponse> wsObj)
        {
            if (wsObj.HasError == false)
            {
                ServerContext serverContext = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext;

                serverContext.SelectedRepositories.Clear();
                // Clear before Add, so the selection holds only the new repository before
                // RepoString is read below.
                serverContext.SelectedRepositories.Add(Repository);

                ILoginProfileManager manager = Mvx.IoCProvider.Resolve<ILoginProfileManager>();
                LoginProfile lastProfile = manager.LastLoginProfile;
                string newRepo = serverContext.RepoString;

                LoginProfile loginProfile = manager.GetLastLoginProfile(lastProfile.Server, newRepo) ?? new LoginProfile
                {
                    Server = lastProfile.Server,
                    Repository = newRepo
                };

                loginProfile.UpdateContractFromRepository();

                loginProfile.Username = lastProfile.Username;
                // As in the forms server switch, SSO profiles also carry the password over,
                // because SSO logins always send the stored password.
                if (lastProfile.RememberMe || lastProfile.LoginType == LoginType.SSO_LOGINTYPE)
                {
                    string lastPassword = SecurityUtil.Decrypt(lastProfile.Password, lastProfile.GetIvString());
                    loginProfile.Password = SecurityUtil.Encrypt(lastPassword, loginProfile.GetIvString());
                }
                // The login type follows the target repository's SSO setting, so a later Switch or
                // UploadingCanceled decides whether to decrypt the stored password based on that
                // repository.
                loginProfile.LoginType = serverContext.AllRepositories[Repository].UseSSO ? LoginType.SSO_LOGINTYPE : LoginType.NORMAL_LOGINTYPE;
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

                // The && is evaluated before the ||. A prompt is shown either for code 6 from that
                // source, or for any error whose message contains that text.
                if (wsObj.Error.Source == WSErrorCode.FObnevioSource && wsObj.Error.Code == 6 ||
                    wsObj.Error.Message.Contains("9010"))  // need to check if we're getting error code "6" from non repo related web services, like changepassword
                {
                    // The prompt always uses the last profile's username, even when explicit
                    // credentials were given to the factory.
                    LoginProfile profile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                    TextboxDialogViewModel dialogViewModel = new TextboxDialogViewModel()
                    {
                        Title = Strings.UI_SWITCH_REPOSITORY,
                        Message = String.Format(Strings.UI_LOG_IN_AS_FORMATTER, profile.Username),
                        Hint = Strings.UI_PASSWORD,
                        Type = TextboxType.Password,
                        OKText = Strings.UI_LOG_IN,
                        EmptyErrorMessage = Strings.MSG_PASSWORD_EMPTY,
                        PreventDismissWhenOpenMobileLink = true
                    };

                    // On cancel the operation ends, and the progress dialog stays closed.
                    // Otherwise the typed password is sent with auto-login off, to the same
                    // handler, so a further failure of this kind prompts again.
                    DialogViewPresenter.ShowDialog<TextboxDialogResult>(dialogViewModel, (result) =>
                    {
                        if (result.IsCanceled)
                        {
                            IsDone = true;
                        }
                        else
                        {
                            SwitchRepositoryWS switchRepoWs = new SwitchRepositoryWS()
                            {
                                RequestData = new LoginRequest()
                                {
                                    repository = Repository,
                                    username = profile.Username,
                                    password = result.Text,
                                    isAutoLogin = false
                                }
                            };

                            switchRepoWs.AddResponseCallback(SwitchRepositoryReceived);
                            switchRepoWs.Send();
                        }
                    });
                }
                else
                {
                    // Suppresses the web service's own alert, so the message appears once, through
                    // ShowError.
                    wsObj.ShouldShowAlert = false;

                    ShowError
                    (
                        wsObj.Error.Message,
                        (ignore) =>
                        {
                            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1010AndUp) // If WS version is below 1010, use the old log out route
                            {
                                LogOutOperation.LogOut();
                            }
                            IsDone = true;
                        }
                    );
                }
            }
        }

        private void ShowHomeView(string errorMessageToShow = "")
        {
            // Closing the dialog and navigating wait for the root entry info reply. Its result is
            // ignored, so they run whether or not that request failed.
            GetRootEntryInfoThen(() =>
            {
                if (_token != null)
                {
                    CloseDialog(_token);
                }

                Model.BusinessLayer.Entry entry = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry;
                // When a share extension view model exists, its target folder is moved to the new
                // repository's root.
                if (Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel != null)
                {
                    Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel.RepositoryFolder = entry;
                }

                // The listing ID is derived from the root entry's ID, so the same root listing
                // object is looked up or created here.
                FolderListing folderListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(entry.Entity.EntryID), true, true, null, Model.BusinessLayer.Listing.Forms.SortType.Name_Asc_Repo);
                // The root entry is attached as parent only when the listing has none yet.
                if (folderListing.ParentEntry == null)
                {
                    folderListing.ParentEntry = entry;
                }
                if (ShowFirstView != null)
                {
                    ShowFirstView();
                }
                else
                {
                    ShowViewModel
                    (
                        typeof(ViewModel.FolderListingViewModel),
                        new ViewModel.EntryListingViewModelParameter()
                        {
                            ErrorMessage = errorMessageToShow,
                            ShowDocument = true,
                            ShowFolder = true,
                            ListingID = folderListing.ListingID,
                            HighlightedGroupId = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Count,
                            HighlightedChildId = 0,
                            StackType = ViewModelStackType.Browser
                        }
                    );
                    // Downloading the first page is triggered only on the ShowViewModel branch,
                    // not when ShowFirstView is used.
                    folderListing.DownloadPage(0); //trigger downloads for  root.
                }

                // Runs on either navigation branch. It executes post-login actions and then marks
                // the operation done.
                DoPostLogin();
            });
        }

        private void GetRootEntryInfoThen(Action action)
        {
            GetEntryInfoWS getEntryInfoWs = new GetEntryInfoWS()
            {
                RequestData = new GetEntryInfoRequest()
                {
                    entryIds = new List<int>() { Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID }
                },
                ShouldUseAsync = false,
                ShouldShowAlert = false
            };

            // The continuation runs on every reply, error or not, which is why failures here don't
            // block the switch.
            getEntryInfoWs.AddResponseCallback((result) => { action(); });
            getEntryInfoWs.Send();
        }

        private void DoPostLogin()
        {
            Mvx.IoCProvider.Resolve<IContextManager>().ExecutePostLoginActions();
            IsDone = true;
        }
    }
}
