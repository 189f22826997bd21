using System;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing
{
    /// <summary>
    /// Refreshed event arguments contains information about the page that was just refreshed. 
    /// </summary>
    /// <typeparam name="TRow">The data type of the listing we want to store</typeparam>
    public class ListingRefreshedEventArgs<TRow> : EventArgs where TRow : UpdatableObject
    {
        /// <summary>
        /// Gets or sets the refreshed listing.
        /// </summary>
        /// <value>The refreshed listing.</value>
        public Listing<TRow> RefreshedListing { get; private set; }
        /// <summary>
        /// Gets or sets the refreshed page num.
        /// </summary>
        /// <value>The refreshed page num.</value>
        public int RefreshedPageNum { get; private set; }

        /// <summary>
        /// Carries the listing and the index of the page just refreshed, set once here and
        /// read-only afterwards.
        /// </summary>
        public ListingRefreshedEventArgs(Listing<TRow> refreshedListing, int pageNum)
        {
            RefreshedListing = refreshedListing;
            RefreshedPageNum = pageNum;
        }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; set; }
    }

}
