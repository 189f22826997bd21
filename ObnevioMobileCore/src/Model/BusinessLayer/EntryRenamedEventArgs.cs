/*
 * Marks an entry refresh as a rename by its type alone, adding no data.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    public class EntryRenamedEventArgs : EntryRefreshedEventArgs
    {
        public EntryRenamedEventArgs(Entry refreshedEntry) : base(refreshedEntry)
        {
        }
    }
}
