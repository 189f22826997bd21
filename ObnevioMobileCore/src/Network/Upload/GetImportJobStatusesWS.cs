/*
 * Fetches the status of each import job with an empty request. The response is a dictionary keyed
 * by document id, and each value holds a document-complete flag and per-page lists of image
 * processing and upload states. AreAllDocumentsCompleted reduces that dictionary to one answer for
 * callers that poll until the import finishes.
 */
using System.Collections.Generic;
using System.Linq;


namespace Obnevio.Mobile.Core.Network.Upload
{
    /*

    [
      {
            "DocumentCreationComplete": false,
            "PageImageProcessingStatuses": [2],
            "PageUploadToLFStatuses": [2,1,0]
      },
      {
            "DocumentCreationComplete": true,
            "PageImageProcessingStatuses": [4,1],
            "PageUploadToLFStatuses": [2,2,2]
      },
      {
            "DocumentCreationComplete": false,
            "PageImageProcessingStatuses": [2,2,2,2,2,2,2,2,2],
            "PageUploadToLFStatuses": [0,0,0,0,0,0,0,0,0]
      },
        ...
        {}
      ...]
    */
    public class ImportJobStatus
    {
        public bool DocumentCreationComplete { get; set; }

        public List<ImageProcessingState> PageImageProcessingStatuses { get; set; }

        public List<UploadState> PageUploadToLFStatuses { get; set; }
    }

    /// <summary>
    /// first: document Id
    /// second: status info
    /// </summary>
    public class GetImportJobStatusesResponse : Dictionary<int, ImportJobStatus>
    {
        /// <summary>
        /// True only when every entry has DocumentCreationComplete set. For example, entries with
        /// true and false give false.
        /// </summary>
        public bool AreAllDocumentsCompleted()
        {
            // No entries counts as all completed, so an empty response ends the waiting rather
            // than prolonging it.
            if (this.Count == 0)
            {
                return true;
            }

            return this.Values.All(value => value.DocumentCreationComplete);
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/ImportStatus.ashx/GetImportJobStatuses")]
    public class GetImportJobStatusesWS : JsonWebService<EmptyRequest, GetImportJobStatusesResponse> { }

}
