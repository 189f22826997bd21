/*
 * Creates an empty document by posting a name, parent folder id, volume and version, unlock and
 * sort options. It returns the new document's id plus volume failure, suggested name, version
 * control and row details.
 */
namespace Obnevio.Mobile.Core.Network.Upload
{
    //http://ashostname/WebAccessMobile/WebAccessMobileService/Document.ashx/CreateEmptyDocument

    public class CreateEmptyDocRequest
    {
        public string docName { get; set; }
        public int parentId { get; set; }
        public string volumeName { get; set; }
        public bool newVersion { get; set; }
        public bool autoUnlock { get; set; }
        public int lsort { get; set; }
    }

    /// <summary>
    /// Result of the create call, where DocumentId identifies the new document.
    /// </summary>
    public class EDocParameter
    {
        public int DocumentId { get; set; }
        public bool VolumeFailure { get; set; }
        public string SuggestedDocName { get; set; }
        public bool IsUnderVersionControl { get; set; }
        public int RowNum { get; set; }
    }

    [RelativePath(@"WebAccessMobile/WebAccessMobileService/Document.ashx/CreateEmptyDocument")]
    public class CreateEmptyDocumentWS : JsonWebService<CreateEmptyDocRequest, EDocParameter>
    {

    }
}
