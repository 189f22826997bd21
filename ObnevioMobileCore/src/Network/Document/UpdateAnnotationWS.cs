using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to update annotations of a document.
    /// </summary>
    public class UpdateAnnotationsRequest
    {
        /// <inheritdoc cref="DeletePagesRequest.docId" />
        public int docId { get; set; }

        /// <summary>
        /// Annotations to change.
        /// </summary>
        public AllAnnotationInfoList newAnnotations { get; set; }
    }

    /// <summary>
    /// Web service response from updating annotations.
    /// </summary>
    public class UpdateAnnotationsResponse: SimpleSuccessResponse
    {
    }

    /// <summary>
    /// Web service to update annotations of a document.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/UpdateAnnotations")]
    public class UpdateAnnotationWS : JsonWebService<UpdateAnnotationsRequest, UpdateAnnotationsResponse>
    {
    }
}
