/*
 * Shows the entries in the upload queue as a single page. Downloading a page sends the queued
 * document IDs to the entry-info service, or completes an empty listing when nothing is queued.
 * PageReceived picks the IDs to show and keeps recent, first-ten or unfinished uploads. When RWS
 * upload is in use, it registers locked entries for uploads with negative document IDs. It then
 * fills page 0 and removes from the queue every upload it did not keep.
 */
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class UploadListing : EntryListing
    {
        public static string GetListingID()
        {
            return "Upload";
        }

        /// <summary>
        /// Page size tracks the row count, so all rows fit in one page.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return TotalRows;
            }
        }

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            var whichAreUploading = Mvx.IoCProvider.Resolve<IUploadQueueManager>().Uploads.Keys.ToList();
            if (whichAreUploading.Count > 0)
            {
                // Non-positive queue IDs are left out of the request, and alerts are turned off so
                // a failed request shows nothing to the user.
                GetEntryInfoWithCheckWS service = new GetEntryInfoWithCheckWS
                {
                    RequestData = new GetEntryInfoRequest
                    {
                        // pass along which, doesn't throw rwsTokenRequired into each row in listing
                        entryIds = whichAreUploading.Where(id => id > 0).ToList()
                    },
                    ShouldShowAlert = false
                };
                service.AddResponseCallback(PageReceived);
                service.Send();
            }
            else
            {
                // Nothing is queued, so the row count is reset and the page completes without a
                // request.
                TotalRows = 0;
                DownloadComplete(pageIndex);
            }
        }

        void PageReceived(IWebService<GetEntryInfoWithCheckResponse> response)
        {
            // if it fails, then good chance it is an RWS pending/navdoc thing, and what is uploading is correct - no way to get workflow pending...
            var whichAreUploading = response.HasError ||
                                    Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload
                ? Mvx.IoCProvider.Resolve<IUploadQueueManager>().Uploads.Keys.ToList()
                : response.ResponseData.Rows.Select(d => int.Parse(d["ID"].ToString())).ToList();
            // Maps IDs to queue records, newest first. An upload is kept if it was created within
            // seven days, or sits among the first ten after sorting, or is not completed. Example:
            // 15 completed uploads all older than seven days leave the ten newest; an unfinished
            // upload is kept at any position.
            var allUploading = whichAreUploading.Select(i => Mvx.IoCProvider.Resolve<IUploadQueueManager>().Uploads[i])
                .OrderByDescending(u => u.CreateTime)
                .Where((u, row) => u.CreateTime >= System.DateTime.UtcNow.AddDays(-7) || row < 10 || !u.Completed)
                .ToList();
            // With RWS upload, queued uploads whose DocumentId is negative are pushed to the entry
            // manager as locked entries carrying name and ID.
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRwsUpload)
            {
                //Add the uploads to the entry manager because they won't come down from rws
                var toAdd = allUploading
                    .Where(upload => upload.DocumentId < 0);
                var entriesList = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
                foreach (var upload in toAdd)
                {
                    var entryEntry = new System.Collections.Generic.Dictionary<string, object>();
                    entryEntry["Name"] = upload.DocumentName;
                    entryEntry["ID"] = upload.DocumentId;
                    entryEntry["Locked"] = true;
                    entriesList.Add(entryEntry);
                }
                Mvx.IoCProvider.Resolve<IEntryManager>().UpdateEntriesUsingDictionary(entriesList);
            }
            // Row count and page 0 are set together. Each row is the entry manager's entry for the
            // upload's DocumentId, with UploadInfo attached.
            TotalRows = allUploading.Count();
            UpdateSinglePage(0, new ListingPage<Obnevio.Mobile.Core.Model.BusinessLayer.Entry>(allUploading.Select((i) =>
            {
                var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(i.DocumentId);
                entry.UploadInfo = i;
                return entry;
            }).ToList()) { IsLoading = false });

            // Queue keys that match no kept upload's DocumentId are removed. This drops uploads
            // trimmed by the seven-day and ten-row rule, or absent from the service response, from
            // the queue.
            foreach (var id in Mvx.IoCProvider.Resolve<IUploadQueueManager>().Uploads.Keys.ToList().Except(allUploading.Select(u => u.DocumentId)))
            {
                Mvx.IoCProvider.Resolve<IUploadQueueManager>().RemoveDocument(id, true);
            }
        }
    }
}
