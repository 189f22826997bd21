using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to re-OCR a page with a specific language code.
    /// </summary>
    public class SetTextByDocIdAndPageIdRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.pagenum" />
        public int pagenum { get; set; }

        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }

        /// <summary>
        /// The 3 letter language to pass import. 
        /// This language will be added to the document as a language if it is not already added.
        /// </summary>
        public string newText { get; set; }

        /// <summary>
        /// Deprecated 
        /// </summary>
        public string strPageId { get; set; }
    }

    /// <summary>
    /// Web service no success response to supress a warning even thought the web service does not return JSON.
    /// </summary>
    public class SetTextByDocIdAndPageIdWS<T> : JsonWebService<T, object> where T : SetTextByDocIdAndPageIdRequest
    {
    }

    /// <summary>
    /// Web service to re-OCR a page with a specific language code.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SetTextByDocIdAndPageId")]
    [RwsHandlerId(2162717)]
    public class SetTextByDocIdAndPageIdWS : SetTextByDocIdAndPageIdWS<SetTextByDocIdAndPageIdRequest>
    {
    }
}
