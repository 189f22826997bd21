using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces
{
    /// <summary>
    /// Caches the entry listings of each repository by listing id and refreshes them.
    /// </summary>
    public interface IEntryListingManager
    {
        /// <summary>
        /// The cached listing with this id, created with the given options when it is not cached.
        /// </summary>
        T GetListing<T>(string listingId, bool showDocument = true, bool showFolder = true, string repoId = null, SortType sort = SortType.Name_Asc_Repo) where T : EntryListing, new();

        void ClearFolderPickerListings();

        void RefreshListingsIfExist(string listingId, string repoId = null);

        void RefreshAllListings(string repoId = null);

        void RemoveListingFromCache(EntryListing listing);

        void UpdateListingPage<T>(string listingId, int pageNum, int total, List<int> entryIds, bool showDocument = true, bool showFolder = true, string repoId = null) where T : EntryListing, new();
    }
}
