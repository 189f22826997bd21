/*
 * Pages through the recycle bin and turns each deleted item the server returns into an Entry tied
 * to the current repository. A page reply sets TotalRows from the server and stores the mapped
 * entries at the requested index. A failed reply only completes that page. Entity ids are derived
 * from both the repository id and the entry id, so the repository takes part in each id.
 */
using System;
using System.Collections.Generic;

using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;

using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class RecycleBinListing : EntryListing
    {
        public static string ListingId = "RecycleBin";

        protected override void InternalDownloadPage(int pageIndex)
        {
            base.InternalDownloadPage(pageIndex);
            var webservice = new GetRecycleBinFolderListingWS()
            {
                RequestData = new GetRecycleBinFolderRequest
                {
                    pageIndex = pageIndex,
                    pageSize = this.PageSize
                }
            };
            webservice.AddResponseCallback(this.PageReceived);
            webservice.Send();
        }

        private void PageReceived(IWebService<GetRecycleBinFolderResponse> response)
        {
            var pageIndex = ((GetRecycleBinFolderListingWS)response).RequestData.pageIndex;
            // A failed request only completes the page, so it can be asked for again.
            if (response.HasError)
            {
                DownloadComplete(pageIndex);
                return;
            }
            var listingPage = new ListingPage<Model.BusinessLayer.Entry>(RecycleBinDCToEntry(response.ResponseData.Data));
            // TotalRows is set from the total the server reports, not from this page's count.
            TotalRows = response.ResponseData.TotalRows;
            UpdateSinglePage(pageIndex, listingPage);
        }

        private List<Model.BusinessLayer.Entry> RecycleBinDCToEntry(List<RecycleBinDC> dcList)
        {
            var result = new List<Model.BusinessLayer.Entry>();

            // The repository GUID is preferred, with the name as fallback. It is resolved once and
            // reused for every entry of the page.
            var repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;

            // A null dcList makes this foreach throw.
            foreach (RecycleBinDC dc in dcList)
            {
                var entryId = dc.EntryId;

                // The deletion time is converted to local time before it is formatted into the
                // detail string. UpdateImages runs only after the entity is filled in.
                var entry = new Model.BusinessLayer.Entry(new EntryEntity()
                {
                    Id = GetEntityIDForEntry(entryId, repoId),
                    EntryID = entryId,
                    RepositoryID = repoId,
                    Name = dc.Name,
                    IsFolder = dc.IsFolder,
                    IsRecordSeries = dc.IsRecordSeries,
                    Extension = dc.Extension,
                    DeleteDateString = string.Format(Strings.RECYCLE_BIN_DETAIL, Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(dc.Deleted.ToLocalTime())),
                    OldParentPath = dc.OldParentPath,
                    Created = dc.Created,
                    Deleted = dc.Deleted,
                    PageCount = dc.PageCount,
                    EntryType = dc.Type,
                    FileId = dc.FileId,
                    ObjectType = dc.ObjectType
                });

                entry.UpdateImages();
                result.Add(entry);
            }

            return result;
        }

        private int GetEntityIDForEntry(int entryId, string repoId = null)
        {
            // Callers that pass no repository id get the same GUID-or-name fallback as the page
            // mapper.
            if(string.IsNullOrEmpty(repoId))
            {
                repoId = Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoGUID ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName;
            }

            // To get a proper ID, we use a combination of the repoId and entryId and hash it.
            var hashcode = (repoId + entryId).GetHashCode();

            // For repoId "abc" and entry 15, the hashed string is "abc15".
            return hashcode;
        }
    }
}
