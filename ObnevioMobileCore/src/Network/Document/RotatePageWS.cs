namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to rotate a page.
    /// </summary>
    public class RotatePageRequest
    {
        /// <inheritdoc cref="DeletePagesRequest.docId" />
        public int docId { get; set; }

        /// <summary>
        /// How many degrees to rotate.
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// Which page number to rotate.
        /// </summary>
        public int pageNum { get; set; }

        /// <inheritdoc cref="DeletePagesRequest.comment" />
        public string comment { get; set; }
    }

    /// <summary>
    /// Web service response from rotating a page.
    /// </summary>
    public class RotatePageResponse
    {
        /// <inheritdoc cref="PageInfo.PageWidth" />
        public int Width { get; set; }

        /// <inheritdoc cref="PageInfo.PageHeight" />
        public int Height { get; set; }

        /// <summary>
        /// Rotation of the page.
        /// </summary>
        public int Rotation { get; set; }
    }

    /// <summary>
    /// Web serivce to rotate a page.
    /// </summary>
    [RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/RotatePage")]
    [RwsHandlerId(2162710)]
    public class RotatePageWS : JsonWebService<RotatePageRequest, RotatePageResponse>
    {
    }
}
