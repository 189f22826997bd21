using System.Runtime.Serialization;
using WebServiceHelpers = MvvmCross.Mvx;
using IUserSettingsManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager;

namespace Obnevio.Mobile.Core.Network.Signing
{
    /// <summary>
    /// A Data structure to hold request object for DeleteSignatureByIdRequest web service call
    /// </summary>
    [DataContract]
    public class DeleteSignatureByIdRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Entry Id for the document
        /// </summary>
        [DataMember(Name = "docID")]
        public int DocumentId { get; set; }

        /// <summary>
        /// ID of the current signature
        /// </summary>
        [DataMember(Name = "sigID")]
        public int SignatureId { get; set; }
    }

    /// <summary>
    /// Deletes one signature from one document; the server replies with a single boolean result.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Signing.ashx/DeleteSignatureById")]
    public class DeleteSignatureByIdWS : JsonWebService<DeleteSignatureByIdRequest, bool> { }
}
