/*
 * Import and electronic-document contexts are opened and closed here. CreateImportContextWS takes
 * an empty request and returns the context's token and document details. DestroyImportContextWS
 * posts that token back and receives the same response shape. DestroyEDocContextWS posts a token
 * and reads progress, operation type, error and extra info. ImportContextResponse is also what the
 * AttachElectronicFile services return.
 */
using System;


namespace Obnevio.Mobile.Core.Network.Upload
{
    public class ImportContextRequest
    {
        public string token { get; set; }
    }

    /// <summary>
    /// VolumeFailure and VolumesString carry volume information alongside the document's identity
    /// and generation flags.
    /// </summary>
    public class ImportContextResponse
    {
        public int DocumentId { get; set; }

        public string DocumentName { get; set; }

        public int ParentFolderId { get; set; }

        public string Volume { get; set; }

        public string Token { get; set; }

        public bool GenerateImages { get; set; }

        public bool GenerateTexts { get; set; }

        public bool IsUnderVersionControl { get; set; }

        public bool VolumeFailure { get; set; }

        public string VolumesString { get; set; }
    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/CreateImportContext")]
    public class CreateImportContextWS : JsonWebService<EmptyRequest, ImportContextResponse> { }

    public class EDocContextRequest
    {
        public string Token { get; set; }
    }

    /// <summary>
    /// Same shape as CancelTaskResponse; Progress is decimal.
    /// </summary>
    public class EDocContextResponse
    {
        public string Token { get; set; }

        public decimal Progress { get; set; }

        public string OperationType { get; set; }

        public string Error { get; set; }

        public string ExtraInfo { get; set; }

    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/DestroyEDocContext")]
    class DestroyEDocContextWS : JsonWebService<EDocContextRequest, EDocContextResponse> { }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/DestroyImportContext")]
    public class DestroyImportContextWS : JsonWebService<ImportContextRequest, ImportContextResponse> { }
}
