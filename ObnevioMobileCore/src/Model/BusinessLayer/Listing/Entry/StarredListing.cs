/*
 * Pages starred entries from the server and handles error 9051 with one refresh-and-retry of the
 * failing page. Each page request carries the listing's page size and its document and folder
 * visibility, and its response goes to PageReceived. A refresh also asks the entry manager for all
 * starred entries. Refresh events caused by an entry's IsStarred change are dropped.
 */
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using MvvmCross;


namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class StarredListing : EntryListing
    {
        public static string ListingId = "Starred";

        /// <summary>
        /// Toggles on each 9051 error and is cleared by any non-error response, which limits
        /// retries to one per run of failures.
        /// </summary>
        private bool retriedAfter9051;

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            GetStarredListingPageWS service = new GetStarredListingPageWS
            {
                RequestData = new GetStarredListingPageRequest
                {
                    pageIndex = pageIndex,
                    showDocument = ShowDocument,
                    showFolder = ShowFolder,
                    pageSize = PageSize
                }
            };
            service.AddResponseCallback(PageReceived);
            service.Send();
        }

        private void PageReceived(IWebService<GetListingPageResponse> response)
        {
            // The page index is read back from the request, so the cast relies on this callback
            // being registered only on GetStarredListingPageWS.
            int page = ((GetStarredListingPageWS)response).RequestData.pageIndex;
            if (response.HasError)
            {
                // Error 9051 is handled silently by refreshing and asking for the same page again
                // once; a repeat of that error only completes the page.
                if (response.Error.Message.Contains(9051.ToString()))
                {
                    response.ShouldShowAlert = false;
                    DownloadComplete(page);
                    // First 9051: false becomes true, so the listing refreshes and the page is
                    // requested again. If that retry also fails with 9051, true becomes false and
                    // no retry is made. A third 9051 in a row would retry again.
                    retriedAfter9051 = !retriedAfter9051;
                    if (retriedAfter9051)
                    {
                        RefreshListing();
                        DownloadPage(page);
                    }
                    return;
                }
                // Any other error only marks the page done; the service's alert setting is left as
                // is.
                DownloadComplete(((GetStarredListingPageWS)response).RequestData.pageIndex);
                return;
            }
            retriedAfter9051 = false;
        }

        public override void RefreshListing()
        {
            base.RefreshListing();
            Mvx.IoCProvider.Resolve<IEntryManager>().GetAllStarredEntries();
		}

		/// <summary>
		/// Drops refresh events whose property is IsStarred, so starring or unstarring an entry
		/// does not refresh this listing. Every other event passes to the base class.
		/// </summary>
		protected override void OnRefreshed(System.EventArgs args)
		{
			if (args is EntryRefreshedEventArgs && (args as EntryRefreshedEventArgs).PropertyName == "IsStarred")
			{
				return;
			}
			else
			{
				base.OnRefreshed(args);
			}
		}
	}
}
