using Obnevio.Mobile.Core.Network.Rest;
using System.Runtime.Serialization;
using WebServiceHelpers = MvvmCross.Mvx;
using IUserSettingsManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for GetManifestByIdVersion web service call
    /// </summary>
    [DataContract]
    public class GetManifestByIdVersionRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }

        /// <summary>
        /// document version for the manifest
        /// </summary>
        [DataMember(Name = "version")]
        public int Version { get; set; }
    }

    /// <summary>
    /// Returns the manifest for the given document id and version as a string; this is the data a
    /// client signs before calling SignDocManifestByIdVersionEx.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetManifestByIdVersion")]
    public class GetManifestByIdVersionWS : JsonWebService<GetManifestByIdVersionRequest, string> { }

    /// <summary>
    /// A Data structure to hold request object for GetManifestByIdVersionWithAllSigsWS web service call
    /// </summary>
    [DataContract]
    public class GetManifestByIdVersionWithAllSigsRequest : GetManifestByIdVersionRequest
    {
        /// <summary>
        /// Determines whether the manifest should remove all of the signatures or not
        /// </summary>
        [DataMember(Name = "removePreviousSigs")]
        public bool RemovePreviousSigs { get; set; }

        /// <summary>
        /// The thumprint for the current counter signature
        /// </summary>
        [DataMember(Name = "curSigThumbprint")]
        public string CurSigThumbprint {get; set;} //This field holds the certThumbprint of the counter-signatures

    }

    /// <summary>
    /// Same as GetManifestByIdVersion, but the request can also ask for previous signatures to be
    /// removed and can name a counter-signature thumbprint.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetManifestByIdVersionWithAllSigs")]
    public class GetManifestByIdVersionWithAllSigsWS : JsonWebService<GetManifestByIdVersionWithAllSigsRequest, string> { }
}
