using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for VerifySignaturesBySigList web service call
    /// </summary>
    [DataContract]
    public class VerifySignaturesBySigListRequest : VerifySignaturesByIdRequest
    {
        /// <summary>
        /// List of signature IDs for one or many signatures
        /// </summary>
        [DataMember(Name = "sigList")]
        public int[] SignatureList { get; set; }
    }

    /// <summary>
    /// Verifies only the signatures listed in sigList for the document.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/VerifySignaturesBySigList")]
    public class VerifySignaturesBySigListWS : JsonWebService<VerifySignaturesBySigListRequest, Dictionary<int, SignatureValidityClass>>{ }


    /// <summary>
    /// A Data structure to hold request object for the VerifySignaturesBySigListByVersion web service call
    /// </summary>
    [DataContract]
    public class VerifySignaturesBySigListByVersionRequest : VerifySignaturesBySigListRequest 
    {
        /// <summary>
        /// Determines whether the signature should be compared to the latest version or not
        /// </summary>
        [DataMember(Name = "compareToLatestVersion")]
        public bool CompareToLatestVersion { get; set; }
    }

    /// <summary>
    /// Like VerifySignaturesBySigList, with an added flag to compare against the latest version of
    /// the document.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/VerifySignaturesBySigListByVersion")]
    public class VerifySignaturesBySigListByVersionWS : JsonWebService<VerifySignaturesBySigListByVersionRequest, Dictionary<int, SignatureValidityClass>> { }
}
