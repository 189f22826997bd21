/*
 * Connects the app to an Esri ArcGIS portal: it sets up OAuth sign-in, fetches the signed-in
 * user's web maps and loads a runtime license. Initialize registers the portal server and installs
 * this instance as both the credential challenge handler and the OAuth authorize handler, so later
 * portal calls route through CreateCredentialAsync and AuthorizeAsync. GrabPrivateItems signs in
 * and then QueryPortalItems fills the shared _mapItems cache, which GrabPublicItems returns as is,
 * PromptToGetLicense also fills, and SignOut empties. IsValidEsriLicense loads a license key or a
 * portal license and switches map provider when none validates. _oAuthServerUrl is set only by
 * Initialize, so that call must come first.
 */
using Android.Content;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using Obnevio.Mobile.Core;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Auth;
using Uri = System.Uri;

namespace Obnevio.Mobile.Droid.Util
{
    /// <inheritdoc cref="IEsriUtil"/>

    public class EsriUtil : IEsriUtil, IOAuthAuthorizeHandler
    {

        #region Private/Protected Data Members

        /// <summary>
        /// Oauth redirect url.
        /// </summary>
        private Uri _oAuthRedirectUrl;

        /// <summary>
        /// Oauth server url.
        /// </summary>
        private Uri _oAuthServerUrl;

        /// <summary>
        /// Client identifier.
        /// </summary>
        private string _clientId = "";

        /// <summary>
        /// Created anew by each AuthorizeAsync call and completed by the authenticator's Completed
        /// or Error handler; the ArcGIS runtime awaits its Task to receive the OAuth result.
        /// </summary>
        private TaskCompletionSource<IDictionary<string, string>> _taskCompletionSource;

        /// <summary>
        /// Cached portal items.
        /// </summary>
        private List<EsriMapSettingDataContract> _mapItems = new();

        #endregion

        #region Public Methods

        public EsriUtil()
        {
        }

        /// <summary>
        /// Setup AuthenticationManager for Esri named user login using OAuth 2.0.
        /// </summary>
        /// <seealso cref="AuthenticationManager"/>
        /// <param name="licenseInfo">Esri license information.</param>
        public void Initialize(UserSettingsManager.EsriLicenseInfo licenseInfo)
        {
            // Returning here leaves _clientId empty and both URLs null, so later sign-in, license
            // prompts and SignOut all work against a null server URL.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.IsValidNamedUserLicenseSettings)
            {
                return;
            }

            _clientId = licenseInfo.EsriClientId;

            _oAuthRedirectUrl = new Uri("lfmobile://esri");
            // Trimming and re-adding the slash makes a service URL ending in /portal or /portal/
            // both resolve to .../portal/sharing/rest; without the trailing slash, Uri resolution
            // would replace the last segment and yield .../sharing/rest.
            _oAuthServerUrl = new Uri(new Uri(licenseInfo.EsriServiceUrl.TrimEnd('/') + "/"), "sharing/rest");

            RegisterServer(_oAuthServerUrl, _clientId, _oAuthRedirectUrl);

            // From here on, any credential challenge raised by the runtime is answered by
            // CreateCredentialAsync.
            AuthenticationManager.Current.ChallengeHandler = new ChallengeHandler(CreateCredentialAsync);

            // Makes the runtime call AuthorizeAsync below whenever an OAuth authorization-code
            // login needs a browser step.
            AuthenticationManager.Current.OAuthAuthorizeHandler = this;
        }

        /// <inheritdoc cref="IEsriUtil.GrabPublicItems"/>
        public List<EsriMapSettingDataContract> GrabPublicItems()
        {
            return _mapItems;
        }

        /// <inheritdoc cref="IEsriUtil.GrabPrivateItems"/>
        public async Task<List<EsriMapSettingDataContract>> GrabPrivateItems()
        {
            // A non-empty cache short-circuits both sign-in and the portal query, so new items
            // appear only after SignOut clears the list.
            if (_mapItems.Count > 0)
            {
                return _mapItems;
            }

            // A cancelled or failed sign-in returns null rather than an empty list, so callers
            // must handle null.
            if (!await EnsureLoggedInAsync())
            {
                return null;
            }

            try
            {
                ArcGISPortal portal = await ArcGISPortal.CreateAsync(_oAuthServerUrl);
                // Fills _mapItems as a side effect; the cached list itself is then returned below.
                await QueryPortalItems(portal);
            }
            catch
            {
                // Any failure while creating the portal or querying it is reported only through
                // this dialog, and the exception is not rethrown.
                var dialogService = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                await dialogService.ShowDialogAsync(new MessageDialogViewModel
                {
                    ShowCancel = false,
                    Message = BaseApp.GetString("UI_ESRI_PORTAL_ERR"),
                    Title = BaseApp.GetString("UI_ERROR")
                });
                return null;
            }

            return _mapItems;
        }

