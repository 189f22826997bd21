using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request with page number to get all page text.
    /// </summary>
    public class GetAllPagesTextRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }
    }

    /// <summary>
    /// Base web service to get all page text.
    /// </summary>
    public class GetAllPagesTextWS<T> : JsonWebService<T, string> where T : GetAllPagesTextRequest
    {
    }

    /// <summary>
    /// Web service to get all paeg text.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetAllPagesText")]
    [RwsHandlerId(2162744)]
    public class GetAllPagesTextWS : GetAllPagesTextWS<GetAllPagesTextRequest>
    {
    }
}
