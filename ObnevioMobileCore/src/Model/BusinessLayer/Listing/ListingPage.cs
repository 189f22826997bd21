/*
 * Wraps a list of rows as one page of a listing and re-raises each row's Refreshed event as the
 * page's own, stamping entry events with the row's position in the page.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing
{
    /// <summary>
    /// A subset of rows in a listing, containing rows with indexes within range [pageNum * Listing.PageSize, (pageNum + 1) * Listing.PageSize)
    /// </summary>
    public class ListingPage<TRow> : UpdatableObject, IDisposable
        where TRow : UpdatableObject
    {
        private readonly List<TRow> _rows;
        public List<TRow> Rows => _rows;

        public ListingPage()
        {
            _rows = new List<TRow>();
            IsLoading = true;
        }

        public ListingPage(List<TRow> rows)
        {
            // The caller's list is kept by reference, not copied, and only rows present now are
            // subscribed; rows added later raise nothing through the page.
            _rows = rows;
            foreach (var row in _rows)
            {
                row.Refreshed += Row_Refreshed;
            }
            IsLoading = true;
        }

        private void Row_Refreshed(object sender, EventArgs e)
        {
            if (e is EntryRefreshedEventArgs)
            {
                // A clone carries the index so the row's own args stay untouched; IndexOf gives -1
                // if the sender is no longer in Rows.
                var clone = (e as EntryRefreshedEventArgs).Clone();
                clone.IndexWithinPage = Rows.IndexOf(sender as TRow);
                OnRefreshed(clone);
                return;
            }
            OnRefreshed(e);
        }

        public bool IsLoading { get; set; }

        public void Dispose()
        {
            if (_rows != null)
            {
                foreach (var row in _rows)
                {
                    row.Refreshed -= Row_Refreshed;
                }
            }
        }
    }
}