        /// <summary>
        /// Builds one combined query (web maps in the user's favorites group OR owned by the user),
        /// capped at 100 results sorted by title, and appends each hit to _mapItems; it does not
        /// clear the list first.
        /// </summary>
        private async Task QueryPortalItems(ArcGISPortal portal)
        {
            // Get the ArcGIS web maps for the current user's favorites group.
            PortalQueryParameters queryFavorites
                = PortalQueryParameters.CreateForItemsOfTypeInGroup(PortalItemType.WebMap, portal.User.FavoritesGroupId);
            // Get the ArcGIS web maps owned by the current user.
            PortalQueryParameters queryByCurrentUser
                = PortalQueryParameters.CreateForItemsOfTypeWithOwner(PortalItemType.WebMap, portal.User.UserName);

            // Get up to 100 of these web maps, sorted by title.
            var queryParams = new PortalQueryParameters($"({queryFavorites.Query}) OR ({queryByCurrentUser.Query})", 100)
            {
                SortField = "title"
            };

            // Call REST API to get the portal items represented as list of PortalItem.
            PortalQueryResultSet<PortalItem> findItemsResult = await portal.FindItemsAsync(queryParams);

            // Cache the results.
            foreach (PortalItem item in findItemsResult.Results)
            {
                // Access is stored as the numeric value of the portal access enum, and Url uses
                // the item's absolute URI.
                EsriMapSettingDataContract loadItem = new EsriMapSettingDataContract
                {
                    Name = item.Title,
                    Url = item.Url.AbsoluteUri,
                    Access = (int)item.Access,
                    Modified = item.Modified
                };
                _mapItems.Add(loadItem);
            }
        }

        /// <summary>
        /// Only acts when Esri is the current map provider; for any other provider the license is
        /// not checked.
        /// </summary>
        public async Task IsValidEsriLicense()
        {
            // If esri is the active provider and no valid license can be loaded, switch to another provider.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider == MapProviderType.Esri)
            {
                if (!await CheckLicense())
                {
                    // Runs only when CheckLicense returns false, so a valid license leaves the
                    // provider untouched.
                    ChangeMapProvider();
                }
            }
        }

        #endregion

        /// <summary>
        /// To change the map provider when a valid license isn't present.
        /// </summary>
        private void ChangeMapProvider()
        {
            // get different map used other than esri
            foreach (MapProviderType provider in Mvx.IoCProvider.Resolve<IUserSettingsManager>().AvailableMapProviders)
            {
                // Picks the first non-Esri entry in AvailableMapProviders, so the order of that
                // list decides the fallback.
                if (provider != MapProviderType.Esri)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider = provider;
                    return;
                }
            }

            // if none mapProvider available, set it as Google
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentMapProvider = MapProviderType.Google;
        }

        /// <summary>
        /// Tries three sources in order: an already valid non-Developer runtime license, then a
        /// configured license key, then a license fetched from the portal after named-user sign-in.
        /// </summary>
        private async Task<bool> CheckLicense()
        {
            bool esriLicenseLoaded = false;
            // The license calls go through the IEsriUtil registered in the IoC container rather
            // than through this instance.
            IEsriUtil esriUtil = Mvx.IoCProvider.Resolve<IEsriUtil>();
            var license = ArcGISRuntimeEnvironment.GetLicense();

            // A Developer-level license counts as absent here even when its status is Valid, so
            // the app tries to load a deployable one.
            if (license is not null && license.LicenseStatus == LicenseStatus.Valid && license.LicenseLevel != LicenseLevel.Developer)
            {
                return true;
            }

            // License-key settings win over named-user settings when both are valid.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.IsValidLicenseKeySettings)
            {
                esriLicenseLoaded = esriUtil.SetLicenseKey(Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.EsriLicenseKey);
            }
            else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().EsriLicense.IsValidNamedUserLicenseSettings)
            {
                // Shows the portal sign-in; a null or blank result means sign-in failed or the
                // portal returned no license, leaving the result false.
                string licenseInfo = await esriUtil.PromptToGetLicense(_oAuthServerUrl);
                if (!string.IsNullOrWhiteSpace(licenseInfo))
                {
                    esriLicenseLoaded = esriUtil.SetLicenseJson(licenseInfo);
                }
            }

