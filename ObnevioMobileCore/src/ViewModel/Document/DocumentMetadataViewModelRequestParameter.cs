/*
 * Navigation parameter holding an entry id, repository id and offline-mode flag.
 */
namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public class DocumentMetadataViewModelRequestParameter : ContentViewModelParameter
    {
        public int EntryId { get; set; }
        public string RepositoryId { get; set; }
        public bool OfflineMode { get; set; }
        
    }
}
