using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    /// <summary>
    /// A listing object which contains the WorkerResumeDCs that need to be displayed on the screen 
    /// and provides the ability to download more listings if needed.
    /// </summary>
    public class WorkerResumeListing : Listing<WorkerResume>
    {
        /// <summary>
        /// Bucket name to tasks in that bucket, in the order pages arrived; GetNextTask walks this
        /// order.
        /// </summary>
        public readonly Dictionary<string, List<WorkerResume>> GroupedRows = new Dictionary<string, List<WorkerResume>>();
        public DateTimeCalculator DateTimeCalculator = new DateTimeCalculator();

        /// <summary>
        /// Counts tasks removed locally since loading; used to shift the page offset and the
        /// completion test because server offsets no longer match what is shown.
        /// </summary>
        private int _deletedTaskCounter = 0;
        private string _searchFilter;

        #region Public properties

        public List<SortType> SortOptionList
        {
            get
            {
                return new List<SortType>()
                {
                    SortType.Date,
                    SortType.Priority,
                    SortType.Initiator,
                    SortType.Process
                };
            }
        }

        /// <summary>
        /// Get and set the filter text for tasks.
        /// </summary>
        public string SearchFilter
        {
            get { return _searchFilter; }
            // Any change marks the listing dirty so the next refresh re-queries with the new
            // filter.
            set
            {
                _searchFilter = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// TotalRows in this listing.
        /// </summary>
        public int CompleteTotalRows { get; set; }

        /// <summary>
        /// Gets whether or not this listing has completely downloaded all pages.
        /// </summary>
        public bool ListingCompleted { get; set; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Downloads the next page if the listing is not complete yet.
        /// </summary>
        public void DownloadNextPage()
        {
            if (!ListingCompleted)
            {
                // TotalPages is the count of pages already held, so it is also the zero-based
                // index of the next page.
                DownloadPage(TotalPages);
            }
        }

        /// <summary>
        /// Given a page number, creates and send a web service request to get the WorkerResumeDCs that on that page.
        /// </summary>
        protected override void InternalDownloadPage(int pageIndex)
        {
            string sortString = string.Empty;
            // Sort types outside these four leave sortString empty; date descending is always the
            // secondary order.
            switch (CurrentSortType)
            {
                case SortType.Date:
                    sortString = "date_des";
                    break;

                case SortType.Priority:
                    sortString = "priority_des";
                    break;

                case SortType.Process:
                    sortString = "process_asc";
                    break;

                case SortType.Initiator:
                    sortString = "initiator_asc";
                    break;
            }

            GetWorkerResumesWS ws = new GetWorkerResumesWS()
            {
                FilterByAssignedUsers = @"self",
                InstanceMode = "all",
                InstanceFields = @"id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId",
                Limit = PageSize,
                Offset = PageSize * pageIndex - _deletedTaskCounter,
                Sort = sortString,
                SortThenBy = "date_des",
                WorkerMode = "all",
                WorkerFields = @"status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                WorkerResumeMode = "all",
                WorkerResumeFields = "all",
            };

            if(!string.IsNullOrWhiteSpace(SearchFilter))
            {
                // One search text is applied to all five name filters at once.
                ws.FilterByBPName = ws.FilterByInitiatorName = ws.FilterByInstanceName = ws.FilterByStepName = ws.FilterByTaskOwner = this.SearchFilter;
            }

            ws.AddResponseCallback((IWebService<WorkerResumeDCListResponse> response) =>
            {
                // The request is dropped from the tracked list first, on success and error alike.
                WebServices.Remove(response);
                if (response.HasError)
                {
                    DownloadComplete(pageIndex);
                    return;
                }

                if (response.ResponseData.TotalCount != null)
                {
                    CompleteTotalRows = (int)response.ResponseData.TotalCount;
                    // Example: page 1 covers rows up to 50; with 2 tasks deleted locally, a total
                    // of 48 or less means nothing is left to fetch.
                    if (response.ResponseData.TotalCount <= (PageSize * (pageIndex + 1) - _deletedTaskCounter))
                    {
                        ListingCompleted = true;
                    }
                }
                else  // no total count included, call it one more time
                {
                    // -1 marks the total as unknown; completion is then inferred from a page
                    // shorter than PageSize.
                    CompleteTotalRows = -1; 
                    if (response.ResponseData.WorkerResumeDCList.Count < PageSize)
                    {
                        ListingCompleted = true;
                    }
                }

                if (pageIndex == 0)
                {
                    // The relative-date baseline is fixed only when the first page arrives, so
                    // later pages share it.
                    DateTimeCalculator.Baseline = DateTime.Now;
                    DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
                }

                if (response.ResponseData.WorkerResumeDCList.Count > 0)
                {
                    ListingPage<WorkerResume> newPage = new ListingPage<WorkerResume>(response.ResponseData.WorkerResumeDCList.Select(dc => new WorkerResume()
                    {
                        Entity = dc,
                        PageIndex = pageIndex,
                    }).ToList());

                    UpdateDictionaryFromPage(newPage);
                    UpdateSinglePage(pageIndex, newPage);
                }
                else
                {
                    // An empty page does not add a page entry; it only ends the download and
                    // notifies.
                    DownloadComplete(pageIndex);
                    OnRefreshed();
                }
            });
            WebServices.Add(ws);
            ws.Send();
        }

        /// <summary>
        /// Gets the next WorkerResume in the current sort order from the listing.
        /// If the next WorkerResume is on the next page, return null.
        /// </summary>
        private WorkerResume GetNextTask(string entryId, out WorkerResume entry)
        {
            WorkerResume nextEntry = null;
            entry = null;

            //There's only one group and only one task. It must be this one.
            if (GroupedRows.Count == 1 && GroupedRows.First().Value.Count == 1)
            {
                entry = GroupedRows.First().Value[0];
                return null;
            }

            for (int k = 0; k < GroupedRows.Count; k++)
            {
                var key = GroupedRows.Keys.ElementAt(k);
                var list = GroupedRows[key];
                for (int i = 0; i < list.Count; i++)
                {
                    if (entryId == list[i].Entity.ResumeId)
                    {
                        entry = list[i];
                                
                        // Next is the following task in the same bucket, or the first of the next
                        // bucket; the last task of the last bucket has none.
                        if (i + 1 != list.Count)
                        {
                            nextEntry = list[i + 1];
                            // These breaks leave only the inner loop; the outer loop keeps
                            // scanning the remaining buckets.
                            break;
                        }
                        else
                        {
                            if (k + 1 == GroupedRows.Count)
                            {
                                break;
                            }
                            else
                            {
                                var newkey = GroupedRows.Keys.ElementAt(k + 1);
                                nextEntry = GroupedRows[newkey][0];
                                break;
                            }
                        }
                    }
                }
            }

            return nextEntry;
        }

        /// <summary>
        /// Mark a WorkerResumeDC as completed and remove the corresponding WorkerResume from the listing.
        /// </summary>
        public WorkerResume RemoveCompleteTask(string entryId)
        {
            WorkerResume entry;
            // GetNextTask must run before the removal, because it looks up the entry's position in
            // GroupedRows.
            WorkerResume nextEntry = GetNextTask(entryId, out entry);
            if (entry == null)
            {
                // Unknown ids change nothing and return null.
                return null;
            }

            if (Pages.ContainsKey(entry.PageIndex))
            {
                Pages[entry.PageIndex].Rows.RemoveAll(e => e.Entity.ResumeId == entryId);
            }

            if (GroupedRows.ContainsKey(entry.BucketName))
            {
                GroupedRows[entry.BucketName].RemoveAll(e => e.Entity.ResumeId == entryId);

                if (GroupedRows[entry.BucketName].Count == 0)
                {
                    // Empty buckets are removed so no empty group header stays visible.
                    GroupedRows.Remove(entry.BucketName);
                }
            }
            // Feeds the offset and the completion test in InternalDownloadPage so later pages are
            // asked for and judged with the removed rows taken into account.
            _deletedTaskCounter++;
            TotalRows = Pages.Values.Sum(p => p.Rows.Count);
            return nextEntry;
        }

        #endregion Public methods

        #region private methods

        /// <summary>
        /// Grouped the WorkerResume in the page based on SortType
        /// </summary>
        private void UpdateDictionaryFromPage(ListingPage<WorkerResume> page)
        {
            // The current user's full name is compared with initiators to tag their own tasks.
            string fullName = MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetSettingsForFormServer(BaseWebService.FormsServerUri.ToString()).FullName;
            foreach (WorkerResume entry in page.Rows)
            {
                // Tasks with no usable value for the current sort fall into the bucket keyed by an
                // empty string.
                string bucketName = string.Empty;
                switch (CurrentSortType)
                {
                    case SortType.Date:
                        AgoType agoEnums;
                        if (entry.Entity.WorkerInstance != null &&
                            !string.IsNullOrWhiteSpace(entry.Entity.WorkerInstance.UpdateTimeagoDate) &&
                            Enum.TryParse(entry.Entity.WorkerInstance.UpdateTimeagoDate, true, out agoEnums))
                        {
                            bucketName = agoEnums.ToFriendlyString();
                        }
                        break;
                    case SortType.Priority:
                        if (entry.Entity.WorkerInstance != null)
                        {
                            // CurrentPriority is cast straight to TaskPriority; values outside the
                            // enum still yield a bucket through ToFriendlyString.
                            bucketName = ((TaskPriority)entry.Entity.WorkerInstance.CurrentPriority).ToFriendlyString();;
                        }
                        break;
                    case SortType.Process:
                        // Instance is dereferenced without a null check in the Process and
                        // Initiator cases.
                        if (!string.IsNullOrWhiteSpace(entry.Entity.Instance.BPName))
                        {
                            bucketName = entry.Entity.Instance.BPName;
                        }
                        break;
                    case SortType.Initiator:
                        if (entry.Entity.Instance.Initiator != null && !string.IsNullOrWhiteSpace(entry.Entity.Instance.Initiator.DisplayName))
                        {
                            bucketName = entry.Entity.Instance.Initiator.DisplayName;
                            if (entry.Entity.Instance.Initiator.FullName == fullName)
                            {
                                bucketName = bucketName + " " + Strings.UI_PARENTHESIS_ME;
                            }
                        }
                        break;
                }
                entry.BucketName = bucketName;

                //Add the task to the Dictionary, the backing data structure for GroupedTasksListing
                lock (this.GroupedRows)
                {
                    if (!GroupedRows.ContainsKey(bucketName))
                    {
                        GroupedRows.Add(bucketName, new List<WorkerResume>());
                    }
                    GroupedRows[bucketName].Add(entry);
                }
            }
        }

        /// <summary>
        /// Completes the page download and recounts the rows.
        /// </summary>
        public override void DownloadComplete(int pageNum)
        {
            base.DownloadComplete(pageNum);
            TotalRows = Pages.Values.Sum(p => p.Rows.Count);
        }

        /// <summary>
        /// Returns the number of tasks per page.
        /// </summary>
        public override int PageSize
        {
            get { return 25; }
        }

        /// <summary>
        /// Clear this listing to a brand new state.
        /// </summary>
        public override void ClearListing(bool needNotify = true)
        {
            // GroupedRows must be cleared with the pages, or regrouping would add tasks to old
            // buckets.
            ListingCompleted = false;
            TotalRows = 0;
            _deletedTaskCounter = 0;
            GroupedRows.Clear();
            Initialized = false;
            base.ClearListing(needNotify);
        }

        public override void RefreshListing()
        {
            base.RefreshListing();
            // The chosen sort is stored as the default for the next time tasks are listed.
            MvvmCross.Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksSort = (int)CurrentSortType;
        }

        #endregion private methods
    }
}
