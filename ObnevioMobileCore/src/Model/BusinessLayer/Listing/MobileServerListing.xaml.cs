using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing
{
    /// <summary>
    /// The base class to all Listing classes, with a list of rows a list of pages loaded
    /// </summary>
    /// <typeparam name="TRow">The type of object being display in the listing</typeparam>
    public class Listing<TRow> : BaseListing<TRow>
        where TRow : UpdatableObject
    {
        #region Download

        /// <summary>
        /// Raw row count reported by the server; deleted rows are subtracted only when TotalRows is
        /// read, so page arithmetic keeps using this unadjusted figure.
        /// </summary>
        private int _totalRows;
        /// <summary>
        /// Raw (server-side) indices of rows removed locally, kept sorted so AdjustKey can stop at
        /// the first index past the key.
        /// </summary>
        protected SortedSet<int> DeletedIndices = new SortedSet<int>();
        /// <summary>
        /// Pages waiting to download. The newest request is served first and the oldest is dropped
        /// once the pool exceeds DownloadPoolLimit.
        /// </summary>
        private readonly List<int> _downloadPool = new List<int>();
        private const int DownloadPoolLimit = 2;
        /// <summary>
        /// -1 means no page is downloading; IsIdle and DownloadPage both rely on that value.
        /// </summary>
        private int _currentDownloadingPage = -1;
        protected List<IWebService> WebServices = new List<IWebService>();

        public virtual int PageSize
        {
            get
            {
                // Servers older than 1030 with a form login get 50-row pages whatever the device;
                // otherwise phones get 20 and other devices 50.
                if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
                {
                    return 50;
                }
                
                if (BaseApp.Device == DeviceType.Phone)
                {
                    return 20;
                }

                return 50;
            }
        }

        public Dictionary<int, ListingPage<TRow>> Pages { get; private set; }

        public int EntityID { get; set; }
        public string ListingID { get; set; }

        public bool IsIdle => _downloadPool.Count == 0 && _currentDownloadingPage == -1;

        #endregion

        #region Implementation

        /// <summary>
        /// The number of total rows in the listing
        /// </summary>
        public override int TotalRows { 
            get
            {
                // Visible count. For example, 100 server rows with 3 deleted gives 97.
                return _totalRows - DeletedIndices.Count;
            }
            set
            {
                // Setting the total marks the listing as initialized, so Init must set it before
                // handing over preloaded pages.
                _totalRows = value;
                Initialized = true;
            }
        }

        /// <summary>
        /// Total number of pages in the listing
        /// </summary>
        public int TotalPages
        {
            get
            {
                if (PageSize > 0)
                {
                    // Uses the raw total, because pages are addressed by server index. For
                    // example, 101 rows at 20 per page gives 6 pages.
                    return (int)Math.Ceiling((double) _totalRows/PageSize);
                }

                return 0;
            }
        }

        /// <summary>
        /// Returns the loaded page with the given page index
        /// </summary>
        /// <param name="pageIndex">The page index</param>
        /// <returns>The ListingPage with the given index</returns>
        public virtual ListingPage<TRow> GetPage(int pageIndex)
        {
            try
            {
                // Returns null for a page that has not been downloaded yet, and the indexer treats
                // that as an empty slot.
                return Pages.ContainsKey(pageIndex) ? Pages[pageIndex] : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public virtual bool IsPagesEmpty => Pages.Count == 0;

        /// <summary>
        /// Maps a visible row index to a raw server index by stepping past each deleted index at or
        /// below it. For example, with deletions {2,5}, key 4 becomes 5, then 6.
        /// </summary>
        public int AdjustKey(int key)
        {
            foreach (int index in DeletedIndices)
            {
                if (index > key)
                {
                    break;
                }
                key++;
            }

            return key;
        }

        public override TRow this[int key]
        {
            get
            {
                if (PageSize > 0)
                {
                    // The key must be adjusted before the page and entry are split out, or rows
                    // after a deletion would come from the wrong slot.
                    key = AdjustKey(key);
                    int pageIndex = key/PageSize;
                    int entryIndex = key%PageSize;
                    
                    ListingPage<TRow> page = GetPage(pageIndex);

                    if (page != null && page.Rows.Count > entryIndex)
                    {
                        return page.Rows[entryIndex];                        
                    }
                }

                // Null means the row is not loaded yet, or PageSize is 0.
                return null;
            }
        }

        #endregion

        #region Constructors

        public Listing()
        {
            Pages = new Dictionary<int, ListingPage<TRow>>();
        }

        /// <summary>
        /// Initialize a listing with header entity and preloaded pages
        /// </summary>
        /// <param name="headerEntity">The ListingHeaderEntity</param>
        /// <param name="pages">The preloaded pages</param>
        public void Init(ListingHeaderEntity headerEntity, Dictionary<int, ListingPage<TRow>> pages = null)
        {
            EntityID = headerEntity.Id;
            ListingID = headerEntity.ListingID;

            // sys file might contain some pre-loaded pages
            if (pages != null)
            {
                // total rows will change the value of "Initialized". So it must be updated first.
                TotalRows = headerEntity.Total;
                // The caller's dictionary is used as it stands; no Refreshed handlers are attached
                // to these preloaded pages.
                Pages = pages;
                
                OnRefreshed();
                return;
            }

            Pages = new Dictionary<int, ListingPage<TRow>>();
            // Without preloaded pages the listing stays uninitialized until a download sets
            // TotalRows.
            Initialized = false;
        }

        #endregion

        #region Download Functions

        /// <summary>
        /// This function should be called when a single page has been downloaded
        /// </summary>
        /// <param name="pageNum">The page index</param>
        /// <param name="page">The downloaded page</param>
        public virtual void UpdateSinglePage(int pageNum, ListingPage<TRow> page)
        {
            lock (Pages)
            {
                if (Pages.ContainsKey(pageNum))
                {
                    // The old page is disposed and unhooked first so its rows and events no longer
                    // raise refreshes for this listing.
                    Pages[pageNum].Dispose();
                    Pages[pageNum].Refreshed -= Page_Refreshed;
                    Pages[pageNum] = page;
                }
                else
                {
                    Pages.Add(pageNum, page);
                }
            }

            page.Refreshed += Page_Refreshed;

            // Clears the current slot and starts the next queued page, so downloads run one at a
            // time.
            DownloadComplete(pageNum);
            OnRefreshed(new ListingRefreshedEventArgs<TRow>(this, pageNum));
        }

        private void Page_Refreshed(object sender, EventArgs e)
        {
            if (e is EntryRefreshedEventArgs)
            {
                var clone = (e as EntryRefreshedEventArgs).Clone();

                // Finds the index of the page that raised the event by reference, so the row index
                // can be translated to listing-wide coordinates.
                var match = Pages.FirstOrDefault(kvp => kvp.Value == sender);

                if (match.Value != null)
                {
                    clone.PageIndex = match.Key;
                    // The raw index, for example page 2 entry 3 with PageSize 20 gives 43; deleted
                    // rows are not subtracted here.
                    clone.EntryIndex = clone.PageIndex*PageSize + clone.IndexWithinPage;
                    OnRefreshed(clone);
                    return;
                }
            }

            // Events that are not row events, or that come from a page no longer in Pages, are
            // passed on unchanged.
            OnRefreshed(e);
        }

        /// <summary>
        /// This should be called when a page has been completely downloaded
        /// </summary>
        /// <param name="pageNum">The page index</param>
        public virtual void DownloadComplete(int pageNum)
        {
            IsRefreshing = false;
            _currentDownloadingPage = -1;

            FetchNextPageToDownload();
        }

        /// <summary>
        /// Clear the listing and all downloaded pages
        /// </summary>
        /// <param name="needNotify">Indicate whether a Refreshed event should be fired after clear</param>
        public override void ClearListing(bool needNotify = true)
        {
            // reset values
            DeletedIndices.Clear();

            lock (Pages)
            {
                foreach (var keyValuePair in Pages)
                {
                    keyValuePair.Value.Dispose();
                    keyValuePair.Value.Refreshed -= Page_Refreshed;
                }
                Pages.Clear();
            }

            if (needNotify)
            {
                // notify listener
                OnRefreshed(new ListingRefreshedEventArgs<TRow>(this, -1));
            }
        }

        /// <summary>
        /// Refresh the listing (clear the current list and load from beginning)
        /// </summary>
        public override void RefreshListing()
        {
            // A refresh that is dirty while in flight is cancelled and restarted; a clean one in
            // progress is left to finish.
            if (IsRefreshing && IsDirty)
            {
                CancelRefreshing();
            }

            if (IsRefreshing)
            {
                return;
            }

            ClearListing();

            IsDirty = false;
            IsRefreshing = true;

            DownloadPage(0);
        }

        /// <summary>
        /// Download pages that covers the given rows
        /// </summary>
        /// <param name="pos1">The starting row number</param>
        /// <param name="pos2">The ending row number</param>
        public override void RefreshPositionRange(int pos1, int pos2)
        {
            // Skipped during a full refresh, since page 0 is already being reloaded and the total
            // may change.
            if (IsRefreshing)
            {
                return;
            }
            
            if (PageSize == 0) // prevent div by zero
            {
                return;
            }
            
            if (pos2 < pos1 )
            {
                return;
            }
            
            pos1 = AdjustKey(pos1);
            pos2 = AdjustKey(pos2);

            if (pos1 < 0) pos1 = 0;
            // Clamps to the last raw row. When _totalRows is 0 this gives -1, and integer division
            // then targets page 0.
            if (pos1 >= _totalRows) pos1 = _totalRows - 1;
        
            if (pos2 < 0) pos2 = 0;
            if (pos2 >= _totalRows) pos2 = _totalRows - 1;

            int firstPageIndex = pos1/PageSize;
            int lastPageIndex = pos2/PageSize;

            // Collected under the lock and downloaded outside it, because DownloadPage starts
            // network work.
            List<int> pagesToDownload = new List<int>(50);
            
            lock (Pages)
            {
                for (int i = firstPageIndex; i <= lastPageIndex; i++)
                {
                    if (!Pages.ContainsKey(i))
                    {
                        pagesToDownload.Add(i);
                    }
                }
            }

            foreach (int pageIndex in pagesToDownload)
            {
                DownloadPage(pageIndex);
            }
        }

        /// <summary>
        /// Stop refreshing, and abort all active downloading requests
        /// </summary>
        public override void CancelRefreshing()
        {
            base.CancelRefreshing();
            CancelOnFlightDownloadingWebServices();

            lock (_downloadPool)
            {
                _downloadPool.Clear();
            }
            // Reset after the pool is cleared so that a later DownloadPage starts fetching
            // immediately.
            _currentDownloadingPage = -1;
        }

        protected virtual void CancelOnFlightDownloadingWebServices()
        {
            // A copy is walked: the calls' callbacks remove them from the list meanwhile.
            foreach (var webService in WebServices.ToList())
            {
                webService.Cancel();
            }
            WebServices.Clear();
        }

        /// <summary>
        /// Queue a page for download
        /// </summary>
        /// <param name="pageIndex">The page index to download</param>
        public virtual void DownloadPage(int pageIndex)
        {
            lock (_downloadPool)
            {
                // Avoids queueing the page being fetched or one already waiting.
                if (!_downloadPool.Contains(pageIndex) && pageIndex != _currentDownloadingPage)
                {
                    _downloadPool.Add(pageIndex);
                }
                if (_downloadPool.Count > DownloadPoolLimit)
                {
                    // Drops the oldest request. While the user scrolls, only the most recent pages
                    // matter.
                    _downloadPool.RemoveAt(0);
                }
            }

            if (_currentDownloadingPage == -1)
            {
                FetchNextPageToDownload();
            }
        }

        private void FetchNextPageToDownload()
        {
            lock (_downloadPool)
            {
                if (_downloadPool.Count == 0)
                {
                    return;
                }

                // Takes the last entry (LIFO), so the page most recently asked for is fetched
                // first.
                _currentDownloadingPage = _downloadPool[_downloadPool.Count - 1];
                _downloadPool.RemoveAt(_downloadPool.Count - 1);
            }

            InternalDownloadPage(_currentDownloadingPage);
        }

        /// <summary>
        /// Subclasses must call UpdateSinglePage or DownloadComplete when finished, or
        /// _currentDownloadingPage stays set and the queue stalls.
        /// </summary>
        protected virtual void InternalDownloadPage(int pageIndex)
        {
            // virtual method, override this with actual download implementation
        }

        /// <summary>
        /// Download the page that contains the given row
        /// </summary>
        /// <param name="rowNum">A row index in the page to download</param>
        public virtual void DownloadPageAroundRow(int rowNum)
        {
            if (PageSize == 0)
            {
                return;
            }

            DownloadPage(rowNum / PageSize);
        }
        #endregion

        #region Events

        protected override EventArgs GetEventArgs(string propertyName)
        {
            return new ListingRefreshedEventArgs<TRow>(this, -1)
            {
                PropertyName = propertyName
            };
        }

        #endregion

        #region Base method Hooks

        protected void OnRefreshedBase()
        {
            // Raises the event without clearing IsRefreshing, unlike the OnRefreshed overrides
            // below.
            base.OnRefreshed();
        }

        protected override void OnRefreshed()
        {
            // Every refresh notification ends the refreshing state, even one that reports a single
            // page.
            IsRefreshing = false;
            base.OnRefreshed();
        }

        protected override void OnRefreshed(EventArgs args)
        {
            IsRefreshing = false;
            base.OnRefreshed(args);
        }        

        #endregion
    }
}
