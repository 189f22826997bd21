using System.Collections.Generic;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get all words covered by a text selection.
    /// </summary>
    public class GetCoveredWordsByStartEndRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.pagenum" />
        public int pagenum { get; set; }

        /// <inheritdoc cref="GetStartEndPosResponse.textStartPos" />
        public int startPos { get; set; }

        /// <inheritdoc cref="GetStartEndPosResponse.textEndPos" />
        public int endPos { get; set; }
    }

    /// <summary>
    /// Web service response with rectangles covering words in text selection.
    /// </summary>
    public class GetCoveredWordsByStartEndResponse
    {
        /// <summary>
        /// Rectangles covering words in a text selection.
        /// </summary>
        public List<RectangleInfo> Rectangles { get; set; }
    }

    /// <summary>
    /// Web service to get all words covered by a text selection.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetCoveredWordsByStartEnd")]
    [RwsHandlerId(1048586)]
    public class GetCoveredWordsByStartEndWS : JsonWebService<GetCoveredWordsByStartEndRequest, RectangleInfo[]>
    {
    }
}
