using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing
{
    /// <summary>
    /// Base listing. This class should inherited all listings like Search, EntryListing etc. In this way, whenever we display a list
    /// we can bind the base to it. 
    /// Add polymorphism methods to BaseListing so that they can be invoked regardless
    /// what the actual type of the listing is. 
    /// 
    /// Only used when you don't know what is the exact data type of the list that we need to bind to the view. 
    /// </summary>
    public abstract class BaseListing : UpdatableObject
    {
        /// <summary>
        /// Subclasses decide whether the count can be set; the generic base derives it from Rows
        /// and rejects writes.
        /// </summary>
        public abstract int TotalRows { get; set; }

        public virtual bool Initialized { get; set; }    // Used to Inidicate if the listing has been initialized

        /// <summary>
        /// Refreshes the listing.
        /// </summary>
        public virtual void RefreshListing()
        {
        }

        /// <summary>
        /// Refreshes the listing in another thread and returns a task that can be awaited.
        /// </summary>
        public virtual Task RefreshListingTask()
        {
            // The base returns a null task, so callers must check it before awaiting unless a
            // subclass overrides it.
            return null;
        }

        /// <summary>
        /// Cancels the refreshing.
        /// </summary>
        public virtual void CancelRefreshing()
        {
        }

        /// <summary>
        /// Refreshes the position range.
        /// </summary>
        /// <param name="pos1">Position1.</param>
        /// <param name="pos2">Position2.</param>
        public virtual void RefreshPositionRange(int pos1, int pos2)
        {
        }
        public event Action<object, int, Error> DownloadErrored;
        /// <summary>
        /// Raises DownloadErrored with this listing as sender and the page that failed; nothing
        /// happens when there are no subscribers.
        /// </summary>
        public void OnDownloadError(int pageIndex, Error error)
        {
            DownloadErrored?.Invoke(this, pageIndex, error);
        }
    }

    /// <summary>
    /// Base listing. This class should be inherited by all listings where TRow: UpdatableObject.
    /// such as forms, folders and documents. In this way, when we want to access the property of the listing, 
    /// we can cast it to the BaseListing, and accessing the common properties. 
    /// </summary>
    /// <typeparam name="TRow">The 1st type parameter.</typeparam>
    public abstract class BaseListing<TRow> : BaseListing where TRow : UpdatableObject
    {
        public readonly List<TRow> Rows = new List<TRow>();

        private SortType _currentSortType;
        /// <summary>
        /// Setting throws NotSupportedException because the count always equals Rows.Count.
        /// </summary>
        public override int TotalRows { get { return Rows.Count; } set => throw new NotSupportedException(); }

        public SortType CurrentSortType
        {
            get { return _currentSortType; }
            set
            {
                _currentSortType = value;
                // Changing the sort marks the data dirty so the listing is refreshed in the new
                // order.
                IsDirty = true;
            }
        }

        public virtual TRow this[int key]
        {
            get
            {
                // An index out of range yields default(TRow), which is null for reference rows,
                // rather than throwing.
                if (key >= 0 && key < Rows.Count)
                {
                    return Rows[key];
                }
                return default(TRow);
            }
        }

        /// <summary>
        /// Indicates if the data corresponding to this listing is dirty. 
        /// </summary>
        public bool IsDirty { get; set; }



        public bool IsRefreshing { get; set; }
        /// <summary>
        /// Clears the listing.
        /// </summary>
        public virtual void ClearListing(bool needNotify = true)
        {
            // needNotify is not used here; subclasses can override and use it.
            Rows.Clear();
        }

        /// <summary>
        /// Cancels the refreshing.
        /// </summary>
        public override void CancelRefreshing()
        {
            base.CancelRefreshing();
            // Only clears the flag; any refresh that is already running is not stopped by this
            // base.
            IsRefreshing = false;
        }
    }
}
