/*
 * Lists every offline form that is not hidden as a single page, grouped by server. On page 0,
 * InternalDownloadPage fetches and orders the forms, sets TotalRows, fills GroupedRows through
 * UpdateDictionary and stores the list as the only page. ClearListing empties GroupedRows together
 * with the base listing.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    public class OfflineFormListing : Listing<OfflineFormEntity>
    {
        public readonly Dictionary<String, List<OfflineFormEntity>> GroupedRows = new Dictionary<string, List<OfflineFormEntity>>();

        public static String GetListingId()
        {
            return "OfflineForm";
        }


        /// <summary>
        /// Equal to TotalRows, so every form lands on page 0.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return TotalRows;
            }
        }

        protected override void InternalDownloadPage(Int32 pageIndex)
        {
            if (pageIndex == 0)
            {
                // The second OrderBy becomes the main key, and because LINQ ordering is stable,
                // the earlier DisplayName order is kept among forms on the same server. The result
                // is ordered by server URL, then by display name.
                List<OfflineFormEntity> temp = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForms(true, "").Where((f) => !f.Hidden).OrderBy((entity) => entity.DisplayName).OrderBy((entity) => entity.FormsServerUrl).ToList();

                TotalRows = temp.Count;
                UpdateDictionary(temp);
                UpdateSinglePage(pageIndex, new ListingPage<OfflineFormEntity>(temp));
            }
        }

        public override void ClearListing(Boolean needNotify = true)
        {
            GroupedRows.Clear();
            base.ClearListing(needNotify);
        }

        protected void UpdateDictionary(List<OfflineFormEntity> list)
        {
            foreach (var entity in list)
            {
                // The key is the server's display name, so forms whose URLs give the same display
                // name share one group.
                String type = Mvx.IoCProvider.Resolve<IFormManager>().GetFormServerDisplayName(entity.FormsServerUrl);
                if (!GroupedRows.ContainsKey(type))
                {
                    GroupedRows.Add(type, new List<OfflineFormEntity>());
                }
                GroupedRows[type].Add(entity);
            }
        }
    }
}
