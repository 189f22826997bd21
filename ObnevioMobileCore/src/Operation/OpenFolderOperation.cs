/*
 * Shows a folder's listing for a given entry in one queued step, without the duplicate check,
 * offline handling or shortcut resolution done by the base open-entry flow. It builds the folder
 * listing, attaches the entry as parent when none is set, shows the folder screen with the Context
 * options, downloads the first page if needed, and finishes.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Listing;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(1)]
    public class OpenFolderOperation : OpenEntryOperation
    {
        /// <summary>
        /// Only Entry is set, leaving OriginalEntry null; this Start does not use it. Unlike the
        /// base factories, it always queues and never returns null.
        /// </summary>
        public static OpenFolderOperation OpenEntry(Entry entry, Context context, System.Action<System.Type, ViewModel.ContentViewModelParameter> showViewModel)
        {
            var operation = new OpenFolderOperation
            {
                Entry = entry,
                Context = context,
                ShowViewModel = showViewModel,
            };
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// Overrides the base Start entirely, so none of the base checks run and Entry is assumed
        /// to be an online folder.
        /// </summary>
        protected override void Start()
        {
            // The sort order comes from the parent folder's listing, fetched or created by id with
            // documents and folders shown.
            var folderListing = MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(Entry.Entity.EntryID),
                            this.Context.ShowDocument, this.Context.ShowFolder, null, MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(Entry.Entity.ParentID), true, true).CurrentSortType);
            if (folderListing.ParentEntry == null)
                folderListing.ParentEntry = this.Entry;
            this.ShowViewModel(typeof(FolderListingViewModel), new EntryListingViewModelParameter() { ShowDocument = Context.ShowDocument, ShowFolder = this.Context.ShowFolder, ListingID = folderListing.ListingID, IsFromLibrary = Context.IsFromLibrary, HighlightedGroupId = Context.HighlightGroupId, HighlightedChildId = Context.HighlightChildId});
            // Only an uninitialized listing downloads page 0, so a cached listing keeps its loaded
            // pages.
            if (!folderListing.Initialized)
            {
                folderListing.DownloadPage(0);
            }

            this.IsDone = true;
        }
    }
}
