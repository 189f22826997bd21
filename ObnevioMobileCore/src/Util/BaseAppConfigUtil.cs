/*
 * Holds the app's configuration values and decides how a server certificate is treated: server
 * URL, repository, forms server, organization, user name, certificate options, and upload and
 * image options. Subclasses fill these values through the protected setters. CheckCertificate
 * resolves the context and user-settings managers from the MvvmCross container, picks a
 * CertPinningResult and stores it, so GetLastCheckResult can report it later without checking
 * again. StandardizeServerUrl normalizes a typed server address. UpdateMobileServerUrl pushes
 * MobileServerUrl into the onboarding screen on the main thread.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Login;
using MvvmCross;
using MvvmCross.Plugin.File;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Obnevio.Mobile.Core.Util
{
    public abstract class BaseAppConfigUtil : IAppConfigUtil
    {
        /// <summary>
        /// String keys for the configuration entries. They pair one to one with the properties
        /// below, except CERT_THUMBPRINT, which has no property here.
        /// </summary>
        public const string MOBILE_SERVER_URL = "mobile_server_url";
        public const string REPO_NAME = "repo_name";
        public const string FORM_SERVER_NAME = "forms_server_name";
        public const string LFDS_ORGANIZATION = "lfds_organization";
        public const string USERNAME = "username";
        public const string ALLOW_SELF_SIGNED_CERT = "allow_self_signed_cert";
        public const string USE_CERT_PINNING = "use_cert_pinning";
        public const string PINNING_CERT_LIST = "pinning_cert_list";
        public const string CERT_THUMBPRINT = "cert_thumbprint";
        public const string UPLOAD_BY_WIFI = "upload_by_wifi";
        public const string AUTO_CROP = "auto_crop";
        public const string GRAY_SCALE = "gray_scale";

        /// <summary>
        /// Starts as SelfSignedCertCanPass, so GetLastCheckResult reports that value until
        /// CheckCertificate first runs.
        /// </summary>
        private CertPinningResult _lastCheckResult = CertPinningResult.SelfSignedCertCanPass;

        public string MobileServerUrl { get; protected set; } = "";
        public string RepoName { get; protected set; } = "";
        public string FormsServerName { get; protected set; } = "";
        public string LFDSOrganization { get; protected set; } = "";
        public string Username { get; protected set; } = "";
        /// <summary>
        /// Defaults to true, so with nothing configured CheckCertificate falls through to
        /// SelfSignedCertCanPass.
        /// </summary>
        public bool AllowSelfSignedCert { get; protected set; } = true;
        public bool OnlyUseCertPinning { get; protected set; }

        /// <summary>
        /// The default HashSet comparer is case-sensitive and CheckCertificate lowercases the
        /// thumbprint, so an entry only matches if it is stored in lowercase.
        /// </summary>
        public HashSet<string> PinningCerts { get; protected set; } = new HashSet<string>();

        public bool HasAppConfig { get; protected set; }

        public bool UploadByWifi { get; protected set; }

        public bool AutoCrop { get; protected set; }

        public bool GrayScale { get; protected set; }

        public abstract void GetAppConfig();

        public abstract void OnAppConfigChanged();

        private bool IsCertificatePinned(string thumbprint)
        {
            // A thumbprint counts as pinned only when it is non-empty, pinning is on, and
            // PinningCerts contains it.
            return !string.IsNullOrEmpty(thumbprint) && OnlyUseCertPinning && PinningCerts != null && PinningCerts.Contains(thumbprint);
        }

        public CertPinningResult CheckCertificate(string thumbprint, bool isLFDomainCert)
        {
            // Lowercased before any check so it can match lowercase PinningCerts entries.
            thumbprint = thumbprint.ToLowerInvariant();
            // Cloud, demo mode or a demo server is checked first and overrides the pinning and
            // self-signed settings: the result passes only when isLFDomainCert is true.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsDemoMode || Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToDemo)
            {
                if (isLFDomainCert)
                {
                    _lastCheckResult = CertPinningResult.PinPass;
                }
                else
                {
                    _lastCheckResult = CertPinningResult.CloudDomainFail;
                }
            }
            else if (OnlyUseCertPinning)
            {
                // On-premise pinning accepts either a pinned thumbprint or an isLFDomainCert
                // certificate; anything else fails.
                if (IsCertificatePinned(thumbprint) || isLFDomainCert)
                {
                    _lastCheckResult = CertPinningResult.PinPass;
                }
                else
                {
                    _lastCheckResult = CertPinningResult.OnPremisePinFail;
                }
            }
            else if (!AllowSelfSignedCert)
            {
                _lastCheckResult = CertPinningResult.SelfSignedCertCannotPass;
            }
            else
            {
                _lastCheckResult = CertPinningResult.SelfSignedCertCanPass;
            }

            // Every call overwrites the stored result, so GetLastCheckResult returns the outcome
            // of the latest call.
            return _lastCheckResult;
        }

        public CertPinningResult GetLastCheckResult()
        {
            return _lastCheckResult;
        }

        public string StandardizeServerUrl(string url)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            url = url.ToLower();
            // Strings accepted by the IsValidAccountId extension are returned lowercased, with no
            // slash or scheme changes.
            if (url.IsValidAccountId())
            {
                return url;
            }

            // remove the trailing '/' and add a '/' to end
            url = url.Trim('/') + "/";

            // add "http://" to the beginning
            if (!url.ToLower().StartsWith("http"))
            {
                url = "http://" + url.TrimStart('/');
            }

            return url;
        }

        public void UpdateMobileServerUrl()
        {
            // The view model is read and changed inside a main-thread action because it is bound
            // to the UI.
            Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
            {
                var topViewModel = Mvx.IoCProvider.Resolve<IViewModelUtil>().GetTopViewModel();
                // Overwrites the field only at the server-input stage and only when its current
                // value is not one of the saved servers, so a chosen saved server is kept. If
                // SavedServers is null, nothing changes.
                if (topViewModel is OnBoardingViewModel && (topViewModel as OnBoardingViewModel).CurrentStage == OnBoardingViewModel.LoginInterfaceStage.ServerInput && Mvx.IoCProvider.Resolve<ILoginProfileManager>().SavedServers != null
                    && !Mvx.IoCProvider.Resolve<ILoginProfileManager>().SavedServers.Contains((topViewModel as OnBoardingViewModel).ServerUrl))
                {
                    (topViewModel as OnBoardingViewModel).ServerUrl = MobileServerUrl;
                    (topViewModel as OnBoardingViewModel).RaisePropertyChanged(() => (topViewModel as OnBoardingViewModel).ServerUrl);
                }
            });
        }
    }
}
