using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for VerifySignaturesById web service call
    /// </summary>
    [DataContract]
    public class VerifySignaturesByIdRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "docID")]
        public int DocumentId { get; set; }
    }

    /// <summary>
    /// A data structure modeling the JSON response from the web service
    /// </summary>
    public class SignatureValidityClass 
    {
        /// <summary>
        /// Initializes the class for start-up state
        /// </summary>
        public SignatureValidityClass()
        {
            // Until the server reports otherwise, a signature counts as invalid.
            this.Status = SignatureValidity.Invalid;
            // -1 is the starting value before the server supplies a StatusIgnoreKeyValidity
            // result.
            this.StatusIgnoreKeyValidity = -1;
            // Empty strings rather than null, so the preview and message can be shown without null
            // checks.
            this.CounterSignaturesPreview = "";
            this.CounterSignatureCount = 0;
            this.ValidationMessage = "";
        }

        /// <summary>
        /// Determines the status of the signature validity
        /// </summary>
        public SignatureValidity Status { get; set; }

        /// <summary>
        /// Determines whether key validity should be ignored or not
        /// </summary>
        public int StatusIgnoreKeyValidity { get; set; }

        /// <summary>
        /// Determines the validity status of the counter-signatures
        /// </summary>
        public string CounterSignaturesPreview { get; set; }

        /// <summary>
        /// Determines the validity count of the counter-signatures
        /// </summary>
        public int CounterSignatureCount { get; set; }

        /// <summary>
        /// Validity message for the signature
        /// </summary>
        public string ValidationMessage { get; set; }
    }

    /// <summary>
    /// Verifies every signature on a document; the result is keyed by signature id.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/VerifySignaturesById")]
    public class VerifySignaturesByIdWS : JsonWebService<VerifySignaturesByIdRequest, Dictionary<int, SignatureValidityClass>>
    {
    }
}
