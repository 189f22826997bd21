/*
 * Decides which login stage the onboarding screen starts on and whether it should log in
 * automatically. `OldStart` takes its data from the last saved normal profile when there is no
 * usable init parameter or the view was restored from a bundle, and otherwise from
 * `_initParameter`. It sets `CurrentStage`, then hands the captured flags to the local
 * `AutoLoginSetup`. That call runs at once if the view has already appeared, or is queued on
 * `_pendingAppearedActionAsync` until it does. `AutoLoginSetup` loads the repository list, checks
 * SSO, routes the stage again and sets `ShouldAutoLogin`. It clears `ReloadedFromBundle` last, so
 * the restored-state checks above apply only to the first start after a restore.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Login
{
    public partial class OnBoardingViewModel : BaseLoginViewModel, IMvxViewModel<LoginParameter>
    {
        public enum DoLoginType
        {
            Default,
            Forms,
            Repo
        }

        /// <summary>
        /// Stages the onboarding screen can show; `OldStart` and `AutoLoginSetup` move
        /// `CurrentStage` between them, starting from `ServerInput`.
        /// </summary>
        public enum LoginInterfaceStage
        {
            // Initial states
            ServerInput,
            RepoFormsSelect,

            // Non-SSO states
            CredentialInputForms, // Skips repository selection
            CredentialInputRepo, // Skips forms selection
            CredentialInput, // Independent of repository / forms selection

            // SSO web view states
            LFDSWebViewForms,
            LFDSWebViewRepo,
            LFDSWebView, // Independent of repository / forms selection

            // Cloud states
            ACSWebView,

            // Other
            CredentialInputReturning,

            // Biometric prompt stages
            FormsWebView,
            RepoLogin,
            FormsWebViewReturning
        }

        /// <summary>
        /// Only the demo-mode branch returns early; it clears `ReloadedFromBundle` and skips all
        /// auto-login setup.
        /// </summary>
        private async Task OldStart()
        {
            // Load relevant data
            if (ContextManager.JustLoggedOut || ContextManager.AppSessionTimedOut || !ReloadedFromBundle)
            {
                // Force log out in case of force close
                _context.Reset();
                // The server address is cleared together with the context, so no request can reach
                // the previous server; it is set again below only when a profile's server info
                // must be loaded.
                BaseWebService.ServerUri = null;
            }

            // Default stage; each later branch may overwrite it.
            CurrentStage = LoginInterfaceStage.ServerInput;

            // Auto login flag
            bool canAutoLogin = false;
            // Stays empty unless the init parameter supplies a `WebAccessProfile`.
            string waProfile = "";
            bool shouldRedirectToCloudLogin = false;

            // With no init parameter, a restored view or a blank server URL, the last normal saved
            // profile is used instead.
            if (_initParameter == null || ReloadedFromBundle || string.IsNullOrWhiteSpace(_initParameter.ServerUrl))
            {
                // Use last normal profile
                LoginProfile lastOrLastNormalLoginProfile = ProfileManager.LastNormalLoginProfile;
                // Auto login needs a fresh start (not just logged out, not restored) and a saved
                // profile with `RememberMe`; for example, `JustLoggedOut` true makes it false
                // whatever the profile says.
                canAutoLogin = !ContextManager.JustLoggedOut && !ReloadedFromBundle &&
                               lastOrLastNormalLoginProfile != null && lastOrLastNormalLoginProfile.RememberMe;
                FillData(lastOrLastNormalLoginProfile);

                // Cloud profiles redirect unless the user just logged out, but a session timeout
                // redirects even after a logout.
                if (lastOrLastNormalLoginProfile != null &&
                    ((!ContextManager.JustLoggedOut || ContextManager.AppSessionTimedOut) &&
                     lastOrLastNormalLoginProfile.LoginType == LoginType.CloudLogin))
                {
                    // Redirect to cloud login for cloud profiles
                    shouldRedirectToCloudLogin = true;
                    GetUserKeyFromProfile(lastOrLastNormalLoginProfile);
                }
            }
            else if (_initParameter.DemoMode)
            {
                ReloadedFromBundle = false;
                return;
            }
            else
            {
                // Use _initParameter
                _initParameter.RememberMe = true; // Override with Remember Me
                if (_initParameter.LoginType == LoginType.CloudLogin)
                {
                    shouldRedirectToCloudLogin = true;
                }

                // `RememberMe` was just forced to true, so this reduces to: not an offline login,
                // not just logged out and not restored.
                canAutoLogin = !_initParameter.IsOfflineLoggingIn && !ContextManager.JustLoggedOut && !ReloadedFromBundle &&
                               _initParameter.RememberMe;
                waProfile = _initParameter.WebAccessProfile;

                FillData(_initParameter, canAutoLogin);

                // A known repository user name means a returning user, who gets the
                // returning-credentials stage.
                if (!string.IsNullOrEmpty(RepoUsername))
                {
                    CurrentStage = LoginInterfaceStage.CredentialInputReturning;
                }
                else
                {
                    CurrentStage = LoginInterfaceStage.CredentialInputForms;
                }

                if (_initParameter.FromProfile)
                {
                    if (_initParameter.RememberMe || string.IsNullOrEmpty(ServerUrl))
                    {
                        // The stored repository string is parsed; the forms-credential stage is
                        // kept when it names a repository or, unless forms are hidden, a forms
                        // server.
                        RepositoryStringContract processedRepoStringInfo = ProfileManager.GetEntriesFromRepoString(_initParameter.Repository);
                        if (processedRepoStringInfo.Repositories?.Count > 0 ||
                            (!HideForms && processedRepoStringInfo.FormServers?.Count > 0))
                        {
                            // If there is a known repo, use cred page
                            CurrentStage = LoginInterfaceStage.CredentialInputForms;
                        }
                    }
                    else
                    {
                        // `ServerUri` must be set before `LoadServerInfo` runs; LFDS profiles then
                        // go to the SSO web view for forms.
                        BaseWebService.ServerUri = new Uri(ServerUrl);
                        await LoadServerInfo().ConfigureAwait(false);
                        if (_initParameter.LoginType == LoginType.LFDS)
                        {
                            CurrentStage = LoginInterfaceStage.LFDSWebViewForms;
                        }
                    }
                }
                else
                {
                    // Not from a profile, with a server URL and either a cloud connection or no
                    // repository: the login is treated as already under way, so the cloud web view
                    // is shown.
                    if (!string.IsNullOrWhiteSpace(_initParameter.ServerUrl) &&
                        (IsConnectingToCloud || string.IsNullOrWhiteSpace(_initParameter.Repository)))
                    {
                        // Server should be in the middle of login process
                        CurrentStage = LoginInterfaceStage.ACSWebView;
                    }
                }
            }

            // When setup is queued, the awaited result is written back to the captured
            // `canAutoLogin` once the view appears.
            if (_appeared)
            {
                canAutoLogin = await AutoLoginSetup(canAutoLogin, waProfile, shouldRedirectToCloudLogin);
            }
            else
            {
                // Sets action to take after view appears
                _pendingAppearedActionAsync += async () =>
                {
                    canAutoLogin = await AutoLoginSetup(canAutoLogin, waProfile, shouldRedirectToCloudLogin);
                };
            }

            // Returns its `canAutoLogin` argument unchanged; its real effects are on
            // `CurrentStage`, `ShouldAutoLogin` and the post-appear action.
            async Task<bool> AutoLoginSetup(bool canAutoLogin, string waProfile, bool shouldRedirectToCloudLogin)
            {
                // For cloud redirects, the repository list loads only with a cloud session key and
                // server version 103 or later. Otherwise `repositoryListLoaded` stays false, which
                // alone rules out auto login.
                bool canLoadCloudRepositoryList = shouldRedirectToCloudLogin &&
                                                  !string.IsNullOrEmpty(Mvx.IoCProvider.Resolve<IContextManager>()?.ServerContext.CloudSessionKey) &&
                                                  _isServerVersion103AndUp;

                bool repositoryListLoaded = false;
                if (canLoadCloudRepositoryList || !shouldRedirectToCloudLogin)
                {
                    repositoryListLoaded = await LoadRepositoryList(true).ConfigureAwait(false);
                }

                // This local takes RepoOrFormsUsingSSO once the SSO check has run, so SSO blocks
                // auto login below; RepoOrFormsUsingSSO is the value used for routing.
                bool repoOrFormsUsingSSO = false;

                // `CheckIfFormsSSO` must finish before `RepoOrFormsUsingSSO` is read.
                await CheckIfFormsSSO();
                repoOrFormsUsingSSO = RepoOrFormsUsingSSO;

                // Routing priority: double authentication first, then SSO, then the returning-user
                // stage for non-cloud logins with a last login profile.
                if (SupportsDoubleAuthentication)
                {
                    HandleDoubleAuthLoginStageRouting();
                }
                else if (RepoOrFormsUsingSSO)
                {
                    CurrentStage = LoginInterfaceStage.LFDSWebView;
                }
                else if (!shouldRedirectToCloudLogin && ProfileManager.LastLoginProfile != null)
                {
                    CurrentStage = LoginInterfaceStage.CredentialInputReturning;
                }

                // Starts from the user's `RememberMe` choice and clears it if the first selected
                // forms server (skipped when `IsPA`) or the first selected repository disables
                // remember me.
                bool rememberMe = RememberMe;
                
                // Disable autologon for disabled remember me repos and servers
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA && _context.SelectedFormServers?.Count > 0 &&
                    _context.AllFormServers.ContainsKey(_context.SelectedFormServers[0].Url))
                {
                    FormServer formServer = _context.AllFormServers[_context.SelectedFormServers.First().Url];
                    rememberMe &= !formServer.DisableRememberMe;
                }

                if (_context?.SelectedRepositories?.Count > 0 &&
                    _context.AllRepositories.ContainsKey(_context.SelectedRepositories[0]))
                {
                    Repository repository = _context.AllRepositories[_context.SelectedRepositories.First()];
                    rememberMe &= !repository.DisableRememberMe;
                }
                // A `Normal` or `CloudLogin` init type bypasses the remember-me result, but every
                // other condition still applies. For example, `Normal` with `rememberMe` false,
                // the list loaded, `canAutoLogin` and `CanLogin` true, no cancel and no SSO gives
                // true.
                ShouldAutoLogin = (rememberMe ||
                                   _initParameter?.LoginType == LoginType.Normal ||
                                   _initParameter?.LoginType == LoginType.CloudLogin)
                                  && repositoryListLoaded && canAutoLogin && CanLogin &&
                                  !Mvx.IoCProvider.Resolve<IContextManager>().ShouldCancelAutoLogIn && !repoOrFormsUsingSSO;

                if (ShouldAutoLogin)
                {
                    // The login itself is deferred until the view appears: double authentication
                    // clicks the selected repository, otherwise the selected forms server.
                    if (SupportsDoubleAuthentication)
                    {
                        SetPostViewAppearedAction(() =>
                        {
                            OnRepositoryItemClicked(SelectedRepositoryIndex);
                        });
                    }
                    else
                    {
                        SetPostViewAppearedAction(() =>
                        {
                            OnFormsServerItemClicked(SelectedFormsServerIndex);
                        });
                    }
                }
                else if (_initParameter?.LoginType == LoginType.LFDS)
                {
                    // Without auto login, LFDS init parameters go to the forms SSO web view, and
                    // cloud ones redirect to cloud login below.
                    CurrentStage = LoginInterfaceStage.LFDSWebViewForms;
                }
                else if (_initParameter?.LoginType == LoginType.CloudLogin)
                {
                    await RedirectToCloudLogin(false).ConfigureAwait(false);
                }

                // Cleared here so that later starts are not treated as restored from a bundle.
                ReloadedFromBundle = false;

                // Bindings are notified because the stage and selection chosen above can change
                // `ShouldShowChangeRepoAndForms`.
                await RaisePropertyChanged(() => ShouldShowChangeRepoAndForms).ConfigureAwait(false);
                return canAutoLogin;
            }
        }
    }
}
