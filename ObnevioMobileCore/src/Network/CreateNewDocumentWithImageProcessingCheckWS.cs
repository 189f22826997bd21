/*
 * Creates a new document entry with a check for image processing. The base parse first updates the
 * entry manager or sets an error. Then, when no document was created and the reply carries a
 * Volumes string, the user settings volumes are reset from that string as parsed by LoginCommon.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network
{
    public class CreateNewDocumentRequest : CreateNewEntryRequest
    {
        public string newDocName { get; set; }
        public int volumeId { get; set; }
        public bool willAddPages { get; set; }
        public bool skipImageProcessingCheck { get; set; }
        public bool newVersion { get; set; }
        public int lsort { get; set; }
    }

    public class CreateNewDocumentResponse : CreateNewEntryResponse
    {
        public bool NoAppend { get; set; }

        public bool DocumentCreated { get; set; }

        public bool IsImageProcessingAvailable { get; set; }

        public string Volumes { get; set; }

        public int? RowNum { get; set; }
        public bool IsUnderVersionControl { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CreateNewDocumentWithImageProcessingCheck")]
    public class CreateNewDocumentWS : CreateNewEntryWS<CreateNewDocumentRequest, CreateNewDocumentResponse>
    {
        protected override void ParseResponseJsonData(string jsonString)
        {
            base.ParseResponseJsonData(jsonString);
            // Runs even when the base parse returned early for an ID of 0 or set HasError from
            // Message, so the volumes are refreshed on a failed create as well.
            if (!ResponseData.DocumentCreated && !string.IsNullOrWhiteSpace(ResponseData.Volumes))
            {
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().ResetVolumes(LoginCommon.ParseVolumesString(ResponseData.Volumes));
            }
        }
    }
}
