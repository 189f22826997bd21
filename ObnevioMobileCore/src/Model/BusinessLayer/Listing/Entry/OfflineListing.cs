/*
 * Lists locally stored offline entries in one of two ways. The root or an opened folder is shown
 * as a single page; with ShowAllEntries set at the root, entries are grouped by repository name.
 * Folder navigation keeps a stack of opened entries whose top is ParentEntry, and OpenEntry and
 * Back change that stack and then refresh. In grouped mode each entry's Refreshed event is
 * forwarded as a listing refresh, and ClearListing removes those handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class OfflineListing: EntryListing
    {
        /// <summary>
        /// Path of opened folders; an empty stack means the root, which is what IsRoot reports.
        /// </summary>
        private Stack<OfflineEntry> _offlineEntryStack = new Stack<OfflineEntry>();
        public Dictionary<string, List<Model.BusinessLayer.Entry>> GroupedEntries;
        public bool ShowAllEntries { set; get; }

        public OfflineEntry ParentEntry { get; set; }
        public static string GetListingID(int parentEntryId = 0)
        {
            // Parent 0 gives "Offline", and parent 42 gives "Offline42".
            return "Offline"
                 + (parentEntryId == 0 ?
                      ""
                    : parentEntryId.ToString());
        }

        public override int PageSize => TotalRows;

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);

            if (ShowAllEntries && ParentEntry == null)
            {
                Dictionary<string, List<Model.BusinessLayer.Entry>> groupedEntries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetAllEntries();

                GroupedEntries = new Dictionary<string, List<Model.BusinessLayer.Entry>>();
                foreach (KeyValuePair<string, List<Model.BusinessLayer.Entry>> kvp in groupedEntries)
                {
                    // The repository key is replaced by its display name when one is known. Two
                    // keys with the same name share one slot, and the later list replaces the
                    // earlier one.
                    var listingName = Mvx.IoCProvider.Resolve<ILoginProfileManager>().GetRepositoryName(kvp.Key) ?? kvp.Key;

                    GroupedEntries[listingName] = kvp.Value;

                    foreach (Model.BusinessLayer.Entry entry in kvp.Value)
                    {
                        entry.Refreshed += OnEntryRefreshed;
                    }
                }
                // Sums the group sizes, so groups of 3 and 2 give 5. Grouped entries are not
                // stored in pages, which is why completion and the refresh event are raised here.
                TotalRows = GroupedEntries.Sum(kvp =>
                    kvp.Value.Count
                );

                DownloadComplete(pageIndex);
                OnRefreshed(new ListingRefreshedEventArgs<Model.BusinessLayer.Entry>(this, pageIndex));
            }
            else
            {
                List<Model.BusinessLayer.Entry> entries;
                if (ParentEntry == null)
                {
                    entries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetEntries();
                }
                else
                {
                    entries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetSubEntries(ParentEntry.RepositoryId, ParentEntry.EntryId);
                }

                TotalRows = entries.Count;

                UpdateSinglePage(0, new ListingPage<Model.BusinessLayer.Entry>(entries) { IsLoading = false });
            }
        }

        public override void ClearListing(bool needNotify = true)
        {
            if (GroupedEntries != null)
            {
                // Handlers are detached before the groups are cleared, so old entries stop raising
                // refreshes on this listing and a repeated download doesn't subscribe twice.
                foreach (List<Model.BusinessLayer.Entry> entries in GroupedEntries.Values)
                {
                    foreach (Model.BusinessLayer.Entry entry in entries)
                    {
                        entry.Refreshed -= OnEntryRefreshed;
                    }
                }

                GroupedEntries.Clear();
            }

            base.ClearListing(needNotify);
        }

        private void OnEntryRefreshed(object sender, EventArgs e)
        {
            OnRefreshed(e);
        }

        /// <summary>
        /// True if the listing is in the root level of Offline. False if the user is looking into certain folder.
        /// </summary>
        public bool IsRoot
        {
            get
            {
                return _offlineEntryStack.Count == 0;
            }
        }

        public void Back()
        {
            // Stack.Pop throws on an empty stack, so Back is valid only when IsRoot is false. With
            // [A, B] opened, B is popped and A becomes the parent; popping the last entry returns
            // to the root with a null parent.
            _offlineEntryStack.Pop();
            OfflineEntry entry = _offlineEntryStack.Count > 0 ? _offlineEntryStack.Peek() : null;
            ParentEntry = entry;
            RefreshListing();
        }

        public void OpenEntry(OfflineEntry entry)
        {
            // Entries that are not folders are ignored.
            if (entry.Type == OfflineEntryType.Folder)
            {
                _offlineEntryStack.Push(entry);
                ParentEntry = entry;
                RefreshListing();
            }
        }
    }
}
