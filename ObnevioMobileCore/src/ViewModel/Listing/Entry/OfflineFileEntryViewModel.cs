/*
 * Presents an offline file in a listing, falling back to an empty name and the folder icon when
 * the file or its entity is missing or the name or icon is null.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;

namespace Obnevio.Mobile.Core.ViewModel.Listing.Entry
{
    public class OfflineFileEntryViewModel : BaseEntryViewModel
    {
        private File _file;
        
        public override string Name => _file?.Entity == null ? string.Empty : _file.Entity.Name ?? string.Empty;

        public string SmallIconImage => _file?.Entity == null ? "folder.png" : _file.SmallIconImage ?? "folder.png";

        public File File { get => _file; set => _file = value; }

        public OfflineFileEntryViewModel(File file) : base()
        {
            File = file;
        }
        
    }
}
