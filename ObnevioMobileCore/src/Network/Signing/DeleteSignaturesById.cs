using System.Runtime.Serialization;
using Obnevio.Mobile.Core.Model;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for DeleteSignaturesById web service call
    /// </summary>
    public class DeleteSignaturesByIdRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "docID")]
        public int DocumentId { get; set; }

        /// <summary>
        /// IDs of the current signatures
        /// </summary>
        [DataMember(Name = "sigIDs")]
        public int[] SignatureIds { get; set; }

        /// <summary>
        /// Determines whether the new counter signatures returned in the response should be invalidated or not
        /// </summary>
        [DataMember(Name = "invalidateCounterSigs")]
        public bool InvalidateCounterSignatures { get; set; }
    }

    /// <summary>
    /// A data structure modeling the JSON response from the web service
    /// </summary>
    public class DeleteSignaturesByIdResponse
    {
        /// <summary>
        /// Determines whether any delete operation is successful. 
        /// This will be true if at least one signature is deleted successfully 
        /// </summary>
        public bool HasDeleted { get; set; }

        /// <summary>
        /// Determines whether a response operation is successful. 
        /// Use this to determine whether you can display a successful message to the user
        /// </summary>
        public bool ExceptionOccurred { get; set; }

        /// <summary>
        /// Exception code to be displayed to the user
        /// </summary>
        public int ExceptionCode { get; set; }

        /// <summary>
        /// Exception message to be displayed to the user
        /// </summary>
        public string ExceptionMsg { get; set; }
    }

    /// <summary>
    /// Deletes several signatures from one document in a single call; a server-reported exception
    /// is turned into this call's error state.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/DeleteSignaturesById")]
    public class DeleteSignaturesByIdWS : JsonWebService<DeleteSignaturesByIdRequest, DeleteSignaturesByIdResponse>
    {
        /// <summary>
        /// Converts the JSON string from the web service response to a Response Data Object that can 
        /// be used throughout the platform
        /// </summary>
        /// <param name="jsonString">string object returned from the request</param>
        protected override void ParseResponseJsonData(string jsonString)
        {
            // The base parse fills ResponseData first, so the exception flags below can be read
            // from it.
            base.ParseResponseJsonData(jsonString);
            // HasDeleted can be true even when ExceptionOccurred is set, because some deletions
            // may succeed while others fail; callers should check both.
            if (this.ResponseData.ExceptionOccurred)
            {
                // Marks the call as failed so callers do not treat a parsed but failed response as
                // success.
                HasError = true;
                // Carries the server's message and numeric code through to the user-facing error.
                Error = new Error(this.ResponseData.ExceptionMsg) { Code = this.ResponseData.ExceptionCode };
            }
        }
    }
}
