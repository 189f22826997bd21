using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for GetSignaturesById web service call
    /// </summary>
    [DataContract]
    public class GetSignaturesByIdRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }
    }

    /// <summary>
    /// A data structure modeling the JSON response from the web service
    /// </summary>
    public class GetSignatruesByIdResponseEntry
    {
        /// <summary>
        /// Determines whether the certification is verified
        /// </summary>
        public bool IsCertificateVerified { get; set; }

        /// <summary>
        /// Determines whether the signature is verified
        /// </summary>
        public bool IsSignatureValid { get; set; }

        /// <summary>
        /// Information to be displayed when a user verifies the signature 
        /// </summary>
        public string ValidationMessage { get; set; }

        /// <summary>
        /// The signed image
        /// </summary>
        public string ImageData { get; set; }

        /// <summary>
        /// The image type metadata for the signatured
        /// </summary>
        public string ImageMimeType { get; set; }

        /// <summary>
        /// Comments left by the user who made the signature
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// The date and time when the signature was made
        /// </summary>
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// The ID number representing the signature
        /// </summary>
        public int SignatureId { get; set; }

        /// <summary>
        /// The SID representing the member who signed the document
        /// </summary>
        public string SignerSid { get; set; }

        /// <summary>
        /// The username representing the member who signed the document
        /// </summary>
        public string SignerName { get; set; }
    }

    /// <summary>
    /// Lists every signature on a document with its verification state and image data.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetSignaturesById")]
    public class GetSignaturesByIdWS : JsonWebService<GetSignaturesByIdRequest, List<GetSignatruesByIdResponseEntry>>
    {
    }
}