            return esriLicenseLoaded;
        }

        /// <summary>
        /// Creates a credential.
        /// </summary>
        /// <param name="info">Credential request information.</param>
        /// <returns>See https://learn.microsoft.com/en-us/dotnet/api/system.threading.tasks.task</returns>
        private async Task<Credential> CreateCredentialAsync(CredentialRequestInfo info)
        {
            // Stays null when token generation is cancelled, so a cancelled dialog hands the
            // runtime a null credential instead of an exception.
            Credential credential = null;

            try
            {
                // Fills in default token options when the request has none, so
                // GenerateCredentialAsync always receives an options object.
                info.GenerateTokenOptions ??= new GenerateTokenOptions();
                credential = await AuthenticationManager.Current.GenerateCredentialAsync(info.ServiceUri, info.GenerateTokenOptions);

                // Storing the credential lets later requests to the same service reuse it without
                // another challenge.
                AuthenticationManager.Current.AddCredential(credential);
            }
            catch (TaskCanceledException)
            {
                // User canceled dialog. Do not throw error.
                return credential;
            }
            catch (Exception)
            {
                throw;
            }

            return credential;
        }

        /// <summary>
        /// Makes sure the user is signed in to the portal.
        /// </summary>
        private async Task<bool> EnsureLoggedInAsync()
        {
            // Any exception, including cancellation, leaves this false, so callers see only signed
            // in or not.
            bool loggedIn = false;

            try
            {

                // Asks for an OAuth authorization-code token for the portal URL, which routes the
                // interactive step through AuthorizeAsync.
                var loginInfo = new CredentialRequestInfo
                {
                    GenerateTokenOptions = new GenerateTokenOptions
                    {
                        TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode

                    },
                    ServiceUri = _oAuthServerUrl
                };

                // Connect to the portal.
                Credential cred = await AuthenticationManager.Current.GetCredentialAsync(loginInfo, true);
                AuthenticationManager.Current.AddCredential(cred);

                // Success is judged by a non-null credential.
                loggedIn = cred != null;

            }
            catch (OperationCanceledException)
            {
                // User canceled login dialog.
            }
            catch (Exception)
            {
                // Error logging in.
            }

            return loggedIn;
        }

        /// <inheritdoc cref="IEsriUtil.RegisterServer"/>
        /// <seealso cref="AuthenticationManager"/>
        public void RegisterServer(Uri serverUri, string clientId, Uri redirectUri)
        {
            // Ties the portal URL to the OAuth client id and redirect URI so the runtime knows how
            // to authorize requests to that server.
            ServerInfo serverInfo = new ServerInfo
            {
                ServerUri = serverUri,
                OAuthClientInfo = new OAuthClientInfo
                {
                    ClientId = _clientId,
                    RedirectUri = redirectUri
                },
                TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode
            };

            AuthenticationManager.Current.RegisterServer(serverInfo);
        }

        /// <summary>
        /// Signs in, queries the user's web maps into the cache and returns the portal's license as
        /// JSON; any failure shows an error dialog and returns null.
        /// </summary>
        public async Task<string> PromptToGetLicense(Uri serverUri)
        {
            CredentialRequestInfo loginInfo = new CredentialRequestInfo
            {
                GenerateTokenOptions = new GenerateTokenOptions
                {
                    TokenAuthenticationType = TokenAuthenticationType.OAuthAuthorizationCode
                },
                ServiceUri = serverUri
            };

            try
            {
                _ = AuthenticationManager.Current;

                // Connect to the portal.
                Credential cred = await AuthenticationManager.Current.GetCredentialAsync(loginInfo, false);

                AuthenticationManager.Current.AddCredential(cred);

                // Connect to the portal.
                var portal = await ArcGISPortal.CreateAsync(loginInfo.ServiceUri, cred);
                // Refreshes the map cache during the same sign-in, so GrabPrivateItems can return
                // it later without another query.
                await QueryPortalItems(portal);

                _ = portal.User.Privileges;
                // Returns null when the portal has no license information, which CheckLicense
                // treats as no license loaded.
                return portal.PortalInfo.LicenseInfo?.ToJson();
            }
            catch (Exception)
            {
                var dialogService = Mvx.IoCProvider.Resolve<IDialogViewPresenter>();
                await dialogService.ShowDialogAsync(new MessageDialogViewModel
                {
                    ShowCancel = false,
                    Message = BaseApp.GetString("UI_ESRI_PORTAL_ERR"),
                    Title = BaseApp.GetString("UI_ERROR")
                });
                return null;
            }
        }

        public bool SetLicenseJson(string licenseInfo)
        {
            // Turns the JSON back into license info and reports success only for a Valid status.
            return ArcGISRuntimeEnvironment.SetLicense(LicenseInfo.FromJson(licenseInfo)).LicenseStatus == LicenseStatus.Valid;
        }

        public bool SetLicenseKey(string licenseKey)
        {
            var result = ArcGISRuntimeEnvironment.SetLicense(licenseKey);
            // Any status other than Valid, such as expired or invalid, yields false.
            return result.LicenseStatus == LicenseStatus.Valid;
        }

        /// <summary>
        /// Removes the portal credential and empties the map cache so the next GrabPrivateItems
        /// signs in and queries again.
        /// </summary>
        public void SignOut()
        {
            // Any exception ends the method silently; since the cache is cleared after
            // RemoveCredential, a failure there leaves the old items cached.
            try
            {
                var cr = AuthenticationManager.Current.FindCredential(_oAuthServerUrl);
                AuthenticationManager.Current.RemoveCredential(cr);

                _mapItems.Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <inheritdoc cref="IOAuthAuthorizeHandler.AuthorizeAsync"/>
        /// <seealso cref="Esri.ArcGISRuntime.Security.IOAuthAuthorizeHandler"/>
        /// <see cref="Task{IDictionary{string, string}}"/>
        public Task<IDictionary<string, string>> AuthorizeAsync(Uri serviceUri, Uri authorizeUri, Uri callbackUri)
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            // The same request code is used to start the login activity and to finish it in the
            // handlers below.
            const int requestCode = 99;

            // Replacing the field means only the most recent authorization's handlers complete the
            // task that is returned.
            _taskCompletionSource = new TaskCompletionSource<IDictionary<string, string>>();

            // Create a new OAuth authenticator.
            OAuth2Authenticator authenticator = new(
            clientId: _clientId,
            scope: "",
            authorizeUrl: authorizeUri,
            redirectUrl: callbackUri)
            {
                ShowErrors = false,
                AllowCancel = true
            };

            // If authorization succeeds or is canceled, .Completed will be fired.
            authenticator.Completed += (sender, authArgs) =>
            {
                // Set a TaskCompletionResult that can be returned to the event handler incase of failure.
                try
                {
                    // On success, the account properties returned by the OAuth login become the
                    // task result consumed by the runtime.
                    if (authArgs.IsAuthenticated)
                    {
                        // Get the account.
                        Account account = authArgs.Account;

                        // Set the task result to the dictionary of properties that is passed by the OAuth manager.
                        _taskCompletionSource.SetResult(account.Properties);
                    }
                    else
                    {
                        // A login that ends without authentication, such as the user backing out,
                        // cancels the task.
                        _taskCompletionSource?.TrySetCanceled(); // cancel the task completion source
                    }
                }
                catch (Exception ex)
                {
                    // Set an exception on the task completion.
                    _taskCompletionSource.TrySetException(ex);

                    // Cancel the authentication.
                    authenticator.OnCancelled();
                }
                finally
                {
                    // Closes the login activity whatever the outcome of the Completed handler.
                    activity.FinishActivity(requestCode);
                }
            };

            // If there is an error, .Error will be fired.
            authenticator.Error += (sndr, errArgs) =>
            {
                // With an exception the task is faulted; without one it is cancelled and the login
                // activity closed.
                if (errArgs.Exception != null)
                {
                    _taskCompletionSource.TrySetException(errArgs.Exception);
                }
                else if (_taskCompletionSource != null)
                {
                    _taskCompletionSource.TrySetCanceled();
                    activity.FinishActivity(requestCode);
                }

                // Always tells the authenticator the login was cancelled after an error, whichever
                // branch ran.
                authenticator.OnCancelled();
            };

            // Create and start the required Android login intent.
            Intent intent = authenticator.GetUI(activity);
            // The task returned below stays pending until one of the handlers above completes it.
            activity.StartActivityForResult(intent, requestCode);

            // Return the task completion result for ArcGISRuntime.
            return _taskCompletionSource.Task;
        }
    }
}
