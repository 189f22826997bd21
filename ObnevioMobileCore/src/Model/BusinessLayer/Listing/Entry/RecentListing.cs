/*
 * Pages through the server's list of recent entries, sending one request per page index with the
 * filters and page size. Each reply is checked for errors. One specific error code triggers a
 * single reset and re-request of the same page, while any other error only marks the page
 * complete.
 */
using System;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class RecentListing : EntryListing
    {
        public static string ListingId = "Recent";

        /// <summary>
        /// Matched as text inside the error message, not as a typed code.
        /// </summary>
        private const int ErrorRecentNone = 9051;

        /// <summary>
        /// Limits the reset-and-retry to once. It is set before the retry and cleared on any
        /// success or on the second failure, so a later request may retry again.
        /// </summary>
        private bool retriedAfterRecentNone;

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            var webservice = new GetRecentListingPageWS()
            {
                RequestData = new GetRecentListingPageRequest()
                {
                    pageIndex = pageIndex,
                    showDocument = this.ShowDocument,
                    showFolder = this.ShowFolder,
                    pageSize = this.PageSize
                }
            };
            webservice.AddResponseCallback(this.PageReceived);
            webservice.Send();
        }

        private void PageReceived(IWebService<GetListingPageResponse> response)
        {
            // The response is the web service that sent the request, so the page index is read
            // back from its request data.
            var pageIndex = ((GetRecentListingPageWS)response).RequestData.pageIndex;
            if (!response.HasError)
                retriedAfterRecentNone = false;
            if (response.HasError)
            {
                if (response.Error.Message.Contains(ErrorRecentNone.ToString()))
                {
                    // For this code no alert is shown; the listing is reset and the same page
                    // requested again once.
                    response.ShouldShowAlert = false;
                    DownloadComplete(pageIndex);
                    if (!retriedAfterRecentNone)
                    {
                        retriedAfterRecentNone = true;
                        RefreshListing();
                        DownloadPage(pageIndex);
                    }
                    else
                    {
                        retriedAfterRecentNone = false;
                    }
                    return;
                }
                else
                {
                    DownloadComplete(((GetRecentListingPageWS)response).RequestData.pageIndex);
                }
            }
        }
    }
}
