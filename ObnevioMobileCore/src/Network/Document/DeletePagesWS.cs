using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to delete pages.
    /// </summary>
    public class DeletePagesRequest
    {
        /// <summary>
        /// The entry ID (either document ID or folder ID).
        /// </summary>
        public int docId { get; set; }

        /// <summary>
        /// List of page numbers to delete.
        /// </summary>
        public List<int> pageNums { get; set; }

        /// <summary>
        /// ID of the audit reason.
        /// </summary>
        public int auditReasonID { get; set; }

        /// <summary>
        /// Serialize audit reason.
        /// </summary>
        public string auditComment { get; set; }
        
        /// <summary>
        /// Audit reason supplied by user. If empty string appends to audit reason.
        /// </summary>
        public string comment { get; set; }
    }

    /// <summary>
    /// Web service response from deleting pages.
    /// </summary>
    public class DeletePagesResponse : SimpleSuccessResponse
    {
        /// <summary>
        /// All audit reasons available.
        /// </summary>
        public List<AuditReason> Reasons { get ; set; }
    }

    /// <summary>
    /// Web service to delete pages.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/DeletePages")]
    [RwsHandlerId(2162711)]
    public class DeletePagesWS : JsonWebService<DeletePagesRequest, DeletePagesResponse>
    {
    }
}
