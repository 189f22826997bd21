/*
 * Lets the user change or clear the due date of one or more tasks, given either legacy worker
 * resumes or PA task views. A static factory fills one of the two arrays and queues the operation.
 * Start reads the current due dates to fill in a dialog, and the dialog callback checks the chosen
 * date and sends either one bulk request, whose reply goes to the base class's ResponseReceived,
 * or one request per resume. Per-resume replies are counted under a lock, so TaskFinished runs
 * once after the last reply, lists failures by step name and passes the rest to HandleSuccess,
 * whose PostHandleSuccessResumes step writes the new date onto the local items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using static MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    public class EditDueDateOperation : FormsTaskOperation
    {
        #region Static Initializer
        /// <summary>
        /// Legacy factory: only Resumes is set, so Start takes the resume branch and the non-bulk
        /// path can iterate Resumes; the operation is queued before it is returned.
        /// </summary>
        public static EditDueDateOperation EditDueDate(WorkerResumeDC[] resumes)
        {
            EditDueDateOperation op = new EditDueDateOperation
            {
                Resumes = resumes
            };
            op.AddToDefaultQueue();

            return op;
        }

        /// <summary>
        /// PA factory: only PATasks is set, which the PA bulk request reads to build its list of
        /// selected ids.
        /// </summary>
        public static EditDueDateOperation EditDueDate(TaskView[] tasks)
        {
            EditDueDateOperation op = new EditDueDateOperation
            {
                PATasks = tasks
            };
            op.AddToDefaultQueue();

            return op;
        }
        #endregion

        #region Synchronize Callback
        /// <summary>
        /// Guards _counter and _erroringWorkerResumes, which the per-resume response callbacks
        /// update.
        /// </summary>
        private object _counterLock = new object();
        /// <summary>
        /// Resumes whose own request failed; TaskFinished lists them by StepName and removes them
        /// from the set reported as successful.
        /// </summary>
        private List<WorkerResumeDC> _erroringWorkerResumes = new List<WorkerResumeDC>();
        #endregion

        #region Input Parameters
        /// <summary>
        /// Built from the dialog's date plus time of day; sent to the server and copied onto
        /// successful items.
        /// </summary>
        public DateTime DueDate { get; set; }
        /// <summary>
        /// When true, every request sends a null due date and successful items have their DueDate
        /// cleared.
        /// </summary>
        public bool NoDueDate { get; set; }
        #endregion

        protected override TaskNotiicationActionType ActionType => TaskNotiicationActionType.DueDateModified;
        protected override string ToastForMultiTasks => Strings.UI_TASKS_EDIT_DUE_DATE_SUCCESS_FORMATTER;
        protected override string ToastForSingleTask => Strings.UI_TASK_EDIT_DUE_DATE_SUCCESS;

        protected override void Start()
        {
            string message = "";
            DateTime defaultDateTime = DateTime.Now;
            DateTime nullDueDate = DateTime.Now;
            bool multipleDueDates = false;

            if (Resumes != null && Resumes.Length > 0)
            {
                // Example: due dates [A, A, null] give default A; i=1 matches, i=2 maps null to
                // nullDueDate, which differs, so multipleDueDates is set and default falls back to
                // nullDueDate.
                defaultDateTime = Resumes[0].DueDate ?? nullDueDate;
                if (Resumes.Length > 1)
                {
                    for (int i = 1; i < Resumes.Length; i++)
                    {
                        //Compare old task due date with new task due date
                        if ((Resumes[i].DueDate ?? nullDueDate) != defaultDateTime)
                        {
                            multipleDueDates = true;
                        }
                        //Break loop if multiple due dates are found
                        if (multipleDueDates)
                        {
                            // When dates differ, the dialog opens on the current time rather than
                            // on any one task's date.
                            defaultDateTime = nullDueDate;
                            break;
                        }
                    }
                }
            }
            else if (PATasks != null && PATasks.Length > 0)
            {
                defaultDateTime = PATasks[0].DueDate ?? nullDueDate;
                if (PATasks.Length > 1)
                {
                    for (int i = 1; i < PATasks.Length; i++)
                    {
                        //Compare old task due date with new task due date
                        if ((PATasks[i].DueDate ?? nullDueDate) != defaultDateTime)
                        {
                            multipleDueDates = true;
                        }
                        //Break loop if multiple due dates are found
                        if (multipleDueDates)
                        {
                            defaultDateTime = nullDueDate;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Neither array has items, so the operation ends without showing a dialog.
                IsDone = true;
                return;
            }

            bool shouldShowNoDueDate = true;
            if (multipleDueDates)
            {
                // The count adds both arrays' lengths; the factories set only one of them, so this
                // is the number of selected tasks.
                message = string.Format(Strings.UI_MULTIPLE_TASKS_SELECTED_FORMATTER, (Resumes?.Length ?? 0) + (PATasks?.Length ?? 0));
            }
            else if (defaultDateTime == nullDueDate)
            {
                // Every task lacks a due date, so there is nothing to clear and the no-due-date
                // checkbox is hidden.
                message = Strings.UI_NO_DUE_DATE_SPECIFIED;
                shouldShowNoDueDate = false;
            }
            else
            {
                message = Strings.UI_CURRENT_DUE_DATE + ": " + IoCProvider.Resolve<IDateTimeUtil>().FormatDateTime(defaultDateTime);
            }

            // multipleDueDates is passed as the noDueDate argument, so the checkbox starts checked
            // when the tasks' dates differ.
            ShowDialog(message, defaultDateTime, multipleDueDates, shouldShowNoDueDate);
        }

        /// <summary>
        /// Also called again from the past-date error handler, so the user can pick another date
        /// without restarting the operation.
        /// </summary>
        private void ShowDialog(string message, DateTime defaultDateTime, bool noDueDate, bool shouldShowNoDueDate)
        {
            DialogViewPresenter.ShowDialog<EditDueDateDialogResult>(
                new EditDueDateDialogViewModel()
                {
                    Title = Strings.UI_EDIT_DUE_DATE,
                    Message = message,
                    Date = defaultDateTime.Date,
                    Time = defaultDateTime.TimeOfDay,
                    NoDueDate = noDueDate,
                    ShouldShowNoDueDateCheckbox = shouldShowNoDueDate
                },
                result =>
                {
                    if (result.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }

                    // Date holds only the calendar day and Time the time of day, so adding them
                    // rebuilds the full moment.
                    DueDate = result.Date + result.Time;
                    NoDueDate = result.NoDueDate;

                    // The past-date check is skipped when clearing the date; after the error is
                    // dismissed the dialog reopens with the checkbox unchecked and the same
                    // message and default.
                    if (!NoDueDate && DueDate < DateTime.Now)
                    {
                        ShowError(
                            Strings.MSG_DUE_DATE_SET_PAST,
                            (ignore) =>
                            {
                                ShowDialog(message, defaultDateTime, false, shouldShowNoDueDate);
                            });

                        return;
                    }

                    // Segment: Track event (only track due date modification)
                    if (IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                    {
                        // Event properties are only sent when connected to the cloud server with
                        // Segment enabled; "Forms Type" records whether the PA or legacy forms API
                        // is in use.
                        var properties = new Dictionary<string, object>();
                        properties.Add("accountId", IoCProvider.Resolve<ISegmentService>().GroupId);
                        properties.Add("UserId", IoCProvider.Resolve<ISegmentService>().UserId);
                        properties.Add("Type", "Both");
                        properties.Add("RepoId", IoCProvider.Resolve<ISegmentService>().RepositoryId);
                        properties.Add("FormId", IoCProvider.Resolve<ISegmentService>().FormId);
                        properties.Add("Mobile OS", BaseApp.Platform.ToString());
                        var isPA = IoCProvider.Resolve<IUserSettingsManager>().IsPA;
                        properties.Add("Forms Type", isPA ? "PA" : "Legacy");
                        IoCProvider.Resolve<ISegmentUtil>().Track(
                        IoCProvider.Resolve<ISegmentService>().UserId,
                        "EditDueDate",
                        properties,
                        IoCProvider.Resolve<ISegmentService>().AccessKey
                         );
                    }

                    // Bulk-capable servers get a single request for all tasks; otherwise one
                    // request is sent per resume.
                    if (IoCProvider.Resolve<IUserSettingsManager>().FormsSupportBulkActions)
                    {

                        // Both request types are cast to IWebService<List<BulkActionResultDC>> so
                        // they share ResponseReceived; the format uses a 12-hour hour with an
                        // AM/PM marker, so 14:05 becomes "02:05 PM" after the date part.
                        var webService = IoCProvider.Resolve<IUserSettingsManager>().IsPA ?
                            (IWebService<List<BulkActionResultDC>>)new PAEditTaskDueDateWS
                            {
                                RequestData = new TaskDueDateDC
                                {
                                    DueDate = NoDueDate ? null : DueDate.ToString("yyyy-MM-ddThh:mm tt"),
                                    SelectedIds = PATasks.Select(t => t.Id).ToList()
                                }
                            }
                            :
                        new BulkEditDueDateTasksWS
                        {
                            RequestData = new BulkEditDueDateTasksRequest
                            {
                                dueDate = NoDueDate ? null : DueDate.ToString("yyyy-MM-ddThh:mm tt"),
                                resumeIds = ResumeIdString
                            }
                        };
                        webService.AddIndicator(this);
                        webService.AddResponseCallback(ResponseReceived);
                        webService.Send();
                    }
                    else
                    {
                        // The per-resume path reads only Resumes.
                        CallEditDueDateWebService();
                    }
                }
                    );
        }
        private string _spinnerDialogToken;
        private int _counter;
        private void CallEditDueDateWebService()
        {
            // The token is kept so whichever path closes the spinner first can null it and the
            // other skips closing it again.
            _spinnerDialogToken = ShowProgressDialog("", "");
            lock (_counterLock)
            {
                // The counter is set to the full count before any request is sent, so an early
                // reply cannot bring it to zero while later requests are still being queued.
                _counter = Resumes.Length;
                _erroringWorkerResumes.Clear();
            }

            foreach (var workerResume in Resumes)
            {
                var webService = new EditDueDateTaskWS
                {
                    RequestData = new EditDueDateTaskRequest
                    {
                        dueDate = NoDueDate ? null : DueDate.ToString("yyyy-MM-ddThh:mm tt"),
                        id = workerResume.ResumeId // Use Form Resume Id
                    },
                    Id = workerResume.ResumeId // Use Form Resume Id
                };
                // With several resumes, per-request alerts are turned off so failures are reported
                // together in one message by TaskFinished.
                if (Resumes.Length > 1)
                {
                    webService.ShouldShowAlert = false;
                }
                webService.AddIndicator(this);
                webService.AddResponseCallback(
                    (response) =>
                    {
                        lock (_counterLock)
                        {
                            _counter--;
                            if (response.HasError)
                            {
                                _erroringWorkerResumes.Add(workerResume);
                                // When the only task fails, the spinner is closed and the method
                                // returns before TaskFinished, after marking the operation done.
                                if (Resumes.Length == 1)
                                {
                                    if (_spinnerDialogToken != null)
                                    {
                                        CloseDialog(_spinnerDialogToken);
                                        _spinnerDialogToken = null;
                                    }
                                    IsDone = true;
                                    return;
                                }
                            }
                            // Whichever reply arrives last, success or failure, brings the counter
                            // to zero and calls TaskFinished exactly once.
                            if (_counter == 0)
                            {
                                TaskFinished();
                            }
                        }
                    });
                webService.Send();
            }
        }
        /// <summary>
        /// Closes the spinner, reports failures once, then reports success for the remaining
        /// resumes and ends the operation.
        /// </summary>
        private void TaskFinished(bool checkForError = true)
        {

            if (_spinnerDialogToken != null)
            {
                CloseDialog(_spinnerDialogToken);
                _spinnerDialogToken = null;
            }

            if (checkForError && _erroringWorkerResumes.Count > 0)
            {
                ShowError(
                    Strings.MSG_EDIT_DUE_DATE_FAILED + string.Join("\n", _erroringWorkerResumes.Select(wr => wr.StepName)),
                    (ignore) =>
                    {
                        // After the error is dismissed it re-enters with checking off, so the
                        // successful resumes are still handled and IsDone is set.
                        TaskFinished(checkForError: false);
                    }
                 );
                return;
            }

            // Example: three resumes with one failure leave two resumes passed to HandleSuccess.
            var successResumes = Resumes.Except(_erroringWorkerResumes).ToList();
            HandleSuccess(successResumes, null);
            IsDone = true;
        }

        /// <summary>
        /// Copies the new due date, or null when it was cleared, onto each successful resume or PA
        /// task, so local lists show the change without a reload.
        /// </summary>
        protected override void PostHandleSuccessResumes()
        {
            base.PostHandleSuccessResumes();

            if (SuccessResumes != null && SuccessResumes.Count > 0)
            {
                foreach (var r in SuccessResumes)
                {
                    r.DueDate = NoDueDate ? null : (DateTime?)DueDate;
                }
            }
            if (SuccessTasks != null && SuccessTasks.Count > 0)
            {
                foreach (var t in SuccessTasks)
                {
                    t.DueDate = NoDueDate ? null : (DateTime?)DueDate;
                }
            }
        }

    }
}
