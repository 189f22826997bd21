/*
 * Navigation parameter naming the entry, its repository and whether offline mode is on.
 */
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class MetadataViewModelRequestParameter : WebViewModelParam
    {
        public int EntryId { get; set; } = 0;

        public string RepositoryId { get; set; } = null;

        public bool OfflineMode { get; set; } = false;


    }
}
