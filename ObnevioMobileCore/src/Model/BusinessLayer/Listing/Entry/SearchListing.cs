/*
 * Pages through the results of an existing search by its handle, sorted by relevance. The user's
 * add-on settings decide between the HTML and plain results request. For streamed searches, each
 * reply passes the row ids to the entry listing manager with a growing total, and a short page
 * marks the stream complete; ClearListing resets that state. RefreshListing lowers PreventRefresh,
 * and the next successful page raises it again.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using Obnevio.Mobile.Core.Network.Search;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class SearchListing : EntryListing
    {
        /// <summary>
        /// The search represented by this listing.
        /// </summary>
        public Search.Search Search { get; set; }

        /// <summary>
        /// Whether the streaming has completed.
        /// </summary>
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Whether to prevent refreshing the UI. Used to prevent refreshing when refreshing the whole listing
        /// in order to retain visibility.
        /// </summary>
        public bool PreventRefresh { get; set; } = true;

        public override void RefreshListing()
        {
            PreventRefresh = false;
            base.RefreshListing();
        }

        public static string GetListingID(string searchId)
        {
            // Search id "abc" gives "Searchabc", the key passed to the listing manager.
            return "Search" + searchId;
        }

        public override void ClearListing(bool needNotify = true)
        {
            // Streamed totals are built up page by page, so they restart from zero along with the
            // completion flag.
            if (Search?.Streamed == true)
            {
                TotalRows = 0;
                IsCompleted = false;
            }
            base.ClearListing(needNotify);
        }

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            GetSearchListingPageWS webservice;
            // The HTML variant is used only when HTML context hits are available and detailed
            // result context is not.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonHasHTMLContextHitFeature && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportDetailedSearchResultContext)
            {
                 webservice = new GetSearchListingPageHTMLWS();
            }
            else
            {
                webservice = new GetSearchListingPageWS();
            }
            webservice.RequestData = new GetSearchListingPageRequest()
            {
                searchHandle = Search.SearchId,
                pageIndex = pageIndex,
                lsort = (int)ListingSortType.SearchRelevance,
                pageSize = this.PageSize
            };
            webservice.AddResponseCallback((response) =>
            {
                if (!response.HasError)
                {
                    if (Search.Streamed)
                    {
                        List<Dictionary<string, object>> rows = response.ResponseData.Rows;
                        // With a PageSize of 20, a reply of 12 rows marks the stream complete,
                        // while 20 rows leaves it open.
                        if (rows.Count < PageSize)
                        {
                            IsCompleted = true;
                        }
                        // Row ids come from "ID" as a boxed long, which must be exactly long for
                        // the unboxing cast to work, or else from "Id" parsed as text.
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().UpdateListingPage<Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry.SearchListing>(GetListingID(Search.SearchId), pageIndex, TotalRows + rows.Count, response.ResponseData.Rows.Select(row => row.ContainsKey("ID") ? (int)(long)row["ID"] : int.Parse(row["Id"].ToString())).ToList());
                    }
                    DownloadComplete(pageIndex);
                    if (!PreventRefresh)
                    {
                        PreventRefresh = true;
                    }
                    return;
                }
                else
                {
                    OnDownloadError(pageIndex, response.Error);
                    Initialized = true;
                    return;
                }
            });
            webservice.Send();
        }
    }
}
