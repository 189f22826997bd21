/*
 * Entry-based listing base that, after the generic listing setup in Init, takes its ShowFolder and
 * ShowDocument flags from the listing header.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.Generic;
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    /// <summary>
    /// Listing based on any entry based entity
    /// </summary>
    public abstract class BaseEntryListing<TEntry, TEntryEntity> : Listing<TEntry>
        where TEntry : BaseEntry<TEntryEntity>
        where TEntryEntity : IBaseEntryEntity
    {
        #region Public properties

        /// <summary>
        /// Copied from the header by Init; FolderListing sends both flags with each page request to
        /// choose which entry kinds are listed.
        /// </summary>
        public bool ShowFolder { get; set; }
        public bool ShowDocument { get; set; }

        #endregion Public properties

        #region Public Methods

        public void Init(EntryListingHeaderEntity headerEntity, Dictionary<int, ListingPage<TEntry>> pages = null)
        {
            base.Init(headerEntity, pages);
            this.ShowFolder = headerEntity.ShowFolder;
            this.ShowDocument = headerEntity.ShowDocument;
        }

        #endregion Public Methods
    }
}
