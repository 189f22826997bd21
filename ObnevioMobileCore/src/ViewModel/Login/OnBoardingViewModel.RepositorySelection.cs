/*
 * Loads the repository and forms-server lists for the login screen and drives the pickers and
 * credential fields that depend on them. LoadRepositoryList first points BaseWebService.ServerUri
 * at the cloud or typed server. For a cloud session on a newer server it tries the combined
 * repo-and-forms list, and in other cases it falls back to the older repository-list call.
 * Successful responses go through SaveRepositoryListResponse and then
 * CleanUpAfterRepoListResponse, which clears the three in-flight web-service fields and replays
 * any picker action postponed while a load was running. The Repository and FormServer setters
 * write the selection into the shared server context, and the picker commands call those setters
 * and then reload credentials from the matching login profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;

using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Network.Session;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel
    {
        /// <summary>
        /// Returns true when a repository list was obtained and saved, and false when there is no
        /// server, the URL is malformed, a network failure occurs, a load is already running, or
        /// the cloud call reports no repository rights outside the forms-only mode. Non-rights
        /// failures of the cloud call fall through to the older GetRepositoryListWS request below.
        /// </summary>
        private async Task<bool> LoadRepositoryList(bool showIndicator = true)
        {
            // With no typed URL and no cloud mode there is nothing to contact, so it returns false
            // before any state is touched.
            if (string.IsNullOrWhiteSpace(ServerUrl) && !IsConnectingToCloud)
            {
                return false;
            }
            if (IsConnectingToCloud)
            {
                // In cloud mode the server URL field is ignored and every request goes to the
                // cloud base URL held in the server context.
                BaseWebService.ServerUri = new Uri(GetObjectManager<IContextManager>().ServerContext.CloudServerBaseUrl);
            }
            else
            {
                _context.AccountId = null;// clear account id in case of sign into server after cloud
                // The URL is standardized before validation, so the well-formed check and the
                // ServerUri below both see the normalized value.
                StandardizeServerUrl();

                // if serverUri is invalid, short circuit
                if (!Uri.IsWellFormedUriString(ServerUrl, UriKind.Absolute))
                {
                    HandleErrorForInvalidServerUrl();
                    return false;
                }
                BaseWebService.ServerUri = new Uri(ServerUrl);
            }

            await RaisePropertyChanged(() => IsConnectingToCloud).ConfigureAwait(false);

            // Windows authentication is reset on every load, and the checkbox visibility is
            // re-raised because it may now depend on the new server.
            UseWindowsAuthentication = false;//do not use Windows Authentication by default
            await RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox).ConfigureAwait(false);

            
            // The combined call runs only when a cloud session key exists and
            // _isServerVersion103AndUp is set. If neither branch below returns, control continues
            // into the older repository-list request.
            if (!string.IsNullOrEmpty(GetObjectManager<IContextManager>().ServerContext.CloudSessionKey) && _isServerVersion103AndUp)
            { 
                // The customer id comes from the named SAML value first and falls back to the last
                // login profile. If neither is found, the legacy-forms check and the API-list
                // retrieval are both skipped.
                string customerId = GetObjectManager<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/customerid");

                if (customerId == null) {
                    LoginProfile CurrLoginProfile = GetObjectManager<ILoginProfileManager>().LastLoginProfile;
                    if (CurrLoginProfile != null) {
                        customerId = CurrLoginProfile.CustomerId;
                    }
                }
                if (customerId != null) {
                    await CheckIfLegacyFormsExist(GetObjectManager<IContextManager>().ServerContext.CloudSessionKey, customerId);
                    // This must finish before ShouldUseRwsGetRepoAndFormList is read on the next
                    // lines, since that flag is consulted right after the list is retrieved.
                    await GetObjectManager<IRwsManager>().RetrieveApiList(customerId);
                }

                bool requestFailed = true;
                // When the RWS API list says to use it, the response comes from the server context
                // and no request is sent, so requestFailed is set to false to take the success
                // branch.
                if (GetObjectManager<IRwsManager>().ShouldUseRwsGetRepoAndFormList)
                {
                    // A service object is still built here even though nothing is sent, because
                    // SaveRepositoryListResponse takes the service and reads its ResponseData.
                    _GetRepoAndFormsListWS = new GetRepoAndFormsListWS { RequestData = new GetRepoAndFormsListRequest { sessionKey = GetObjectManager<IContextManager>().ServerContext.CloudSessionKey },
                                                                         ShouldShowIndicator = showIndicator,
                                                                         ShouldShowAlert = !GetObjectManager<IContextManager>().ServerContext.ShouldConnectToPaForms };

                    _GetRepoAndFormsListWS.ResponseData = GetObjectManager<IContextManager>().ServerContext.GetRepoListResponse(true);
                    requestFailed = false;
                } else {
                    _GetRepoAndFormsListWS = new GetRepoAndFormsListWS { RequestData = new GetRepoAndFormsListRequest { sessionKey = GetObjectManager<IContextManager>().ServerContext.CloudSessionKey },
                                                                         ShouldShowIndicator = showIndicator,
                                                                         ShouldShowAlert = !GetObjectManager<IContextManager>().ServerContext.ShouldConnectToPaForms };

                    // Registering this view model as indicator lets StartIndicating and
                    // StopIndicating toggle the cancel button while the request runs.
                    _GetRepoAndFormsListWS.AddIndicator(this);
                    // SendAsync returns true on error, so requestFailed true means the request
                    // failed.
                    requestFailed = await _GetRepoAndFormsListWS.SendAsync().ConfigureAwait(false);
                }
                
                if (!requestFailed)
                {
                    // The list is saved before cleanup, so CleanUpAfterRepoListResponse sees the
                    // newly selected repository when it decides on the domain-style username
                    // prefix.
                    await SaveRepositoryListResponse(_GetRepoAndFormsListWS).ConfigureAwait(false);
                    await CleanUpAfterRepoListResponse().ConfigureAwait(false);
                    return true;
                }
                else
                {
                    //login when repo and forms list fails
                    if (_GetRepoAndFormsListWS.Error.Message.Contains("No repositories or Forms servers have been configured") ||
                        _GetRepoAndFormsListWS.Error.Message.Contains("This user does not have rights to any repositories or Forms servers")||
                        _GetRepoAndFormsListWS.Error.Message.Contains("EXCEPTION_NO_REPO_AND_FORM_RIGHTS"))
                    {
                        // Outside the forms-only mode, a rights or configuration error sends the
                        // user back to server input with cleared lists. In the forms-only mode the
                        // same error is treated as success and returns true without running
                        // cleanup.
                        if (!GetObjectManager<IContextManager>().ServerContext.ShouldConnectToPaForms)
                        {
                            await ResetAfterFailedToLoadRepoList();
                            _GetRepoAndFormsListWS = null;
                            CurrentStage = LoginInterfaceStage.ServerInput; //go back to default sign in screen
                            return false;

                        } else
                        {
                            return true;
                        }
                    }
                }
                
            }
            // Only one older repository-list request runs at a time, and a second caller gets
            // false instead of starting another request.
            if (_inflightGetRepositoryListWS != null) // already loading
            {
                return false;
            }

            _inflightGetRepositoryListWS = new GetRepositoryListWS { ShouldShowIndicator = showIndicator };
            _inflightGetRepositoryListWS.AddIndicator(this);

            // SendAsync reports an error by returning true, so this flag is true on failure.
            bool getRepositoryListWSHasError = await _inflightGetRepositoryListWS.SendAsync().ConfigureAwait(false);

            // CleanUpAfterRepoListResponse sets this field to null, so a null here after the await
            // means cleanup already ran on another path, and this call returns false without
            // saving.
            if (_inflightGetRepositoryListWS == null) // if nothing was executed before
            {
                return false;
            }

            if (!getRepositoryListWSHasError)
            {
                await SaveRepositoryListResponse(_inflightGetRepositoryListWS).ConfigureAwait(false);
            }
            else
            {
                // Connection failures of any kind, and DNS failures only on a device, are treated
                // as network outages. They set JustNetworkFailed and return before the context URL
                // is cleared or the lists are reset.
                if (_inflightGetRepositoryListWS.Error.Exp is LfWebException)
                {
                    LfWebException exp = _inflightGetRepositoryListWS.Error.Exp as LfWebException;
                    // ContextManager.JustNetworkFailed will affect first page in welcomeview
                    // at first load(in welcome view will do login)
                    if (exp.ExceptionStatus == LfWebExceptionStatus.GeneralConnectionFailure ||
                        (exp.ExceptionStatus == LfWebExceptionStatus.DnsFailure && BaseApp.Platform == PlatformType.Device))
                    {
                        ContextManager.JustNetworkFailed = true;
                        return false;
                    }
                }
                else if (_inflightGetRepositoryListWS.Error.Message.Contains("The server returned an invalid or unrecognized response"))
                {
                    // An unrecognized server response is likewise counted as a network failure
                    // rather than a bad server.
                    ContextManager.JustNetworkFailed = true;
                    return false;
                }

                // For any other failure the stored server URL is blanked, so
                // CleanUpAfterRepoListResponse then sets ServerInitialized to false.
                _context.ServerUrl = "";
                await ResetAfterFailedToLoadRepoList().ConfigureAwait(false);
            }

            await CleanUpAfterRepoListResponse().ConfigureAwait(false);

            // This runs after both the success and the non-network failure paths, before the final
            // result is returned.
            await CheckIfFormsSSO(); //For old server, forms will not return a flag in repolist if forms is using SSO

            return !getRepositoryListWSHasError;
        }
        private Task CleanUpAfterRepoListResponse()
        {
            if (GetObjectManager<IContextManager>().ServerContext.SelectedRepositories.Count > 0 &&
               GetObjectManager<IContextManager>().ServerContext.AllRepositories.ContainsKey(GetObjectManager<IContextManager>().ServerContext.SelectedRepositories[0]) &&
               GetObjectManager<IContextManager>().ServerContext.AllRepositories[GetObjectManager<IContextManager>().ServerContext.SelectedRepositories[0]].Domain &&
               string.IsNullOrEmpty(RepoPassword))
            {
                RepoUsername = @"\" + RepoUsername.TrimStart('\\');
            }

            // Derived from the context URL, which SaveRepositoryListResponse sets on success and
            // LoadRepositoryList blanks on a non-network failure.
            ServerInitialized = !string.IsNullOrWhiteSpace(_context.ServerUrl);

            _inflightGetRepositoryListWS = null;
            _GetRepoAndFormsListWS = null;
            _GetFormsListWS = null;
            if (_loadRepositoryListPendingAction != null)
            {
                // The action is run once and then dropped. Only the repository and forms-server
                // picker commands set it.
                _loadRepositoryListPendingAction();
                _loadRepositoryListPendingAction = null;
            }

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Resolves the customer id in order: the argument, then the named SAML value, then the
        /// last login profile. It sends nothing when the id or the session key is null. The service
        /// is kept in _GetFormsListWS, which cleanup later clears, and the result of SendAsync is
        /// not inspected.
        /// </summary>
        public async Task CheckIfLegacyFormsExist(string sessionKey, string customerId = null)
        {
            if (customerId == null) {
                customerId = GetObjectManager<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/customerid");
            }
            if (customerId == null) {
                customerId = GetObjectManager<ILoginProfileManager>().LastLoginProfile?.CustomerId;
            }
            if (customerId == null || sessionKey == null)
            {
                return;
            }
            
            _GetFormsListWS = new GetACSResourceListWS
            {
                CustomerId = customerId,
                SessionKey = sessionKey,
                ResourceTypes = 2
            };

            await _GetFormsListWS.SendAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Empties both lists and clears the form fields except the server, leaving the view as if
        /// no list had been loaded. It returns an already-completed task.
        /// </summary>
        private Task ResetAfterFailedToLoadRepoList()
        {
            _context.AllFormServers.Clear();
            _context.AllRepositories.Clear();
            FillEmptyDateExceptServer();
            return Task.FromResult<object>(null);
        }
        /// <summary>
        /// Generic over the request type, so one method saves the response of either the older
        /// repository-list service or the combined repo-and-forms service. It returns an
        /// already-completed task.
        /// </summary>
        private Task SaveRepositoryListResponse<TRequest>(JsonWebService<TRequest, GetRepositoryListResponse> webService) where TRequest : class
        {
            // The repository string is captured before the response is applied, so the check
            // further down can tell whether the selection changed.
            string repoStr = _context.RepoString;

            if (HideForms)
            {
                _context.SelectedFormServers?.Clear();
            }

            // The context keeps the URL actually used for the request, which is the cloud URL in
            // cloud mode.
            _context.ServerUrl = BaseWebService.ServerUri?.ToString();

            if (string.IsNullOrWhiteSpace(_context.AccountId) && !IsConnectingToCloud) //signing into server directly or after logging into cloud
            {
                // Only for direct server sign-in, the backing field is written and the change
                // raised by hand, so the visible URL field shows the normalized address.
                _serverUrl = _context.ServerUrl;
                RaisePropertyChanged(() => ServerUrl);
            }

            // hold server version in local variable, view model will refresh UI based on server version
            if (!string.IsNullOrWhiteSpace(webService.ResponseData?.WSVersion))
            {
                // The version is stored only when the response carries a non-blank WSVersion, and
                // an earlier value is otherwise kept. It is also persisted through the user
                // settings manager.
                _serverVersion = new Version(webService.ResponseData?.WSVersion);
                GetObjectManager<IUserSettingsManager>().WSVersion = _serverVersion.ToString();
            }

            RaisePropertyChanged(() => ShouldShowWindowsAuthenticationCheckbox);
            RaisePropertyChanged(() => Repository);
            RaisePropertyChanged(() => FormServer);
            RaisePropertyChanged(() => RepoAndFormsString);
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
            RaisePropertyChanged(() => ShouldAllowCredentialInput);
            RaisePropertyChanged(() => IsConnectingToCloud);
            RaisePropertyChanged(() => ShouldShowOrganization);

            //only update repo/forms credentials if repo/forms changes
            if (_context.RepoString != repoStr)
            {
                LoginProfile loginProfile = _context.GetProfileForServerRepo();
                FillCredentials(loginProfile, false);
            }

            // The organization is reset to the context default after every successful save.
            Organization = _context.DefaultOrganization;

            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Makes the running connection cancelable and labels the cancel button accordingly.
        /// </summary>
        public override void StartIndicating(IWebService ws)
        {
            CancelButtonText = Strings.UI_CANCEL_CONNECTION;
            IsCancelable = true;
        }

        public override void StopIndicating(IWebService ws)
        {
            // Only cancelability is turned off, and the button text is left as set by
            // StartIndicating.
            IsCancelable = false;
        }

        /// <summary>
        /// Uses the last repository recorded for the current ServerUrl to pick a login profile. If
        /// none is recorded, all fields except the server are cleared instead.
        /// </summary>
        protected void FindAndFillProfileForNewServer()
        {
            string repo = _profileManager.GetLastRepository(ServerUrl);

            if (repo == null)
            {
                FillEmptyDateExceptServer();
                return;
            }

            LoginProfile profile = _profileManager.GetLastLoginProfile(ServerUrl, repo);
            FillDataExceptServer(profile, false);
        }

        /// <summary>
        /// Set to false when a picker opens and to true when its callback finishes, with a property
        /// change raised so observers can tell that the dialog closed.
        /// </summary>
        public bool DialogDidFinish { get; set; }

        #region Repository view stuff
        public string RepositoryText
        {
            get { return Strings.UI_REPOSITORY; }
        }
        /// <summary>
        /// The getter shows the None label when nothing is selected. The setter always clears the
        /// selection first and then adds the repository found by key. If the list is empty, it adds
        /// the raw value so a name can still be used. If a non-empty list lacks the key, as with
        /// the empty string the picker passes for None, the selection stays empty.
        /// </summary>
        public string Repository //only one repo is supported
        {
            get
            {
                if (_context.SelectedRepositories == null || _context.SelectedRepositories.Count <= 0)
                {
                    return Strings.UI_NONE;
                }
                return _context.SelectedRepositories[0];
            }
            set
            {
                _context.SelectedRepositories.Clear();
                if (_context.AllRepositories.ContainsKey(value))
                {
                    // The repository's Name is stored rather than the lookup key, and the getter
                    // returns this stored name.
                    _context.SelectedRepositories.Add(_context.AllRepositories[value].Name);
                }
                //implementation to support old server. In old server, if user is not admin, the repolist will not include repo names
                else if (_context.AllRepositories.Count == 0)
                {
                    _context.SelectedRepositories.Add(value);
                }

                RaisePropertyChanged(() => Repository);
                RaisePropertyChanged(() => ShouldAllowCredentialInput);
                RaisePropertyChanged(() => CanNext);
                RaisePropertyChanged(() => RepoAndFormsString);
            }
        }
        public string RepositoryHint
        {
            get { return Strings.UI_REPOSITORY; }
        }
        public bool ShouldShowRepository
        {
            get
            {
                // Visible only at the repo-and-forms selection stage, with a non-empty list, after
                // a successful server load.
                return CurrentStage == LoginInterfaceStage.RepoFormsSelect && _context.AllRepositories.Count > 0 && ServerInitialized;
            }
        }
        public ICommand ShowRepositoryListCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // While the older list request is in flight, the command is stored as the
                    // pending action, and CleanUpAfterRepoListResponse replays it once the list is
                    // ready.
                    if (_inflightGetRepositoryListWS != null) //postpone showing list picker until list is good
                    {
                        _loadRepositoryListPendingAction = () => ShowRepositoryListCommand.Execute(null);
                        return;
                    }
                    if (!ShouldShowRepository)
                    {
                        return;
                    }

                    // build a list selection for repository
                    List<ListPickerDialogItem> choices = new List<ListPickerDialogItem>();
                    // Item id 0 is reserved for None, and repositories get 1, 2 and so on in
                    // dictionary order, so a list of two repositories yields ids 0, 1, 2.
                    choices.Add(new ListPickerDialogItem { ItemText = Strings.UI_NONE, ItemId = 0, IsSelected = Repository.Equals(Strings.UI_NONE) });
                    choices.AddRange(_context.AllRepositories.Values.Select((r, i) =>
                    {
                        return new ListPickerDialogItem { ItemText = r.Name, ItemId = i + 1, IsSelected = Repository.Equals(r.Name) };
                    }));

                    DialogDidFinish = false;
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel { Title = Strings.UI_CHOOSE_A_REPOSITORY, Items = choices, Style = DialogStyle.Bottom }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            // Choosing None passes an empty string to the setter, which leaves the
                            // selection empty whenever the repository list is non-empty.
                            Repository = result.SelectedItem.ItemId == 0 ? "" : result.SelectedItem.ItemText; // RepoList represents NONE as empty

                            // fill credentials from profile. always overwrite current input
                            LoginProfile loginProfile = GetProfileForServerRepo();
                            FillCredentials(loginProfile, false);

                            RaisePropertyChanged(() => Repository);
                            RaisePropertyChanged(() => RepoAndFormsString);
                        }
                        DialogDidFinish = true;
                        RaisePropertyChanged(() => DialogDidFinish);
                    });
                });
            }
        }
        /// <summary>
        /// In cloud mode it returns the last login profile only if that profile used cloud admin
        /// credentials, and null otherwise. For a server it looks up the last profile for the
        /// current URL and repository string.
        /// </summary>
        private LoginProfile GetProfileForServerRepo()
        {
            if (IsConnectingToCloud)
            {
                LoginProfile loginProfile = ProfileManager.LastLoginProfile;
                if (loginProfile?.LoginType == Model.BusinessLayer.LoginType.CloudWithAdminCredentials)
                {
                    return loginProfile;
                }
                return null;
            }

            return ProfileManager.GetLastLoginProfile(ServerUrl, _context.RepoString);
        }
        #endregion

        #region Organization view stuff
        public string OrganizationText
        {
            get { return Strings.UI_NONE; }
        }
        public string Organization // currently not used, but should be supported if organization is required in UX
        {
            get
            {
                // A single space is the stored value for no organization, matching what the
                // organization picker writes for None, and it is shown as the None label.
                if (_context.SelectedOrganization == " ")
                {
                    return Strings.UI_NONE;
                }
                return _context.SelectedOrganization;
            }
            set
            {
                _context.SelectedOrganization = value;
                RaisePropertyChanged(() => Organization);
                RaisePropertyChanged(() => CanNext);
            }
        }
        public string OrganizationHint
        {
            get { return Strings.UI_CHOOSE_A_ORGANIZATION; }
        }
        public bool ShouldShowOrganization
        {
            // Always false, so ShowOrganizationListCommand returns at once and the organization
            // picker never opens.
            get { return false; }
        }
        public ICommand ShowOrganizationListCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!ShouldShowOrganization)
                    {
                        return;
                    }

                    // build a list selection for organization
                    // (None, LFDSOrganization, LFDSOrganizationBackup1, LFDSOrganizationBackup2)
                    List<string> choices = new List<string>();
                    // None is item 0, which the callback below maps to the single-space value.
                    choices.Add(Strings.UI_NONE); //add the "none" option
                    choices.AddRange(_context.AllOrganization);

                    DialogDidFinish = false;
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel(choices) { Title = Strings.UI_CHOOSE_A_ORGANIZATION }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            Organization = result.SelectedItem.ItemId == 0 ? " " : result.SelectedItem.ItemText;
                        }
                        DialogDidFinish = true;
                        RaisePropertyChanged(() => DialogDidFinish);
                    });
                });
            }
        }
        #endregion

        /// <summary>
        /// Builds JavaScript that fills the page's name field with the configured username, and the
        /// organization field only when an organization is configured. Both values pass through
        /// EscapeForScript because they are placed inside single-quoted literals.
        /// </summary>
        public string FillMDMDefaultJS
        {
            get
            {
                string script = string.Format("document.getElementById('nameField').value = '{0}';", EscapeForScript(GetObjectManager<IAppConfigUtil>().Username));
                if (!string.IsNullOrEmpty(GetObjectManager<IAppConfigUtil>().LFDSOrganization))
                {
                    script = script + string.Format("document.getElementById('orgField').value = '{0}';", EscapeForScript(GetObjectManager<IAppConfigUtil>().LFDSOrganization));
                }
                return script;
            }
        }

        /// <summary>
        /// Escapes backslashes first, so the backslashes added for quotes and line breaks are not
        /// doubled again. For example a'b becomes a\'b. A null input returns null, which
        /// string.Format then renders as an empty string.
        /// </summary>
        private static string EscapeForScript(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        #region Forms Server view stuff
        /// <summary>
        /// The getter returns the display name of the first selected forms server, or the None
        /// label when none is selected or the list is null.
        /// </summary>
        public string FormServer
        {
            get
            {
                if (_context.SelectedFormServers != null && _context.SelectedFormServers.Count != 0)
                {
                    return _context.SelectedFormServers[0].DisplayName;
                }
                return Strings.UI_NONE;
            }
            set
            {
                // The setter looks the value up first by key, then by server Name. Only when the
                // list is empty does it build a server whose Url is the raw value.
                _context.SelectedFormServers.Clear();

                if (_context.AllFormServers.ContainsKey(value))
                {
                    _context.SelectedFormServers.Add(_context.AllFormServers[value]);
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    //implementation to support old server. In old server, if user is not an admin, the repolist will not include forms names
                    FormServer formsServer = _context.AllFormServers.Values.FirstOrDefault(fs => fs.Name == value);
                    if (formsServer != null)
                    {
                        _context.SelectedFormServers.Add(formsServer);
                    }
                    else if (_context.AllFormServers.Count == 0)
                    {
                        _context.SelectedFormServers.Add(new FormServer { Url = value }); //forms server name is not specified by old server
                    }
                }

                if (_context.SelectedFormServers.Count != 0)
                {
                    // The forms endpoint follows the selection and is left as it was when nothing
                    // ends up selected. The selected server's Url must parse as an absolute URI
                    // here.
                    BaseWebService.FormsServerUri = new Uri(_context.SelectedFormServers[0].Url);
                }

                RaisePropertyChanged(() => FormServer);
                RaisePropertyChanged(() => ShouldAllowCredentialInput);
                RaisePropertyChanged(() => CanNext);
                RaisePropertyChanged(() => RepoAndFormsString);
            }
        }
        public string FormServerText
        {
            get { return Strings.UI_FORM_SERVER_HINT; }
        }
        public bool ShouldShowFormServer
        {
            // Like the repository picker's visibility, but also hidden whenever HideForms is set.
            get { return !HideForms && CurrentStage == LoginInterfaceStage.RepoFormsSelect && _context.AllFormServers.Count > 0 && ServerInitialized; }
        }

        public ICommand ShowFormServersListCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // The same postponement as the repository picker: the command is replayed from
                    // CleanUpAfterRepoListResponse after the load.
                    if (_inflightGetRepositoryListWS != null) // postpone showing list picker until list is good
                    {
                        _loadRepositoryListPendingAction = () => ShowFormServersListCommand.Execute(null);
                        return;
                    }

                    if (!ShouldShowFormServer)
                    {
                        return;
                    }

                    // build a list selection for forms server
                    List<ListPickerDialogItem> choices = new List<ListPickerDialogItem>();
                    // Item 0 is None, and forms servers are numbered from 1 in dictionary order,
                    // with their display names as item text.
                    choices.Add(new ListPickerDialogItem { ItemText = Strings.UI_NONE, ItemId = 0, IsSelected = FormServer.Equals(Strings.UI_NONE) });
                    choices.AddRange(_context.AllFormServers.Values.Select((s, i) =>
                    {
                        return new ListPickerDialogItem { ItemText = s.DisplayName, ItemId = i + 1, IsSelected = FormServer.Equals(s.DisplayName) };
                    }));

                    DialogDidFinish = false;
                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel { Title = Strings.UI_CHOOSE_A_FORMS_SERVER, Items = choices, Style = DialogStyle.Bottom }, result =>
                    {
                        if (!result.IsCanceled)
                        {
                            // Choosing None passes an empty string, which the setter handles by
                            // leaving the forms-server selection empty.
                            FormServer = result.SelectedItem.ItemId == 0 ? "" : result.SelectedItem.ItemText; // FormServerList represents NONE as empty

                            // fill credentials from profile. always overwrite current input
                            LoginProfile loginProfile = GetProfileForServerRepo();
                            FillCredentials(loginProfile, false);

                            RaisePropertyChanged(() => FormServer);
                            RaisePropertyChanged(() => RepoAndFormsString);
                        }
                        DialogDidFinish = true;
                        RaisePropertyChanged(() => DialogDidFinish);
                    });
                });
            }
        }
        #endregion

        #region Credentials view stuff
        public string UsernameText
        {
            get { return Strings.UI_USERNAME; }
        }
        public bool ShowDomainTip
        {
            get
            {
                // Applies the same domain-repository test that CleanUpAfterRepoListResponse uses
                // to prefix the username. It requires a selected repository that exists in the
                // list and is marked Domain.
                return GetObjectManager<IContextManager>().ServerContext.SelectedRepositories.Count > 0 &&
                       GetObjectManager<IContextManager>().ServerContext.AllRepositories.ContainsKey(GetObjectManager<IContextManager>().ServerContext.SelectedRepositories[0]) &&
                       GetObjectManager<IContextManager>().ServerContext.AllRepositories[GetObjectManager<IContextManager>().ServerContext.SelectedRepositories[0]].Domain;
            }
        }
        #endregion
    }
}
