/*
 * Posts import settings to the SaveDocumentAsync path and reads a string reply; the service
 * carries both a relative path and an RWS handler id. ImportDocumentStatusExtraInfo is a separate
 * shape holding the document's ids, name, volume, generation flags and volume failure data.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Upload
{
    /// <summary>
    /// Request for SaveDocumentAsyncWS
    /// </summary>
    public class SaveDocumentAsyncRequest
    {
        public ImportEdocParameters args { get; set; }
        public class ImportEdocParameters
        {
            public string Token { get; set; }
            public bool NewVersion { get; set; }
            public int DocumentId { get; set; }
            /// <summary>
            /// Nullable here, so these can be left unset, unlike the plain booleans in
            /// ImportDocumentStatusExtraInfo.
            /// </summary>
            public bool? GenerateImages { get; set; }
            public bool? GenerateTexts { get; set; }
            public string PdfPassword { get; set; }
            public string TempFileToken { get; set; }
            public bool TempFileCleanUp { get; set; }
            /// <summary>
            /// Defaults to false, unlike ImportImageParameters, where AutoUnlock starts true.
            /// </summary>
            public bool AutoUnlock { get; set; }
        }
    }
    public class ImportDocumentStatusExtraInfo
    {
        public int DocumentId { get; set; }
        public int ParentFolderId { get; set; }
        public string DocumentName { get; set; }
        public string Volume { get; set; }
        public bool GenerateImages { get; set; }
        public bool GenerateTexts { get; set; }
        public bool IsUnderVersionControl { get; set; }
        public bool VolumeFailure { get; set; }
        public string VolumesString { get; set; }
    }
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Document.ashx/SaveDocumentAsync"), BaseWebService.RwsHandlerId(3801090)]
    public class SaveDocumentAsyncWS : JsonWebService<SaveDocumentAsyncRequest, string>
    {
    }
}
