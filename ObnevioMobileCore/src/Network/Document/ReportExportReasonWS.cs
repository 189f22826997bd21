namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Request to report user entered export reason
    /// </summary>
    public class ReportExportReasonRequest
    {
        /// <inheritdoc cref="DeletePagesRequest.docId" />
        public int docId { get; set; }

        /// <summary>
        /// The id of the reason to set
        /// </summary>
        public int reasonId { get; set; }

        /// <inheritdoc cref="DeletePagesRequest.comment" />
        public string comment { get; set; }
    }

    /// <summary>
    /// Webservice for reporting user entered export reason
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/ReportExportReason")]
    [RwsHandlerId(2293771)]
    public class ReportExportReasonWS : JsonWebService<ReportExportReasonRequest, bool>
    {
    }
}
