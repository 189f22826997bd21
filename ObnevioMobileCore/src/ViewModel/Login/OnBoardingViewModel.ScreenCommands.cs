/*
 * Drives the onboarding login screen's stage machine. It has the read-only properties and commands
 * the screen binds to for a given CurrentStage, and the handlers that move between stages:
 * changing the repository or forms server, cancelling work in progress, going back, going offline,
 * and finishing an embedded cloud sign-in. Most getters read the shared _context and
 * _serverVersion, so their results change as stages and selections change. The cloud path is
 * ordered: RedirectToCloudLogin switches to ACSWebView and loads server info. SaveACSWindowObjects
 * then stores the token, endpoints and keys before SetCloudSessionKey hands off to Next. Back and
 * CancelProgressingAsync undo that work.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.FeatureFlag;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Session;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Settings;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using Obnevio.Mobile.Core.Network.RegionalResolver;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel
    {
        #region Change Repo and Forms

        /// <summary>
        /// The link shows only in credential or web-view stages. In the repository stages it also
        /// needs no forms server to be selected. There must also be forms servers (when not hidden)
        /// or repositories on an initialized server, and no cancellable work running.
        /// </summary>
        public bool ShouldShowChangeRepoAndForms
        {
            get
            {
                if (CurrentStage == LoginInterfaceStage.CredentialInputForms ||
                    CurrentStage == LoginInterfaceStage.CredentialInputReturning ||
                    CurrentStage == LoginInterfaceStage.LFDSWebViewForms ||
                    CurrentStage == LoginInterfaceStage.LFDSWebView ||
                    CurrentStage == LoginInterfaceStage.CredentialInput ||
                    (!HasSelectedForms &&
                    (CurrentStage == LoginInterfaceStage.CredentialInputRepo ||
                        CurrentStage == LoginInterfaceStage.LFDSWebViewRepo)))
                {
                    // && binds tighter than ||, so this reads as (forms shown, forms exist,
                    // initialized) or (repositories exist, initialized). For example, HideForms
                    // true with two repositories and ServerInitialized passes through the second
                    // operand.
                    if (!HideForms && _context.AllFormServers.Count > 0 && ServerInitialized ||
                        _context.AllRepositories.Count > 0 && ServerInitialized)
                    {
                        // While a connection or sign-in can still be cancelled, the link stays
                        // hidden. CancelProgressingAsync clears IsCancelable and re-raises this
                        // property so the link can reappear.
                        return !IsCancelable;
                    }
                }

                return false;

            }
        }

        public string ChangeRepoAndFormsText
        {
            get
            {
                return Strings.UI_CHANGE_REPO_FORMS;
            }
        }

        /// <summary>
        /// Each read builds a new command that awaits ChangeRepoAndForms, so the view should keep
        /// the instance it binds.
        /// </summary>
        public ICommand ChangeRepoAndFormsCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    await ChangeRepoAndForms();
                });
            }
        }

        /// <summary>
        /// The repository list is loaded without forcing a refresh before the stage changes; it
        /// keeps the shown repository selected. The current stage is stored so Back from
        /// RepoFormsSelect can return to it. Nothing is cancelled: the link shows only while no
        /// work is in progress. The password is cleared and raised so a typed password is not kept
        /// across a repository change.
        /// </summary>
        public async Task ChangeRepoAndForms()
        {
            await LoadRepositoryList(false);
            PreviousStage = CurrentStage;
            StopLoginIndicating();
            Password = "";
            await RaisePropertyChanged(() => Password);
            // The stage is set only after the list has loaded and the password change has been
            // raised, so RepoFormsSelect opens with fresh data.
            CurrentStage = LoginInterfaceStage.RepoFormsSelect;
        }
        #endregion

        #region Redirect to Cloud Login

        public ICommand RedirectToCloudLoginCommand
        {
            get
            {
                return new MvxAsyncCommand(() => { return RedirectToCloudLogin(); });
            }
        }

        /// <summary>
        /// The stage is set first so the embedded ACS view can bind while the rest runs.
        /// ConfigureAwait(false) means later steps may resume off the calling context. The command
        /// passes the default false, so biometrics run whenever LoginWithBiometrics is on.
        /// </summary>
        private async Task RedirectToCloudLogin(bool canAutoLogin = false)
        {
            CurrentStage = LoginInterfaceStage.ACSWebView;

            // The stage setter does not necessarily raise IsConnectingToCloud, so it is raised
            // here for ShouldShowEmbeddedView.
            await RaisePropertyChanged(() => IsConnectingToCloud).ConfigureAwait(false);

            _context.AccountId = null;
            RepoPassword = "";
            UseWindowsAuthentication = false;
            await RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox).ConfigureAwait(false);

            // Web service calls are pointed at the cloud base URL before LoadServerInfo, so server
            // info is read from the cloud rather than from the last typed server.
            BaseWebService.ServerUri = new Uri(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudServerBaseUrl);

            await LoadServerInfo().ConfigureAwait(false);

            if (LoginWithBiometrics && !canAutoLogin)
            {
                await DoBiometricLogin().ConfigureAwait(false);
            }
        }
        #endregion

        #region Cancel
        public ICommand CancelCommand
        {
            get
            {
                return new MvxCommand(
                    async () =>
                   {
                       await CancelProgressingAsync();
                   });

            }
        }

        /// <summary>
        /// Which work gets cancelled depends on the current CancelButtonText. A null or empty text,
        /// or any other text, only clears IsCancelable and refreshes the change link.
        /// </summary>
        public async Task CancelProgressingAsync()
        {
            IsCancelable = false;
            // This is raised both before and after cancelling so the change link can appear at
            // once, not only after the logout round trip.
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
            if (!string.IsNullOrEmpty(CancelButtonText))
            {
                // Cancelling a connection drops the references to the three in-flight list
                // requests, then FillEmptyDateExceptServer is called.
                if (CancelButtonText.Equals(Strings.UI_CANCEL_CONNECTION))
                {
                    _inflightGetRepositoryListWS = null;
                    _GetRepoAndFormsListWS = null;
                    _GetFormsListWS = null;
                    FillEmptyDateExceptServer();
                }
                else if (CancelButtonText.Equals(Strings.UI_CANCEL_SIGN_IN))
                {
                    // Cancelling a sign-in stops the running request first and sends a silent
                    // logout. The logout is awaited before the login operation is cancelled and
                    // FillEmptyDateExceptServer runs.
                    _inflightWebService?.Cancel();
                    var logOutWS = new LogOutWS
                    {
                        ShouldShowAlert = false
                    };

                    await logOutWS.SendAsync();

                    _logInOperation?.Cancel(true);
                    FillEmptyDateExceptServer();
                }
            }
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
            await Task.FromResult<object>(null);
        }
        #endregion

        #region SSO related
        /// <summary>
        /// This is true only when LFDS authentication is configured and the first selected
        /// repository is not a known non-SSO repository. The first selected forms server must not
        /// be non-SSO, and the server version must be unknown or at least 10.3.0. Finally,
        /// LFDSServerLoginLink must be non-empty. For example, with no repository or forms
        /// selected, a null version and a login link set, it returns true.
        /// </summary>
        public bool RepoOrFormsUsingSSO
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.HasLfdsAuthenticationConfigured)
                {
                    if (!(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories.Count > 0 && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories.ContainsKey(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0]) && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.AllRepositories[Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedRepositories[0]].UseSSO))
                    {
                        if (!(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers.Count > 0 && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers[0].UseSSO))
                        {
                            // A null _serverVersion counts as new enough here, unlike
                            // IsUsingRepoSSO, which needs a known version.
                            if (!(_serverVersion != null && _serverVersion < new Version(10, 3, 0)))
                            {
                                return !string.IsNullOrEmpty(_context.LFDSServerLoginLink);
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
        }

        public bool HasSelectedForms
        {
            get
            {
                return _context.SelectedFormServers.Count > 0;
            }
        }

        public bool IsUsingFormsSSO { get; set; }

        /// <summary>
        /// Asks the first selected forms server which authentication type it uses. The result is
        /// stored in IsUsingFormsSSO, which Back uses to pick the web-view or password path.
        /// </summary>
        public async Task<bool> CheckIfFormsSSO()
        {
            if (HasSelectedForms)
            {
                var temporaryFormServer = _context.SelectedFormServers[0];
                var formLoginWS = new GetFormsAuthenticationTypeWS
                {
                    AbsoluteUrl = temporaryFormServer.Url,
                    RealServerUri = new Uri(temporaryFormServer.Url),
                };
                await formLoginWS.SendAsync();
                _ = formLoginWS.HasError;
                IsUsingFormsSSO = formLoginWS.LFDSSTSFound;
                // The selected server is only ever switched on to SSO here, never off, so
                // UseFormsRedirect and RepoOrFormsUsingSSO can see it afterwards.
                if (formLoginWS.LFDSSTSFound && _context.SelectedFormServers != null && _context.SelectedFormServers[0] != null)
                {
                    _context.SelectedFormServers[0].UseSSO = true;
                }

                return IsUsingFormsSSO;
            }

            // With no forms server selected, nothing is sent and the flag is cleared.
            IsUsingFormsSSO = false;
            return IsUsingFormsSSO;
        }

        /// <summary>
        /// Unlike RepoOrFormsUsingSSO, this needs a known version of at least 10.3.0. For example,
        /// 10.3.0 passes, while 10.2.9 or null fails. The first selected repository must also be in
        /// AllRepositories with UseSSO set.
        /// </summary>
        public bool IsUsingRepoSSO
        {
            get
            {
                return _context.HasLfdsAuthenticationConfigured && HasSelectedRepo && _context.AllRepositories.ContainsKey(_context.SelectedRepositories[0]) && _context.AllRepositories[_context.SelectedRepositories[0]].UseSSO
                    && _serverVersion != null && _serverVersion >= new Version(10, 3, 0);
            }
        }

        public bool HasSelectedRepo
        {
            get
            {
                return _context.SelectedRepositories.Count > 0;
            }
        }
        #endregion

        #region Next
        /// <summary>
        /// RepoFormsSelect confirms the selection, and the three credential stages reuse LoginText.
        /// Every other stage says to continue signing in.
        /// </summary>
        public string NextText
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.RepoFormsSelect:
                        return Strings.UI_CONFIRM;
                    case LoginInterfaceStage.CredentialInputRepo:
                    case LoginInterfaceStage.CredentialInput:
                    case LoginInterfaceStage.CredentialInputReturning:
                        return LoginText;
                    default:
                        return Strings.UI_CONTINUE_SIGN_IN;
                }
            }
        }
        #endregion

        #region Back and Close

        /// <summary>
        /// In an extension, Back is always offered. In the app, it is hidden only on the first
        /// ServerInput stage.
        /// </summary>
        public bool CanBack
        {
            get
            {
                return BaseApp.IsExtension || CurrentStage != LoginInterfaceStage.ServerInput;
            }
        }

        /// <summary>
        /// This is async void, so Back does not wait for the cancellation to finish before changing
        /// stage. RepoFormsSelect is skipped because ChangeRepoAndForms enters it only when nothing
        /// is in progress.
        /// </summary>
        protected override async void ActionBeforeBack()
        {
            base.ActionBeforeBack();

            if (CurrentStage != LoginInterfaceStage.RepoFormsSelect)
                await CancelProgressingAsync();
        }

        /// <summary>
        /// Each stage maps to the stage before it. ServerInput, and any stage in an extension not
        /// listed, leaves the screen through base.Back.
        /// </summary>
        public override void Back()
        {
            StopLoginIndicating();
            switch (CurrentStage)
            {
                case LoginInterfaceStage.CredentialInputForms:
                case LoginInterfaceStage.CredentialInput:
                case LoginInterfaceStage.LFDSWebViewForms:
                case LoginInterfaceStage.LFDSWebView:
                case LoginInterfaceStage.ACSWebView:
                case LoginInterfaceStage.CredentialInputReturning:
                    // Any in-flight work is cancelled before the screen returns to server entry.
                    ActionBeforeBack();
                    CurrentStage = LoginInterfaceStage.ServerInput;
                    break;
                // PreviousStage is the stage stored by ChangeRepoAndForms, so Back returns to the
                // screen the change link was pressed on.
                case LoginInterfaceStage.RepoFormsSelect:
                    CurrentStage = PreviousStage;
                    break;
                case LoginInterfaceStage.CredentialInputRepo:
                case LoginInterfaceStage.LFDSWebViewRepo:
                    // On the repository credential stages the user has already signed in to forms.
                    // Going back means signing out of forms, which waits for confirmation, and the
                    // stage stays unchanged until the dialog answers.
                    if (IsUsingFormsSSO)
                    {
                        DialogViewPresenter.ShowDialog<MessageDialogResult>(
                            new MessageDialogViewModel()
                            {
                                Title = Strings.UI_LOG_OUT,
                                Message = string.Format(Strings.UI_SIGN_OUT_FORMS_FROM_LOGIN, FormServer),
                                OKEnabled = true
                            },
                            result =>
                            {
                                // The LFDS page and cookie jar are reset before returning to the
                                // forms web view, so the embedded page does not reuse the old
                                // forms session.
                                if (!result.IsCanceled)
                                {
                                    OnResetLFDSEmbeddedPage();
                                    var logout = new FormLogOutWS();
                                    logout.SendAsync();
                                    CurrentStage = LoginInterfaceStage.LFDSWebViewForms;
                                }
                            });
                    }
                    else if (HasSelectedForms)
                    {
                        // For password-based forms, a confirmed sign-out clears both passwords
                        // before showing the forms credential stage again.
                        DialogViewPresenter.ShowDialog<MessageDialogResult>(
                            new MessageDialogViewModel()
                            {
                                Title = Strings.UI_LOG_OUT,
                                Message = string.Format(Strings.UI_SIGN_OUT_FORMS_FROM_LOGIN, FormServer),
                                OKEnabled = true
                            },
                            result =>
                            {
                                if (!result.IsCanceled)
                                {
                                    FormsPassword = "";
                                    Password = "";
                                    CurrentStage = LoginInterfaceStage.CredentialInputForms;
                                }
                            });
                    }
                    else
                    {
                        // With no forms server selected, there is no forms session to end, so Back
                        // goes straight to server entry.
                        CurrentStage = LoginInterfaceStage.ServerInput;
                    }
                    break;
                case LoginInterfaceStage.ServerInput:
                    base.Back();
                    break;
                default:
                    if (BaseApp.IsExtension)
                    {
                        base.Back();
                    }
                    break;
            }
            // This runs after every case. The cloud session key is kept only when biometric login
            // is on.
            if (!LoginWithBiometrics)
            {
                Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey = "";
            }
        }

        /// <summary>
        /// Only a screen opened for offline login can be closed. A null _initParameter gives false.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return _initParameter?.IsOfflineLoggingIn ?? false;
            }
        }

        /// <summary>
        /// This calls the base Back directly, skipping the stage-by-stage handling in the override.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        base.Back();
                    });
            }
        }
        #endregion

        #region Stage Title and Instruction
        /// <summary>
        /// Only the returning-user and forms authorization stages have a title.
        /// </summary>
        public string StageTitle
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ServerInput:
                        return "";
                    case LoginInterfaceStage.RepoFormsSelect:
                        return "";
                    case LoginInterfaceStage.CredentialInputForms:
                        return "";
                    case LoginInterfaceStage.CredentialInputReturning:
                        // A comma is added only when the last profile has a username. This checks
                        // _profileManager's profile, while StageInstruction shows RepoUsername.
                        if (!string.IsNullOrWhiteSpace(_profileManager.LastLoginProfile.Username))
                        {
                            return Strings.UI_WELCOME_BACK + ",";
                        }
                        return Strings.UI_WELCOME_BACK;
                    case LoginInterfaceStage.LFDSWebViewForms:
                        return Strings.UI_AUTHORIZE;
                    default:
                        return "";
                }

            }
        }

        /// <summary>
        /// On the returning-user stage, the instruction line shows RepoUsername, or nothing when it
        /// is empty.
        /// </summary>
        public string StageInstruction
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ServerInput:
                        return "";
                    case LoginInterfaceStage.RepoFormsSelect:
                        return "";
                    case LoginInterfaceStage.CredentialInputForms:
                        return "";
                    case LoginInterfaceStage.CredentialInputReturning:
                        if (!string.IsNullOrEmpty(RepoUsername))
                        {
                            return RepoUsername;
                        }
                        return "";
                    case LoginInterfaceStage.LFDSWebViewForms:
                        return Strings.UI_AUTHORIZATION;
                    default:
                        return "";
                }

            }
        }
        #endregion

        #region Server Url Text
        public string ServerUrlText
        {
            get
            {
                return Strings.UI_SERVER_URL_INSTRUCTION;
            }
        }
        #endregion

        #region Repository and Forms Confirmation
        public string SigningIntoString
        {
            get
            {
                return Strings.UI_YOU_ARE_SIGNING_INTO;
            }
        }

        /// <summary>
        /// Builds one line per selected item, with a newline between the two only when both are
        /// selected. For example, repository R and forms server F give "&lt;repository label&gt;:
        /// R\n&lt;forms label&gt;: F". With only R, there is no trailing newline. With neither
        /// selected, the result is empty.
        /// </summary>
        public string RepoAndFormsString
        {
            get
            {
                var builder = "";

                var hasBoth = _context.SelectedRepositories.Count > 0 && _context.SelectedFormServers.Count > 0;

                if (_context.SelectedRepositories.Count > 0)
                {
                    builder += (hasBoth ? "" : "") + Strings.UI_REPOSITORY + ": " + Repository + (hasBoth ? "\n" : "");
                }

                if (_context.SelectedFormServers.Count > 0)
                {
                    builder += (hasBoth ? "" : "") + Strings.UI_FORMS_SERVER + ": " + FormServer;
                }

                return builder;
            }
        }
        #endregion

        #region Stage Instruction Alignment
        /// <summary>
        /// The alignment is given as a localized string. It is centered only on server entry and
        /// left-aligned on every other stage.
        /// </summary>
        public string StageInstructionAlign
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ServerInput:
                        return Strings.UI_CENTER;
                }
                return Strings.UI_LEFT;
            }
        }
        #endregion

        #region Offline
        /// <summary>
        /// The offline link follows the visibility of the server input.
        /// </summary>
        public bool ShouldShowOfflineAccess
        {
            get
            {
                return ShouldShowServerInput;
            }
        }

        public string OfflineAccessText
        {
            get
            {
                return Strings.UI_ACCESS_OFFLINE_DOCUMENTS;
            }
        }

        public ICommand OfflineCommand
        {
            get
            {
                return new MvxCommand(Offline);
            }
        }

        /// <summary>
        /// This is async void, run from OfflineCommand. Any in-flight connection or sign-in is
        /// cancelled before going offline.
        /// </summary>
        private async void Offline()
        {
            await CancelProgressingAsync();

            // When the screen was opened for offline login, going back hands control to the caller
            // without authenticating again here.
            if (_initParameter?.IsOfflineLoggingIn ?? false)
            {
                base.Back();
                return;
            }

            // _offlineFlag is tested and set under the lock, so a second tap while a first attempt
            // is running returns at once.
            lock (_offlineLock)
            {
                if (_offlineFlag)
                {
                    return;
                }
                _offlineFlag = true;
            }

            // If a passcode is required but none has been set up, an error is shown. The flag is
            // cleared so the user can try again after setting one.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.EnforcePasscode &&
                !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                ShowError(Strings.MSG_OFFLINE_PASSCODE_SETUP_NEEDED);
                _offlineFlag = false;
                return;
            }

            // GoOffline runs on success. Both other callbacks only clear the flag so another
            // attempt can start.
            RunOfflineAuthentication(GoOffline, () => _offlineFlag = false, (error) => _offlineFlag = false);
        }

        /// <summary>
        /// Marks the offline session as authenticated, then leaves by the route for the context. An
        /// extension updates the shared extension view model and goes back, but only if that view
        /// model exists. The app opens the default offline section. Section values other than File
        /// and Form navigate nowhere.
        /// </summary>
        private void GoOffline()
        {
            Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
            _offlineFlag = false;

            if (BaseApp.IsExtension)
            {
                if (Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel != null)
                {
                    Mvx.IoCProvider.Resolve<IExtensionService>().SharedShareExtensionViewModel.UpdateLoginInformation();
                    base.Back();
                }
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineSection ==
                (int)Model.DataAccessLayer.OfflineSection.File)
            {
                // The first offline listing page is loaded with all entries before navigating, so
                // the file list opens at the root with content.
                var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<OfflineListing>(OfflineListing.GetListingID(0), true, false);
                listing.ShowAllEntries = true;
                listing.DownloadPage(0);
                NavigatePublic<LocalFileListingViewModel, LocalFileListingViewModelParameter>(new LocalFileListingViewModelParameter()
                {
                    ParentId = _offlineFileManager.RootDirectoryId,
                    StackType = ViewModelStackType.OfflineFiles,
                    HighlightedGroupId = HomeViewModel.OfflineFilesPosition.Item1,
                    HighlightedChildId = HomeViewModel.OfflineFilesPosition.Item2,
                    ListingID = OfflineListing.GetListingID(0),
                    ShowDocument = true

                });
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultOfflineSection ==
                (int)Model.DataAccessLayer.OfflineSection.Form)
            {
                NavigatePublic<OfflineFormInstanceListingViewModel, OfflineFormInstanceListingViewModel.Parameter>(new OfflineFormInstanceListingViewModel.Parameter()
                {
                    StackType = ViewModelStackType.OfflineForms,
                    HighlightedGroupId = HomeViewModel.OfflineFormsPosition.Item1,
                    HighlightedChildId = HomeViewModel.OfflineFormsPosition.Item2
                });
            }
        }

        /// <summary>
        /// The file-share setting is written only when SendAsync returns false. Alerts are off, so
        /// a failed call is silent.
        /// </summary>
        private async Task GetRequiredFeatureFlags()
        {
            var flagWS = new FileShareFeatureFlagWS();
            flagWS.ShouldShowAlert = false;
            if (!await flagWS.SendAsync())
            {
                bool fileShareEnabled;
                // TryParse leaves false on null or unparsable text and ignores case. For example,
                // "True" gives true, while null or "yes" gives false.
                bool.TryParse(flagWS.ResponseData?.ToggleValue, out fileShareEnabled);
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFileShareEnabled = fileShareEnabled;
            }
        }
        #endregion

        #region Open Demo
        public string NewToLFText
        {
            get
            {
                return Strings.UI_NEW_TO_OBNEVIO;
            }
        }

        public bool ShouldShowDemo
        {
            get
            {
                return false;
            }
        }

        public string OpenDemoText
        {
            get
            {
                return Strings.UI_TRY_DEMO_SITE;
            }
        }

        private void NavigateToDemoLogin()
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new ClearContentViewMessage(this));
        }
        #endregion

        #region Web View Testing

        public ICommand OpenDebugWebViewCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    NavigatePublic<WebBrowserViewModel, WebBrowserViewModel.Parameter>(new WebBrowserViewModel.Parameter());

                });
            }
        }

        #endregion

        #region Embedded Cloud View

        /// <summary>
        /// The URL loaded by the embedded web view. Stages without a web view return an empty
        /// string, which also hides the view through ShouldShowEmbeddedView.
        /// </summary>
        public string EmbeddedCloudLink
        {
            get
            {
                switch (CurrentStage)
                {
                    case LoginInterfaceStage.ACSWebView:
                        var lastLoginProfile = Mvx.IoCProvider.Resolve<ILoginProfileManager>().LastLoginProfile;
                        var cloudIdParam = "";
                        if (lastLoginProfile != null)
                        {
                            // A customer id from the last profile is added as a query string. For
                            // example, id 42 gives CloudSigninBaseUrl + "?customerId=42".
                            cloudIdParam = (!string.IsNullOrEmpty(lastLoginProfile.CustomerId)) ? "?customerId=" + lastLoginProfile.CustomerId : "";
                        }
                        return Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSigninBaseUrl + cloudIdParam;
                    case LoginInterfaceStage.LFDSWebViewForms:
                        // This getter also has a side effect. Each read in the forms web-view
                        // stage with redirect on points FormsServerUri at the first selected forms
                        // server.
                        if (UseFormsRedirect)
                        {
                            BaseWebService.FormsServerUri = new Uri(_context.SelectedFormServers[0].Url);
                        }
                        return (!UseFormsRedirect) ? _context.LFDSServerLoginLink : _context.SelectedFormServers[0].Url;
                    case LoginInterfaceStage.LFDSWebViewRepo:
                    case LoginInterfaceStage.LFDSWebView:
                        return _context.LFDSServerLoginLink;

                }
                return "";
            }
        }

        /// <summary>
        /// Redirect needs the first forms server to be marked SSO and a server version strictly
        /// above 10.4.2. For example, 10.4.2 gives false and 10.4.3 gives true.
        /// </summary>
        public bool UseFormsRedirect
        {
            get
            {
                return _context.SelectedFormServers != null && _context.SelectedFormServers.Count > 0 && _context.SelectedFormServers[0].UseSSO && _serverVersion != null && _serverVersion > new Version(10, 4, 2);
            }
        }

        public string AcsSignInText
        {
            get
            {
                return BaseApp.GetString("UI_SIGN_IN_TO_CLOUD");
            }
        }

        /// <summary>
        /// The ACS view shows only while IsConnectingToCloud is true. The LFDS stages need only a
        /// non-empty link.
        /// </summary>
        public bool ShouldShowEmbeddedView
        {
            get
            {
                return !string.IsNullOrEmpty(EmbeddedCloudLink) && ((CurrentStage == LoginInterfaceStage.ACSWebView && IsConnectingToCloud) || CurrentStage == LoginInterfaceStage.LFDSWebViewForms || CurrentStage == LoginInterfaceStage.LFDSWebViewRepo ||
                CurrentStage == LoginInterfaceStage.LFDSWebView);
            }
        }

        /// <summary>
        /// Stores the results of an ACS sign-in in order. SetCloudSessionKey comes last because it
        /// may call Next, which continues the login using the token, endpoints and keys stored
        /// before it.
        /// </summary>
        public async Task SaveACSWindowObjects(string sessionKey, string samlToken, string serviceEndpoints)
        {
            SetSamlToken(samlToken);
            await SetServiceEndpoints(serviceEndpoints);
            // A user key is generated only when no repository password is held and auto login is
            // not disabled.
            if (string.IsNullOrEmpty(RepoPassword) && !_context.DisableAutoLogin)
            {
                await GenerateUserKey(sessionKey);
            }
            await CheckIfLegacyFormsExist(sessionKey);
            SetCloudSessionKey(sessionKey);
        }

        /// <summary>
        /// Exposes the shared static cookie setter as a delegate, so callers do not need the
        /// generic LoginCommon type.
        /// </summary>
        public Action<string, string, string> SetCookie
        {
            get
            {
                return LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie;
            }
        }


        /// <summary>
        /// This is async void, so callers cannot await the Next it may start. The session key is
        /// stored first, then read back from the server context to set the WAMACSAuth cookie
        /// URL-decoded on RwsBaseUrl.
        /// </summary>
        public async void SetCloudSessionKey(string sessionkey)
        {
            _isPasswordEnteredByUser = true;
            _context.CloudSessionKey = sessionkey;
            LoginCommon<LoginCommonRequest, LoginCommonResponse>.SetCookie(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.RwsBaseUrl, "WAMACSAuth", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey));

            // When the login must go on to connect to forms, Next is left for that later step.
            if (!Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.ShouldConnectToPaForms)
            {
                await Next();
            }
        }

        public void SetSamlToken(string samlToken)
        {
            //Load the SAML token as an XML document
            XmlDocument samlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            // Malformed XML makes LoadXml throw, and then _context.SamlToken is left unchanged.
            samlDocument.XmlResolver = null;
            samlDocument.LoadXml(samlToken);
            _context.SamlToken = samlDocument;
        }

        public async Task SetServiceEndpoints(string serviceEndpoints)
        {
            // The JSON is parsed and stored before region resolution. A JSON null stores a null
            // model.
            ServiceEndpointsResponse serviceEndpointsModel = JsonConvert.DeserializeObject<ServiceEndpointsResponse>(serviceEndpoints);
            _context.ServiceEndpoints = serviceEndpointsModel;
            await ResolveRegion();
        }

        /// <summary>
        /// Returns true without a request when the configured cloud URL matches one fixed URL,
        /// ignoring case. Otherwise it asks the regional service, and a non-null answer replaces
        /// LocalRepo.CloudUrl and returns true. A failed call or null data returns false and keeps
        /// the URL.
        /// </summary>
        private static async Task<bool> ResolveRegion(string region = "")
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrl.Equals("https://mobiledemo.example/Mobile/", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            ResolveRegionalServiceWS regionalServiceWS = new ResolveRegionalServiceWS(ResolveRegionalServiceServices.Mobile, "", region);
            if (!await regionalServiceWS.SendAsync())
            {
                // Response data is read only when SendAsync returns false.
                var regionalWsShortUrl = regionalServiceWS.ResponseData;
                if (regionalWsShortUrl != null)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.CloudUrl = regionalWsShortUrl;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Embedded LFDS View
        /// <summary>
        /// Events the platform view subscribes to so it can act on the embedded web page.
        /// </summary>
        public event Action SetFormsCookiesInWebView;

        /// <summary>
        /// The LFDS cookie jar is cleared before the event is raised, so any handler that reloads
        /// the page sees no old cookies. With no subscriber, only the jar is reset.
        /// </summary>
        private void OnResetLFDSEmbeddedPage()
        {
            _context.ResetLFDSCookieJar();
            ResetLFDSEmbeddedPage?.Invoke();
        }
        public event Action ResetLFDSEmbeddedPage;
        #endregion

        #region Reset ACS Web View

        /// <summary>
        /// Raises ResetACSEmbeddedPage. If nothing is subscribed, nothing happens.
        /// </summary>
        private void OnResetACSEmbeddedPage()
        {
            ResetACSEmbeddedPage?.Invoke();
        }

        public event Action ResetACSEmbeddedPage;
        #endregion
    }
}
