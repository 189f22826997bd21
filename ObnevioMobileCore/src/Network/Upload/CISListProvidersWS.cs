/*
 * Reads which cloud import providers are configured, as three booleans that map one to one onto
 * the JSON keys shown in the sample.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    /*
     {
        "OneDriveBusinessConfig" : false,
        "GoogleDriveConfig" : false,
        "OneDriveConfig" : false
    }
    */
    public class CISListProvidersResponse
    {
        public bool OneDriveBusinessConfig { get; set; }
        public bool GoogleDriveConfig { get; set; }
        public bool OneDriveConfig { get; set; }
    }

    [RelativePath("Home/ListProviders")]
    public class CISListProvidersWS : BaseWebService<CISListProvidersResponse>
    {
        /// <summary>
        /// Returning true marks this request as a cloud-import-service call to the base web
        /// service, unlike the plain calls in this folder.
        /// </summary>
        public override bool IsCloudImportServiceApiCall
        {
            get
            {
                return true;
            }
        }
    }
}
