/*
 * Listing header that adds two display flags, for folders and for documents, to the shared header
 * columns.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class EntryListingHeaderEntity : ListingHeaderEntity
    {
        public bool ShowFolder { get; set; }

        public bool ShowDocument { get; set; }
    }
}
