using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Licensing, sign-in and map item lookup for ArcGIS.
    /// </summary>
    public interface IEsriUtil
    {
        void Initialize(UserSettingsManager.EsriLicenseInfo licenseInfo);

        void RegisterServer(Uri serverUri, string clientId, Uri redirectUri);

        /// <summary>
        /// Calls getLicense() which immediately starts showing the OAuth user sign-in page.
        /// </summary>
        /// <param name="serverUri">The ArcGIS hosted server URI, for example “https://www.arcgis.com”.</param>
        /// <returns></returns>
        Task<string> PromptToGetLicense(Uri serverUri);

        /// <summary>
        /// Returns whether the license was accepted.
        /// </summary>
        bool SetLicenseJson(string licenseInfo);

        bool SetLicenseKey(string licenseKey);

        void SignOut();

        List<EsriMapSettingDataContract> GrabPublicItems();

        Task<List<EsriMapSettingDataContract>> GrabPrivateItems();

        Task IsValidEsriLicense();
    }
}
