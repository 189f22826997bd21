using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request with page number to get the page text.
    /// </summary>
    public class GetPageTextRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.pagenum" />
        public int pagenum { get; set; }

        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }
    }

    /// <summary>
    /// Base web service to get the page text.
    /// </summary>
    public class GetPageTextWS<T> : JsonWebService<T, string> where T : GetPageTextRequest
    {
    }

    /// <summary>
    /// Web service to get the page text.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetPageText")]
    [RwsHandlerId(2162745)]
    public class GetPageTextWS : GetPageTextWS<GetPageTextRequest>
    {
    }
}
