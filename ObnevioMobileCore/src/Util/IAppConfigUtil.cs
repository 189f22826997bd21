/*
 * Exposes app configuration such as the server URL, repository, forms server, organization and
 * user name, plus flags for Wi-Fi-only upload, auto crop and grayscale. GetAppConfig and
 * OnAppConfigChanged act on the configuration, and certificate checks by thumbprint return a
 * CertPinningResult.
 */
namespace Obnevio.Mobile.Core.Util
{
    public interface IAppConfigUtil
    {
        string MobileServerUrl { get; }

        string RepoName { get; }

        string FormsServerName { get; }

        string LFDSOrganization { get; }

        string Username { get; }

        bool HasAppConfig { get; }

        void GetAppConfig();

        void OnAppConfigChanged();

        CertPinningResult CheckCertificate(string thumbprint, bool isLFDomainCert);

        CertPinningResult GetLastCheckResult();

        bool UploadByWifi { get; }

        bool AutoCrop { get; }

        bool GrayScale { get; }
    }
}
