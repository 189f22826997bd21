/*
 * Presents one entry as a clipboard source, building each selection list fresh from that entry on
 * every read. The ID is copied from the source listing at construction, and the page list is
 * always empty.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.ViewModel.Listing;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class SingleEntryClipboardSource : IBaseEntryClipboardSource<EntryListing, Entry, EntryEntity>
    {
        private Entry _entry;
        public SingleEntryClipboardSource(Entry entry, EntryListing sourceListing, EntryListingType type)
        {
            _entry = entry;
            SourceListing = sourceListing;
            // Copied once, so assigning SourceListing later leaves ID unchanged; a null
            // sourceListing throws here.
            ID = SourceListing.ListingID;
            Type = type;
        }

        public string ID
        {
            get;set;
        }

        public Entry PickerRootEntry
        {
            get;set;
        }

        public List<Entry> SelectedEntries
        {
            get
            {
                // Each read returns a new one-item list, so changes to it are not kept.
                return new List<Entry> { _entry };
            }
        }

        public List<int> SelectedEntryIDs
        {
            get
            {
                // Entity is read on each access, not at construction.
                return new List<int> { _entry.Entity.EntryID };
            }
        }

        public List<int> SelectedEntryPages
        {
            get
            {
                return new List<int>();
            }
        }

        public EntryListing SourceListing
        {
            get;set;
        }

        public EntryListingType Type
        {
            get;set;
        }

        /// <summary>
        /// There is nothing to clear or sync, since the only entry is set once in the constructor.
        /// </summary>
        public void ClearAll()
        {
        }

        public void SyncSelected()
        {
        }
    }
}
