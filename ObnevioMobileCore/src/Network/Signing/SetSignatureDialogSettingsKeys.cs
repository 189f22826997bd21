namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// Data structure to hold request object for SetSigningDialogSettingsKeys web service call
    /// </summary>
    public class SetSigningDialogSettingsKeysRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Determines if the sign dialog should sign existings signatures
        /// </summary>
        public bool signExistingSigs { get; set; }

        /// <summary>
        /// Determines if the sign dialog should remove existing signatures
        /// </summary>
        public bool removeExistingSigs { get; set; }
    }

    /// <summary>
    /// Saves the two signing dialog options; the lower-case property names are sent as the JSON
    /// field names.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/SetSigningDialogSettingsKeys")]
    public class SetSigningDialogSettingsKeysWS : JsonWebService<SetSigningDialogSettingsKeysRequest, bool>
    {
    }
}
