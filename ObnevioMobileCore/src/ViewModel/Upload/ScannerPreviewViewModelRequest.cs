/*
 * A navigation request that adds a scan instance ID to the new-document request fields.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class ScannerPreviewViewModelRequest : NewDocumentViewModelRequest
    {
        public string ScanInstanceId { get; set; }
    }
}
