using Obnevio.Mobile.Core.Network.Signing;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// Data structure to hold response object for the SignDocManifestByIdVersionWithAllSigsEx web service call
    /// </summary>
    public class SignDocManifestByIdVersionWithAllSigsExResponse
    {
        /// <summary>
        /// A flag to determine if the counter signature operation is successful 
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// A flag to determine if the operation is a counter signature
        /// </summary>
        public bool Counter { get; set; }

        /// <summary>
        /// A flag to determine if the operation failed
        /// </summary>
        public bool Error { get; set; }
    }

    /// <summary>
    /// Takes the same request as SignDocManifestByIdVersionExWS, but the response separates
    /// success, counter-signature and error flags.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/SignDocManifestByIdVersionWithAllSigsEx")]
    public class SignDocManifestByIdVersionWithAllSigsExWS : JsonWebService<SignDocManifestByIdVersionExRequest, SignDocManifestByIdVersionWithAllSigsExResponse> { }
}
