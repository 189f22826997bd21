using System;
using MvvmCross;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Document
{
    /// <summary>
    /// Web service request to get an attachment file stored in Repository Attachment.
    /// </summary>
    public class GetAttachmentFileRequest : BaseRepositoryRequest
    {
        /// <summary>
        /// Stored token.
        /// </summary>
        public string filetoken { get; set; }

        /// <summary>
        /// The name of the downloaded file.
        /// </summary>
        public string filename { get; set; }

        /// <summary>
        /// The mime type of the returned file.
        /// </summary>
        public string mime { get; set; }

        /// <summary>
        /// Flag of whether request deleting the attachment.
        /// </summary>
        public string delete { get; set; }

        /// <summary>
        /// ID of document where annotation is located.
        /// </summary>
        public int documentId { get; set; }

        /// <summary>
        /// String version of pageID.
        /// </summary>
        public string strPageId { get; set; }

        /// <summary>
        /// ID of annotation with attachment.
        /// </summary>
        public int annotationId { get; set; }
    }

    /// <summary>
    /// Web service to get an attachment file stored in Repository Attachment.
    /// </summary>
    /// <remarks>
    /// Downloaded file name is based off GetRepositoryAttachment . The extension for the web service url must be .ashx and the cache must not be stored.
    /// </remarks>
    [RelativePath("WebAccessMobile/WebAccessMobileService/GetAttachmentFile.ashx/WriteFileData")]
    [RwsHandlerId(3211266)]
    public class GetAttachmentFileWS : JsonWebService<GetAttachmentFileRequest>
    {
    }
}
