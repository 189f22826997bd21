using System.Collections.Generic;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Rectangular selection on a page used to select text.
    /// </summary>
    public class AnnotationRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.pagenum" />
        public int pagenum { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.top" />
        public int top { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.left" />
        public int left { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.bottom" />
        public int bottom { get; set; }

        /// <inheritdoc cref="GetStartEndPosRequest.right" />
        public int right { get; set; }
    }

    /// <summary>
    /// Web service request to get positional information about the characters included in block of text covered by a rectangular selection annotation.
    /// </summary>
    public class GetStartEndPosListRequest
    {
        /// <summary>
        /// Annotations for selecting text.
        /// </summary>
        public AnnotationRequest[] annotationrequests { get; set; }
    }

    /// <summary>
    /// Web service to get positional information about the characters included in block of text covered by a rectangular selection annotation.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetStartEndPosList")]
    [RwsHandlerId(1048605)]
    public class GetStartEndPosListWS : JsonWebService<GetStartEndPosListRequest, List<BlockAnnotationInfo>>
    {
    }
}
