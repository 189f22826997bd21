/*
 * Reassigns form tasks to other approvers, either in one bulk request or as one request per task,
 * and reports the outcome through the base class's success handling. A factory sets the targets
 * (legacy approvers, PA user ids or a PA team id), the comment and the draft flag, and queues the
 * operation. Start first sends an analytics event when the app is connected to the cloud with
 * tracking on. If bulk actions are supported it then sends one bulk request. Otherwise
 * CallWebService sends one request per resume, and a lock-guarded counter and error list collect
 * the replies until ReassignTaskFinished either shows the failures or passes the successful
 * resumes to HandleSuccess.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    public class ReassignTasksOperation : FormsTaskOperation
    {
        /// <summary>
        /// Invoked with this operation from PostHandleSuccessResumes, before the base handling. It
        /// is not reached on the early return for a single failing task.
        /// </summary>
        public Action<ReassignTasksOperation> CompleteAction;

        /// <summary>
        /// Token of the spinner opened by CallWebService. It is set to null once closed, so the
        /// single-failure path and ReassignTaskFinished close the dialog only once.
        /// </summary>
        private String _spinnerDialogToken;

        protected override TaskNotiicationActionType ActionType => TaskNotiicationActionType.Reassign;
        /// <summary>
        /// Number of per-resume replies still outstanding. It is reset to Resumes.Length in
        /// CallWebService and touched only under _counterLock, because replies can arrive
        /// concurrently.
        /// </summary>
        private int _counter;
        private object _counterLock = new object();
        /// <summary>
        /// Resumes whose reply had an error. They are listed by step name in the failure message
        /// and removed from Resumes to form the success list.
        /// </summary>
        private List<WorkerResumeDC> _erroringWorkerResumes = new List<WorkerResumeDC>();

        protected override string ToastForMultiTasks => Strings.UI_TASKS_REASSIGN_SUCCESS_FORMATTER;

        protected override string ToastForSingleTask => Strings.UI_TASK_REASSIGN_SUCCESS;



        public List<ApproverDC> Approvers { get; set; }
        /// <summary>
        /// Each PA factory sets only one of PAApproverIds and PATeamApproverId. The other stays
        /// null and is sent as null in the PA request.
        /// </summary>
        public List<Guid> PAApproverIds { get; set; }
        public Guid? PATeamApproverId { get; set; }
        public String Comment { get; set; }

        public bool KeepDraft { get; set; }

        /// <summary>
        /// Only this factory sets Resumes and Approvers, which both the legacy bulk request and
        /// CallWebService read.
        /// </summary>
        public static ReassignTasksOperation ReassignTasks(WorkerResumeDC[] resumes, List<ApproverDC> approvers, string comment, bool keepDraft)
        {
            //WS Call
            var reassignTasksOperation = new ReassignTasksOperation
            {
                Resumes = resumes,
                Approvers = approvers,
                Comment = comment,
                KeepDraft = keepDraft,
            };

            reassignTasksOperation.AddToDefaultQueue();

            return reassignTasksOperation;
        }

        public static ReassignTasksOperation ReassignTasksToUsers(TaskView[] tasks, List<Guid> approverIds, string comment, bool keepDraft)
        {
            //WS Call
            var reassignTasksOperation = new ReassignTasksOperation
            {
                PATasks = tasks,
                PAApproverIds = approverIds,
                Comment = comment,
                KeepDraft = keepDraft
            };

            reassignTasksOperation.AddToDefaultQueue();

            return reassignTasksOperation;
        }

        public static ReassignTasksOperation ReassignTasksToTeam(TaskView[] tasks, Guid? teamApproverId, string comment, bool keepDraft)
        {
            //WS Call
            var reassignTasksOperation = new ReassignTasksOperation
            {
                PATasks = tasks,
                PATeamApproverId = teamApproverId,
                Comment = comment,
                KeepDraft = keepDraft
            };

            reassignTasksOperation.AddToDefaultQueue();

            return reassignTasksOperation;
        }

        protected override void Start()
        {
            // The analytics event is sent before either request path and has no effect on the
            // reassignment. Type is always Both, and Forms Type reflects IsPA.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud &&
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, object> traits = new Dictionary<string, object>();
                traits.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                traits.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                traits.Add("Type", "Both");
                traits.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                traits.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                traits.Add("Mobile OS", BaseApp.Platform.ToString());
                var isPA = Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA;
                traits.Add("Forms Type", isPA ? "PA" : "Legacy");

                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "ReassignTask", traits,
                    Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            // With bulk support, one request carries every task and the shared ResponseReceived
            // handles the reply. The return skips the per-resume path.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportBulkActions)
            {
                IWebService<List<BulkActionResultDC>> webservice;
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    webservice = new PAReassignTaskWS
                    {
                        RequestData = new ReassignTaskDC
                        {
                            SelectedIds = PATasks.Select(task => task.Id).ToList(),
                            Assignees = PAApproverIds,
                            TeamId = PATeamApproverId,
                            KeepDraft = KeepDraft,
                            Message = Comment
                        }
                    };
                } else
                {
                    webservice = new BulkReassignTasksWS
                    {
                        RequestData = new BulkReassignTasksRequest
                        {
                            resumeIds = ResumeIdString,
                            Comment = Comment,
                            approvers = Approvers,
                            keepDraft = KeepDraft,
                        }
                    };
                }

                webservice.AddIndicator(this);
                webservice.AddResponseCallback(ResponseReceived);
                webservice.Send();

                return;
            }

            CallWebService();

        }

        public void CallWebService()
        {
            _spinnerDialogToken = ShowProgressDialog("", "", null);
            lock (_counterLock)
            {
                // The count and error list are reset before any request of this run is sent, so
                // every reply decrements a count that already includes it.
                _counter = Resumes.Length;
                _erroringWorkerResumes.Clear();
            }

            foreach (var workerResume in Resumes)
            {
                var webservice = new ReassignTaskWS
                {
                    RequestData = new ReassignTaskRequest
                    {
                        approvers = Approvers,
                        Comment = Comment,
                    },
                    Id = workerResume.ResumeId
                };
                // With several resumes, per-request alerts are turned off and failures are
                // reported together by ReassignTaskFinished. A single request keeps its own alert.
                if (Resumes.Length > 1)
                {
                    webservice.ShouldShowAlert = false;
                }
                webservice.AddResponseCallback((response) =>
                {
                    lock (_counterLock)
                    {
                        _counter--;
                        if (response.HasError)
                        {
                            _erroringWorkerResumes.Add(workerResume);
                            // With a single task, a failure closes the spinner and returns early,
                            // so ReassignTaskFinished is never reached and the operation is
                            // marked done here.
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
                        // Only the reply that brings the count to zero sees zero here, and the
                        // check runs under the lock, so ReassignTaskFinished is called once. For
                        // example, with three resumes where the second fails, the count goes 3, 2,
                        // 1, 0, and the last reply finishes the run with one erroring resume.
                        if (_counter == 0)
                        {
                            ReassignTaskFinished(true);
                        }
                    }
                });
                webservice.Send();


            }
        }
        private void ReassignTaskFinished(bool checkForError = true)
        {
            if (_spinnerDialogToken != null)
            {
                CloseDialog(_spinnerDialogToken);
                _spinnerDialogToken = null;
            }

            // On the first pass with errors, the message lists each failed step name on its own
            // line. Dismissing it re-enters this method with checkForError false, so the success
            // path then runs for the rest, for example two of three resumes.
            if (checkForError && _erroringWorkerResumes.Count > 0)
            {
                ShowError(Strings.MSG_REASSIGN_FAILED +
                          string.Join("\n", _erroringWorkerResumes.Select(wr => wr.StepName)), (ignore) =>
                          {
                              ReassignTaskFinished(false);
                          });
            }
            else
            {
                // Except keeps the resumes that are not in the error list, and as a set operation
                // it also drops duplicate entries.
                List<WorkerResumeDC> successResumes = Resumes.Except(_erroringWorkerResumes).ToList();

                this.HandleSuccess(successResumes, null);

                IsDone = true;
            }
        }

        protected override void PostHandleSuccessResumes()
        {
            // Successfully reassigned resumes with a positive DraftId are announced as discarded
            // drafts. Resumes without a draft are left out of DraftIds.
            if (SuccessResumes != null && SuccessResumes.Count > 0)
            {
                //Draft discarded
                if (SuccessResumes.Any(r => r.DraftId.HasValue && r.DraftId.Value > 0))
                {
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DraftNotificationMessage(this)
                    {
                        TaskReassigned = true,
                        DraftsDiscarded = true,
                        DraftIds = SuccessResumes.Where(r => r.DraftId > 0).Select(r => r.DraftId.Value).ToArray()
                    });
                }
            }

            // CompleteAction runs before the base class's post-success steps.
            CompleteAction?.Invoke(this);
            base.PostHandleSuccessResumes();
        }

    }
}
