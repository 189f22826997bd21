/*
 * Turns a push notification's JSON into a view model and acts on it. Initialize parses the
 * envelope, then parses the inner Message into one of two Forms task shapes (chosen by platform)
 * or into repository entry parameters, and sets Title and Text from it. NeedVisualNotification
 * decides whether the notification should be shown. ProcessNotification reacts in the background:
 * it polls forms and keeps offline copies of tasks, drafts and entries in step. OpenNotification
 * navigates to the task's form. Call Initialize first, because NeedVisualNotification,
 * ProcessNotification and OpenNotification all read Contract or the message fields it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model;
using System.Windows.Input;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.ViewModel.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.ViewModel
{
    public class NotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Parsed envelope. It is null until Initialize runs, and it stays null if the JSON was the
        /// literal null.
        /// </summary>
        public NotificationContract Contract = null;
        /// <summary>
        /// Set only on iOS for Forms task topics. Other platforms fill FormsTaskMessage instead, so
        /// one Initialize call fills at most one of the two.
        /// </summary>
        public CompactFormsTaskParameter CompactFormsTaskMessage;
        public FormsTaskParameters FormsTaskMessage;
        /// <summary>
        /// Set for any topic starting with "Entry.", whatever the Application value is.
        /// </summary>
        public EntryParameters RepoEntryMessage;
        public string Title { get; set; }
        public string Text { get; set; }

        public void Initialize(string message)
        {
            // Deserializes the envelope, then hands it to the contract overload so both entry
            // points share one parsing path.
            NotificationContract contract = JsonConvert.DeserializeObject<NotificationContract>(message);
            Initialize(contract);
        }

        public void Initialize(NotificationContract contract)
        {
            Contract = contract;
            if (Contract != null)
            {
                // Task messages are parsed only when Application names Forms and Topic begins with
                // "Task.". Topic must be non-null, or StartsWith throws.
                if (Contract.Application == RegisteredApplication.LFForms.ToString() &&
                   Contract.Topic.StartsWith("Task."))
                {
                    // The iOS payload uses the compact shape, with owner SID, resume id and
                    // submission id at its top level. The full shape keeps them under Task.
                    if (BaseApp.Platform == PlatformType.iOS)
                    {
                        CompactFormsTaskMessage = JsonConvert.DeserializeObject<CompactFormsTaskParameter>(contract.Message);
                        Title = CompactFormsTaskMessage.Title;
                        Text = CompactFormsTaskMessage.Text;
                    }
                    else
                    {
                        FormsTaskMessage = JsonConvert.DeserializeObject<FormsTaskParameters>(contract.Message);
                        Title = FormsTaskMessage.Title;
                        Text = FormsTaskMessage.Text;
                    }
                }
                else if (Contract.Topic.StartsWith("Entry."))
                {
                    RepoEntryMessage = JsonConvert.DeserializeObject<EntryParameters>(contract.Message);
                    Title = RepoEntryMessage.ActivityType;
                    Text = RepoEntryMessage.EntryIdList.ToString();
                }
            }
        }

        public bool ShouldIgnoreNotification
        {
            get
            {
                // Never filters anything, so every notification is kept.
                return false;
            }
        }

        public bool NeedVisualNotification
        {
            get
            {
                // True only for NewTask or ReassignTask topics addressed to the task's owner. For
                // example, a ReassignTask whose owner SID differs from RecipientSid gives false.
                // Entry notifications and instances with no parsed task message fall through to
                // false.
                if (CompactFormsTaskMessage != null)
                {
                    return (Contract.Topic == FormsTopic.Task.NewTask ||
                        Contract.Topic == FormsTopic.Task.ReassignTask)
                        && CompactFormsTaskMessage.OwnerSid == Contract.RecipientSid;
                }
                else if (FormsTaskMessage != null)
                {
                    return (Contract.Topic == FormsTopic.Task.NewTask ||
                        Contract.Topic == FormsTopic.Task.ReassignTask) &&
                        FormsTaskMessage.Task.TaskOwner.Sid == Contract.RecipientSid;
                } 
                return false;
            }
        }

        /// <summary>
        /// Each read builds a new MvxCommand around the parameterless ProcessNotification.
        /// </summary>
        public ICommand ProcessNotificationCommand => new MvxCommand(ProcessNotification);

        void ProcessNotification()
        {
            // Matches on the "Task" and "Entry" prefixes without the dot. Each branch does nothing
            // unless the matching service is logged in.
            if (Contract.Topic.StartsWith("Task"))
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
                {
                    // Poll gets no completion callback. The offline check runs as soon as the Poll
                    // call returns.
                    Mvx.IoCProvider.Resolve<IFormManager>().Poll(null);

                    CheckNewTaskForMakeOffline();
                }
            }
            else if (Contract.Topic.StartsWith("Entry"))
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                {
                    CheckNewEntryForMakeOffline();
                }
            }
        }

        /// <summary>
        /// A callback overload. Task topics take the task path only when forms are logged in.
        /// done is passed to Poll on the task path and called directly on every other path.
        /// </summary>
        public void ProcessNotification(Action done)
        {
            if (Contract.Topic.StartsWith("Task") && Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
            {
                Mvx.IoCProvider.Resolve<IFormManager>().Poll(done);

                CheckNewTaskForMakeOffline();
            }
            else if (Contract.Topic.StartsWith("Entry"))
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn)
                {
                    CheckNewEntryForMakeOffline();
                }
                // done runs whether or not the repository is logged in, after any entry sync call
                // has returned.
                if (done != null)
                    done();
            }
            else
            {
                if (done != null)
                    done();
            }
        }
        /// <summary>
        /// Keeps offline form data in step with a task notification. Nothing happens unless
        /// automatic offline document sync is enabled.
        /// </summary>
        void CheckNewTaskForMakeOffline()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments)
            {
                return;
            }
            if (Contract.Topic == FormsTopic.Task.NewTask || Contract.Topic == FormsTopic.Task.ReassignTask ||
                Contract.Topic == FormsTopic.Task.ClaimTask)
            {
                // Only tasks owned by the current forms user are fetched. For the message shape
                // that was not parsed, the null-conditional read yields null, so that side of the
                // test fails whenever the user's SID is set.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid ==
                    CompactFormsTaskMessage?.OwnerSid
                    || Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid ==
                    FormsTaskMessage?.Task.TaskOwner?.Sid)
                {
                    // Requests the worker resume with its worker and instance details. The resume
                    // id comes from whichever message shape was parsed.
                    var command = new GetWorkerResumeWS
                    {
                        Id = CompactFormsTaskMessage == null ? FormsTaskMessage.Task.ResumeId : CompactFormsTaskMessage.ResumeId,
                        WorkerResumeMode = "all",
                        WorkerResumeFields = "all",
                        WorkerMode = "all",
                        WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                        InstanceMode = "all",
                        InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId,dataAdminRights"
                    };
                    // Registered before Send so the handler is in place when the response arrives.
                    command.AddResponseCallback(response =>
                    {
                        if (!response.HasError && Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportOfflineForms)
                        {
                            // When auto-offline is supported, only steps flagged AutoOffline true
                            // are downloaded; a missing instance, step or flag skips the download.
                            // When it is not supported, every successfully fetched task is made
                            // offline.
                            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormsSupportAutoOffline &&  //Auto Offline
                                response.ResponseData.WorkerInstance?.Step?.AutoOffline != true)
                            {
                                return;
                            }

                            // Downloads the task for offline use against the current form URL.
                            // Both callbacks only log, and only when a logger is registered.
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(response.ResponseData, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FormUrl, () =>
                            {
                                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                                {
                                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(
                                        $"Task {response.ResponseData.StepName} {response.ResponseData.Instance.BPName} {response.ResponseData.Instance.ID} download success", "");
                                }
                            }, (error) =>
                            {
                                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                                {
                                    Mvx.IoCProvider.Resolve<INLogUtil>().Info(
                                        $"Task {response.ResponseData.StepName} {response.ResponseData.Instance.BPName} {response.ResponseData.Instance.ID} download fail {error.ToString()}", "");
                                }
                            }, null);
                        }
                    });
                    command.Send();
                }
            }

            // A draft saved elsewhere triggers a resync of that one draft. SubmissionId must have
            // a value, because .Value throws on an empty nullable.
            if (Contract.Topic == FormsTopic.Task.SaveDraft)
            {
                var draftid = CompactFormsTaskMessage == null ? FormsTaskMessage.Task.SubmissionId.Value : CompactFormsTaskMessage.SubmissionId.Value;
                Obnevio.Mobile.Core.Operation.OfflineOperation.OfflineSyncDraftOperation.OfflineSyncAsOnlineDraftChanged(new List<int> { draftid });
            }

            // A cancelled, deleted or completed draft is dropped locally. The first offline
            // instance with that draft id owned by the current forms user is removed, and nothing
            // happens if none matches.
            if (Contract.Topic == FormsTopic.Task.CancelDraft || Contract.Topic == FormsTopic.Task.DeleteDraft || Contract.Topic == FormsTopic.Task.CompleteTask)
            {
                var draftid = CompactFormsTaskMessage == null ? FormsTaskMessage.Task.SubmissionId.Value : CompactFormsTaskMessage.SubmissionId.Value;
                FormInstanceEntity instance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAllOfflineFormInstances().FirstOrDefault(
                    ins => ins.DraftId == draftid && ins.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
                if (instance != null)
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveFormInstance(instance.Id);
            }


        }


        /// <summary>
        /// Mirrors the task check for repository entries, behind the same auto-sync setting.
        /// </summary>
        private void CheckNewEntryForMakeOffline()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments)
            {
                return;
            }
            // Entry changes resync only the ids listed in the message, and SyncAll calls the
            // boolean overload instead. Any other entry topic does nothing.
            if (Contract.Topic == RepoTopic.Entry.DeleteEntry || Contract.Topic == RepoTopic.Entry.ModifyEntry ||
                Contract.Topic == RepoTopic.Entry.CopyEntry || Contract.Topic == RepoTopic.Entry.MoveEntry ||
                Contract.Topic == RepoTopic.Entry.RestoreEntry)
            {
                Obnevio.Mobile.Core.Operation.OfflineOperation.OfflineSyncOperation.OfflineSync(RepoEntryMessage.EntryIdList);
            }
            else if (Contract.Topic == RepoTopic.Entry.SyncAll)
            {
                Obnevio.Mobile.Core.Operation.OfflineOperation.OfflineSyncOperation.OfflineSync(false, false);
            }

        }

        /// <summary>
        /// Each read builds a new command wrapping OpenNotification.
        /// </summary>
        public ICommand OpenNotificationCommand => new MvxCommand(OpenNotification);

        void OpenNotification()
        {
            // With forms logged in, opens the task's worker resume form, preferring the compact
            // message. Entry notifications have neither message, so nothing happens.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn)
            {
                if (CompactFormsTaskMessage != null)
                {
                    this.NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter()
                    {
                        Type = FormType.WorkerResume,
                        ResumeId = CompactFormsTaskMessage.ResumeId,
                        Title = Title
                    }, null);

                }
                else if (FormsTaskMessage != null)
                {
                    // Task?. gives a null ResumeId rather than throwing when the payload has no
                    // Task.
                    this.NavigatePublic<FormViewModel, FormViewModelParameter>(new FormViewModelParameter()
                    {
                        Type = FormType.WorkerResume,
                        ResumeId = FormsTaskMessage.Task?.ResumeId,
                        Title = Title
                    }, null);
                }

            }
            else if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn)
            {
                // When no user is logged in at all, OpenNotification is queued to rerun after
                // login. A user logged in but not to forms gets no action.
                Mvx.IoCProvider.Resolve<IContextManager>().AddPostLoginAction(OpenNotification);
            }
        }
    }
}
