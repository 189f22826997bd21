/*
 * Source side of an entry clipboard: it holds the selected entry ids, pages and entries together
 * with the listing they came from, that listing's type, an id and a picker root entry, and can
 * clear or sync the selection.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// The constraints chain the type parameters: the listing is built over TEntry, and TEntry over
    /// TEntryEntity, so all three must agree.
    /// </summary>
    public interface IBaseEntryClipboardSource<TEntryListing, TEntry, TEntryEntity> where TEntryListing : BaseEntryListing<TEntry, TEntryEntity> where TEntry : BaseEntry<TEntryEntity> where TEntryEntity : IBaseEntryEntity
    {
        List<int> SelectedEntryIDs { get; }
        List<int> SelectedEntryPages { get; }
        List<TEntry> SelectedEntries { get; }
        string ID { get; }
        TEntryListing SourceListing { get; }
        TEntry PickerRootEntry { get; }
        EntryListingType Type { get; }

        void ClearAll();
        void SyncSelected();
    }
}
