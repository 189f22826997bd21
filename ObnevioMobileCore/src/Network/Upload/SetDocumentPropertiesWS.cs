/*
 * Sets a document's name, parent folder, volume, version mode and temporary file options on an
 * import context. The reply is read as ImportAppendImageResponse, the same type that
 * ImportAppendImageWS parses.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    public class SetDocumentPropertiesRequest : ImportContextRequest
    {
        public Props props { get; set; }

        public class Props
        {
            public string Name { get; set; }
            public int ParentId { get; set; }
            public string Volume { get; set; }
            public bool NewVersion { get; set; }
            public string TempFileToken { get; set; }
            public bool TempFileCleanUp { get; set; }
        }
    }

    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SetDocumentProperties")]
    public class SetDocumentPropertiesWS : JsonWebService<SetDocumentPropertiesRequest, ImportAppendImageResponse>
    {

    }
}
