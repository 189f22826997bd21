/*
 * Handles messages and biometric sign-in for the onboarding login view model. It reacts to
 * progress, close and embedded-page reset messages, shows and clears a cancelable sign-in progress
 * dialog, fetches a cloud user key, and decides whether a biometric tap can reuse the last login
 * profile. StartLoginIndicating and StopLoginIndicating share _token, _inflightWebService and
 * _logInOperation, and the progress message sets the last two before the dialog opens. Clicked
 * compares the current stage's server, user and first repository or form server with the last
 * profile, then either starts device authentication or turns biometric login off.
 */
namespace Obnevio.Mobile.Core.ViewModel.Login
{
    using Model;
    using Model.BusinessLayer;
    using Model.BusinessLayer.Contracts;
    using Model.BusinessLayer.Managers;
    using Model.BusinessLayer.Managers.Interfaces;
    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Plugin.Messenger;
    using MvvmCross.ViewModels;
    using Network;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Operation;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;
    using Util;
    using Dialog;
    using Network.Session;
    using Environment = System.Environment;
    using Network.Forms;

    /// <summary>
    /// A class that handles login logic and loading profiles.
    /// </summary>
    public partial class OnBoardingViewModel : BaseLoginViewModel, IMvxViewModel<LoginParameter>
    {
        public static readonly string[] Schemes = { "http://", "https://" };

        /// <summary>
        /// Holds the ACS, SignOut and Mobile endpoint strings, plus LFS, a dictionary from a string
        /// key to a repository entry that carries a URI.
        /// </summary>
        public class ServiceEndpointsResponse
        {
            public string ACS { get; set; }

            public string SignOut { get; set; }

            public string Mobile { get; set; }

            public Dictionary<string, ServiceEndpointsResponseRepository> LFS { get; set; }
        }

        public class ServiceEndpointsResponseRepository
        {
            public string URI { get; set; }
        }

