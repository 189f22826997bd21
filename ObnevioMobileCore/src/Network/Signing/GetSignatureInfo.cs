using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for GetSignatureInfo web service call
    /// </summary>
    [DataContract]
    public class GetSignatureInfoRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "docID")]
        public int DocumentId { get; set; }

        /// <summary>
        /// ID of the current signature
        /// </summary>
        [DataMember(Name = "currentSigId")]
        public int SignatureId { get; set; }
    }

    /// <summary>
    /// A data structure modeling the JSON response from the web service
    /// </summary>
    public class GetSignatureInfoResponse
    {
        /// <summary>
        ///Information for the user who signed the document 
        /// </summary>
        public string SignedByUser { get; set; }

        /// <summary>
        /// Information for the date and time when document was signed
        /// </summary>
        public string SignedDateTime { get; set; }

        /// <summary>
        /// Information for the reason of the signature, such as Approved, Reviewed
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Information for the version that was signed at the time of signature
        /// </summary>
        public int SignedVersion { get; set; }

        /// <summary>
        /// Information for the users who counter-signed the original signature
        /// </summary>
        public List<Model.BusinessLayer.Metadata.CounterSignInfo> CounterSignedBy { get; set; }

        /// <summary>
        /// Information for the counter-signatures applied to the original signature
        /// </summary>
        public List<Model.BusinessLayer.Metadata.CounterSignInfo> CounterSigns { get; set; }

        /// <summary>
        /// Dictionary of values holding the number of counter-signatures which are signed by a specific day
        /// </summary>
        public Dictionary<int, string> CountersignedBy { get; set; }

        /// <summary>
        /// Dictionary of values holding the counter-signature information organized by the day counter-sgntures were signed
        /// </summary>
        public Dictionary<int, string> Countersigns { get; set; }

        /// <summary>
        /// Base-64 encoded string (if HasImage is TRUE)
        /// </summary>
        public string SigningImage { get; set; }

        /// <summary>
        /// Determines if there is a signing image 
        /// </summary>
        public bool HasImage { get; set; }

        /// <summary>
        /// Information about the person who signed the document
        /// </summary>
        public string IssuedToOrganization { get; set; }

        /// <summary>
        /// Information about the person who signed the document
        /// </summary>
        public string SubjectInformation { get; set; }

        /// <summary>
        ///  Information about the authority who issued the certificate for the account
        /// </summary>
        public string IssuedByOrganization { get; set; }

        /// <summary>
        ///  Information about the date when the certificate was issued on
        /// </summary>
        public string IssuedOn { get; set; }

        /// <summary>
        /// Information about the expiry date for the certificate
        /// </summary>
        public string ExpiresOn { get; set; }

        /// <summary>
        /// Information about the protocal used to sign the document
        /// </summary>
        public string ProtocolName { get; set; }

        /// <summary>
        /// Information about the key size used to sign the document
        /// </summary>
        public int KeySize { get; set; }

        /// <summary>
        /// Information about the fingerprint used to sign the document
        /// </summary>
        public string Fingerprint { get; set; }

        /// <summary>
        /// The ID number representing the signature
        /// </summary>
        public int SignatureID { get; set; }
    }

    /// <summary>
    /// Fetches signer, certificate and counter-signature details for one signature of a document.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/GetSignatureInfo")]
    public class GetSignatureInfoWS : JsonWebService<GetSignatureInfoRequest, GetSignatureInfoResponse>
    {
    }
}
