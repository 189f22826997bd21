/*
 * Navigation parameter holding an entry id, repository id, version number and an offline flag that
 * defaults to false.
 */
namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    public class FieldsViewModelRequestParameter : ContentViewModelParameter
    {
        public int EntryId { get; set; }
        public string RepositoryId { get; set; }
        public bool OfflineMode { get; set; } = false;
        public int VersionNum { get; set; }
    }
}
