using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to move pages within a document.
    /// </summary>
    public class MovePagesWithinDocumentRequest
    {
        /// <inheritdoc cref="DeletePagesRequest.docId" />
        public int docId { get; set; }

        /// <inheritdoc cref="DeletePagesRequest.pageNums" />
        public List<int> pageNums { get; set; }

        /// <summary>
        /// Destination page number.
        /// </summary>
        public int destPageNum { get; set; }

        /// <inheritdoc cref="DeletePagesRequest.comment" />
        public string comment { get; set; }
    }

    /// <summary>
    /// Empty success response.
    /// </summary>
    public class MovePagesWithinDocumentResponse : SimpleSuccessResponse
    {
    }

    /// <summary>
    /// Web service to move pages within a document.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/MovePagesWithinDocument")]
    [RwsHandlerId(2162712)]
    public class MovePagesWithinDocumentWS : JsonWebService<MovePagesWithinDocumentRequest, MovePagesWithinDocumentResponse>
    {
    }
}