        /// <summary>
        /// URL-decodes the session key, reads the global ID claim from the server context's SAML
        /// values and sends both in a GenerateUserKeyWS request. On success the response body
        /// becomes UserKey. On failure or an empty body, biometrics are marked as prompted, the
        /// toggle is hidden, remember-me and auto-login are switched off, and an error dialog is
        /// awaited.
        /// </summary>
        private async System.Threading.Tasks.Task GenerateUserKey(string sessionkey)
        {
            var stringUtil = Mvx.IoCProvider.Resolve<IStringUtil>();
            var sessionkeyString = stringUtil.UrlDecode(sessionkey);
            var globalID = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.GetSamlValueByName("http://obnevio.com/identity/claims/catalyst/globalid");
            GenerateUserKeyWS generateUserKey = new GenerateUserKeyWS(
                globalId: globalID,
                sessionKey: sessionkeyString);
            // The result is used as an error flag, so false means the request succeeded.
            bool error = await generateUserKey.SendAsync();
            if (error == false)
            {
                // Write user key to string
                var responseData = generateUserKey.ResponseData;
                UserKey = responseData;
            }

            // A successful request with a null or empty body also reaches this branch, so UserKey
            // may already hold that empty value when the error dialog shows.
            if (error || string.IsNullOrEmpty(generateUserKey.ResponseData))
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = true;
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.ShowToggleBiometrics = false;
                RememberMe = false;
                ShouldAutoLogin = false;
                await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel() { Title = GetBiometricString("TITLE"), Message = GetBiometricString("CLOUD_USERKEY_ERROR"), ShowCancel = false }, null);
            }
        }

        /// <summary>
        /// Disposes only when an init parameter exists and did not come from a shortcut; with a
        /// null _initParameter the message is ignored.
        /// </summary>
        private void CloseOnBoardingViewMessageReceived(CloseOnBoardingViewMessage message)
        {
            if (_initParameter != null && !_initParameter.FromShortCut)
            {
                this.Dispose();
            }
        }

        private void ProgressingViewMessageReceived(ProgressingViewMessage message)
        {
            // Demo login progress is skipped, so it neither opens nor closes the progress dialog.
            if (message.InflightWebService is LoginDemoWS)
                return;
            switch (message.action)
            {
                case ProgressingViewMessage.ProgressAction.StartProgress:
                    // The service and operation are stored before the dialog opens so its cancel
                    // callback can reach them; StopLoginIndicating clears both again.
                    _inflightWebService = message.InflightWebService;
                    _logInOperation = message.logInOperation;
                    StartLoginIndicating();
                    break;
                case ProgressingViewMessage.ProgressAction.EndProgress:
                    StopLoginIndicating();
                    break;
            }
        }

        /// <summary>
        /// On error, an LFDS server gets its embedded page reset, and a cloud server moves to the
        /// ACSWebView stage with the ACS page reset on the main thread; either way Back() runs.
        /// Without an error the page is reset, with no stage change or navigation.
        /// </summary>
        private void ResetEmbeddedWebViewMessageReceived(ResetEmbeddedWebViewMessage message)
        {
            if (message.HasError)
            {
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsUsingLfdsAuthentication)
                {
                    OnResetLFDSEmbeddedPage();
                    if (HasSelectedForms && IsUsingFormsSSO)
                    {
                        FormLogOutWS formLogOutWS = new FormLogOutWS();
                        // The logout task is not awaited, so Back() runs without waiting for it.
                        formLogOutWS.SendAsync();
                    }
                }
                else if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
                {
                    CurrentStage = LoginInterfaceStage.ACSWebView;
                    InvokeOnMainThread(() =>
                    {
                        OnResetACSEmbeddedPage();
                    });
                }
                // Runs for every error, even when neither the LFDS nor the cloud branch matched.
                Back();
            }
            else
            {
                // The no-error path decides from _context and forms SSO rather than the server
                // context's LFDS flag.
                if (_context.HasLfdsAuthenticationConfigured || IsUsingFormsSSO)
                {
                    OnResetLFDSEmbeddedPage();
                }
                else if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
                {
                    InvokeOnMainThread(() =>
                    {
                        OnResetACSEmbeddedPage();
                    });
                }
            }
        }

        /// <summary>
        /// A dialog is created only while the embedded view is shown and none is open, so repeated
        /// start messages don't stack dialogs. Its cancel callback stops the in-flight service,
        /// sends a logout without an alert and cancels the operation.
        /// </summary>
        private void StartLoginIndicating()
        {
            if (ShouldShowEmbeddedView)
            {
                if (_token == null)
                {
                    _token = ShowCancelableProgressDialog(Strings.UI_SIGNING_IN, Strings.UI_CANCEL_SIGN_IN, (result) =>
                    {
                        // StopLoginIndicating nulls _token before closing, so a callback that
                        // fires after that does nothing.
                        if (_token != null)
                        {
                            _inflightWebService?.Cancel();
                            new LogOutWS() { ShouldShowAlert = false }.Send();
                            _logInOperation?.Cancel(true);
                        }
                    });
                }
            }
            // The cancel text and flag are set whether or not a dialog was opened.
            CancelButtonText = Strings.UI_CANCEL_SIGN_IN;
            IsCancelable = true;
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
        }

        public bool ShouldShowCloudBiometricButton => IsConnectingToCloud;

        /// <summary>
        /// Stops the login indicating.
        /// </summary>
        private void StopLoginIndicating()
        {
            // Clears auto-login and the biometric-login flag as well, so the next attempt starts
            // from a clean state.
            IsCancelable = false;
            ShouldAutoLogin = false;
            _isLoggingInWithBiometrics = false;
            _inflightWebService = null;
            _logInOperation = null;
            if (_token != null)
            {
                // _token is cleared before CloseDialog so the cancel callback sees null if closing
                // triggers it.
                var token = _token;
                _token = null;
                CloseDialog(token);
            }
            RaisePropertyChanged(() => ShouldShowChangeRepoAndForms);
        }

        /// <summary>
        /// Returns at once while a biometric login or prompt is running. Without biometric login or
        /// a saved profile, it shows a toast: no support when the device lacks both Face ID and
        /// Touch ID, otherwise a setup hint, and it resets HasPromptedBiometrics so the user is
        /// asked again.
        /// </summary>
        private async Task Clicked(String waProfile)
        {
            if (_isLoggingInWithBiometrics || _biometricPromptActive)
            {
                return;
            }
            var profile = ProfileManager.LastLoginProfile;
            if (!LoginWithBiometrics || profile == null)
            {
                if (!HasFaceID && !HasTouchID)
                {
                    ShowToast(GetBiometricString("NO_SUPPORT"), ToastType.Default, ToastDuration.Long);
                }
                else
                {
                    ShowToast(GetBiometricString("SETUP"), ToastType.Default, ToastDuration.Long);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = false;
                }
                return;
            }
            bool promptForBiometrics = false;
            // Lowercased first repository and form server of the saved contract; null when the
            // contract or list is missing, which then matches only a null current selection.
            string lastRepo = profile?.Contract?.Repositories?.FirstOrDefault()?.ToLower();
            string lastForm = profile?.Contract?.FormServers?.FirstOrDefault()?.ToLower();
            switch (CurrentStage)
            {
                case LoginInterfaceStage.FormsWebView:
                    // Case-insensitive; forms usernames are also trimmed at the end, so a saved
                    // "Alice " matches "alice".
                    if (HasSelectedForms == true && profile != null && profile.Server.ToLower() == ServerUrl?.ToLower() && profile.FormsUsername?.ToLower()?.TrimEnd() == FormsUsername?.ToLower()?.TrimEnd() && lastForm == _context.SelectedFormServers?.FirstOrDefault()?.Url.ToLower() && profile.LoginType != (int)LoginProfile.RepositoryLoginType.ManualLoginFailed)
                    {
                        promptForBiometrics = true;
                    }
                    break;
                case LoginInterfaceStage.RepoLogin:
                    if (HasSelectedRepo == true && profile != null && profile.Server.ToLower() == ServerUrl?.ToLower() && profile.RepoUsername?.ToLower()?.TrimEnd() == RepoUsername?.ToLower()?.TrimEnd() && lastRepo == _context.SelectedRepositories?.FirstOrDefault()?.ToLower() && profile.LoginType != (int)LoginProfile.RepositoryLoginType.ManualLoginFailed)
                    {
                        promptForBiometrics = true;
                    }
                    break;
                case LoginInterfaceStage.FormsWebViewReturning:
                case LoginInterfaceStage.CredentialInputReturning:
                    // Returning stages compare the plain Username without trimming and require
                    // both the repository and the form server to match.
                    if (profile != null && profile.Server.ToLower() == ServerUrl?.ToLower() && profile.Username.ToLower() == Username?.ToLower() && _context.SelectedRepositories?.FirstOrDefault()?.ToLower() == lastRepo && _context.SelectedFormServers?.FirstOrDefault()?.Url.ToLower() == lastForm && profile.LoginType != (int)LoginProfile.RepositoryLoginType.ManualLoginFailed)
                    {
                        promptForBiometrics = true;
                    }
                    break;
            }
            // Besides a stage match, the prompt also runs for a cloud server whose last login used
            // WebView. It also runs after a failed manual login on the same server, when forms or
            // repository SSO is selected and the provider is ADFS, Azure or LFDS.
            if ((promptForBiometrics) || (IsConnectingToCloud && profile.LoginType == (int)LoginProfile.RepositoryLoginType.WebView)
                       || (profile.LoginType == (int)LoginProfile.RepositoryLoginType.ManualLoginFailed && ((IsUsingFormsSSO && HasSelectedForms) || (IsUsingRepoSSO && HasSelectedRepo)) && (Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider == "ADFS" ||
                                                                                                              Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider == "Azure" ||
                                                                                                              Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().CurrentProvider == "LFDS") && profile.Server.ToLower() == ServerUrl?.ToLower()))
            {
                _isPasswordEnteredByUser = false;
                // Prompts the biometrics prompt.
                _biometricPromptActive = true;
                await Mvx.IoCProvider.Resolve<ISecurityUtil>().DeviceAuthentication(GetBiometricString("AUTHENTICATE"), async () =>
                {
                    _biometricPromptActive = false;
                    // On successful device authentication the saved profile is handed to the web
                    // view autofill.
                    Mvx.IoCProvider.Resolve<IWebViewCredentialManager>().RunWebviewAutoFill(profile);
                }, () =>
                {
                    RepoPassword = "";
                }, async (error) =>
                {
                    RepoPassword = "";
                    _biometricPromptActive = false;
                }, () =>
                {
                    RepoPassword = "";
                    _biometricPromptActive = false;
                }, null);
                // Returning here skips the steps below that disable biometric login.
                return;
            }
            else
            {
                // No match: all three passwords are blanked and bound views notified.
                FormsPassword = Password = RepoPassword = "";
                await RaisePropertyChanged(() => FormsPassword);
                await RaisePropertyChanged(() => RepoPassword);
                await RaisePropertyChanged(() => Password);
            }
            // The cloud session key is blanked and biometric login is disabled on both the profile
            // and the view model. The prompted flag is reset so setup is offered again, and the
            // changed-login dialog is shown without awaiting.
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey = "";
            profile.LoginWithBiometrics = LoginWithBiometrics = false;
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasPromptedBiometrics = false;
            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel() { Title = GetBiometricString("TITLE"), Message = GetBiometricString("CHANGED_LOGIN"), ShowCancel = false }, null);
        }
    }
}
