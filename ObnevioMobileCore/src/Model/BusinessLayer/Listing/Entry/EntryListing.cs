/*
 * Entry listing that can mark rows as deleted by entry id, turning each matched row's page and
 * position into a listing-wide index.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public abstract class EntryListing : BaseEntryListing<BusinessLayer.Entry, EntryEntity>
    {
        protected EntryListing() : base() { }

        public virtual void UpdateDeletionIndicesByEntryIds(int[] entryIds)
        {
            // An empty id array returns at once and sends no refresh notification.
            if(entryIds.Length == 0)
            {
                return;
            }
            List<int> remainingIdList = new List<int>(entryIds);
            int pageMax = TotalPages;
            for (int p = 0; p < pageMax; p++)
            {
                // Pages for which GetPage returns null are skipped, so ids on them are never
                // marked.
                ListingPage<BusinessLayer.Entry> page = GetPage(p);
                if (page != null)
                {
                    for (int i = 0; i < page.Rows.Count; i++)
                    {
                        BusinessLayer.Entry entry = page.Rows[i];
                        if (remainingIdList.Contains(entry.Entity.EntryID))
                        {
                            // Example: with PageSize 20, row 3 of page 2 gets index 43. Each
                            // matched id is removed once, so duplicates in entryIds keep the list
                            // non-empty and the scan runs through every page.
                            this.DeletedIndices.Add(p * PageSize + i);
                            remainingIdList.Remove(entry.Entity.EntryID);
                            if (remainingIdList.Count == 0)
                            {
                                OnRefreshedBase();
                                return;
                            }
                        }
                    }
                }
            }
            OnRefreshedBase();
        }

        #region listing configuration settings
        public static SortType DefaultSort = SortType.Name_Asc_Repo;
        #endregion
    }
}
