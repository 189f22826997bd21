/*
 * Loads a task list in pages from one of several web services and sorts it by a chosen SortType.
 * The service depends on whether the server is PA and on whether the listing shows drafts,
 * completed tasks, owned tasks or unassigned tasks. InternalDownloadPage turns the sort into a
 * server sort string and starts the call. Each call's callback wraps the returned data contracts
 * as TaskEntry rows, puts them into GroupedRows under a section name that depends on the sort, and
 * passes the page to UpdateSinglePage. The sort choice is read from and written back to user
 * settings for each listing kind, and later removals and draft changes edit GroupedRows and Pages
 * in place. ClearListing resets all of this shared state before a fresh load.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.ViewModel.Forms;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
	/// <summary>
	/// PageSize is fixed at 25 below, so page n covers offsets 25n to 25n+24 before any adjustment
	/// for removed tasks.
	/// </summary>
	public class TaskListing : Listing<TaskEntry>
	{
        #region Constructors
        public TaskListing()
            : base()
        { 
          // This runs while IsDraft and Completed are false and TaskOwned is true, so the first
          // sort comes from the owned-task setting. Setting those flags later does not change
          // CurrentSortType until something sets it again.
          CurrentSortType = DefaultSortType;
        }
        #endregion

        #region Properties
        /// <summary>
        /// True as soon as TeamIds holds at least one id. A null or empty list means the user's own
        /// tasks. The flag changes the assigned-user and owner filters and the sort options.
        /// </summary>
        public bool ForTeam
        {
            get
            {
                return TeamIds != null && TeamIds.Count > 0;
            }
        }

        /// <summary>
        /// Sets IsDirty because switching between open and completed tasks changes the web service
        /// and the stored sort setting in use.
        /// </summary>
        public bool Completed
        {
            get
            {
                return _completed;
            }
            set
            {
                _completed = value;
                IsDirty = true;
            }
        }
        bool _completed;

        /// <summary>
        /// Takes precedence over Completed and TaskOwned in the sort settings, the sort options and
        /// the download choice. Unlike Completed, TaskOwned and SearchFilter, setting it leaves
        /// IsDirty unchanged.
        /// </summary>
        public bool IsDraft
        {
            get
            {
                return _isDraft;
            }
            set
            {
                _isDraft = value;
            }
        }

        bool _isDraft;

        /// <summary>
        /// Sent as-is to the non-PA task and submission calls; the PA call uses TeamName instead.
        /// </summary>
        public List<int> TeamIds { get; set; }
        public string TeamName { get; set; }

        // only for completed tasks
        public List<Obnevio.Mobile.Core.Network.Forms.DataContract.BusinessProcessDC> BussinessProcessList { get; set; }

        /// <summary>
        /// Starts true, so a new listing shows owned tasks and reads the owned-task sort setting.
        /// </summary>
        bool _taskOwned = true;

        public bool TaskOwned
        {
            get
            {
                return _taskOwned;
            }
            set
            {
                _taskOwned = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// For non-PA calls, text that isn't blank is applied to the process, initiator, instance
        /// and step name filters. For PA calls it is passed unchanged as the quick query.
        /// </summary>
        public string SearchFilter
        {
            get
            {
                return _searchFilter;
            }
            set
            {
                _searchFilter = value;
                IsDirty = true;
            }
        }
        string _searchFilter;

        /// <summary>
        /// Holds the total the server reports for the query, the draft count for drafts, or -1 when
        /// the response gives no total.
        /// </summary>
        public int CompleteTotalRows{ get; set; }
        /// <summary>
        /// Its Baseline is reset on refresh and on every page-0 response, so the date sections for
        /// all pages of one load are measured from the same moment.
        /// </summary>
        public DateTimeCalculator DateTimeCalculator = new DateTimeCalculator();
        /// <summary>
        /// Set once a response shows there are no more rows. DownloadNextPage and the open and PA
        /// download methods then make no further calls until ClearListing resets it.
        /// </summary>
        public bool ListingCompleted{ get; set;} = false;
        #endregion
        /// <summary>
        /// Maps each section name from UpdateDictionaryFromPage to its entries in arrival order.
        /// GetNextTask walks it in key enumeration order, and removals drop a key once its list is
        /// empty.
        /// </summary>
        public readonly Dictionary<string, List<TaskEntry>> GroupedRows = new Dictionary<string, List<TaskEntry>>();

        /// <summary>
        /// Reads and writes the stored default sort for the current listing kind, checked in the
        /// order drafts, completed, owned, unassigned. The settings manager is resolved from the
        /// MvvmCross IoC container on each access.
        /// </summary>
        public SortType DefaultSortType
        {
            get
            {
                if (IsDraft)
                {
                    return (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksDraftsSort;
                }

                if (Completed)
                {
                    return (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksCompletedSort;
                }
                
                if (TaskOwned)
                {
                    var sortType = (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksSort;
                    // For owned tasks a stored 0 means DateDes, which matches the setter below
                    // writing 0 for DateDes. Any sort whose enum value is 0 therefore also reads
                    // back as DateDes.
                    if (sortType == default(SortType))
                    {
                        sortType = SortType.DateDes;
                    }

                    return sortType;
                }
                else
                {
                    return (SortType)Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksAvailableSort;
                }
            }
            set
            {
                // The branch order mirrors the getter: drafts first, then open owned, then open
                // unassigned. Everything left is a completed listing, which writes the completed
                // setting whatever TaskOwned is.
                if (IsDraft)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksDraftsSort = (int) value;
                }
                else if (!Completed && TaskOwned)
                {
                    if (value == SortType.DateDes)
                    {
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksSort = 0;
                    }
                    else
                    {
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksSort = (int)value;
                    }
                }
                else if (!Completed && !TaskOwned)
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksAvailableSort = (int)value;
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.DefaultTasksCompletedSort = (int)value;
                }
            }
        }

        /// <summary>
        /// Builds the sort choices on every read. DueDate, Team and TaskName need
        /// IsFormsVersion100AndUp or IsPA. Team is offered only for personal listings and TaskOwner
        /// only for owned team listings, so an unassigned team listing gets neither. For example,
        /// an owned team listing on a non-PA server below that version gets DateAsc, Priority,
        /// Initiator, Process and TaskOwner.
        /// </summary>
        public List<SortType> SortOptionList
        {
            get
            {
                List<SortType> sortOptions = new List<SortType>();

                if (IsDraft)
                {
                    sortOptions.Add(SortType.CreationDateAsc);
                    sortOptions.Add(SortType.DraftName);
                }
                else
                {
                    if (Completed)
                    {
                        sortOptions.Add(SortType.DateCompletedAsc);
                    }
                    else
                    {
                        sortOptions.Add(SortType.DateAsc);
                    }
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                    {
                        sortOptions.Add(SortType.DueDate);
                    }
                     
                    sortOptions.Add(SortType.Priority);
                    sortOptions.Add(SortType.Initiator);
                    sortOptions.Add(SortType.Process); 

                    if (!ForTeam)
                    {
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                        {
                            sortOptions.Add(SortType.Team);
                        }
                    }
                    else if (TaskOwned)
                    {
                        sortOptions.Add(SortType.TaskOwner);
                    }

                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormsVersion100AndUp || Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                    {
                        sortOptions.Add(SortType.TaskName);
                    }
                       
                }
                return sortOptions;
            }
        }
        #region Fetch Data From Server
        /// <summary>
        /// TotalPages works as the next index because pages are zero-based: page 0 is fetched at
        /// offset 0, so after two pages the next request is for index 2.
        /// </summary>
        public void DownloadNextPage()
        {
            if (!ListingCompleted)
                DownloadPage(TotalPages);
        }

        public override void RefreshListing()
        {
            // Saves the current sort as this listing kind's default before reloading, so the
            // choice is kept for next time.
            DefaultSortType = CurrentSortType;
            //mark the absolute refresh time
            DateTimeCalculator.Baseline = DateTime.Now;
            base.RefreshListing();
        }

        /// <summary>
        /// Sort types without a case keep the empty string. PA servers take a field name plus a
        /// direction, other servers a single token, and for Instance a PA server gets an empty
        /// sort.
        /// </summary>
        protected override void InternalDownloadPage(int pageIndex)
        {
            string sortString = string.Empty;
            var isPA = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;
            switch (CurrentSortType)
            {
                case SortType.DateDes:
                    //fls: "date_des"
                    sortString = isPA ? "assigndate+desc" : "date_des";
                break;
                case SortType.DateAsc:
                    //fls: "date_asc"
                    sortString = isPA ? "assigndate+asc" : "date_asc";
                break;
                case SortType.Priority:
                    //fls: "priority_des"
                    sortString = isPA ? "priority+desc" : "priority_des";
                break;
                case SortType.Process:
                    //fls: "process_asc"
                    sortString = isPA ? "processname+asc" : "process_asc";
                break;
                case SortType.Initiator:
                    //fls: "initiator_asc"
                    sortString = isPA ? "initiator+asc" : "initiator_asc";
                break;
                case SortType.DateCompletedDes:
                    //fls: "date_completed_des"
                    sortString = isPA ? "updatedate+desc" : "date_completed_des";
                break;
                case SortType.DateCompletedAsc:
                    //fls: "date_completed_asc"
                    sortString = isPA ? "updatedate+asc" : "date_completed_asc";
                break;
                case SortType.DueDate:
                    //fls: "duedate_asc"
                    sortString = isPA ? "duedate+asc" : "duedate_asc";
                break;
                case SortType.Team:
                    //fls: "team_asc"
                    sortString = isPA ? "team+asc" : "team_asc";
                break;
                case SortType.CreationDateDes:
                    //fls: "datecr_des"
                    sortString = isPA ? "datecreated+desc" : "datecr_des";
                break;
                case SortType.CreationDateAsc:
                    //fls: "datecr_asc"
                    sortString = isPA ? "datecreated+asc" : "datecr_asc";
                break;
                case SortType.TaskOwner:
                    sortString = isPA ? "approvers+asc" : "taskowner_asc";
                break;
                case SortType.Instance:
                    // Forms API does not have parameter for instance
                    sortString = isPA ? "" : "instancename_asc";
                break;
                case SortType.TaskName:
                    sortString = isPA ? "parsedname+asc" : "stepname_asc";
                break;
                case SortType.CompletedBy:
                    sortString = isPA ? "ownername+asc" : "completedby_des";
                break;
                case SortType.InstanceStatus:
                    sortString = isPA ? "inststatus+asc" : "status_asc";
                    break;
                case SortType.DraftName:
                    sortString = isPA ? "parsedname+asc" : "name_asc";
                    break;
                case SortType.DueDateDes:
                    sortString = isPA ? "duedate+desc" : "duedate_des";
                    break;
            }

            // PA servers use one method for every listing kind, so the draft, completed and open
            // branches below apply only to other servers.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                InternalDownloadPAOpenTasksPage(pageIndex, sortString);
                return;
            }

            if(IsDraft)
            {
                InternalDownloadDraftPage(pageIndex, sortString);
            }
            else if(Completed)
            {
                InternalDownloadCompletedTasksPage(pageIndex, sortString);
            }
            else
            {
                InternalDownloadOpenAndUnassignedTasksPage(pageIndex, sortString);
            }
        }

        void InternalDownloadDraftPage(int pageIndex, string sortString)
        {
            //no paging the get all drafts calls
            if (pageIndex > 0)
            {
                return;
            }
            // Asks for all activated top-level processes the user can submit, with Limit -1 and no
            // alerts, and keeps them in BussinessProcessList on success. This call is not added to
            // WebServices, and DraftListReceived does not wait for its result.
            GetBusinessProcessesWS getProcessList = new GetBusinessProcessesWS()
            {
                AccessRight = "submitter",
                IsActivated = "true",
                Offline = "onlyAutoOffline",
                Offset = 0,
                Limit = -1,
                Processes = "toplevel",
                StepFields = "all",
                ShouldShowAlert = false
            };

            getProcessList.AddResponseCallback((IWebService<BusinessProcessDCListResponse> response) =>
            {  
                if (!response.HasError)
                {
                    BussinessProcessList = response.ResponseData.BusinessProcessDCList;
                }
            });
            getProcessList.Send();

            // The drafts come back inside the user data contract for the current server Sid,
            // sorted by sortString. This call's callback builds the listing.
            GetUserWS getUserWS = new GetUserWS()
            {
                Sid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid,
                DraftMode = "all",
                UserFields = "none",
                DraftSort = sortString,
                WorkerResumeFields = "all",
                WorkerResumeMode = "all"
            };

            getUserWS.AddResponseCallback((response) => DraftListReceived(response, pageIndex));

            WebServices.Add(getUserWS);
            getUserWS.Send();
        }

        void InternalDownloadCompletedTasksPage(int pageIndex, string sortString)
        {
            // Offset is PageSize times the page index, so page 2 starts at 50. The deletion
            // counter does not move the offset here, though SubmissionListReceived subtracts it in
            // its end check. The secondary sort by completion date is sent unless the main sort is
            // priority, process, initiator, team or task name.
            GetSubmissionsWS wsCall = new GetSubmissionsWS()
            {
                Limit = PageSize,
                Offset = PageSize * pageIndex,
                Sort = sortString,
                SortThenBy = CurrentSortType == SortType.Priority || CurrentSortType == SortType.Process || CurrentSortType == SortType.Initiator || CurrentSortType == SortType.Team || CurrentSortType == SortType.TaskName ? "" : "date_completed_des",
                SubmissionFields = "id,formId,action,dateCreated,step,instance,workerResumeArchive,priority,createdBy,comment",
                TeamIds = TeamIds
            };

            // Null or blank text sends no name filters. Otherwise the same text filters by
            // process, initiator, instance and step name.
            if (!string.IsNullOrWhiteSpace(SearchFilter))
            {
                wsCall.FilterByBPName = wsCall.FilterByInitiatorName = wsCall.FilterByInstanceName = wsCall.FilterByStepName = SearchFilter;
            }


            wsCall.AddResponseCallback((response) => SubmissionListReceived(response, pageIndex));

            WebServices.Add(wsCall);
            wsCall.Send();
        }

        void InternalDownloadOpenAndUnassignedTasksPage(int pageIndex, string sortString)
        {
            if (ListingCompleted)
                return;

            // Owned listings ask for Ready tasks owned by the user, or by anyone on the teams when
            // ForTeam is true. Unassigned listings ask for New and Suspended tasks with no owner
            // filter. The offset subtracts the deletion counter: with 2 tasks removed, page 2
            // starts at 48 instead of 50, so rows that moved up a page are still fetched.
            GetWorkerResumesWS wsCall = new GetWorkerResumesWS()
            {
                FilterByAssignedUsers = ForTeam ? "all" : "self",
                FilterByTaskOwner = TaskOwned ? (ForTeam ? "all" : "self") : "none",
                InstanceMode = "all",
                InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId,dataAdminRights",
                Limit = PageSize,
                Offset = PageSize * pageIndex - _deletedTaskCounter,
                Sort = sortString,
                SortThenBy = "date_des",
                WorkerMode = "all",
                WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                WorkerStatus = TaskOwned ? "Ready" : "New,Suspended",
                WorkerResumeMode = "all",
                WorkerResumeFields = "all",
                TeamIds = TeamIds,
            };

            if (!string.IsNullOrWhiteSpace(SearchFilter))
            {
                // Same search handling as the completed-task call.
                wsCall.FilterByBPName = wsCall.FilterByInitiatorName = wsCall.FilterByInstanceName = wsCall.FilterByStepName = SearchFilter;
            }

            wsCall.AddResponseCallback((response) => WorkerResumeListReceived(response, pageIndex));

            WebServices.Add(wsCall);
            wsCall.Send();
        }

        void InternalDownloadPAOpenTasksPage(int pageIndex, string sortString)
        {
            if (ListingCompleted)
                return;

            // The concrete call type follows the same precedence as elsewhere: drafts, then
            // completed, then owned, then unassigned. All of them share the paging, sort,
            // team-name and quick-query fields set below.
            GetPATaskListWS wsCall;
            if(IsDraft)
            {
                wsCall = new GetPADraftListWS();
            }
            else if(Completed)
            {
                wsCall = new GetPACompletedTaskListWS();
            }
            else if(TaskOwned)
            {
                wsCall = new GetPAOpenTaskListWS();
            }
            else
            {
                wsCall = new GetPAUnassignedTaskListWS();
            }
            wsCall.limit = PageSize;
            // PA offsets ignore the deletion counter, so page 2 always starts at 50.
            wsCall.offset = PageSize * pageIndex;
            wsCall.sort = sortString;
            wsCall.teamnames = TeamName;
            wsCall.quickQuery = SearchFilter;

            wsCall.AddResponseCallback((response) => PATaskResultsReceived(response, pageIndex));

            WebServices.Add(wsCall);
            wsCall.Send();
        }

        /// <summary>
        /// Removes the finished call from WebServices first. On error the page is marked done with
        /// no rows, and ListingCompleted keeps its value.
        /// </summary>
        void PATaskResultsReceived(IWebService<TaskResults> response, int pageIndex)
        {
            WebServices.Remove(response);
            if (response.HasError)
            {
                DownloadComplete(pageIndex);
                return;
            }

            CompleteTotalRows = response.ResponseData.QueryTotal;
            // QueryTotal is compared with one page size, so a total of 20 ends the listing after
            // the first response, while a total of 60 leaves it open.
            if (response.ResponseData.QueryTotal < PageSize)
            {
                ListingCompleted = true;
            }

            // Resetting the baseline only for page 0 keeps later pages sectioned against the same
            // moment.
            if (pageIndex == 0)
            {
                DateTimeCalculator.Baseline = DateTime.Now;
                DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
            }

            if (response.ResponseData.Tasks.Count != 0)
            {
                foreach(var task in response.ResponseData.Tasks)
                {
                    // Rights are computed with a flag that is true for owned or draft listings.
                    task.CalculateRights(TaskOwned || IsDraft);
                }

                // Each entry records its page index so that RemoveCompleteTaskReturnNext can find
                // its page later. Entries go into GroupedRows before the page is passed to
                // UpdateSinglePage.
                ListingPage<TaskEntry> page = new ListingPage<TaskEntry>(response.ResponseData.Tasks.Select(dc => new TaskEntry(dc, IsDraft) { PageIndex = pageIndex }).ToList());

                // update grouped rows
                UpdateDictionaryFromPage(page);

                UpdateSinglePage(pageIndex, page);
            }
            else
            {
                // An empty page is finished with DownloadComplete and OnRefreshed instead of
                // UpdateSinglePage.
                DownloadComplete(pageIndex);

                OnRefreshed();
            }
        }

        void WorkerResumeListReceived(IWebService<WorkerResumeDCListResponse> response, int pageIndex)
        {
            WebServices.Remove(response);
            if (response.HasError)
            {
                DownloadComplete(pageIndex);
                return;
            }

            // With a total, the listing ends once the rows covered so far, less the removed tasks,
            // reach it. A total of 60 ends at page 2 (75 >= 60) but not at page 1 (50 < 60). A
            // response that returns the whole total at once also ends it.
            if (response.ResponseData.TotalCount != null)
            {
                CompleteTotalRows = (int)response.ResponseData.TotalCount;

                if ((int)response.ResponseData.TotalCount <= PageSize * (pageIndex + 1) - _deletedTaskCounter ||
                    response.ResponseData.WorkerResumeDCList.Count == response.ResponseData.TotalCount)
                    ListingCompleted = true;
            }
            else
            {
                // -1 marks the total as unknown. The end is then inferred from a short page, for
                // example 18 rows when 25 were asked for.
                CompleteTotalRows = -1;
                // No completed tasks are resturned in the listing api. 
                // Therefore, we can not get the total row number
                // Therefore, we might waste a extra service call when the complete task row number
                // equals PageSize * pageNum
                if (response.ResponseData.WorkerResumeDCList.Count < PageSize)
                {
                    ListingCompleted = true;
                }
            }

            if (pageIndex == 0)
            {
                DateTimeCalculator.Baseline = DateTime.Now;
                DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
            }

            if (response.ResponseData.WorkerResumeDCList.Count != 0)
            {
                // Open and unassigned tasks are wrapped from worker resumes, and unlike the PA
                // path no rights are computed here.
                ListingPage<TaskEntry> page = new ListingPage<TaskEntry>(response.ResponseData.WorkerResumeDCList.Select(dc => new TaskEntry(dc) { PageIndex = pageIndex }).ToList());

                // update grouped rows
                UpdateDictionaryFromPage(page);

                UpdateSinglePage(pageIndex, page);
            }
            else
            {
                DownloadComplete(pageIndex);

                OnRefreshed();
            }
        }

        void SubmissionListReceived(IWebService<SubmissionDCListResponse> response, int pageIndex)
        {
            WebServices.Remove(response);
            if (response.HasError)
            {
                DownloadComplete(pageIndex);
                return;
            }

            if (response.ResponseData.TotalCount != null)
            {
                CompleteTotalRows = (int)response.ResponseData.TotalCount;

                // Same end rule as for open tasks, but without the whole-total check: a total of
                // 40 at page 1 gives 50 >= 40, so the listing ends.
                if ((int)response.ResponseData.TotalCount <= PageSize * (pageIndex + 1) - _deletedTaskCounter)
                    ListingCompleted = true;
            }
            else
            {
                CompleteTotalRows = -1;
                // No completed tasks are resturned in the listing api. 
                // Therefore, we can not get the total row number
                // Therefore, we might waste a extra service call when the complete task row number
                // equals PageSize * pageNum
                if (response.ResponseData.SubmissionsDCList.Count < PageSize)
                {
                    ListingCompleted = true;
                }
            }

            if (pageIndex == 0)
            {
                DateTimeCalculator.Baseline = DateTime.Now;
                DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
            }

            if (response.ResponseData.SubmissionsDCList.Count != 0)
            {
                ListingPage<TaskEntry> page = new ListingPage<TaskEntry>(response.ResponseData.SubmissionsDCList.Select(dc => new TaskEntry(dc) { PageIndex = pageIndex }).ToList());

                // update grouped rows
                UpdateDictionaryFromPage(page);

                UpdateSinglePage(pageIndex, page);
            }
            else
            {
                DownloadComplete(pageIndex);

                OnRefreshed();
            }

        }

        /// <summary>
        /// Drafts arrive all at once, so ListingCompleted is set whether or not the server returned
        /// a draft list.
        /// </summary>
        void DraftListReceived(IWebService<UserDC> response, int pageIndex)
        {
            WebServices.Remove(response);
            if (response.HasError)
            {
                DownloadComplete(pageIndex);
                return;
            }

            List<Draft> drafts = new List<Draft>();
            // Null drafts leave an empty list, which gives CompleteTotalRows -1 and the empty-page
            // path below.
            if (response.ResponseData.Drafts != null)
            {
                drafts = UpdateDataSourceFromDrafts(response.ResponseData.Drafts);
                CompleteTotalRows = drafts.Count;
            }
            else
            {
                CompleteTotalRows = -1;
            }

            ListingCompleted = true;

            if (pageIndex == 0)
            {
                DateTimeCalculator.Baseline = DateTime.Now;
                DateTimeCalculator.TimeZone = TimeZoneInfo.Local;
            }

            if (drafts.Count != 0)
            {
                // Sorting by draft name is done here by Title with the default string comparer,
                // replacing whatever order the server returned.
                if (CurrentSortType == SortType.DraftName)
                {
                    drafts = drafts.OrderBy(r => r.Title).ToList();
                }
                // All drafts go into page 0, since only that page makes a request.
                ListingPage<TaskEntry> page = new ListingPage<TaskEntry>(drafts.Select(dc => new TaskEntry(dc) { PageIndex = pageIndex }).ToList());

                // update grouped rows
                UpdateDictionaryFromPage(page);

                UpdateSinglePage(pageIndex, page);
            }
            else
            {
                DownloadComplete(pageIndex);

                OnRefreshed();
            }
        }

        /// <summary>
        /// Looks up entryId among worker-resume ids and returns the entry after it. That is the
        /// next entry in the same group, or the first entry of the next group when it is last in
        /// its own, or null when it is last overall or not found. For groups Today [a, b] and Older
        /// [c], id b gives entry b and next c, and id c gives next null. When the listing holds one
        /// group with one entry, that entry comes back through entry without checking the id.
        /// </summary>
        public TaskEntry GetNextTask(string entryId, out TaskEntry entry)
        {
            TaskEntry next = null;
            entry = null;
            if (GroupedRows.Count == 1 && GroupedRows.First().Value.Count == 1)
            {
                entry = GroupedRows.First().Value[0];
                return null;
            }
            for (int i = 0; i < GroupedRows.Count; i++)
            {
                string group = GroupedRows.Keys.ElementAt(i);
                List<TaskEntry> groupedEntries = GroupedRows[group];
                for (int j = 0; j < groupedEntries.Count; j++)
                {
                    if (entryId == groupedEntries[j].WorkerResume.ResumeId)
                    {
                        entry = groupedEntries[j];
                        if (j + 1 != groupedEntries.Count)
                        {
                            next = groupedEntries[j + 1];
                        }
                        else
                        {
                            if (i + 1 != GroupedRows.Count)
                            {
                                string nextGroup = GroupedRows.Keys.ElementAt(i + 1);
                                next = GroupedRows[nextGroup][0];
                            }
                        }
                        break;
                    }
                }
            }
            return next;
        }

        /// <summary>
        /// Counts tasks removed through RemoveCompleteTaskReturnNext since the last ClearListing.
        /// </summary>
        int _deletedTaskCounter = 0;

        /// <summary>
        /// The next task is found before removal, so it is the neighbour in the arrangement the
        /// user saw. Returns null and changes nothing when GetNextTask finds no entry.
        /// </summary>
        public TaskEntry RemoveCompleteTaskReturnNext(string entryId)
        {
            TaskEntry entry;
            TaskEntry next = GetNextTask(entryId, out entry);
            if (entry == null)
            {
                return null;
            }
            //Remove complete task from page
            if (Pages.ContainsKey(entry.PageIndex))
            {
                // Matches by resume id only within the page the entry came from.
                Pages[entry.PageIndex].Rows.RemoveAll(e => e.WorkerResume.ResumeId == entryId);
            }
            //Remove complete task from group
            if (GroupedRows.ContainsKey(entry.BucketName))
            {
                GroupedRows[entry.BucketName].RemoveAll(e => e.WorkerResume.ResumeId == entryId);
                //Remove the group and reset group order if empty
                if (GroupedRows[entry.BucketName].Count == 0)
                {
                    GroupedRows.Remove(entry.BucketName);
                }
            }
            // Counts removals so the open-task offset and the end-of-listing checks in the
            // response handlers can allow for rows that shifted between pages.
            _deletedTaskCounter++;
            // TotalRows is rebuilt from the remaining page rows, so it drops by one for each
            // removed row.
            TotalRows = Pages.Values.Sum(p => p.Rows.Count);
            return next;
        }

        /// <summary>
        /// Removes the task.
        /// </summary>
        /// <returns><c>true</c>, if task was removed, <c>false</c> otherwise.</returns>
        /// <param name="resumeId">Resume identifier</param>
        public bool RemoveTask(string resumeId)
        {
            TaskEntry entry = null;
            string group = null;

            // Matches either a worker-resume id or a PA task id compared as text, and stops at the
            // first match. Only GroupedRows changes: Pages, TotalRows and the deletion counter
            // keep their values.
            foreach (var row in GroupedRows)
            {
                foreach (var taskEntry in row.Value)
                {
                    if(taskEntry.WorkerResume?.ResumeId == resumeId)
                    {
                        group = row.Key;
                        entry = taskEntry;
                        break;
                    }
                    else if(taskEntry.PATask?.Id.ToString() == resumeId)
                    {
                        group = row.Key;
                        entry = taskEntry;
                        break;
                    }
                }

                if (entry != null)
                    break;
            }

            if (entry != null)
            {
                GroupedRows[group].Remove(entry);

                if (GroupedRows[group].Count == 0)
                    GroupedRows.Remove(group);

                return true;
            }
            return false;
        }


        /// <summary>
        /// Clears the draft state on matching entries without removing them. The counter stops the
        /// walk once as many entries have matched as there are ids. With duplicate ids, or ids not
        /// in the listing, the walk runs to the end.
        /// </summary>
        public void RemoveDrafts(List<int> draftIds)
        {
            int counter = draftIds.Count;

            foreach (var row in GroupedRows)
            {
                foreach (var taskEntry in row.Value)
                {
                    if (taskEntry.DraftId != null && draftIds.Contains((int)taskEntry.DraftId))
                    {
                        taskEntry.RemoveDraft();
                        
                        counter--;
                        if (counter == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Same walk for PA tasks, matching by task id.
        /// </summary>
        public void RemoveDrafts(List<Guid> paTasksIds)
        {
            int counter = paTasksIds.Count;

            foreach (var row in GroupedRows)
            {
                foreach (var taskEntry in row.Value)
                {
                    if (taskEntry.PATask?.Id != null && paTasksIds.Contains(taskEntry.PATask.Id))
                    {
                        taskEntry.RemoveDraft();

                        counter--;
                        if (counter == 0)
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Marks every entry whose resume id matches, with no early exit, so matches in several
        /// groups all get the draft id.
        /// </summary>
        public void AddDraft(int draftId, string resumeId)
        {
            foreach (var row in GroupedRows)
            {
                foreach (var taskEntry in row.Value)
                {
                    if (taskEntry.WorkerResume?.ResumeId == resumeId)
                    {
                        taskEntry.SetDraft(draftId);
                    }
                }
            }
        }

        /// <summary>
        /// PA variant: marks matching PA tasks as having a draft, with no id given.
        /// </summary>
        public void AddDraft(Guid paTaskId)
        {
            foreach (var row in GroupedRows)
            {
                foreach (var taskEntry in row.Value)
                {
                    if (taskEntry.PATask?.Id == paTaskId)
                    {
                        taskEntry.SetDraft();
                    }
                }
            }
        }


        /// <summary>
        /// Works out each entry's section name from the current sort and stores it on the entry as
        /// BucketName. It then appends the entry to that group, creating the group on first use.
        /// Sorts without a case here, such as DraftName, put every entry in the empty-string group.
        /// </summary>
        void UpdateDictionaryFromPage(ListingPage<TaskEntry> page)
        {
            foreach (var entry in page.Rows)
            {
                string sectionToken = string.Empty;

                switch (CurrentSortType)
                {
                    case SortType.DateAsc:
                    case SortType.DateDes:
                        // Open tasks are sectioned by the PA assign date or the worker update
                        // date, relative to the baseline. A worker task with no update date falls
                        // into Older.
                        if(entry.PATask != null)
                        {
                            sectionToken = DateTimeCalculator.CalculatePastDateType(entry.PATask.AssignDate.Value).ToFriendlyString();
                        }
                        else
                        {
                            if (entry.WorkerResume?.WorkerInstance?.UpdateDate != null)
                            {
                                sectionToken = DateTimeCalculator.CalculatePastDateType(entry.WorkerResume.WorkerInstance.UpdateDate.Value).ToFriendlyString();
                            }
                            else
                            {
                                sectionToken = PastDateType.Older.ToFriendlyString();
                            }
                        }
                        break;
                    case SortType.Priority:
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.Priority;
                        }
                        else if (entry.WorkerResume != null)
                        {
                            // The task's own priority wins over the instance's current one. A
                            // worker task with no instance keeps the empty section, and a
                            // submission with no priority counts as 0.
                            if(entry.WorkerResume.WorkerInstance != null)
                                sectionToken = ((TaskPriority)(entry.WorkerResume.Priority ?? entry.WorkerResume.WorkerInstance.CurrentPriority)).ToFriendlyString();
                        }
                        else if(entry.Submission != null)
                        {
                            sectionToken = ((TaskPriority)(int)entry.Submission.Priority.GetValueOrDefault()).ToFriendlyString();
                        }
                        break;
                    case SortType.Process:
                        // These checks run in sequence, so a later source overwrites an earlier
                        // one. A worker task whose process name is blank keeps whatever was set
                        // before it.
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.ProcessName;
                        }
                        if (entry.WorkerResume != null)
                        {
                            if (!string.IsNullOrWhiteSpace(entry.WorkerResume.Instance.BPName))
                                sectionToken = entry.WorkerResume.Instance.BPName;
                        }
                        else if (entry.Submission != null && !string.IsNullOrWhiteSpace(entry.Submission.MainInstance.BPName))
                        {
                            sectionToken = entry.Submission.MainInstance.BPName;
                        }
                        break;
                    case SortType.Initiator:
                        Obnevio.Mobile.Core.Network.Forms.DataContract.UserDC initiator = null;
                        if (entry.WorkerResume != null)
                        {
                            initiator = entry.WorkerResume.Instance.Initiator;
                        }
                        else if (entry.Submission != null)
                        {
                            initiator = entry.Submission.MainInstance.Initiator;
                        }
                        // Adds the "me" suffix when the initiator is the signed-in user. The match
                        // is by Sid when the server settings have one and by full name otherwise.
                        // A PA task then overrides the name with its initiator's display name.
                        if (initiator != null)
                        {
                            sectionToken = initiator.LongName;

                            if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid))
                            {
                                if (initiator.Sid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                            else
                            {
                                //older version in which Sid is null
                                if (initiator.FullName == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.FullName)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                        }
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.Initiator.DisplayName;
                        }
                        break;
                    case SortType.DateCompletedDes:
                    case SortType.DateCompletedAsc:
                        if (entry.PATask != null)
                        {
                            sectionToken = DateTimeCalculator.CalculatePastDateType(entry.PATask.LastUpdateDate).ToFriendlyString();
                        }
                        else
                        {
                            if (entry.Submission?.DateCreated != null)
                            {
                                sectionToken = DateTimeCalculator.CalculatePastDateType(entry.Submission.DateCreated.Value).ToFriendlyString();
                            }
                            else
                            {
                                sectionToken = PastDateType.Older.ToFriendlyString();
                            }
                        }
                        break;
                    case SortType.DueDate:
                    case SortType.DueDateDes:
                        DateTime? dueDate = null;
                        if (entry.PATask != null)
                        {
                            dueDate = entry.PATask.DueDate;
                        }
                        if (entry.WorkerResume != null)
                        {
                            dueDate = entry.WorkerResume.DueDate;
                        }
                        else if (entry.Submission?.WorkerResumeArchive != null)
                        {
                            dueDate = entry.Submission.WorkerResumeArchive.DueDate;
                        }
                        // Completed listings use CalculateOmniDueDateType and open ones
                        // CalculateFutureDateType. A missing due date is passed on as null for the
                        // calculator to section.
                        if (Completed)
                        {
                            sectionToken = DateTimeCalculator.CalculateOmniDueDateType(dueDate).ToFriendlyString();
                        }
                        else
                        {
                            sectionToken = DateTimeCalculator.CalculateFutureDateType(dueDate).ToFriendlyString();
                        }
                        break;
                    case SortType.Team:
                        // A worker task with no team, or a team whose name is empty, goes into the
                        // no-team group. The PA team name overrides this when present.
                        Team team = null;
                        if (entry.WorkerResume != null)
                        {
                            if (entry.WorkerResume.Team != null)
                                team = new Team{ FormTeamDC = entry.WorkerResume.Team };
                        }
                        else if (entry.Submission?.WorkerResumeArchive != null)
                        {
                            team = new Team { FormTeamDC = entry.Submission.WorkerResumeArchive.Team };
                        }
                        if (team != null)
                            sectionToken = String.IsNullOrEmpty(team.Name) ? Strings.UI_NO_TEAM : team.Name;
                        else
                            sectionToken = Strings.UI_NO_TEAM;
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.TeamName != null ? entry.PATask.TeamName : Strings.UI_NO_TEAM;
                        }
                        break;
                    case SortType.CreationDateDes:
                    case SortType.CreationDateAsc:
                        if (entry.PATask != null)
                        {
                            sectionToken = DateTimeCalculator.CalculatePastDateType(entry.PATask.CreateDate).ToFriendlyString();
                        }
                        else
                        {
                            // Non-PA entries are sectioned by the creation date of entry.Draft,
                            // and no date means Older.
                            if (entry.Draft.Entity.DateCreated != null)
                            {
                                sectionToken = DateTimeCalculator.CalculatePastDateType(entry.Draft.Entity.DateCreated.Value).ToFriendlyString();
                            }
                            else
                            {
                                sectionToken = PastDateType.Older.ToFriendlyString();
                            }
                        }
                        break;
                    case SortType.TaskOwner:
                        Obnevio.Mobile.Core.Network.Forms.DataContract.UserDC owner = null;
                        if (entry.WorkerResume != null)
                        {
                            owner = entry.WorkerResume.Owner;
                        }
                        // Same "me" rule as for initiators, applied to the worker task's owner. PA
                        // tasks use the owner's display name.
                        if (owner != null)
                        {
                            sectionToken = owner.LongName;

                            if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid))
                            {
                                if (owner.Sid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                            else
                            {
                                //older version in which Sid is null
                                if (owner.FullName == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.FullName)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                        }
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.Owner.DisplayName;
                        }
                        break;
                    case SortType.CompletedBy:
                        Obnevio.Mobile.Core.Network.Forms.DataContract.UserDC createdBy = null;
                        if (entry.Submission != null)
                        {
                            createdBy = entry.Submission.CreatedBy;
                        }
                        // Completed-by groups use the submission's creator with the same "me"
                        // rule; PA tasks take the owner's full name.
                        if (createdBy != null)
                        {
                            sectionToken = createdBy.LongName;

                            if (!string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid))
                            {
                                if (createdBy.Sid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.Sid)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                            else
                            {
                                //older version in which Sid is null
                                if (createdBy.FullName == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings?.FullName)
                                    sectionToken += " " + Strings.UI_PARENTHESIS_ME;
                            }
                        }
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.Owner?.FullName;
                        }
                        break;
                    case SortType.InstanceStatus:
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.InstanceStatus;
                        }
                        if (entry.Submission != null)
                        {
                            // The submission instance status is cast to MainInstanceStatus for its
                            // display text and overwrites any PA status.
                            sectionToken = ((MainInstanceStatus)entry.Submission.MainInstance.Status.Value).ToFriendlyString();
                        }
                        break;
                    case SortType.Instance:
                        // Instance sort sections entries by their detail text.
                        sectionToken = entry.DetailText;
                        break;
                    case SortType.TaskName:
                        // Step name from the PA, worker or submission source, where a later source
                        // overwrites an earlier one.
                        if (entry.PATask != null)
                        {
                            sectionToken = entry.PATask.StepName;
                        }
                        if (entry.WorkerResume != null)
                        {
                            sectionToken = entry.WorkerResume.StepName;
                        }
                        else if (entry.Submission != null)
                        {
                            sectionToken = entry.Submission.Step.Name;
                        }
                        break;
                }
                
                // BucketName must equal the group key, because RemoveCompleteTaskReturnNext looks
                // the group up by it.
                entry.BucketName = sectionToken;

                // Only the add into GroupedRows runs under the lock; the section name is computed
                // outside it.
                lock (GroupedRows)
                {
                    if (!GroupedRows.ContainsKey(sectionToken))
                    {
                        GroupedRows.Add(sectionToken, new List<TaskEntry>());
                    }
                    GroupedRows[sectionToken].Add(entry);
                }
            }
        }

        /// <summary>
        /// Wraps each draft contract in a Draft marked as successfully downloaded, computing rights
        /// on its worker resume when it has one. Null input gives an empty list.
        /// </summary>
        private List<Draft> UpdateDataSourceFromDrafts(List<DraftDC> dcs)
        {
            List<Draft> drafts = new List<Draft>();
            if (dcs == null)
                return drafts;
            int workerResumeUpdate = 0;
            foreach (DraftDC dc in dcs)
            {
                if(dc.WorkerResume != null){
                    dc.WorkerResume.CalculateRights();
                }

                drafts.Add(new Draft {Entity = dc, Status = DownloadStatus.Successful});
                ++workerResumeUpdate;
            }

            return drafts;
        }

        #endregion

        #region Listing Methods
        /// <summary>
        /// After the base handling, TotalRows is recomputed from the rows held in all pages.
        /// </summary>
        public override void DownloadComplete(int pageNum)
        {
            base.DownloadComplete(pageNum);

            TotalRows = Pages.Values.Sum(p => p.Rows.Count);
        }
        #endregion

        /// <summary>
        /// Fixed at 25; every offset and end-of-listing check above is a multiple of this value.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return 25;
            }
        }

        /// <summary>
        /// Resets the end flag, row count, deletion counter and groups, and clears Initialized,
        /// before the base clear. The next load therefore starts at unadjusted offsets with no
        /// groups.
        /// </summary>
        public override void ClearListing(bool needNotify=true)
        {
            ListingCompleted = false;

            TotalRows = 0;
            _deletedTaskCounter = 0;
            GroupedRows.Clear();
            Initialized = false;
            base.ClearListing(needNotify);
        }
    }
}
