/*
 * Sends image and text generation flags plus a PDF password for an import context and reads back
 * an ImportContextResponse. These flags are plain booleans, unlike the nullable ones in
 * SaveDocumentAsyncRequest.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Request for SetEdocPropertiesWS
    /// </summary>
    public class SetEdocPropertiesRequest : ImportContextRequest
    {
        public Props props { get; set; }
        public class Props
        {
            public bool GenerateImages { get; set; }
            public bool GenerateTexts { get; set; }
            public string PdfPassword { get; set; }
        }
    }

    /// <summary>
    /// Web Service to set doc props
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SetEdocProperties")]
    public class SetEdocPropertiesWS : JsonWebService<SetEdocPropertiesRequest, ImportContextResponse>
    {

    }
}
