using System.Collections.Generic;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get the page text with offset.
    /// </summary>
    public class GetPageTextwithOffsetRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.pagenum" />
        public int pagenum { get; set; }

        /// <summary>
        /// String version of search ID.
        /// </summary>
        public string searchID { get; set; }

        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }
    }

    /// <summary>
    /// Web service response with page text and location of search hits.
    /// </summary>
    public class GetPageTextwithOffsetResponse
    {
        /// <summary>
        /// Hex number
        /// B, G, R, color values, each in the range 0 - 255
        /// </summary>
        public int SearchHitColor { get; set; } = 12506591;

        /// <summary>
        /// List of search hit offsets.
        /// </summary>
        public List<SearchResultOffset> Location { get; set; }

        /// <summary>
        /// Markup of search hits.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// Model of search hit location and length.
    /// </summary>
    public class SearchResultOffset
    {
        /// <summary>
        /// Number of characters a search hit covers.
        /// </summary>
        public int Length { get; set; }
        
        /// <summary>
        /// Number of characters from the beginning of text to the beginning of the search hit.
        /// </summary>
        public int Offset { get; set; }
    }

    /// <summary>
    /// Web service to get the page text with offset.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetPageTextwithOffset")]
    [RwsHandlerId(2162752)]
    public class GetPageTextwithOffsetWS : JsonWebService<GetPageTextwithOffsetRequest, GetPageTextwithOffsetResponse>
    {
    }
}
