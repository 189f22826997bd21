/*
 * Asks the user to confirm releasing one or more claimed tasks, given either legacy worker resumes
 * or PA task views, and then sends the release request. A static factory fills one of the two
 * arrays and queues the operation. Start builds the confirmation text from draft state and the
 * first task's approvers, shows the dialog and, unless it is canceled, sends one bulk or legacy
 * request whose reply goes to the base class's ResponseReceived. The dialog's KeepDraft choice is
 * carried only by the bulk requests.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using static MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    /// <summary>
    /// usage: UnclaimTaskOperation.ReleaseTasks(resumes);
    /// </summary>
    public class UnclaimTaskOperation : FormsTaskOperation
    {
        #region Static Initializer
        /// <summary>
        /// Legacy factory: sets only Resumes, so Start and the requests use the resume ids.
        /// </summary>
        public static UnclaimTaskOperation ReleaseTasks(WorkerResumeDC[] resumes)
        {
            UnclaimTaskOperation op = new UnclaimTaskOperation
            {
                Resumes = resumes
            };
            op.AddToDefaultQueue();

            return op;
        }

        /// <summary>
        /// PA factory: sets only PATasks, which the PA bulk request turns into selected ids.
        /// </summary>
        public static UnclaimTaskOperation ReleaseTasks(TaskView[] tasks)
        {
            UnclaimTaskOperation op = new UnclaimTaskOperation
            {
                PATasks = tasks
            };
            op.AddToDefaultQueue();

            return op;
        }
        #endregion

        protected override void Start()
        {

            string message = "";

            // Resumes count a draft only when its id is positive, while PA tasks count any draft
            // id; PATasks is read only when Resumes is null.
            bool hasPausedDrafts = (Resumes != null)
                ? Resumes.Any(r => r.DraftId.HasValue && r.DraftId.Value > 0)
                : PATasks.Any(r => r.DraftId.HasValue);

            // If drafts exist but the server cannot keep them, the text warns that they will be
            // discarded; otherwise the dialog offers a keep-draft checkbox instead.
            if (hasPausedDrafts && !IoCProvider.Resolve<IUserSettingsManager>().FormsSupportKeepingDrafts)
            {
                message = Strings.UI_UNCLAIM_DISCARD_DRAFT_WARNING + "\n";
            }

            if (Resumes != null)
            {
                // With several tasks only a generic confirmation is shown; the approver details
                // below describe just the single task.
                if (Resumes.Length > 1)
                {
                    message += Strings.UI_UNCLAIM_CONFIRMATION;
                }
                else if (Resumes[0].Approvers.Count == 1 && Resumes[0].Approvers[0] is Team)
                {
                    // The type test looks at the only approver, but the team name shown comes from
                    // the resume's Team property.
                    message += string.Format(Strings.UI_RELEASE_BACK_TO_TEAM_FORMATTER, Resumes[0].Team.Name);
                }
                else
                {
                    // Approvers that are not UserDC are skipped, so approvers [user, team] list
                    // only the user's short name.
                    var userList = new List<string>();
                    foreach (var approver in Resumes[0].Approvers)
                    {
                        if (approver is UserDC u)
                        {
                            userList.Add(u.ShortName);
                        }
                    }
                    message += Strings.UI_RELEASE_BACK_TO_USERS + "\n" + string.Join("\n", userList);
                }
            }
            else if (PATasks != null)
            {
                if (PATasks.Length > 1)
                {
                    message += Strings.UI_UNCLAIM_CONFIRMATION;
                }
                else if (!string.IsNullOrEmpty(PATasks[0].TeamName))
                {
                    // A PA task is treated as team-owned whenever it has a non-empty TeamName,
                    // whatever its approvers are.
                    message += string.Format(Strings.UI_RELEASE_BACK_TO_TEAM_FORMATTER, PATasks[0].TeamName);
                }
                else
                {
                    var userList = new List<string>();
                    foreach (var approver in PATasks[0].Approvers)
                    {
                        userList.Add(approver.DisplayName);
                    }
                    message += Strings.UI_RELEASE_BACK_TO_USERS + "\n" + string.Join("\n", userList);
                }
            }


            // The checkbox text is plural when more than one task is selected, and KeepDraft
            // starts checked.
            DialogViewPresenter.ShowDialog<ReleaseTaskConfirmDialogResult>(
                new ReleaseTaskConfirmDialogViewModel()
                {
                    Title = Strings.UI_CONFIRM,
                    Message = message,
                    KeepDraftText = (Resumes?.Length > 1 || PATasks?.Length > 1) ? Strings.UI_KEEP_EXISTING_DRAFTS : Strings.UI_KEEP_EXISTING_DRAFT,
                    KeepDraft = true,
                    ShouldShowKeepDraftCheckbox = hasPausedDrafts && IoCProvider.Resolve<IUserSettingsManager>().FormsSupportKeepingDrafts
                },
                result =>
                {
                    // Canceling ends the operation with no request and no tracking event.
                    if (result.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }

                    // Segment: Track event (only track task release)
                    if (IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                    {
                        // The event is sent only when connected to the cloud server with Segment
                        // enabled, and records whether PA or legacy forms are in use.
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
                        "ReleaseTask",
                        properties,
                        IoCProvider.Resolve<ISegmentService>().AccessKey
                         );
                    }

                    if (IoCProvider.Resolve<IUserSettingsManager>().FormsSupportBulkActions)
                    {

                        // Both bulk request types are cast to the same interface so one callback
                        // handles either reply.
                        var webService = IoCProvider.Resolve<IUserSettingsManager>().IsPA
                            ? (IWebService<List<BulkActionResultDC>>)new PAReleaseTaskWS
                            {
                                RequestData = new ReleaseTaskDC
                                {
                                    SelectedIds = PATasks.Select(t => t.Id).ToList(),
                                    KeepDraft = result.KeepDraft
                                }
                            }
                            : new BulkReleaseTasksWS
                            {
                                RequestData = new BulkReleaseTasksRequest
                                {
                                    ResumeIds = ResumeIdString,
                                    KeepDraft = result.KeepDraft
                                }
                            };

                        webService.AddResponseCallback(ResponseReceived);
                        webService.AddIndicator(this);
                        webService.Send();
                    }
                    else
                    {
                        // Servers without bulk actions get all resume ids in one string and
                        // receive no keep-draft flag.
                        var releaseWebService = new UnclaimTasksWS
                        {
                            RequestData = new SimpleDC
                            {
                                String = ResumeIdString
                            }
                        };
                        releaseWebService.AddResponseCallback(ResponseReceived);
                        releaseWebService.AddIndicator(this);
                        releaseWebService.Send();
                    }
                });
        }

        /// <summary>
        /// Used by the base class to choose the notification type and the single or multiple
        /// success toast.
        /// </summary>
        protected override TaskNotiicationActionType ActionType => TaskNotiicationActionType.Release;
        protected override string ToastForSingleTask => Strings.UI_TASK_UNCLAIM_SUCCESS;
        protected override string ToastForMultiTasks => Strings.UI_TASKS_UNCLAIM_SUCCESS_FORMATTER;
    }
}
