/*
 * Base for operations that act on a batch of tasks through a web service and report the outcome. A
 * subclass Start sends the request with this object as indicator, so StartIndicating shows a
 * progress dialog. The matching ResponseReceived overload then closes it, splits the results into
 * successes and failures, and groups the failures by error code into one message. Successes go to
 * HandleSuccess, from the ShowError callback when there were failures. PostHandleSuccessResumes
 * shows a toast and publishes a TaskNotificationMessage that carries the subclass ActionType.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;

using Obnevio.Mobile.Core.Model.BusinessLayer;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    [BuildOwnQueue(1)]
    public abstract class FormsTaskOperation : ConcurrentOperation, IWebServiceIndicator
    {
        /// <summary>
        /// Token of the open progress dialog, null when none is open; whichever of StopIndicating
        /// or ResponseReceived runs first closes the dialog and clears the token, so it is not
        /// closed twice.
        /// </summary>
        private string _loadingDialogToken;

        public WorkerResumeDC[] Resumes { get; set; }

        public TaskView[] PATasks { get; set; }

        /// <summary>
        /// Set by HandleSuccess to the part of Resumes the server reported as successful; null
        /// until then.
        /// </summary>
        public List<WorkerResumeDC> SuccessResumes { get; set; }

        public List<TaskView> SuccessTasks { get; set; }

        protected abstract TaskNotiicationActionType ActionType { get; }

        protected abstract string ToastForSingleTask { get; }

        protected abstract string ToastForMultiTasks { get; }

        /// <summary>
        /// Handles the TaskResponseDC reply, which identifies only regular resumes, so the PATasks
        /// lists in ErrorTasks stay empty here. On HasError nothing is reported or handled, but
        /// IsDone is still set.
        /// </summary>
        protected virtual void ResponseReceived(IWebService<TaskResponseDC> response)
        {
            if (!string.IsNullOrWhiteSpace(_loadingDialogToken))
            {
                CloseDialog(_loadingDialogToken);
                _loadingDialogToken = null;
            }
            if (!response.HasError)
            {
                // Success got from response data
                var successResumes = Resumes.Where(r => response.ResponseData.Successes != null && response.ResponseData.Successes.Contains(r.ResumeId)).ToList();
                // log failed resumes if any
                if (response.ResponseData.Failures != null && response.ResponseData.Failures.Count > 0)
                {
                    // Each failure entry is read as resume id, error code, message, and entries
                    // shorter than three are skipped. Entries sharing a code form one group that
                    // keeps the first message: ["r1","E1","Locked"] and ["r2","E1","Busy"] give
                    // group E1 with message Locked and resumes r1 and r2.
                    Dictionary<string, ErrorTasks> dict = new Dictionary<string, ErrorTasks>();
                    foreach (var entry in response.ResponseData.Failures)
                    {
                        if (entry.Length >= 3)
                        {
                            if (!dict.ContainsKey(entry[1]))
                            {
                                dict.Add(entry[1], new ErrorTasks { Code = entry[1], Message = entry[2], Resumes = new List<WorkerResumeDC>(), PATasks = new List<TaskView>() });
                            }
                            // An id not found in Resumes still creates the group, which is then
                            // listed with its message but no step names.
                            var task = Resumes.FirstOrDefault(r => r.ResumeId == entry[0]);
                            if (task != null)
                            {
                                dict[entry[1]].Resumes.Add(task);
                            }
                        }
                    }
                    // Successes are handled only inside this callback, so the toast and the list
                    // notification follow the error dialog.
                    ShowError(GenerateErrorString(dict), (_) =>
                    {
                        HandleSuccess(successResumes, null);
                    });
                }
                else
                {
                    HandleSuccess(successResumes, null);
                }
            }
            IsDone = true;
        }

        /// <summary>
        /// Handles bulk replies, one BulkActionResultDC per task. A null ResponseData skips all
        /// reporting but still marks the operation done.
        /// </summary>
        protected virtual void ResponseReceived(IWebService<List<BulkActionResultDC>> response)
        {
            if (!string.IsNullOrWhiteSpace(_loadingDialogToken))
            {
                CloseDialog(_loadingDialogToken);
                _loadingDialogToken = null;
            }
            if (response.ResponseData != null)
            {
                // Success got from response data
                var successes = response.ResponseData.Where(res => res.IsSuccess)?.ToList();
                // ResumeId holds either a resume id or a PA task id as text, so it is matched
                // against both arrays; whichever array is null yields a null list. Example:
                // PATasks 7 and 9 with a success result for "7" give successTasks containing task
                // 7.
                var successResumeIds = successes.Select(res => res.ResumeId)?.ToList();
                var successResumes = Resumes?.Where(r => successResumeIds.Contains(r.ResumeId))?.ToList();
                var successTasks = PATasks?.Where(r => successResumeIds.Contains(r.Id.ToString()))?.ToList();

                if (response.ResponseData.Any(res => !res.IsSuccess))
                {
                    // log failed resumes if any
                    Dictionary<string, ErrorTasks> dict = new Dictionary<string, ErrorTasks>();
                    var errorResponses = response.ResponseData.Where(res => !res.IsSuccess);
                    foreach (var entry in errorResponses)
                    {
                        // A failure that lacks either a code or a message is left out of the
                        // dialog text.
                        if (entry.ErrorCode != null && entry.ErrorMessage != null)
                        {
                            if (!dict.ContainsKey(entry.ErrorCode))
                            {
                                dict.Add(entry.ErrorCode, new ErrorTasks { Code = entry.ErrorCode, Message = entry.ErrorMessage, Resumes = new List<WorkerResumeDC>(), PATasks = new List<TaskView>() });
                            }
                            // IsPA picks which array the failed id is looked up in, the same
                            // choice GenerateErrorString makes when it reads step names.
                            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                            {
                                var task = PATasks.FirstOrDefault(r => r.Id.ToString() == entry.ResumeId);
                                if (task != null)
                                {
                                    dict[entry.ErrorCode].PATasks.Add(task);
                                }
                            }
                            else
                            {
                                var task = Resumes.FirstOrDefault(r => r.ResumeId == entry.ResumeId);
                                if (task != null)
                                {
                                    dict[entry.ErrorCode].Resumes.Add(task);
                                }
                            }
                        }
                    }
                    ShowError(GenerateErrorString(dict), (_) =>
                    {
                        HandleSuccess(successResumes, successTasks);
                    });
                }
                else
                {
                    HandleSuccess(successResumes, successTasks);
                }
            }
            IsDone = true;
        }

        /// <summary>
        /// Builds one line per error code: the message, a colon, then the distinct step names
        /// joined by commas. Example: group E1, message Locked, two tasks on step Review gives
        /// "Locked:Review"; a further group adds another line after a newline.
        /// </summary>
        protected virtual string GenerateErrorString(Dictionary<string, ErrorTasks> dict)
        {
            // construct error message string
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
            {
                var errorMessage = string.Join("\n", dict.Values.Select<ErrorTasks, string>(tasks => tasks.Message + ":" + string.Join(",", tasks.PATasks.Select(r => r.StepName).Distinct())));
                return errorMessage;
            }
            else
            {
                var errorMessage = string.Join("\n", dict.Values.Select<ErrorTasks, string>(tasks => tasks.Message + ":" + string.Join(",", tasks.Resumes.Select(r => r.StepName).Distinct())));
                return errorMessage;
            }
        }

        /// <summary>
        /// Stores the successes before PostHandleSuccessResumes runs so that overrides can read
        /// them from the properties.
        /// </summary>
        protected virtual void HandleSuccess(List<WorkerResumeDC> successResumes, List<TaskView> successTasks)
        {
            SuccessResumes = successResumes;
            SuccessTasks = successTasks;
            PostHandleSuccessResumes();
        }

        protected virtual void PostHandleSuccessResumes()
        {
            // Resume ids and PA task ids go into one list, which serves both the toast count and
            // the notification.
            var toastResumeIds = new List<string>();

            if (SuccessResumes != null)
            {
                toastResumeIds.AddRange(SuccessResumes.Select(r => r.ResumeId));
            }

            if (SuccessTasks != null)
            {
                toastResumeIds.AddRange(SuccessTasks.Select(t => t.Id.ToString()));
            }

            // With no successes, no toast is shown and no message is published. With more than one
            // id, the count is formatted into the multi-task text: three ids give
            // ToastForMultiTasks with 3.
            if (toastResumeIds.Count == 0)
            {
                return;
            }

            // show toast message for claim success
            ShowToast(toastResumeIds.Count > 1 ? string.Format(ToastForMultiTasks, toastResumeIds.Count) : ToastForSingleTask, ToastType.Default, ToastDuration.Long);
            // notify the task list view
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new TaskNotificationMessage(this) { ResumeIds = toastResumeIds, Type = ActionType });
        }

        public void StartIndicating(IWebService ws)
        {
            // The web service calls this when the request starts, and the token is kept so the
            // dialog can be closed later.
            _loadingDialogToken = ShowProgressDialog("", "");
        }

        public void StopIndicating(IWebService ws)
        {
            if (!string.IsNullOrWhiteSpace(_loadingDialogToken))
            {
                CloseDialog(_loadingDialogToken);
                _loadingDialogToken = null;
            }
        }

        /// <summary>
        /// Comma-joined resume ids for the request; both a null Resumes and an empty one give an
        /// empty string.
        /// </summary>
        protected string ResumeIdString
        {
            get
            {
                if (Resumes == null)
                {
                    return string.Empty;
                }
                return string.Join(",", Resumes.Select(r => r.ResumeId));
            }
        }

        /// <summary>
        /// One group per error code, collecting the resumes or PA tasks that failed with it so
        /// their step names can be listed.
        /// </summary>
        protected class ErrorTasks
        {
            public string Code { get; set; }

            public string Message { get; set; }

            public List<WorkerResumeDC> Resumes { get; set; }

            public List<TaskView> PATasks { get; set; }
        }
    }
}
