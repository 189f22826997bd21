/*
 * Carries the cloud source type and target folder id that CloudImportViewModel.Prepare receives.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class CloudImportRequest
    {
        public CloudImportType Type {get;set;}
        public int FolderId {get;set;}
    }
}
