using System.Collections.Generic;

using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get a Obnevio Document's page information.
    /// </summary>
    public class GetImageDimensionRequest
    {
        /// <inheritdoc cref="GetStartEndPosRequest.docID" />
        public int docID { get; set; }
        
        /// <inheritdoc cref="PageInfo.Version" />
        public int version { get; set; }
    }

    /// <summary>
    /// Web service response with thumbnail dimension.
    /// </summary>
    public class GetImageDimensionResponse
    {
        /// <summary>
        /// Get if thumbnail has width and height of 0.
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Thumbnail height.
        /// </summary>
        public float Height { get; set; }
        
        /// <summary>
        /// Thumbnail width.
        /// </summary>
        public float Width { get; set; }
    }

    /// <summary>
    /// Web service to get a Obnevio Document's page information.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/GetImageDimensions")]
    [RwsHandlerId(1048595)]
    public class GetImageDimensionWS : JsonWebService<GetImageDimensionRequest, List<GetImageDimensionResponse>>
    {
    }
}
