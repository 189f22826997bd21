/*
 * Shows a form instance's detail rows, summary variables, timeline history and final process
 * status. Prepare stores the navigation parameter, then Initialize runs OldInit and OldStart.
 * OldInit fills Details from whichever JSON payload the parameter carries and records the step and
 * process ids. OldStart sends two web requests whose callbacks fill Summary, and through
 * SyncMainInstance and SyncHistory, Histories and ProcessStatus. Initialized turns true only after
 * both loading flags have cleared. A messenger subscription reloads the data when the shown
 * instance is refreshed elsewhere, and Dispose cancels pending requests and drops that
 * subscription.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class InstanceInformationViewModel : ContentViewModel, IMvxViewModel<InstanceInformationViewModelParameter>
    {
        /// <summary>
        /// Kept so Dispose can unsubscribe the handler registered in the constructor.
        /// </summary>
        private MvxSubscriptionToken _token;

        /// <summary>
        /// Set by Prepare and read by Initialize, so Prepare must run first: OldInit reads members
        /// of it without a null check.
        /// </summary>
        private InstanceInformationViewModelParameter _parameter;

        public ObservableCollection<DetailEntry> Details { get; set; } = new ObservableCollection<DetailEntry>();

        public ObservableCollection<SummaryEntryViewModel> Summary { get; set; } = new ObservableCollection<SummaryEntryViewModel>();

        public ObservableCollection<WorkerInstanceHistoryEntryViewModel> Histories { get; set; } = new ObservableCollection<WorkerInstanceHistoryEntryViewModel>();

        public ObservableCollection<ProcessStatusEntry> ProcessStatus { get; set; } = new ObservableCollection<ProcessStatusEntry>();

        public MainInstanceDC MainInstance { get; private set; }

        private FormType _type;

        private int _instanceId;
        /// <summary>
        /// Only the worker-resume and submission overloads of SyncDetail set these two ids. With a
        /// main-instance payload they keep null and 0 when sent with GetInstanceWS.
        /// </summary>
        private int? _stepId;
        private int _processId;

        public string CurrentResumeId { get; set; }

        public int CurrentSubmissionId { get; set; }

        private bool _initialized;
        /// <summary>
        /// False while Refresh has requests in flight. Set back to true by whichever request
        /// callback clears the last loading flag.
        /// </summary>
        public bool Initialized
        {
            get => _initialized;
            set
            {
                _initialized = value;
                RaisePropertyChanged(nameof(Initialized));
            }
        }
        private bool _isSummaryLoading;
        public bool IsSummaryLoading
        {
            get => _isSummaryLoading;
            set
            {
                _isSummaryLoading = value;
                RaisePropertyChanged(nameof(IsSummaryLoading));
            }
        }
        private bool _isHistoryLoading;
        public bool IsHistoryLoading
        {
            get => _isHistoryLoading;
            set
            {
                _isHistoryLoading = value;
                RaisePropertyChanged(nameof(IsHistoryLoading));
            }
        }

        public InstanceInformationViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            // The subscription lives from construction until Dispose, so refresh messages can
            // arrive before Initialize has run.
            _token = Messenger.Subscribe<RefreshFormInstanceMessage>(RefreshFormInstanceMessageReceived);
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            // OldInit must precede OldStart, because Refresh builds its requests from _instanceId,
            // _stepId and _processId, which OldInit sets.
            OldInit(_parameter);
            OldStart();
        }

        public void Prepare(InstanceInformationViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public void OldInit(InstanceInformationViewModelParameter parameter)
        {
            _instanceId = parameter.InstanceId;
            _type = parameter.Type;
            CurrentSubmissionId = parameter.CurrentSubmissionId;
            CurrentResumeId = parameter.CurrentResumeId;
            // Only one payload is used, checked in this order: main instance, then worker resume,
            // then submission. Blank or whitespace strings count as absent, and with none present
            // Details stays empty.
            if (!string.IsNullOrWhiteSpace(parameter.MainInstacneJson))
            {
                var mainInstance = JsonConvert.DeserializeObject<MainInstanceDC>(parameter.MainInstacneJson);
                SyncDetail(mainInstance);
            }
            else if (!string.IsNullOrWhiteSpace(parameter.WorkerResumeJson))
            {
                var workerResume = JsonConvert.DeserializeObject<WorkerResumeDC>(parameter.WorkerResumeJson);
                SyncDetail(workerResume);
            }
            else if (!string.IsNullOrWhiteSpace(parameter.SubmissionJson))
            {
                var submission = JsonConvert.DeserializeObject<SubmissionDC>(parameter.SubmissionJson);
                SyncDetail(submission);
            }
        }

        private void RefreshFormInstanceMessageReceived(RefreshFormInstanceMessage message)
        {
            // MainInstance is null until the instance request succeeds, so messages received
            // before then are ignored.
            if (MainInstance?.ID == message.InstanceId)
            {
                Refresh();
            }
        }

        public override void Dispose()
        {
            // Cancels any request still pending and clears the reference. This matches the
            // callbacks, which null the same field once a response arrives.
            if (_getDataWs != null)
            {
                _getDataWs.Cancel();
                _getDataWs = null;
            }
            if (_getInstanceWS != null)
            {
                _getInstanceWS.Cancel();
                _getInstanceWS = null;
            }
            if (_token != null)
            {
                Messenger.Unsubscribe<RefreshFormInstanceMessage>(_token);
                _token = null;
            }
            base.Dispose();
        }

        public override void Back()
        {
            base.Back();
            // New history form needs to clean the highlight 
            if (_type == FormType.Instance)
            {
                // Falls back to the id from the parameter when the instance never loaded.
                Messenger.Publish(new CleanHighlightedEntryMessage(this, MainInstance?.ID ?? _instanceId) { IsEntryListing = false });
            }
        }

        public void OldStart()
        {
            if (!Initialized)
            {
                // Passes false so the first load keeps the Details built by OldInit from the
                // parameter. Refreshes triggered by messages use the default true and rebuild
                // Details from the loaded main instance for FormType.Instance.
                Refresh(false);
            }
        }

        #region Title

        public string Title =>
            Strings.UI_TASK_INFORMATION;

        #endregion Title

        #region Information Section
        private GetDataWS _getDataWs;
        private GetInstanceWS _getInstanceWS;

        public void Refresh(bool syncDetail = true)
        {
            // A refresh is dropped while either request is still outstanding, so requests never
            // overlap.
            if (IsSummaryLoading || IsHistoryLoading)
            {
                return;
            }
            Initialized = false;
            // Get Summary
            if (!IsSummaryLoading)
            {
                // Raised before Send so a second Refresh arriving before the response is rejected
                // by the guard above.
                IsSummaryLoading = true;
                _getDataWs = new GetDataWS()
                {
                    InstanceId = _instanceId,
                    Mode = "variable",
                    OnlySummaryVariables = true
                };
                _getDataWs.AddResponseCallback(wsResult =>
                {
                    // Cleared first so Dispose no longer tries to cancel a request that has
                    // already answered.
                    _getDataWs = null;
                    if (!wsResult.HasError)
                    {
                        // On error Summary keeps its previous rows, but the loading flag is still
                        // cleared so the view can become Initialized.
                        SyncSummary(wsResult.ResponseData.Entries);
                    }
                    IsSummaryLoading = false;
                    // Both callbacks run this check, so whichever response arrives second sets
                    // Initialized.
                    if (!IsSummaryLoading && !IsHistoryLoading)
                    {
                        Initialized = true;
                    }
                });
                _getDataWs.Send();
            }

            // Get Instance
            if (!IsHistoryLoading)
            {
                IsHistoryLoading = true;
                _getInstanceWS = new GetInstanceWS()
                {
                    Id = _instanceId,
                    StepId = _stepId,
                    FilterbyAssignedUsers = "all",
                    InstanceFields = "all",
                    StepExecutionMode = "all",
                    StepMode = "all",
                    StepExecutionFields = "all",
                    StepFields = "name,stepType",
                    SubmissionMode = "all",
                    SubmissionFields = "all",
                    WorkerMode = "all",
                    WorkerResumeMode = "all",
                    WorkerResumeFields = "all",
                    WorkerFields = "status,instanceId,updateDate,currentPriority",
                    PaymentHistoryMode = "all",
                    PaymentHistoryFields = "paymentGateway,transactionId,transactionStatus,currency,price,merchantId",
                    ProcessId = _processId
                };
                _getInstanceWS.AddResponseCallback(wsResult =>
                {
                    _getInstanceWS = null;
                    if (!wsResult.HasError)
                    {
                        // MainInstance and the history collections are updated on the main thread.
                        InvokeOnMainThread(() =>
                        {
                            MainInstance = wsResult.ResponseData;
                            SyncMainInstance();
                            // Details are only rebuilt from the main instance when the screen was
                            // opened for an instance and the refresh asked for it.
                            if (syncDetail && _type == FormType.Instance)
                            {
                                SyncDetail(MainInstance);
                            }
                        });
                    }
                    IsHistoryLoading = false;
                    if (!IsSummaryLoading && !IsHistoryLoading)
                    {
                        Initialized = true;
                    }
                });
                _getInstanceWS.Send();
            }
        }

        /// <summary>
        /// Rebuilds Summary from scratch on the main thread. A null entry list leaves it empty.
        /// </summary>
        private void SyncSummary(List<VariableEntry> entries)
        {
            InvokeOnMainThread(() =>
            {
                Summary.Clear();
                if (entries != null)
                {
                    foreach (var i in entries)
                    {
                        Summary.Add(new SummaryEntryViewModel(i));
                    }
                }
                // IsSummaryEmpty is computed from Summary, so bindings must be told explicitly
                // that it may have changed.
                RaisePropertyChanged(() => IsSummaryEmpty);
            });
            if (!IsSummaryLoading && !IsHistoryLoading)
            {
                Initialized = true;
            }
        }

        #endregion Information Section

        private void SyncMainInstance()
        {
            SyncHistory();

            if (!IsSummaryLoading && !IsHistoryLoading)
            {
                Initialized = true;
            }
        }

        #region Detail Section

        public string DetailTitle =>
            Strings.UI_DETAIL;

        /// <summary>
        /// Builds four rows from a worker resume: assigned to, date assigned, due date and
        /// priority. Assigned is the owner's short name plus the team in parentheses. Without an
        /// owner it is the formatted approver list, with the team appended only when the first
        /// approver is a UserDC.
        /// </summary>
        private void SyncDetail(WorkerResumeDC wr)
        {
            var entries = new List<DetailEntry>();
            var assigned = "";
            if (wr.Owner != null)
            {
                assigned = wr.Owner.ShortName;
                if (wr.Team != null)
                {
                    assigned += " (" + wr.Team.Name + ")";
                }
            }
            else
            {
                assigned = UserDC.FormatUserList(wr.Approvers);
                // The first approver is read only when the Approvers list is not empty.
                if (wr.Team != null && wr.Approvers.Any() && wr.Approvers[0] is UserDC)
                {
                    assigned += " (" + wr.Team.Name + ")";
                }
            }
            entries.Add(new DetailEntry(Strings.UI_ASSINGED_TO,
                    assigned));
            string dateAssigned = "";
            // With no update date the row is shown with an empty value.
            if (wr.WorkerInstance.UpdateDate != null)
            {
                var dateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                dateAssigned = dateTimeUtil.FormatDate(wr.WorkerInstance.UpdateDate.Value);
            }
            entries.Add(new DetailEntry(Strings.UI_DATE_ASSIGNED,
                    dateAssigned));
            string dueDate = "";
            if (wr.DueDate != null)
            {
                var now = DateTime.Now;
                var dateTimeUtil = Mvx.IoCProvider.Resolve<IDateTimeUtil>();
                dueDate = dateTimeUtil.FormatDateTime(wr.DueDate.Value);
                // A due date earlier than the current local time gets the overdue suffix appended
                // after the formatted date.
                if (wr.DueDate.Value < now)
                {
                    dueDate += @" (" + Strings.UI_OVERDUE + ")";
                }
            }
            else
            {
                dueDate = Resources.Strings.UI_NO_DUE_DATE;
            }
            entries.Add(new DetailEntry(Strings.UI_DUE_DATE,
                    dueDate));
            // The resume's own priority wins, and the worker instance's CurrentPriority is the
            // fallback. For example, Priority null with CurrentPriority 2 shows TaskPriority 2's
            // label with the indicator on. A resolved value of 0 hides the indicator.
            entries.Add(new DetailEntry(Strings.UI_PRIORITY,
                    ((TaskPriority)(wr.Priority ?? wr.WorkerInstance.CurrentPriority)).ToFriendlyString())
            {
                ShouldShowPriorityIndicator = (wr.Priority ?? wr.WorkerInstance.CurrentPriority) > 0,
                Priority = wr.Priority ?? wr.WorkerInstance.CurrentPriority
            });

            // Details is replaced wholesale, not merged, so rows from an earlier payload never
            // linger.
            Details.Clear();
            foreach (var i in entries)
            {
                Details.Add(i);
            }
            // Recorded so the next GetInstanceWS request targets this resume's step and process.
            // The process id is only overwritten when the step is known.
            _stepId = wr.StepId;
            if (wr.WorkerInstance != null && wr.WorkerInstance.Step != null)
            {
                _processId = wr.WorkerInstance.Step.ProcessId;
            }
        }

        /// <summary>
        /// Builds three rows from a main instance: started by, start date and status. The initiator
        /// gets a self suffix when its Sid equals the Sid in the current user's
        /// FirstFormServerSettings.
        /// </summary>
        private void SyncDetail(MainInstanceDC mi)
        {
            var entries = new List<DetailEntry>();
            var startedBy = mi.Initiator.ShortName;
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings != null && mi.Initiator.Sid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid)
            {
                startedBy += " (" + Strings.UI_SELF + ")";
            }
            entries.Add(new DetailEntry(Strings.UI_STARTED_BY,
                    startedBy));
            string startDate = "";
            if (mi.StartDate.HasValue)
            {
                startDate = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(mi.StartDate.Value);
            }
            entries.Add(new DetailEntry(Strings.UI_START_DATE,
                    startDate));
            entries.Add(new DetailEntry(Strings.UI_STATUS,
                    mi.StatusString));
            Details.Clear();
            foreach (var i in entries)
            {
                Details.Add(i);
            }
        }

        /// <summary>
        /// Builds three rows from a submission. For example, creator X, team T and action A give "X
        /// T - A". Without a team the result is "X - A". A missing priority is shown as
        /// TaskPriority 0.
        /// </summary>
        private void SyncDetail(SubmissionDC submission)
        {
            var entries = new List<DetailEntry>();
            string dateCompleted = "";
            if (submission.DateCreated.HasValue)
            {
                dateCompleted = Mvx.IoCProvider.Resolve<IDateTimeUtil>().FormatDate(submission.DateCreated.Value);
            }
            entries.Add(new DetailEntry(Strings.UI_DATE_COMPLETED,
                    dateCompleted));
            string completedBy = submission.CreatedBy.ShortName;
            if (submission.WorkerResumeArchive?.Team != null)
            {
                completedBy = completedBy + " " + submission.WorkerResumeArchive.Team.Name;
            }
            completedBy = completedBy + " - " + submission.Action;
            entries.Add(new DetailEntry(Strings.UI_COMPLETED_BY,
                    completedBy));
            entries.Add(new DetailEntry(Strings.UI_PRIORITY,
                    ((TaskPriority)(int)submission.Priority.GetValueOrDefault()).ToFriendlyString()));

            Details.Clear();
            foreach (var i in entries)
            {
                Details.Add(i);
            }
            // Uses the submission's own StepId, falling back to the id of its Step object.
            _stepId = submission.StepId ?? submission.Step?.Id;
            if (submission.Step != null)
            {
                _processId = submission.Step.ProcessId;
            }
        }

        #endregion Detail Section

        #region Summary Section

        public string SummaryTitle =>
            Strings.UI_SUMMARY;

        public string EmptySummaryString =>
            Strings.UI_SUMMARY_DATA_EMPTY;

        /// <summary>
        /// Summary.Count is read on each get and never cached, which is why SyncSummary raises this
        /// property after changing Summary.
        /// </summary>
        public bool IsSummaryEmpty =>
            Summary.Count == 0;

        #endregion Summary Section

        #region History Section

        public string HistoryTitle =>
            Strings.UI_TIMELINE;

        public bool ShouldShowProcessStatus =>
            ProcessStatus.Count > 0;

        /// <summary>
        /// Turns MainInstance into the timeline. First it derives a process status entry. It then,
        /// once per MainInstance object, merges histories that share a resume id and flattens all
        /// worker instances' histories. Next it groups them by process, step and instance into
        /// steps with sub-steps and attaches open tasks. Finally it rebuilds ProcessStatus and
        /// Histories on the main thread.
        /// </summary>
        private void SyncHistory()
        {
            // Nothing to show until the instance request has succeeded.
            if (MainInstance == null)
            {
                return;
            }
            // Set process status
            var statusList = new List<ProcessStatusEntry>();
            if (MainInstance.Status != null)
            {
                // Only complete, canceled and the two terminated statuses produce a status entry,
                // and any other value leaves ProcessStatus empty. Both terminated kinds share one
                // label.
                switch (MainInstance.Status)
                {
                    case (int)MainInstanceStatus.Complete:
                        statusList.Add(new ProcessStatusEntry(Strings.UI_PROCESS_COMPLETED, "complete", MainInstance.EndDate?.ToString()));

                        break;
                    case (int)MainInstanceStatus.Canceled:
                        statusList.Add(new ProcessStatusEntry(Strings.UI_PROCESS_CANCELED, "cancelled", MainInstance.EndDate?.ToString()));
                        break;
                    case (int)MainInstanceStatus.TerminatedByError:
                    case (int)MainInstanceStatus.TerminatedByEndEvent:
                        statusList.Add(new ProcessStatusEntry(Strings.UI_PROCESS_TERMINATED, "cancelled", MainInstance.EndDate?.ToString()));
                        break;
                }
            }

            // format only when we haven't format yet.
            if (!MainInstance.HistoryFormatted)
            {
                // The steps below rewrite WorkerInstanceHistories and set Assignees, Uid, SubSteps
                // and grouping lists on the same objects. HistoryFormatted makes them run only
                // once per MainInstance object.
                foreach (var wi in MainInstance.WorkerInstances)
                {
                    var processedWih = new List<WorkerInstanceHistoryDC>();
                    var groupedWih = new Dictionary<string, WorkerInstanceHistoryDC>();
                    foreach (var wih in wi.WorkerInstanceHistories)
                    {
                        // Entries with the same ResumeIdGroup collapse into the first one, whose
                        // Assignees gathers each entry's HistoryTarget, or its Team wrapped in a
                        // Team when there is no target. For example, three entries with group r
                        // targeting users U and V and then only a team T become one entry with
                        // Assignees [U, V, Team(T)].
                        var resId = wih.ResumeIdGroup;

                        // Only group wihs having resume id
                        if (!string.IsNullOrWhiteSpace(resId))
                        {
                            // if we already have a wih to grouped to
                            if (groupedWih.ContainsKey(resId))
                            {
                                if (wih.HistoryTarget == null)
                                {
                                    groupedWih[resId].Assignees.Add(new Team { FormTeamDC = wih.Team });
                                }
                                else
                                {
                                    groupedWih[resId].Assignees.Add(wih.HistoryTarget);
                                }
                            }
                            else // this is the first wih of the resume id
                            {
                                processedWih.Add(wih);
                                groupedWih[resId] = wih;
                                wih.Assignees = new List<object>();
                                if (wih.HistoryTarget == null)
                                {
                                    wih.Assignees.Add(new Team { FormTeamDC = wih.Team });
                                }
                                else
                                {
                                    wih.Assignees.Add(wih.HistoryTarget);
                                }
                            }
                        }
                        else
                        {
                            processedWih.Add(wih);
                            // Ungrouped entries are kept as they are. Only round-robin assignment
                            // entries get an Assignees list, holding the target if one exists.
                            if (wih.Status == "rrobassign")
                            {
                                wih.Assignees = new List<object>();
                                if (wih.HistoryTarget != null)
                                {
                                    wih.Assignees.Add(wih.HistoryTarget);
                                }
                            }
                        }
                    }

                    // The list now holds only ungrouped entries and the first entry of each resume
                    // group.
                    wi.WorkerInstanceHistories = processedWih;
                }

                var allHistory = new List<WorkerInstanceHistoryDC>();
                foreach (var wi in MainInstance.WorkerInstances)
                {
                    allHistory.AddRange(wi.WorkerInstanceHistories);
                };

                // Ascending by finish date, and an entry with no finish date compares greater, so
                // unfinished entries sort to the end.
                allHistory.Sort((x, y) => {
                    if(x.Finishdate == null)
                    {
                        return 1;
                    }
                    if(y.Finishdate == null)
                    {
                        return -1;
                    }
                    return DateTime.Compare(x.Finishdate.Value, y.Finishdate.Value);
                });
                var groupedHistories = new Dictionary<string, int>();
                var sortedHistories = new List<WorkerInstanceHistoryDC>();

                // Walks newest finish first, with unfinished entries before all of them. The first
                // entry seen for a Uid becomes the step, and each older one is appended to its
                // SubSteps and overwrites StepStartDate. For example, entries finished at 10:00
                // (started 9:00) and 12:00 (started 11:30) become one step for the 12:00 entry
                // with StepStartDate 9:00.
                foreach (var wih in allHistory.Reverse<WorkerInstanceHistoryDC>())
                {
                    // Missing process or step ids become 0. For example, ProcessId 3, StepId null
                    // and InstanceId 7 give "p3s0w7".
                    wih.Uid = "p" + wih.ProcessId.GetValueOrDefault() + "s" + wih.StepId.GetValueOrDefault() + "w" + wih.InstanceId;
                    if (groupedHistories.ContainsKey(wih.Uid))
                    {
                        var ewih = sortedHistories[groupedHistories[wih.Uid]];
                        ewih.StepStartDate = wih.StartDate;
                        ewih.SubSteps.Add(wih);
                    }
                    else
                    {
                        groupedHistories[wih.Uid] = sortedHistories.Count;
                        wih.SubSteps = new List<WorkerInstanceHistoryDC>();
                        wih.StepStartDate = wih.StartDate;
                        sortedHistories.Add(wih);
                    }
                }
                foreach (var wih in sortedHistories)
                {
                    if (wih.StepStartDate != null && wih.Finishdate != null)
                    {
                        var diff = wih.Finishdate.Value - wih.StepStartDate.Value;
                        // Unpadded days:hours:minutes:seconds. For example, a span of 1 day, 2
                        // hours, 5 minutes and 9 seconds gives "1:2:5:9".
                        wih.StepElapsedTime = diff.Days + ":" + diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds;
                    }
                    // Sub-steps were collected newest first and are flipped to oldest first.
                    wih.SubSteps.Reverse();
                }

                // Flips the steps back to ascending finish order, with unfinished steps last.
                MainInstance.GroupedHistory = sortedHistories.Reverse<WorkerInstanceHistoryDC>().ToList();
                foreach (var wih in MainInstance.GroupedHistory)
                {
                    // For steps that are neither a start event nor submitted, the worker
                    // instance's resumes that have a form id become the step's tasks. A resume
                    // without its own priority is given the instance's CurrentPriority, which
                    // changes that resume object itself.
                    if (wih.Step.StepType != "startEvent" && wih.Submission == null)
                    {
                        var wi = MainInstance.WorkerInstances.FirstOrDefault(wie => wie.InstanceId == wih.InstanceId);
                        var tasks = new List<WorkerResumeDC>();
                        foreach (var wr in wi.WorkerResumes)
                        {
                            if (wr.FormId.HasValue)
                            {
                                if (!wr.Priority.HasValue) wr.Priority = wi.CurrentPriority;
                                tasks.Add(wr);
                            }
                        }
                        if (tasks.Count > 0)
                        {
                            wih.WorkerResumes = tasks;
                        }
                    }
                }
                // A second ordering of the same steps by their own StartDate, stored beside
                // GroupedHistory.
                MainInstance.GroupedHistoryStartSorted = MainInstance.GroupedHistory.OrderBy(wih => wih.StartDate).ToList();

                MainInstance.HistoryFormatted = true;
            }

            // Bound collections are changed on the main thread.
            InvokeOnMainThread(() =>
            {
                ProcessStatus.Clear();
                foreach (var i in statusList)
                {
                    ProcessStatus.Add(i);
                }
                RaisePropertyChanged(() => ShouldShowProcessStatus);

                Histories.Clear();
                var idx = 0;
                // Iterates newest first. idx counts positions in this reversed order, so idx equal
                // to Count - 1 is the oldest step. Only user tasks are listed, plus a start event
                // when it sits in that oldest position. For example, [start, A, B] of those kinds
                // becomes [B, A, start].
                foreach (var i in MainInstance.GroupedHistory.Reverse<WorkerInstanceHistoryDC>())
                {
                    if (i.Step.StepType == "userTask" || (i.Step.StepType == "startEvent" && idx == MainInstance.GroupedHistory.Count - 1))
                    {
                        Histories.Add(new WorkerInstanceHistoryEntryViewModel(i, MainInstance, CurrentResumeId, CurrentSubmissionId)
                        {
                            BackAction = () =>
                {
                    //New history form needs to clean the highlight
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        // Choosing an entry navigates back only on the Windows platform. Elsewhere
                        // the action does nothing.
                        Back();
                    }
                }
                        });
                    }
                    idx += 1;
                }
                if (Histories.Count > 0)
                {
                    // With a single entry, both flags land on the same item.
                    Histories[0].IsFirstItem = true;
                    Histories[Histories.Count - 1].IsLastItem = true;
                }
            });
        }

        #endregion History Section
    }
}
