/*
 * Builds a single-page listing of offline form instances and groups its rows for display. When
 * page 0 is requested, InternalDownloadPage takes instances from the offline form manager (all of
 * them, or only those of the form OfflineFormId names), filters them by the Inbox/Draft/Outbox
 * flags and orders them by CurrentSortType. It then sets TotalRows, fills GroupedRows through
 * UpdateDictionary and stores the whole list as page 0. GroupedRows is shared state: ClearListing
 * empties it, and a removal event in OnRefreshed drops the row from page 0 and rebuilds the groups
 * through SyncGroups. RefreshListing resets the date baseline that the date-group labels are
 * measured from, then refreshes.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms
{
    public class OfflineFormInstanceListing : Listing<FormInstanceEntity>
    {
        public enum SortType
        {
            Status,
            Modified,
            Created,
            DateDes,
            DateAsc,
            DueDate,
            Priority,
            Initiator,
            Process,
            Team,
            Server
        }

        /// <summary>
        /// The baseline is reset on every RefreshListing, so past and future date buckets are
        /// measured from the moment of the last refresh.
        /// </summary>
        public DateTimeCalculator DateTimeCalculator = new DateTimeCalculator();
        /// <summary>
        /// Maps a group label to its instances, kept in sorted order. The label is the empty string
        /// when a sort type finds no value: for example Modified with no LastModified, Priority
        /// with no worker instance, or Initiator with no initiator.
        /// </summary>
        public readonly Dictionary<String, List<FormInstanceEntity>> GroupedRows = new Dictionary<string, List<FormInstanceEntity>>();

        public static String GetListingId()
        {
            return "OfflineFormInstance";
        }


        /// <summary>
        /// Equal to TotalRows, so the whole result fits on one page and only page 0 is ever loaded.
        /// </summary>
        public override int PageSize
        {
            get
            {
                return TotalRows;
            }
        }

        public Int32 OfflineFormId { get; set; }

        public Boolean ShowDraft { get; set; }

        public Boolean ShowOutbox { get; set; }

        public Boolean ShowInbox { get; set; }

        public SortType CurrentSortType { get; set; }

        /// <summary>
        /// Inbox mode offers the task-based sorts; any other mode offers only Modified and Server.
        /// Status, Created and DateDes are handled in InternalDownloadPage but are not offered
        /// here.
        /// </summary>
        public List<SortType> SortOptionList
        {
            get
            {
                if (ShowInbox)
                {
                    return new List<SortType>()
                    {
                        SortType.DateAsc,
                        SortType.DueDate,
                        SortType.Priority,
                        SortType.Initiator,
                        SortType.Process,
                        SortType.Team,
                        SortType.Server,
                    };
                }
                else
                {
                    return new List<SortType>()
                    {
                        SortType.Modified,
                        SortType.Server,
                    };
                }
            }
        }

        protected override void InternalDownloadPage(Int32 pageIndex)
        {
            // Any other page index leaves the listing unchanged.
            if (pageIndex == 0)
            {
                IEnumerable<FormInstanceEntity> instanceList = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAllOfflineFormInstances();
                // An OfflineFormId of 0 means no form is chosen. An id with no matching form sets
                // the list to null, which leaves temp empty and TotalRows at 0.
                if (OfflineFormId != 0)
                {
                    var form = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(OfflineFormId);
                    if (form != null)
                    {
                        instanceList = form.Instances;
                    }
                    else
                    {
                        instanceList = null;
                    }
                }

                List<FormInstanceEntity> temp = new List<FormInstanceEntity>();
                if (instanceList != null)
                {
                    // The flags are checked in order and only the first one set applies: Inbox
                    // before Draft, Draft before Outbox. If none is set, every instance is kept.
                    // Inbox also drops every instance that is not a TaskInstanceEntity.
                    if (ShowInbox)
                    {
                        instanceList = instanceList.OfType<TaskInstanceEntity>().Where(entity => !entity.Validated);
                    }
                    else if (ShowDraft)
                    {
                        instanceList = instanceList.Where(entity => entity.IsDraftStatus || (!entity.Validated && entity.IsErrorStatus));
                    }
                    else if (ShowOutbox)
                    {
                        instanceList = instanceList.Where(entity => entity.Validated);
                    }

                    // The task-based sorts use OfType<TaskInstanceEntity>, so they remove non-task
                    // instances from the result rather than placing them last. A sort type not
                    // listed here keeps the filtered order.
                    switch (CurrentSortType)
                    {
                        case SortType.Status:
                            instanceList = instanceList.OrderBy((ins) => ins.CurrentStatus);
                            break;
                        case SortType.Modified:
                            instanceList = instanceList.OrderByDescending((ins) => ins.LastModified);
                            break;
                        case SortType.Created:
                            instanceList = instanceList.OrderBy((ins) => ins.CreateDate);
                            break;
                        case SortType.DateAsc:
                            // The default comparer puts a null DateTime? before any date, so
                            // instances with no update date come first here and last under
                            // DateDes.
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderBy((ins) => ins.OfflineForm?.WorkerResume?.WorkerInstance?.UpdateDate);
                            break;
                        case SortType.DateDes:
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderByDescending((ins) => ins.OfflineForm?.WorkerResume?.WorkerInstance?.UpdateDate);
                            break;
                        case SortType.DueDate:
                            // false sorts before true, so instances with a due date come first,
                            // ordered by date, and those without come after. Example: due dates
                            // {null, 5th, 2nd} become 2nd, 5th, null.
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderBy(x => (x.OfflineForm?.WorkerResume?.DueDate == null)).ThenBy((ins) => ins.OfflineForm?.WorkerResume?.DueDate);
                            break;
                        case SortType.Priority:
                            // Sorts on the worker instance's CurrentPriority, highest first;
                            // instances with a null priority fall to the end.
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderByDescending((ins) => ins.OfflineForm?.WorkerResume?.WorkerInstance?.CurrentPriority);
                            break;
                        case SortType.Initiator:
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderBy((ins) => ins.OfflineForm?.WorkerResume?.Instance?.Initiator?.DisplayName);
                            break;
                        case SortType.Process:
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderBy((ins) => ins.OfflineForm?.WorkerResume?.Instance?.BPName);
                            break;
                        case SortType.Team:
                            instanceList = instanceList.OfType<TaskInstanceEntity>().OrderBy((ins) => ins.OfflineForm?.WorkerResume?.Team?.Name);
                            break;
                        case SortType.Server:
                            // OrderBy computes the server display name once for each instance and
                            // uses it as that instance's sort key.
                            instanceList = instanceList.OrderBy((ins) => Mvx.IoCProvider.Resolve<IFormManager>().GetFormServerDisplayName(ins.OfflineForm?.FormsServerUrl));
                            break;
                    }
                    // Runs the deferred LINQ query once, so the count, the grouping and the page
                    // all use the same list.
                    temp.AddRange(instanceList);
                }


                // Must be set before the page is stored, because PageSize returns TotalRows.
                TotalRows = temp.Count;
                // UpdateDictionary adds to GroupedRows and does not clear it first, so old groups
                // remain unless ClearListing or SyncGroups has emptied them.
                UpdateDictionary(temp);
                UpdateSinglePage(pageIndex, new ListingPage<FormInstanceEntity>(temp));
            }
        }

        public override void RefreshListing()
        {
            // The baseline is set before the base refresh, so the labels built during that refresh
            // use this moment.
            DateTimeCalculator.Baseline = DateTime.Now;
            base.RefreshListing();
        }

        protected override void OnRefreshed(EventArgs e)
        {
            // Only removal events edit the listing here; every other event goes straight to the
            // base class.
            if (e is InstanceRemovedEventArgs)
            {
                // Serialises this edit of Pages and GroupedRows with other code that locks on the
                // listing.
                lock (this)
                {
                    if (Pages.Count > 0)
                    {
                        // List.Remove matches the instance by equality. If it is not on page 0,
                        // nothing is removed, but the count and the groups are still recomputed.
                        Pages[0].Rows.Remove((e as InstanceRemovedEventArgs).RemovedInstance);
                        TotalRows = Pages[0].Rows.Count;
                        SyncGroups();
                    }
                }
            }

            base.OnRefreshed(e);
        }

        /// <summary>
        /// GroupedRows is cleared together with the pages, so no grouping outlasts the rows it
        /// describes.
        /// </summary>
        public override void ClearListing(Boolean needNotify = true)
        {
            GroupedRows.Clear();
            base.ClearListing(needNotify);
        }

        /// <summary>
        /// Works out one label for each instance from CurrentSortType and appends the instance to
        /// that label's list. Because the input is already sorted, each group keeps the sorted
        /// order.
        /// </summary>
        protected void UpdateDictionary(List<FormInstanceEntity> list)
        {
            foreach (var instance in list)
            {
                String type = "";
                // Null for plain form instances; the task-based cases below then fall back to a
                // default label.
                var taskIns = instance as TaskInstanceEntity;
                switch (CurrentSortType)
                {
                    case SortType.Created:
                        type = DateTimeCalculator.CalculatePastDateType(instance.CreateDate).ToFriendlyString();
                        break;
                    case SortType.Modified:
                        type = instance.LastModified == null ? "" : DateTimeCalculator.CalculatePastDateType(instance.LastModified.Value).ToFriendlyString();
                        break;
                    case SortType.Status:
                        type = instance.CurrentStatus.ToFriendlyString();
                        break;
                    case SortType.DateAsc:
                    case SortType.DateDes:
                        // An instance that is not a task, or has no update date, goes into the
                        // Older bucket.
                        if (taskIns != null && taskIns.OfflineForm?.WorkerResume?.WorkerInstance?.UpdateDate != null)
                        {
                            type = DateTimeCalculator.CalculatePastDateType(taskIns.OfflineForm.WorkerResume.WorkerInstance.UpdateDate.Value).ToFriendlyString();
                        }
                        else
                        {
                            type = PastDateType.Older.ToFriendlyString();
                        }
                        break;
                    case SortType.DueDate:
                        // dueDate stays null when there is no worker resume, and
                        // CalculateFutureDateType receives that null and assigns its bucket.
                        DateTime? dueDate = null;
                        if (taskIns?.OfflineForm?.WorkerResume != null)
                        {
                            dueDate = taskIns?.OfflineForm?.WorkerResume.DueDate;
                        }
                        type = DateTimeCalculator.CalculateFutureDateType(dueDate).ToFriendlyString();
                        break;
                    case SortType.Priority:
                        if (taskIns?.OfflineForm?.WorkerResume?.WorkerInstance != null)
                        {
                            // The resume's own Priority takes precedence over the worker
                            // instance's CurrentPriority, and the integer is cast to TaskPriority
                            // to get its label. With no worker instance, the label stays empty
                            // even if the resume has a Priority.
                            Int32 priority = taskIns.OfflineForm.WorkerResume.Priority ?? taskIns.OfflineForm.WorkerResume.WorkerInstance.CurrentPriority;
                            type = ((TaskPriority)priority).ToFriendlyString();
                        }
                        break;
                    case SortType.Initiator:
                        UserDC userdc = null;
                        if (taskIns?.OfflineForm?.WorkerResume?.Instance != null)
                        {
                            userdc = taskIns.OfflineForm.WorkerResume.Instance.Initiator;
                        }
                        if (userdc != null)
                        {
                            type = userdc.LongName;
                        }
                        break;
                    case SortType.Process:
                        // A process name that is null, empty or only whitespace leaves the label
                        // empty.
                        if (!String.IsNullOrWhiteSpace(taskIns?.OfflineForm?.WorkerResume?.Instance?.BPName))
                        {
                            type = taskIns.OfflineForm.WorkerResume.Instance.BPName;
                        }
                        break;
                    case SortType.Team:
                        Team team = null;
                        if (taskIns?.OfflineForm?.WorkerResume != null)
                        {
                            // The team data is wrapped in a Team so that its Name can be read from
                            // it.
                            team = new Team()
                            {
                                FormTeamDC = taskIns.OfflineForm.WorkerResume.Team
                            };
                        }
                        if (team != null && team.Name != null)
                        {
                            type = team.Name;
                        }
                        else
                        {
                            // An instance with no resume or no team name gets the no-team label
                            // instead of the empty string.
                            type = Strings.UI_NO_TEAM;
                        }
                        break;
                    case SortType.Server:
                        type = Mvx.IoCProvider.Resolve<IFormManager>().GetFormServerDisplayName(instance.OfflineForm?.FormsServerUrl);
                        break;
                }
                // A group is created the first time its label appears.
                if (!GroupedRows.ContainsKey(type))
                {
                    GroupedRows.Add(type, new List<FormInstanceEntity>());
                }
                GroupedRows[type].Add(instance);
            }
        }

        protected void SyncGroups()
        {
            // Expects at least one page to exist; OnRefreshed checks Pages.Count before calling
            // this.
            GroupedRows.Clear();
            UpdateDictionary(Pages[0].Rows);
        }
    }
}
