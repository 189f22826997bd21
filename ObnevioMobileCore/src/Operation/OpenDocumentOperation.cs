/*
 * Opens a document entry straight into the document screen, without the duplicate check, shortcut
 * resolution or entry-info lookup that the base open-entry flow performs. The static factory
 * builds the operation and queues it. When the queue runs it, Start optionally records the entry
 * as recent, shows the document view model built from the Context values, and marks the operation
 * done. The recent-list update is fire-and-forget. Its success callback only refreshes the recent
 * listing and does not affect opening.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Recent;
using Obnevio.Mobile.Core.ViewModel.Document;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(1)]
    public class OpenDocumentOperation : OpenEntryOperation
    {
        /// <summary>
        /// Entry and OriginalEntry start as the same object, and this Start never replaces Entry.
        /// The recent update and the view model therefore use the same entry id.
        /// </summary>
        public static OpenDocumentOperation OpenEntry(Entry entry, Context context, System.Action<System.Type, ViewModel.ContentViewModelParameter> showViewModel, bool offline = false)
        {
            var operation = new OpenDocumentOperation
            {
                OriginalEntry = entry,
                Entry = entry,
                Context = context,
                ShowViewModel = showViewModel,
                OfflineMode = offline
            };
            // Nothing runs until the queue calls Start. The returned operation is already queued.
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            // Recent is updated only for online entries, and only when the user settings report
            // the add-on recent feature.
            if (!this.Entry.Entity.IsOffline && MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasRecentFeature)
            {
                UpdateRecent();
            }

            // Tracing is skipped when no INLogUtil is registered, so a missing logger cannot throw
            // here.
            if (MvvmCross.Mvx.IoCProvider.CanResolve<Util.INLogUtil>()) MvvmCross.Mvx.IoCProvider.Resolve<Util.INLogUtil>().Trace("Before showing document view model", "");
            this.ShowViewModel(typeof(ViewModel.Document.DocumentViewModel), new DocumentViewModelParameter
            {
                EntryID = this.Entry.Entity.EntryID,
                SearchId = this.Context.SearchId,
                MobileSearchId = this.Context.MobileSearchCacheId,
                InitialPageNum = this.Context.InitPageNum,
                InitModeEdoc = this.Context.InitModeEdoc,
                InitialAnnotationId = this.Context.InitAnnotationId,
                HighlightedGroupId = this.Context.HighlightGroupId,
                HighlightedChildId = this.Context.HighlightChildId,
                OfflineMode = this.OfflineMode,
                RepositoryId = this.Context.RepositoryId
            });
            if (MvvmCross.Mvx.IoCProvider.CanResolve<Util.INLogUtil>()) MvvmCross.Mvx.IoCProvider.Resolve<Util.INLogUtil>().Trace("After showing document view model", "");

            // The operation is marked done right after ShowViewModel returns, whether or not the
            // document finishes loading.
            this.IsDone = true;
        }

        private void UpdateRecent()
        {
            // Sends only the entry id with an empty page list. ShouldShowAlert is false, so a
            // failure never surfaces to the user.
            var recentWS = new AddEntriesToRecentWS()
            {
                RequestData = new AddEntriesToRecentRequest()
                {
                    entryIDs = new List<int>() { this.OriginalEntry.Entity.EntryID },
                    entryPages = new List<int>()
                },
                ShouldShowAlert = false
            };
            recentWS.AddResponseCallback(response =>
            {
                if (!response.HasError)
                {
                    // Refreshes the recent listing only if one already exists, so the next view of
                    // it shows the new entry.
                    MvvmCross.Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(RecentListing.ListingId);
                }
            });
            recentWS.Send();
        }
    }
}
