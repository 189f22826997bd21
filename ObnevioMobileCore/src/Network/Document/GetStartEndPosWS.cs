using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get data about an area of a page.
    /// </summary>
    public class GetStartEndPosRequest
    {
        /// <summary>
        /// The document ID of the document where the page is located.
        /// </summary>
        public int docID { get; set; }

        /// <summary>
        /// The page number.
        /// </summary>
        public int pagenum { get; set; }
        
        /// <summary>
        /// Bottom most boundary of a selection.
        /// </summary>
        public int bottom { get; set; }

        /// <summary>
        /// Top most boundary of a selection.
        /// </summary>
        public int top { get; set; }

        /// <summary>
        /// Left most boundary of a selection.
        /// </summary>
        public int left { get; set; }

        /// <summary>
        /// Right most boundary of a selection.
        /// </summary>
        public int right { get; set; }
    }

    /// <summary>
    /// Web service response with data about an area of a page.
    /// </summary>
    public class GetStartEndPosResponse
    {
        /// <summary>
        /// Annotation color hex values in BRG order.
        /// </summary>
        public int Color { get; set; }

        /// <summary>
        /// Whether to draw text backwards.
        /// </summary>
        /// <remarks>
        /// Enum values are {HorizontalStd = 0, HorizontalRev = 1, VerticalStd = 2, VerticalRev = 3, }
        /// </remarks>
        public int Direction { get; set; }

        /// <summary>
        /// Whether the response contains positional data (coordinates of drawing objects).
        /// </summary>
        public bool hasRectangles { get; set; }

        /// <summary>
        /// Whether the repsonse contains text data.
        /// </summary>
        public bool hasTextPos { get; set; }
        
        /// <summary>
        /// Rectangles that collectively cover an area.
        /// </summary>
        /// <remarks>
        /// If any rectangle has points outside of the area -- they will be corrected so it does.
        /// </remarks>
        public RectangleInfo[] Rectangles { get; set; }

        /// <summary>
        /// Start character of a page's text that intersects a selection.
        /// </summary>
        public int textStartPos { get; set; }

        /// <summary>
        /// End character of a page's text that intersects a selection.
        /// </summary>
        public int textEndPos { get; set; }
    }

    /// <summary>
    /// Web service to get data about an area of a page.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetStartEndPos")]
    public class GetStartEndPosWS : JsonWebService<GetStartEndPosRequest, GetStartEndPosResponse>
    {
    }
}
