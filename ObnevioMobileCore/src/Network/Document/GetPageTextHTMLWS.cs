using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request with search identifier to get the page text as HTML.
    /// </summary>
    public class GetPageTextHTMLRequest: GetPageTextRequest
    {
        /// <summary>
        /// String version of search ID.
        /// </summary>
        public string searchID { get; set; }
    }

    /// <summary>
    /// Web service to get the page text as HTML.
    /// </summary>
    /// <remarks>This is used to help adjust paragraph spacing.</remarks>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetPageTextHTML")]
    public class GetPageTextHTMLWS : GetPageTextWS<GetPageTextHTMLRequest>
    {
    }
}
