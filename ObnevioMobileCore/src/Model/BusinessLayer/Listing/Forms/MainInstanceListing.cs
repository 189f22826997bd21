/*
 * Fetches a list of form instances from a web service in pages of 25 and groups them into named
 * buckets for display. The list type (General, StartedByMe, InvolvingMe) chooses the allowed sort
 * options, the persisted default sort and the request's filters. Each page response is turned into
 * MainInstance rows tagged with their page index, added to GroupedRows under a section name
 * derived from the current sort, then stored through UpdateSinglePage. RemoveCompleteTask drops a
 * row from both its page and its bucket and counts the removal, so later completion checks stay in
 * line with the server's total. ClearListing resets the paging and grouping state, and
 * RefreshListing saves the current sort as the default for the current type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using MvvmCross;
using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    public class MainInstanceListing : Listing<MainInstance>
    {

        /// <summary>
        /// Incremented once per row removed by RemoveCompleteTask and subtracted from the
        /// loaded-row capacity when deciding whether the last page has been reached.
        /// </summary>
        private int m_deletedTaskCounter;

        public enum ListType
        {
            General = 0,
            StartedByMe = 1,
            InvolvingMe = 2
        }

        /// <summary>
        /// m_type is still General here, so the initial sort comes from DefaultHistorySort, or from
        /// the first General option if the stored value is not allowed.
        /// </summary>
        public MainInstanceListing()
        {
            CurrentSortType = DefaultSortType;
        }

        /// <summary>
        /// Reference point for the relative-date bucket names; it is reset when page 0 arrives so
        /// that every later page is bucketed against the same baseline.
        /// </summary>
        public DateTimeCalculator DateTimeCalculator = new DateTimeCalculator();

        /// <summary>
        /// Maps a section name to its rows in download order; rows with no value for the sorted
        /// field share the empty-string key.
        /// </summary>
        public readonly Dictionary<string, List<MainInstance>> GroupedRows = new Dictionary<string, List<MainInstance>>();

        public bool ListingCompleted { get; set; }

        private string m_searchFilter;
        public string SearchFilter
        {
            get { return m_searchFilter; }
            set { m_searchFilter = value; IsDirty = true; }
        }

        private ListType m_type;
        /// <summary>
        /// Server-reported total row count, or -1 when the response carried no total.
        /// </summary>
        public int CompleteTotalRows { get; set; }

        public ListType Type
        {
            get { return m_type; }
            set { m_type = value; IsDirty = true; }
        }

        /// <summary>
        /// General and StartedByMe read and write the same stored setting, DefaultHistorySort, and
        /// InvolvingMe uses its own. For example, if Initiator is stored and Type is StartedByMe,
        /// Initiator is not in that list, so the getter falls back to StartDate.
        /// </summary>
        public SortType DefaultSortType
        {
            get
            {
                var sort = SortOptionList[0];
                switch (Type)
                {
                    case ListType.General:
                    case ListType.StartedByMe:
                        sort = (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultHistorySort;
                        break;
                    default:
                        sort = (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultHistoryInvolvingMeSort;
                        break;
                }
                // Fallback if sort is not valid for current sort options list
                if (!SortOptionList.Contains(sort))
                {
                    sort = SortOptionList[0];
                }
                return sort;
            }
            set
            {
                switch (Type)
                {
                    case ListType.General:
                    case ListType.StartedByMe:
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultHistorySort = (int)value;

                        break;
                    default:
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultHistoryInvolvingMeSort = (int)value;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call, so changes made to the returned list do not persist. The
        /// first entry is the fallback default sort.
        /// </summary>
        public List<SortType> SortOptionList
        {
            get
            {
                switch (Type)
                {
                    case ListType.General:
                        return new List<SortType>
                        {
                            SortType.DateIActed,
                            SortType.Initiator,
                            SortType.InstanceStatus,
                            SortType.Process
                        };


                    case ListType.StartedByMe:
                        return new List<SortType>
                        {
                            SortType.StartDate,
                            SortType.InstanceStatus,
                            SortType.Process
                        };

                    default:
                        return new List<SortType>
                        {
                            SortType.StartDate,
                            SortType.Initiator,
                            SortType.InstanceStatus,
                            SortType.Process
                        };
                }
            }
        }

        /// <summary>
        /// Does nothing once a response has marked the listing complete; otherwise TotalPages is
        /// used as the index of the page to fetch.
        /// </summary>
        public void DownloadNextPage()
        {
            if (!this.ListingCompleted)
            {
                DownloadPage(TotalPages);
            }
        }

        /// <summary>
        /// Builds and sends one page request. Sort values not matched below, including any with no
        /// server key, send an empty sort string.
        /// </summary>
        protected override void InternalDownloadPage(int pageIndex)
        {
            string sortString = string.Empty;
            switch (CurrentSortType)
            {
                case SortType.Date:
                    sortString = "date_dec";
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
                case SortType.InstanceStatus:
                    sortString = "status_asc";
                    break;
                case SortType.DateIActed:
                    sortString = "my_last_action_des";
                    break;
                case SortType.StartDate:
                    sortString = "start_date_dec";
                    break;
                case SortType.TaskOwner:
                    sortString = "taskowner_asc";
                    break;

            }
            // Offset counts whole pages already requested: pageIndex 2 with PageSize 25 asks for
            // 25 rows starting at row 50.
            GetInstancesWS webservice = new GetInstancesWS
            {
                TotalCount = "show",
                FilterOr = true,
                AssignedTo = "all",
                Categories = "all",
                InstanceFields = "all",
                Limit = PageSize,
                Offset = PageSize * pageIndex,
                Sort = sortString,
                StepExecutionMode = "all",
                StepMode = "all",
                SubmissionFields = "id,timeAgoByCreated,timeAgoByCreated",
                WorkerMode = "all",
                WorkerFields = "status,instanceId,updateDate,currentPriority",
                WorkerResumeMode = "all",
                WorkerResumeFields = "resumeId,workerInstanceId,approvers,stepName"
            };

            switch (Type)
            {
                case ListType.General:
                    webservice.SubmissionBy = "self";
                    webservice.StartedBy = "all";
                    break;
                case ListType.StartedByMe:
                    webservice.SubmissionBy = "all";
                    webservice.StartedBy = "self";
                    break;
                // Uses the same submission and start filters as General, but also asks the server
                // to leave out instances the user started.
                case ListType.InvolvingMe:

                    webservice.SubmissionBy = "self";
                    webservice.StartedBy = "all";
                    webservice.ExcludeSelfInitiator = true;
                    break;
            }


            // A blank or whitespace-only filter adds no title or name filters to the request.
            if (!string.IsNullOrWhiteSpace(SearchFilter))
            {
                // The same search text is copied into all five filter fields of the request.
                webservice.FilterByTitle = webservice.FilterByBPName = webservice.FilterByInitiatorName = webservice.FilterByInstanceName = webservice.FilterByStepName = SearchFilter;
            }

            // The request is removed from WebServices first, so it is no longer tracked on either
            // the error or the success path. On error the page is marked complete with no rows
            // added.
            webservice.AddResponseCallback((IWebService<MainInstanceDCListResponse> response) =>
            {
                WebServices.Remove(response);
                if (response.HasError)
                {
                    DownloadComplete(pageIndex);
                }
                else
                {
                    var responseTotalCount = response.ResponseData.TotalCount;

                    if (responseTotalCount != null)
                    {
                        // For example, with PageSize 25, pageIndex 1 and 2 local removals, the
                        // threshold is 48, so a server total of 48 or fewer marks the listing
                        // complete.
                        CompleteTotalRows = response.ResponseData.TotalCount.Value;
                        // subtract the tasks removed locally, which the server count still includes
                        if (response.ResponseData.TotalCount <= (PageSize * (pageIndex + 1)) - m_deletedTaskCounter)
                        {
                            ListingCompleted = true;
                        }
                    }
                    else
                    {
                        // Without a total, a page shorter than PageSize is taken as the last one.
                        CompleteTotalRows = -1;
                        if (response.ResponseData.MainInstanceDCList.Count < PageSize)
                        {
                            ListingCompleted = true;
                        }
                    }

                    // Runs before the page's rows are bucketed below, so the first page's buckets
                    // already use the new baseline.
                    if (pageIndex == 0)
                    {
                        DateTimeCalculator.Baseline = DateTime.Now;
                        DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
                    }

                    // An empty page bypasses UpdateSinglePage and raises the refresh directly
                    // after marking the page done.
                    if (response.ResponseData.MainInstanceDCList.Count == 0)
                    {
                        DownloadComplete(pageIndex);
                        OnRefreshed();
                    }
                    else
                    {
                        // Each row records its pageIndex, which RemoveCompleteTask later uses to
                        // find the page to remove it from. The buckets are filled before the page
                        // is stored.
                        var page = new ListingPage<MainInstance>(response.ResponseData.MainInstanceDCList.Select(dc => new MainInstance { Entity = dc, PageIndex = pageIndex }).ToList());
                        UpdateDictionaryFromPage(page);
                        UpdateSinglePage(pageIndex, page);
                    }

                }
            });
            // The request is added before Send, so the response callback has an entry to remove.
            WebServices.Add(webservice);

            webservice.Send();
        }

        /// <summary>
        /// Finds the row with entryId and returns the row that should be selected after it: the
        /// next row in the same bucket, otherwise the first row of the next non-empty bucket in key
        /// order, otherwise null. For example, with buckets A:[1,2], B:[], C:[3], id 2 gives 3 and
        /// id 3 gives null.
        /// </summary>
        MainInstance GetNextMainInstance(int entryId, out MainInstance entry)
        {
            MainInstance nextMainInstance = null;
            entry = null;

            // When there is only one bucket and it holds a single row, that row is returned as
            // entry and there is no next row to select.
            if (this.GroupedRows.Count == 1)
            {
                //only one and is the first one...we can not do it here. Remove Task first.
                if (this.GroupedRows.First().Value.Count == 1)
                {
                    entry = this.GroupedRows.First().Value[0];
                    return null;
                }
            }

            // The inner break leaves only the current bucket, so the scan still runs through all
            // remaining buckets after a match.
            for (int i = 0; i < this.GroupedRows.Count; i++)
            {
                var key = GroupedRows.Keys.ElementAt(i);
                List<MainInstance> groupedRows = this.GroupedRows[key];
                for (int j = 0; j < groupedRows.Count; j++)
                {
                    if (entryId == groupedRows[j].Entity.ID)
                    {
                        entry = groupedRows[j];

                        if (j + 1 != groupedRows.Count)
                        {
                            nextMainInstance = groupedRows[j + 1];
                            break;
                        }
                        else if (i + 1 == GroupedRows.Count)
                        {
                            break;
                        }
                        else
                        {
                            var nextKey = GroupedRows.Keys.Skip(i + 1).FirstOrDefault(k => GroupedRows[k].Count > 0);
                            nextMainInstance = nextKey == null ? null : GroupedRows[nextKey][0];
                            break;
                        }

                    }
                }
            }

            return nextMainInstance;
        }
        /// <summary>
        /// Find and remove selected task, return next MainInstance for selection
        /// </summary>
        /// <param name="entryId"></param>
        public MainInstance RemoveCompleteTask(int entryId)
        {
            MainInstance nextMainInstance = GetNextMainInstance(entryId, out MainInstance entry);

            if (entry == null)
            {
                return null;
            }

            if (Pages.ContainsKey(entry.PageIndex))
            {
                Pages[entry.PageIndex].Rows.RemoveAll(e => e.Entity.ID == entryId);
            }
            if (this.GroupedRows.ContainsKey(entry.BucketName))
            {
                this.GroupedRows[entry.BucketName].RemoveAll(e => e.Entity.ID == entryId);
            }
            // This count feeds the completion threshold in the response callback, since the server
            // total still includes removed rows.
            m_deletedTaskCounter += 1;

            return nextMainInstance;
        }

        /// <summary>
        /// Picks a section name for each row from the field the current sort uses. Sorts without a
        /// case here, or rows missing that field, go into the empty-string bucket.
        /// </summary>
        private void UpdateDictionaryFromPage(ListingPage<MainInstance> page)
        {
            // The display name of the signed-in user on the current forms server, compared with
            // each initiator's FullName to mark the user's own rows.
            var currentServer = Mvx.IoCProvider.Resolve<IUserSettingsManager>().GetSettingsForFormServer(BaseWebService.FormsServerUri.ToString()).FullName;
            foreach (MainInstance mainInstance in page.Rows)
            {
                string sectionName = string.Empty;
                switch (CurrentSortType)
                {

                    case SortType.Process:
                        if (!string.IsNullOrWhiteSpace(mainInstance.Entity.BPName))
                        {
                            sectionName = mainInstance.Entity.BPName;
                        }
                        break;

                    case SortType.Initiator:
                        if (mainInstance.Entity.Initiator != null && !string.IsNullOrWhiteSpace(mainInstance.Entity.Initiator.DisplayName))
                        {
                            sectionName = mainInstance.Entity.Initiator.DisplayName;
                            if (mainInstance.Entity.Initiator.FullName == currentServer)
                            {
                                // Bucket names for the user's own instances get a localized
                                // suffix, so they form a separate bucket from other initiators
                                // with the same display name.
                                sectionName = sectionName + " " + Core.Resources.Strings.UI_PARENTHESIS_ME;
                            }
                        }
                        break;
                    case SortType.InstanceStatus:
                        if (mainInstance.Entity.Status != null)
                        {
                            sectionName = MainInstanceEnumExtenstions.ToFriendlyString((MainInstanceStatus)mainInstance.Entity.Status.Value);
                        }
                        break;

                    case SortType.DateIActed:
                        if (mainInstance.Entity.MyLastActionTime != null)
                        {
                            // Rows are grouped by how long ago the user last acted, measured
                            // against the baseline set when page 0 arrived.
                            sectionName = MainInstanceEnumExtenstions.ToFriendlyString(DateTimeCalculator.CalculateAgoTypeOfUtcTime(mainInstance.Entity.MyLastActionTime.Value).AgoType);
                        }
                        break;
                    case SortType.StartDate:
                        if (mainInstance.Entity.StartDate != null)
                        {
                            sectionName = EnumTypeExtension.ToFriendlyString(DateTimeCalculator.CalculatePastDateType(mainInstance.Entity.StartDate.Value));
                        }
                        break;
                }
                mainInstance.BucketName = sectionName;

                // Access to GroupedRows is locked here, and the bucket is created on the first row
                // that needs it.
                lock (GroupedRows)
                {
                    if (!GroupedRows.ContainsKey(sectionName))
                    {
                        GroupedRows.Add(sectionName, new List<MainInstance>());
                    }

                    GroupedRows[sectionName].Add(mainInstance);
                }
            }
        }

        /// <summary>
        /// In instance listing, after download finished, get total rows when TotalPages was unknow
        /// </summary>
        /// <param name="pageNum"></param>
        public override void DownloadComplete(int pageNum)
        {
            // TotalRows is recomputed from the rows actually held, so pages of 25 and 10 give 35,
            // and rows removed locally are no longer counted.
            base.DownloadComplete(pageNum);
            TotalRows = this.Pages.Values.Sum(p => p.Rows.Count);
        }

        /// <summary>
        /// Fixed page size, used both for the request Limit and Offset and for the completion
        /// checks.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return 25;
            }
        }

        /// <summary>
        /// Resets this class's paging and grouping state before the base clear runs, so that a
        /// following DownloadNextPage is not blocked by ListingCompleted.
        /// </summary>
        public override void ClearListing(bool needNotify = true)
        {
            ListingCompleted = false;
            TotalRows = 0;
            GroupedRows.Clear();
            Initialized = false;
            base.ClearListing(needNotify);
        }

        /// <summary>
        /// After the base refresh, the sort in use is saved as the default for the current list
        /// type.
        /// </summary>
        public override void RefreshListing()
        {
            base.RefreshListing();
            DefaultSortType = CurrentSortType;
        }
    }
}
