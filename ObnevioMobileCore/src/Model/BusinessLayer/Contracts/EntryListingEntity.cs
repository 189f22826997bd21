/*
 * Listing row that adds the EntryID of the listed entry to the shared key, header and page fields.
 */
using SQLite;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Contracts
{
    public class EntryListingEntity : ListingEntity
    {
        public int EntryID { get; set; }
    }
}
