using System;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;

using File = Obnevio.Mobile.Core.Model.BusinessLayer.Offline.File;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// This class represents a listing of everything the user downloaded, including entries from Public / SecureDoc.
    /// </summary>
    public class LocalFileListing: BaseEntryListing<LocalFile, Contracts.Offline.LocalFileEntity>
    {
        public OfflineFileListing OfflineFileListing { get; set; }

        public OfflineListing OfflineListing { get; set; }

        /// <summary>
        /// This class represents a listing of everything the user downloaded, including entries from Public / SecureDoc.
        /// This class is backed by the OfflineFileListing and OfflineListing class.
        /// </summary>
        public LocalFileListing(OfflineFileListing localListing, OfflineListing offlineListing)
        {
            OfflineFileListing = localListing;
            OfflineListing = offlineListing;

            if (OfflineFileListing != null)
            {
                OfflineFileListing.Refreshed += OfflineFileListingOnRefreshed;
            }

            if (OfflineListing != null)
            {
                OfflineListing.Refreshed += OfflineListingOnRefreshed;
            }
        }

        /// <summary>
        /// Both handlers rebuild the count from whichever source refreshed last, so TotalRows
        /// reflects only that source.
        /// </summary>
        private void OfflineFileListingOnRefreshed(object sender, EventArgs e)
        {
            Initialized = false;
            ClearListing();
            // Rows are cleared but not copied; only the row count is mirrored from the backing
            // listing.
            TotalRows = OfflineFileListing.TotalRows;
            OnRefreshed();
        }


        private void OfflineListingOnRefreshed(object sender, EventArgs e)
        {
            Initialized = false;
            ClearListing();
            TotalRows = OfflineListing.TotalRows;
            OnRefreshed();
        }

        /// <summary>
        /// The whole listing is one page: its page size equals the row count.
        /// </summary>
        public override int PageSize => TotalRows;
    }
}
