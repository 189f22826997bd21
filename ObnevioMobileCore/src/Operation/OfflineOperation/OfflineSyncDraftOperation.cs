/*
 * Reconciles the offline form, draft-form and task instances stored on the device with the user's
 * drafts and worker resumes on the first form server. A static factory picks the candidate
 * instances and enqueues the operation. Start then fetches auto-offline business processes,
 * drafts, forms and worker resumes, in that order, and SyncAllAsync classifies each candidate:
 * some are deleted or deprecated at once and the rest are sorted into upload, download, conflict
 * and worker-resume lists. Conflicts are settled by a dialog, uploads run as submission operations
 * whose callbacks report back, and downloads are awaited one after another. Once every upload and
 * download has been counted, Finish refreshes task worker resumes and re-reads drafts to stamp
 * sync dates and report results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Operation.FormOperation;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Network;

namespace Obnevio.Mobile.Core.Operation.OfflineOperation
{
    /// <summary>
    /// Operation for one sync pass, with its own queue attribute limited to one. Each factory below
    /// builds a new object, fills the candidate list and flags, and adds it to the default queue.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(maxCount: 1)]
    class OfflineSyncDraftOperation : ConcurrentOperation
    {
        /// <summary>
        /// Outcome of classifying one offline instance in SyncAllAsync. The switch there queues
        /// Upload for both upload and worker-resume refresh, deletes on DeleteOffline, marks and
        /// may remove on Deprecated, and only lists the others.
        /// </summary>
        enum HandleType
        {
            Upload,
            Download,
            Conflict,
            DeleteOffline,
            DeleteOnline,
            DoNothing,
            Deprecated,
            SyncWR
        }

        /// <summary>
        /// Server data for this run. Later lookups by id or resume id search only these lists. The
        /// draft cache is narrowed by ExtractDownloadableDrafts before classification, so most
        /// draft lookups see only downloadable drafts.
        /// </summary>
        List<WorkerResumeDC> onlineWorkerResumeDCList = new List<WorkerResumeDC>();
        List<DraftDC> onlineDraftDCList = new List<DraftDC>();
        List<FormDC> onlineFormDCList = new List<FormDC>();
        List<BusinessProcessDC> onlineBusinessProcessList = new List<BusinessProcessDC>();

        /// <summary>
        /// Maps a plain form instance to the draft id the server returned when its upload
        /// succeeded; filled in the upload callback.
        /// </summary>
        Dictionary<FormInstanceEntity, int> draftIdsToSyncDict = new Dictionary<FormInstanceEntity, int>();

        /// <summary>
        /// Candidate instances for this run, set by the factory methods. Only these are classified
        /// in SyncAllAsync and scanned by GetFormsAsync for form ids.
        /// </summary>
        public List<FormInstanceEntity> _offlineInstanceList = new List<FormInstanceEntity>();
        /// <summary>
        /// Work lists filled by classification and the conflict dialog. The upload and download
        /// counts here are the totals that instanceSyncFinished waits for.
        /// </summary>
        List<FormInstanceEntity> _uploadInstanceList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _conflictInstanceList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _downloadInstanceList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _SyncWRInstanceList = new List<FormInstanceEntity>();

        /// <summary>
        /// Results, filled as each upload callback or download finishes. Succeeded plus failed in
        /// each direction is compared with the work lists to decide when the run is complete.
        /// </summary>
        List<FormInstanceEntity> _failedUploadList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _failedDownloadList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _succeedUploadList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _succeedDownloadList = new List<FormInstanceEntity>();
        List<FormInstanceEntity> _succeedSyncWRList = new List<FormInstanceEntity>();
        /// <summary>
        /// Draft ids that have no local instance yet. SyncAllAsync makes these offline before it
        /// classifies the candidates, and GetFormsAsync requests their forms.
        /// </summary>
        List<int> _newCreatedDraftIdList = new List<int>();

        /// <summary>
        /// Ids of instances whose upload has been submitted but has not reported back. The list is
        /// static, so a later run classifies them DoNothing. Entries leave through
        /// instanceSyncFinished, or all at once through clearInProgressSync.
        /// </summary>
        static List<int> _inProgressInstanceIdList = new List<int>();
        /// <summary>
        /// True when the user asked for the sync. It bypasses the auto-sync setting in Start and
        /// turns on the result toasts and error dialogs.
        /// </summary>
        bool isManualSyncRunning = false;

        /// <summary>
        /// True only for a sync built by OfflineSync. Together with the manual flag it runs the
        /// upload-all, cleanup and save-all steps in Start.
        /// </summary>
        bool isGlobalSyncRunning = false;

        /// <summary>
        /// Incremented by every upload callback, whether the upload succeeded or failed.
        /// </summary>
        int SyncedCount = 0;

        /// <summary>
        /// The user's time zone, read in Start before SyncAllAsync. IsOfflineDraftChanged and
        /// UpdateSyncDate both depend on it.
        /// </summary>
        string timezone;

        /// <summary>
        /// Full sync over every stored offline instance. With isManualSync false, Start goes on
        /// only when the auto-sync setting is on. With true, it also runs the upload-all, cleanup
        /// and save-all steps first.
        /// </summary>
        public static OfflineSyncDraftOperation OfflineSync(bool isManualSync = false)
        {
            var offlineFormManager = Mvx.IoCProvider.Resolve<IOfflineFormManager>();
            var offlineFormSyncOper = new OfflineSyncDraftOperation()
            {
                _offlineInstanceList = offlineFormManager.GetAllOfflineFormInstances().ToList(),
                isManualSyncRunning = isManualSync,
                isGlobalSyncRunning = true
            };
            offlineFormSyncOper.AddToDefaultQueue();
            return offlineFormSyncOper;
        }

        /// <summary>
        /// Handles drafts that changed on the server. Ids with a local instance become candidates;
        /// the others go to the new-draft list so that SyncAllAsync can create offline copies. Both
        /// flags are false, so Start exits unless auto-sync is enabled. Example: for ids {5, 8}
        /// with only 5 stored locally, there is one candidate and the new-draft list is {8}.
        /// </summary>
        public static OfflineSyncDraftOperation OfflineSyncAsOnlineDraftChanged(List<int> draftIds)
        {
            var offlineFormManager = Mvx.IoCProvider.Resolve<IOfflineFormManager>();
            var offlineFormCreateOper = new OfflineSyncDraftOperation();

            List<FormInstanceEntity> _formInstanceList = new List<FormInstanceEntity>();
            // This local shadows the field of the same name and is copied onto the new operation
            // below.
            List<int> _newCreatedDraftIdList = new List<int>();

            foreach (var draftId in draftIds)
            {
                var draftInstance = offlineFormManager.GetOfflineFormInstanceFromDraftId(draftId);
                if (draftInstance != null)
                {
                    _formInstanceList.Add(draftInstance);
                }
                else
                {
                    _newCreatedDraftIdList.Add(draftId);
                }
            }
            offlineFormCreateOper._offlineInstanceList = _formInstanceList;
            offlineFormCreateOper._newCreatedDraftIdList = _newCreatedDraftIdList;
            offlineFormCreateOper.isManualSyncRunning = false;
            offlineFormCreateOper.isGlobalSyncRunning = false;
            offlineFormCreateOper.AddToDefaultQueue();
            return offlineFormCreateOper;
        }

        /// <summary>
        /// Manual sync of instances the caller already holds. The flags bypass the auto-sync
        /// setting but skip the upload-all and cleanup steps of a full sync.
        /// </summary>
        public static OfflineSyncDraftOperation OfflineSyncMannuallyFromOfflineInstances(List<FormInstanceEntity> entries)
        {
            var offlineFormSyncOper = new OfflineSyncDraftOperation()
            {
                _offlineInstanceList = entries,
                isManualSyncRunning = true,
                isGlobalSyncRunning = false
            };
            offlineFormSyncOper.AddToDefaultQueue();
            return offlineFormSyncOper;
        }

        /// <summary>
        /// Manual sync started from online task entries, each mapped to its stored local instance.
        /// An entry with a worker resume, directly or on its draft, is looked up as a task
        /// instance. A draft without one is looked up as a form instance. Entries with neither, or
        /// with no local match, are dropped.
        /// </summary>
        public static OfflineSyncDraftOperation OfflineSyncMannuallyFromOnlineInstances(List<TaskEntry> entries)
        {

            List<TaskInstanceEntity> _taskInstanceList = new List<TaskInstanceEntity>();
            List<FormInstanceEntity> _draftList = new List<FormInstanceEntity>();

            foreach (var entry in entries)
            {
                if (entry.WorkerResume != null)
                {
                    TaskInstanceEntity taskInstance = getTaskInstanceEntityFromTaskEntry(entry);
                    if (taskInstance != null)
                    {
                        _taskInstanceList.Add(taskInstance);
                    }
                }
                else if (entry.Draft != null)
                {
                    if (entry.Draft.Entity.WorkerResume != null)
                    {
                        TaskInstanceEntity taskInstance = getTaskInstanceEntityFromTaskEntry(entry);
                        if (taskInstance != null)
                        {
                            _taskInstanceList.Add(taskInstance);
                        }
                    }
                    else
                    {
                        FormInstanceEntity formInstance = getFormInstanceEntityFromTaskEntry(entry);
                        if (formInstance != null)
                        {
                            _draftList.Add(formInstance);
                        }
                    }
                }
            }

            // Plain drafts come before task instances, so classification and upload visit them in
            // that order.
            List<FormInstanceEntity> _formInstanceList = _draftList.Concat(_taskInstanceList).ToList();
            var offlineFormSyncOper = new OfflineSyncDraftOperation()
            {
                _offlineInstanceList = _formInstanceList,
                isManualSyncRunning = true,
                isGlobalSyncRunning = false
            };
            offlineFormSyncOper.AddToDefaultQueue();
            return offlineFormSyncOper;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it; completion is signalled only
        /// through IsDone and the sync notification messages.
        /// </summary>
        protected override async void Start()
        {
            // Ends at once when no form server is logged in, or when auto-sync is off and the user
            // did not request the run.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormLoggedIn || (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments && !isManualSyncRunning))
            {
                IsDone = true;
                return;
            }

            try
            {
                // Raises the running flag and publishes a notification so that listeners can read
                // it. The same pair runs again after the try block, with the flag cleared.
                Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning = true;
                Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormSyncNotificationMessage(this));

                // Reset cache data in each sync
                onlineWorkerResumeDCList.Clear();
                onlineDraftDCList.Clear();
                onlineFormDCList.Clear();
                onlineBusinessProcessList.Clear();

                    // Only a manual full sync does these steps first. It pushes pending local
                    // submissions (not inside an app extension, and only on Wi-Fi when that
                    // setting is on), removes outdated forms if configured, and waits for all
                    // forms to be saved offline.
                    if (isManualSyncRunning && isGlobalSyncRunning)
                    {
                        if (!BaseApp.IsExtension)
                        {
                            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly || Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected)
                            {
                                Mvx.IoCProvider.Resolve<IOfflineFormManager>().UploadAll();
                            }
                        }

                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms)
                        {
                            await Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveOutedatedFormsAsync();
                        }

                        await OfflineSaveAllFormsOperation.SaveAll().WaitUntilFinished();
                    }

                    // Each fetch is blocked on with Wait, so the fetches run strictly in order.
                    // GetFormsAsync reads onlineDraftDCList for new draft ids, so the drafts must
                    // be loaded before the forms.
                    var getAutomatedBusinessProcessesResult = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAutoOfflineBusinessProcessesAsync();
                    getAutomatedBusinessProcessesResult.Wait();
                    onlineBusinessProcessList = getAutomatedBusinessProcessesResult.Result;

                    var getDraftsResult = GetDraftsAsync();
                    getDraftsResult.Wait();
                    onlineDraftDCList = getDraftsResult.Result;
                    // Null means the server call failed. GetDraftsAsync has already cleared the
                    // running flag and set IsDone, so returning here skips the shared ending
                    // below.
                    if (onlineDraftDCList == null)
                    {
                        return;
                    }

                    // GetFormsAsync returns an empty list rather than null on failure, so the run
                    // goes on with no online forms to compare against.
                    var getFormsResult = GetFormsAsync();
                    getFormsResult.Wait();
                    onlineFormDCList = getFormsResult.Result;

                    var getWorkerResumesResult = GetWorkerResumesAsync();
                    getWorkerResumesResult.Wait();
                    onlineWorkerResumeDCList = getWorkerResumesResult.Result;
                    // As with drafts, null means the failure was already handled, and
                    // GetWorkerResumesAsync has also shown the error.
                    if (onlineWorkerResumeDCList == null)
                    {
                        return;
                    }

                    // Narrowing needs both the business processes and the worker resumes, so it
                    // comes after both fetches. Every later lookup through the draft cache sees
                    // only the narrowed list.
                    onlineDraftDCList = ExtractDownloadableDrafts();

                    // Owner SIDs are filled in before classification because IsForCurrentUser
                    // decides which instances take part.
                    UpdateFormUserIdForOfflineForms();

                    // Get the user's current time zone
                    var offlineFormManager = Mvx.IoCProvider.Resolve<IOfflineFormManager>();
                    // The time zone must be known before classification, since
                    // IsOfflineDraftChanged converts sync dates with it.
                    timezone = await offlineFormManager.GetUserTimeZone();

                    await SyncAllAsync();
                    // Shown once SyncAllAsync returns. By then downloads have been awaited, but
                    // upload callbacks may not have fired yet.
                    ShowToast(Strings.UI_SYNC_DONE, ToastType.Default, ToastDuration.Long);
            }
            catch (Exception e)
            {
                // Exceptions from the fetches, classification or the conflict dialog land here;
                // the running flag is still cleared below.
                ShowError(e.Message, null);

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Offline Form Sync]] Error: {e.Message}", "");
                }
            }

            Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning = false;
            Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormSyncNotificationMessage(this));
            // IsDone can become true while submissions from uploadToOnline are still pending;
            // their callbacks later drive Finish.
            IsDone = true;
        }

        async Task SyncAllAsync()
        {

            // First, offline copies are created for drafts that had no local instance. An id is
            // skipped when it is not in the narrowed draft list or when its form was not fetched.
            // A draft tied to a worker resume is made offline through that worker resume, any
            // other through the draft itself.
            foreach (var draftId in _newCreatedDraftIdList)
            {
                DraftDC onlineDraft = onlineDraftDCList.FirstOrDefault(ins => ins.Id == draftId);
                if (onlineDraft != null)
                {
                    FormDC formDC = onlineFormDCList.FirstOrDefault(ins => ins.Id == onlineDraft.FormId);
                    if (formDC != null)
                    {
                        if (onlineDraft.WorkerResume != null)
                        {
                            var err = Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOfflineAsync(onlineDraft.WorkerResume, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl, formDC);
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Task {onlineDraft.WorkerResume.StepName} {onlineDraft.WorkerResume.Instance.BPName} {onlineDraft.WorkerResume.Instance.ID} async download {(err == null ? "success" : ("fail " + err.ToString()))}", "");
                            }
                        }
                        else
                        {
                            var err = Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOfflineAsync(onlineDraft, Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl, formDC);
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {onlineDraft.DraftName} {onlineDraft.BusinessProcessName} {onlineDraft.Id} sync download {(err == null ? "success" : ("fail " + err.ToString()))}", "");
                            }
                        }
                    }
                }
            }

            // Filter out the form instances and make offline date online sync date compare for inividua forms
            foreach (var instance in _offlineInstanceList)
            {
                //Check does it need sync
                HandleType type = HandleType.DoNothing;

                // The checks run in a fixed order and the first match wins. Validated, in-flight,
                // other-server and foreign non-new instances are left alone before expiry is
                // tested; only then does the instance's kind pick the comparison. Example: a plain
                // instance created offline with no draft id and a blank SID passes the owner check
                // because it is new. It is not expired, since IsExpired returns false for other
                // owners, and CheckOfflineForm sends it to Upload.
                if (instance.Validated)   // form instances already validated locally
                {
                    type = HandleType.DoNothing;
                }
                else if (_inProgressInstanceIdList.Contains(instance.Id))   //form instances waitign to be Syncronized in the background
                {
                    type = HandleType.DoNothing;
                }
                else if (!IsForCurrentFormServer(instance))  //if instances linked to different form sever
                {
                    type = HandleType.DoNothing;
                }
                else if (!IsForCurrentUser(instance) && !IsNewCreatedOfflineForm(instance))   
                // if instances belong to others + if instance is not new created/not draft
                {
                    type = HandleType.DoNothing;
                }
                else if (IsExpired(instance)) //Expired offline instances
                {
                    // IsExpired calls MarkAsDeprecated with false on instances it does not expire,
                    // so it has a side effect on every instance that reaches this test.
                    type = HandleType.Deprecated;
                }
                else if (instance is TaskInstanceEntity)    //task
                {
                    // A task instance goes through the draft comparison when it carries a draft
                    // id, otherwise through the worker-resume comparison.
                    var taskInstance = instance as TaskInstanceEntity;
                    type = CheckOfflineTask(taskInstance);
                }
                else if (instance is DraftFormInstanceEntity)    //draftform
                {
                    var draftInstance = instance as DraftFormInstanceEntity;
                    type = CheckOfflineDraftForm(draftInstance);
                }
                else   //form
                {
                    // A plain form instance is uploaded when it has no draft id, otherwise
                    // compared with its draft.
                    var formInstance = instance;
                    type = CheckOfflineForm(formInstance);
                }

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Info($"offline instance {instance.DisplayName}, {instance.DetailText} HandleType: {type.ToString()} going to sync", "");
                }

                switch (type)
                {
                    // An upload also queues a worker-resume refresh, so a task's stored worker
                    // resume can be updated after the upload.
                    case HandleType.Upload:
                        _uploadInstanceList.Add(instance);
                        _SyncWRInstanceList.Add(instance);
                        break;
                    case HandleType.Download:
                        _downloadInstanceList.Add(instance);
                        break;
                    case HandleType.Conflict:
                        _conflictInstanceList.Add(instance);
                        break;
                    // Deletion and deprecation happen during classification. These instances never
                    // enter the upload or download lists, so they play no part in completion
                    // counting.
                    case HandleType.DeleteOffline:
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Delete offline instance {instance.Id} {instance.DisplayName} - {instance.DetailText}", "");
                        }
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveFormInstance(instance.Id);
                        break;
                    case HandleType.Deprecated:
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Deprecate offline instance {instance.Id} {instance.DisplayName} - {instance.DetailText}", "");
                        }
                        // The instance is flagged, and its whole offline form is also removed when
                        // automatic removal of offline forms is on.
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().MarkAsDeprecated(instance, true);
                        if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoRemoveOfflineForms)
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveOffline(instance.OfflineFormId);
                        }
                        break;
                    case HandleType.SyncWR:
                        _SyncWRInstanceList.Add(instance);
                        break;
                    default:
                        break;
                }
            }
            // The dialog method also starts all uploads and downloads, so every instance must be
            // classified before it runs.
            await ShowDialogForInstanceConflictAsync();
        }

        /// <summary>
        /// Removes every candidate whose draft id is not among the online draft ids, comparing by
        /// id only.
        /// </summary>
        void RemoveCompletedDrafts()
        {
            IEnumerable<int> onlineDraftIds = onlineDraftDCList.Select(draftDc => draftDc.Id);
            foreach (var instance in _offlineInstanceList)
            {

                if (!onlineDraftIds.Contains((int)instance.DraftId))
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().RemoveFormInstance(instance.Id);
            }
        }

        /// <summary>
        /// Fetches the user's auto-offline worker resumes; on a server error it returns null and
        /// ends the operation itself.
        /// </summary>
        async Task<List<WorkerResumeDC>> GetWorkerResumesAsync()
        {
            List<WorkerResumeDC> workerResumeDCs = new List<WorkerResumeDC>();

            // Asks only for worker resumes assigned to the current user and marked auto-offline,
            // with all resume fields. The result can then be matched by ResumeId and carries
            // FormId and DraftId.
            var ws = new GetWorkerResumesWS
            {
                FilterByAssignedUsers = "self",
                InstanceMode = "all",
                InstanceFields = "id,bpName,processId,initiator,startDate,endDate,status,title,currentStepNames,lastUpdateTime,bpId",
                SortThenBy = "date_des",
                WorkerMode = "all",
                Limit = -1,
                Offline = "onlyAutoOffline",
                WorkerFields = "status,instanceId,updateDate,currentPriority,updateTimeagoDate",
                WorkerResumeMode = "all",
                WorkerResumeFields = "all",
            };

            // The result is read after SendAsync completes, so this callback is expected to have
            // set it by then. On error it also does the ending Start would do, because Start
            // returns early on null.
            ws.AddResponseCallback(new ResponseCallBack<WorkerResumeDCListResponse>((response) =>
            {
                if (!response.HasError)
                {
                    workerResumeDCs = response.ResponseData.WorkerResumeDCList;
                }
                else
                {
                    workerResumeDCs = null;
                    ShowError(response.Error.Message, null);
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning = false;
                    Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormSyncNotificationMessage(this));
                        IsDone = true;
                }
            }));

            await ws.SendAsync();

            return workerResumeDCs;
        }

        /// <summary>
        /// Returns all the user's drafts; on error it returns null and ends the operation itself.
        /// </summary>
        async Task<List<DraftDC>> GetDraftsAsync()
        {
            // Requests the user record with all drafts and their worker resumes; no user fields
            // are needed.
            string serverSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
            List<DraftDC> drafts = new List<DraftDC>();

            var ws = new GetUserWS
            {
                Sid = serverSid,
                DraftMode = "all",
                UserFields = "none",
                WorkerResumeFields = "all",
                WorkerResumeMode = "all"
            };

            // On failure this shows no error, unlike GetWorkerResumesAsync. It only clears the
            // running flag, notifies listeners and ends the operation, and Start then returns on
            // null.
            ws.AddResponseCallback(new ResponseCallBack<UserDC>((response) =>
            {
                if (!response.HasError)
                {
                    drafts = response.ResponseData.Drafts;
                }
                else
                {
                    drafts = null;
                    Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsFormSyncRunning = false;
                    Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormSyncNotificationMessage(this));
                    IsDone = true;
                }
            }));

            await ws.SendAsync();

            return drafts;
        }

        /// <summary>
        /// Builds one request entry per distinct form id, first from the candidates' stored offline
        /// forms and then from new draft ids. An entry carries the worker resume id of the first
        /// task seen for that form, or an empty string. Example: a plain instance followed by a
        /// task instance of form 12 gives one entry for 12 with an empty resume id. It must run
        /// after the draft cache is loaded.
        /// </summary>
        public async Task<List<FormDC>> GetFormsAsync()
        {
            List<int> processedFormIds = new List<int>();
            List<FormWorker> formWorkers = new List<FormWorker>();
            //Add all aggregate formids
            foreach (var instance in _offlineInstanceList)
            {
                // A candidate whose offline form record is missing adds nothing to the request.
                OfflineFormEntity offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(instance.OfflineFormId);
                if (offlineForm != null)
                {
                    if (!processedFormIds.Contains(offlineForm.FormId))
                    {
                        processedFormIds.Add(offlineForm.FormId);
                        if (offlineForm is OfflineTaskEntity)
                        {
                            formWorkers.Add(new FormWorker() { FormId = offlineForm.FormId.ToString(), WorkerResumeId = (offlineForm as OfflineTaskEntity).WorkerResumeId });
                        }
                        else
                        {
                            formWorkers.Add(new FormWorker() { FormId = offlineForm.FormId.ToString(), WorkerResumeId = "" });
                        }
                    }
                }
            }

            // New draft ids are looked up in the draft list before it is narrowed, since Start
            // narrows it only after this fetch.
            foreach (var draftId in _newCreatedDraftIdList)
            {
                DraftDC draftdc = onlineDraftDCList.FirstOrDefault(dft => dft.Id == draftId);
                if (draftdc != null)
                {
                    int formId = (int)draftdc.FormId;
                    if (!processedFormIds.Contains(formId))
                    {
                        processedFormIds.Add(formId);
                        formWorkers.Add(new FormWorker() { FormId = draftdc.FormId.ToString(), WorkerResumeId = draftdc.WorkerResume != null ? draftdc.WorkerResume.ResumeId : "" });
                    }
                }
            }

            var ws = new GetMultiFormWS
            {
                RequestData = formWorkers,
                FormFields = "all",
                Fields = "all",
                FieldFields = "all",
                FieldRules = "all",
                LookupRules = "all",
                LookupRuleFields = "all",
                ShouldShowAlert = false
            };

            // On error the list stays empty and IsDone is set, but Start does not check for this
            // and continues.
            List<FormDC> forms = new List<FormDC>();
            ws.AddResponseCallback(new ResponseCallBack<List<FormDC>>((response) =>
            {
                if (!response.HasError)
                {
                    forms = response.ResponseData;
                }
                else
                {
                    IsDone = true;
                }
            }));

            await ws.SendAsync();

            return forms;
        }

        /// <summary>
        /// Returns the stored worker resume only when the offline form is a task. Plain forms and
        /// missing records give null, which is how callers tell tasks from forms.
        /// </summary>
        WorkerResumeDC getWorkerResumeDCFromOfflineFormId(int offlineFormId)
        {
            var instanceOfflineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(offlineFormId);
            if (instanceOfflineForm is OfflineTaskEntity)
            {
                var taskOfflineForm = instanceOfflineForm as OfflineTaskEntity;
                return taskOfflineForm.WorkerResume;
            }
            return null;
        }

        /// <summary>
        /// Looks up the instance's draft in the current draft cache, which is the narrowed list
        /// once Start has filtered it. Returns null when the instance has no draft id or the draft
        /// is not listed.
        /// </summary>
        DraftDC getDraftDCFromOfflineFormInstance(FormInstanceEntity instance)
        {
            if (!instance.DraftId.HasValue)
            {
                return null;
            }
            return onlineDraftDCList.FirstOrDefault(dftDc => dftDc.Id == instance.DraftId);
        }

        /// <summary>
        /// Static so the manual factory can call it before an operation exists. It takes the resume
        /// id from the entry's worker resume, or failing that from its draft's worker resume. It
        /// then finds the offline task stored for the current server URL and returns the current
        /// user's first task instance of it, or null when no task is stored.
        /// </summary>
        static TaskInstanceEntity getTaskInstanceEntityFromTaskEntry(TaskEntry entry)
        {
            var workerResumeId = entry.WorkerResume?.ResumeId ?? entry.Draft.Entity.WorkerResume.ResumeId;
            var formRepo = new OfflineTaskRepository();
            var taskEntity = formRepo.GetEntity(Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl, workerResumeId);
            if (taskEntity == null)
            {
                return null;
            }
            var formInstanceRepo = new OfflineTaskInstanceRepository();
            var instanceEntites = formInstanceRepo.GetEntities()
                .Where(instance => instance.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
            return instanceEntites.FirstOrDefault(instance => instance.OfflineFormId == taskEntity.Id);
        }

        /// <summary>
        /// Searches both the plain and the draft-form instance stores for an instance with the
        /// entry's draft id and the current user's SID.
        /// </summary>
        static FormInstanceEntity getFormInstanceEntityFromTaskEntry(TaskEntry entry)
        {
            var instanceEntites = new OfflineFormInstanceRepository().GetEntities().Concat(new OfflineDraftFormInstanceRepository().GetEntities());
            return instanceEntites.FirstOrDefault(formInstance => formInstance.DraftId == entry.Draft.Entity.Id && formInstance.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid);
        }

        //This call records the needed call for later call back for async http call use case
        void uploadToOnline()
        {
            // Each submission reports back through its CompleteAction; this method returns without
            // waiting for any of them.
            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Need to download: {string.Join(",", _uploadInstanceList.Select(i => i.Id))}", "");
            }

            foreach (var forminstance in _uploadInstanceList)
            {
                // Attachments are loaded on the listed copy, but a new copy is read from the
                // manager, and that copy is the one submitted and saved.
                forminstance.LoadFileList();
                FormInstanceEntity instance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineFormInstance(forminstance.Id);
                if (instance != null)
                {
                    // Marked in flight before it is submitted, so another run classifies it
                    // DoNothing until instanceSyncFinished clears it.
                    _inProgressInstanceIdList.Add(forminstance.Id);
                    OfflineFormSubmissionOperation.Submit(instance, true).CompleteAction = (OfflineFormSubmissionOperation oper) =>
                    {
                        // Save the response formid and draftid info
                        SyncedCount++;
                        if (oper.Success)
                        {
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info("FormInstance" + forminstance.DisplayName + " sync uploadToOnline success", "");
                            }
                            _succeedUploadList.Add(instance);

                            

                            // Only a plain form instance takes the server's new draft id. That
                            // makes the next run compare it as a draft instead of returning Upload
                            // again. Draft and task instances keep their ids, and a zero draft id
                            // changes nothing.
                            if (!(instance is DraftFormInstanceEntity) && !(instance is TaskInstanceEntity) && oper.DraftId != 0)
                            {                                
                                instance.DraftId = oper.DraftId;
                                draftIdsToSyncDict.Add(instance, oper.DraftId);
                            }

                            // Stamping the offline sync time makes IsOfflineDraftChanged treat the
                            // instance as unchanged until LastModified passes this time.
                            instance.LastSyncDateOffline = DateTime.UtcNow;
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                        }
                        else
                        {
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info("FormInstance" + forminstance.DisplayName + " uploadToOnline fail " + oper.Error.Message, "");
                            }
                            // The failure is recorded on the listed copy and the error message is
                            // saved on the new copy. The listing is refreshed so the message can
                            // appear.
                            _failedUploadList.Add(forminstance);
                            instance.ErrorMessage = oper.Error.Message;
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                            Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));
                        }

                        // Called on both paths, so completion counting sees every upload that
                        // reached submission.
                        instanceSyncFinished(instance);
                    };

                }
            }
        }

        //Refresh personal info to the latest one
        async Task downloadToOfflineAsync()
        {
            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Need to download: {string.Join(",", _downloadInstanceList.Select(i => i.Id))}", "");
            }

            // Downloads run one after another. The worker-resume path is tried first, matching a
            // task's stored worker resume to the online list by ResumeId; otherwise the instance's
            // draft is looked up. Each attempt that reaches the server ends with
            // instanceSyncFinished, whether it succeeded or failed.
            foreach (var instance in _downloadInstanceList)
            {
                //task download
                WorkerResumeDC offlineWorkerResume = getWorkerResumeDCFromOfflineFormId(instance.OfflineFormId);
                WorkerResumeDC onlineWorkerResume = getOnlineWRfromOfflineWR(offlineWorkerResume);

                FormDC onlineFormDCFound;
                if (onlineWorkerResume != null)
                {
                    onlineFormDCFound = onlineFormDCList.FirstOrDefault(form => form.Id == onlineWorkerResume.FormId);
                    // A form that was not fetched is passed as null. The server URI comes from the
                    // web service base, not from the user settings.
                    Error err = await Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOfflineAsync(onlineWorkerResume, Core.Network.BaseWebService.FormsServerUri.ToString(), onlineFormDCFound);
                    if (err == null)    //download succeeded
                    {
                        // The sync date is updated through the draft id only when the worker
                        // resume carries one.
                        if (onlineWorkerResume.DraftId.HasValue)
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().UpdateSyncDate((int)onlineWorkerResume.DraftId, timezone, onlineDraftDCList);
                        }
                        _succeedDownloadList.Add(instance);
                        instanceSyncFinished(instance);
                    }
                    else
                    {
                        instance.ErrorMessage = err.Message;
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                        _failedDownloadList.Add(instance);
                        instanceSyncFinished(instance);
                    }
                }
                else
                {

                    // This is the fallback for forms, draft forms and tasks whose worker resume is
                    // not online: the listed draft is downloaded instead.
                    DraftDC drdc = getDraftDCFromOfflineFormInstance(instance);
                    if (drdc != null)
                    {
                        onlineFormDCFound = onlineFormDCList.FirstOrDefault(form => form.Id == drdc.FormId);
                        Error err = await Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOfflineAsync(drdc, Core.Network.BaseWebService.FormsServerUri.ToString(), onlineFormDCFound);
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {drdc.DraftName} {drdc.BusinessProcessName} {drdc.Id} sync download {(err == null ? "success" : ("fail " + err.ToString()))}", "");
                        }
                        if (err == null)    //succeeded
                        {
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().UpdateSyncDate(drdc.Id, timezone, onlineDraftDCList);
                            _succeedDownloadList.Add(instance);
                            instanceSyncFinished(instance);
                        }
                        else
                        {
                            instance.ErrorMessage = err.Message;
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                            _failedDownloadList.Add(instance);
                            instanceSyncFinished(instance);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by ResumeId. Returns null when there is no stored worker resume or it is not
        /// among this user's fetched auto-offline worker resumes.
        /// </summary>
        WorkerResumeDC getOnlineWRfromOfflineWR(WorkerResumeDC offlineWorkerResume)
        {
            if (offlineWorkerResume == null)
            {
                return null;
            }
            return onlineWorkerResumeDCList.FirstOrDefault(wr => wr.ResumeId == offlineWorkerResume.ResumeId);
        }

        /// <summary>
        /// A task that already has a draft id is compared like a draft; otherwise its stored worker
        /// resume is compared with the server's copy.
        /// </summary>
        private HandleType CheckOfflineTask(FormInstanceEntity instance)
        {
            if (instance.DraftId.HasValue)
            {
                return CheckOfflineDraftForm(instance);
            }
            return CheckOfflineWorkerResume(instance);
        }

        /// <summary>
        /// A form never saved as a draft has nothing on the server to compare with, so it is always
        /// uploaded.
        /// </summary>
        private HandleType CheckOfflineForm(FormInstanceEntity instance)
        {
            if (!instance.DraftId.HasValue)
            {
                return HandleType.Upload;
            }
            return CheckOfflineDraftForm(instance);
        }

        /// <summary>
        /// Expects the offline form to be a task with a stored worker resume. When the online
        /// worker resume has a draft: a different local draft id means download, local edits since
        /// the last sync mean conflict, and otherwise download. Without an online draft: local
        /// edits mean upload, otherwise only the worker resume is refreshed. A worker resume
        /// missing from the server leads to deprecation or deletion, as the manager decides.
        /// </summary>
        private HandleType CheckOfflineWorkerResume(FormInstanceEntity instance)
        {
            var offlineWorkerResume = getWorkerResumeDCFromOfflineFormId(instance.OfflineFormId);
            WorkerResumeDC onlineWorkerResume = onlineWorkerResumeDCList.FirstOrDefault(wr => wr.ResumeId == offlineWorkerResume.ResumeId);
            if (onlineWorkerResume != null)
            {

                if (onlineWorkerResume.DraftId != null)
                {
                    if (instance.DraftId != null && instance.DraftId != onlineWorkerResume.DraftId)
                    {
                        return HandleType.Download;
                    }
                    else if (IsOfflineDraftChanged(instance))
                    {
                        return HandleType.Conflict;
                    }
                    else
                    {
                        return HandleType.Download;
                    }
                }
                else
                {
                    if (IsOfflineDraftChanged(instance))
                    {
                        return HandleType.Upload;
                    }
                    else
                    {
                        return HandleType.SyncWR;
                    }
                }
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Didn't find online WorkerResume {offlineWorkerResume.ResumeId} for {instance.Id} {instance.DisplayName} - {instance.DetailText}", "");
            }

            if (Mvx.IoCProvider.Resolve<IOfflineFormManager>().ShouldKeepDeprecatedInstance(instance))
            {
                return HandleType.Deprecated;
            }
            else
            {
                return HandleType.DeleteOffline;                
            }
        }

        /// <summary>
        /// Without a draft id there is nothing to compare, so only the worker resume is refreshed.
        /// With one, a server draft created after the last sync gives Conflict if the local copy
        /// also changed, else Download. An older server draft gives Upload or SyncWR, depending on
        /// local changes. Example: last sync at 10:00, server draft at 10:05 and a local edit after
        /// the offline stamp give Conflict. A draft missing from the narrowed list leads to
        /// deprecation or deletion.
        /// </summary>
        private HandleType CheckOfflineDraftForm(FormInstanceEntity instance)
        {
            if (instance.DraftId != null)
            {
                var onlineDraft = onlineDraftDCList.FirstOrDefault(ins => ins.Id == instance.DraftId);

                if (onlineDraft != null)
                {
                    if (onlineDraft.DateCreated > lastSync(instance))
                    {
                        if (IsOfflineDraftChanged(instance))
                        {
                            return HandleType.Conflict;
                        }
                        else
                        {
                            return HandleType.Download;
                        }
                    }
                    if (IsOfflineDraftChanged(instance))
                    {
                        return HandleType.Upload;
                    }
                    else
                    {
                        return HandleType.SyncWR;
                    }
                }

                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Didn't find online draft {instance.DraftId} for {instance.Id} {instance.DisplayName} - {instance.DetailText}", "");
                }

                if (Mvx.IoCProvider.Resolve<IOfflineFormManager>().ShouldKeepDeprecatedInstance(instance))
                {
                    return HandleType.Deprecated;
                }
                else
                {
                    return HandleType.DeleteOffline;
                }
            }
            return HandleType.SyncWR;
        }

        /// <summary>
        /// Counts as unchanged when LastModified equals the last online sync time converted to the
        /// user's time zone. Otherwise it is changed when modified after the last offline sync, or
        /// after creation if it was never synced. Example: offline sync at 09:00 and LastModified
        /// at 09:30 give true.
        /// </summary>
        private bool IsOfflineDraftChanged(FormInstanceEntity instance)
        {
            if (instance.LastSyncDateOnline != null
                && instance.LastModified == Mvx.IoCProvider.Resolve<IDateTimeUtil>().GetLocalTimeWithTimeZone((DateTime)instance.LastSyncDateOnline, timezone))
            {
                return false;
            }
            if (instance.LastSyncDateOffline != null)
            {
                return instance.LastModified > instance.LastSyncDateOffline;
            }
            return instance.LastModified > instance.CreateDate;
        }

        /// <summary>
        /// An instance expires when the server's copy of its form has a different DateUpdated than
        /// the stored JSON form; instances of other users, or of a task saved without a form, never
        /// expire here.
        /// </summary>
        private bool IsExpired(FormInstanceEntity instance)
        {
            if (!IsForCurrentUser(instance))
            {
                return false;
            }
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(instance.OfflineFormId);
            if (string.IsNullOrWhiteSpace(offlineForm.JsonForm))
            {
                return false;
            }
            FormDC offlineFormDC = JsonConvert.DeserializeObject<FormDC>(offlineForm.JsonForm);
            if (offlineFormDC != null)
            {
                // Only this run's fetched forms are compared, so after a failed form fetch no
                // instance is expired here.
                FormDC onlineFormDCFound = onlineFormDCList.FirstOrDefault(form => form.Id == offlineFormDC.Id);


                if (onlineFormDCFound != null)
                {
                    // the FormDC are identical, meaning the form id isn't changed on server
                    if (onlineFormDCFound.DateUpdated != offlineFormDC.DateUpdated)
                    {
                        return true;
                    }
                }
                //No date update information, so skip this form.remove it is possible.
                //No action for missind form on server if there's no downloaded form, even though the task/draft is missing
                Mvx.IoCProvider.Resolve<IOfflineFormManager>().MarkAsDeprecated(instance, false);
                return false;
            }
            // A stored JSON form that deserializes to null is treated as expired.
            return true;
        }

        /// <summary>
        /// A plain form instance with no draft id counts as new. Such instances sync even when they
        /// have no owner SID yet.
        /// </summary>
        private bool IsNewCreatedOfflineForm(FormInstanceEntity instance)
        {
            return !(instance is DraftFormInstanceEntity) && !(instance is TaskInstanceEntity) && !instance.DraftId.HasValue;
        }

        /// <summary>
        /// The server draft time of the last sync, or the creation date if never synced;
        /// CheckOfflineDraftForm compares the server draft's DateCreated with it.
        /// </summary>
        private DateTime? lastSync(FormInstanceEntity instance)
        {
            if (instance.LastSyncDateOnline != null)
            {
                return instance.LastSyncDateOnline;
            }
            return instance.CreateDate;
        }

        /// <summary>
        /// Instances with a blank SID fail this check until UpdateFormUserIdForOfflineForms or a
        /// successful upload fills the SID in.
        /// </summary>
        private bool IsForCurrentUser(FormInstanceEntity instance)
        {
            return instance.FormUserSid == Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
        }

        /// <summary>
        /// Trailing slashes are ignored on both URLs, so a stored URL ending in a slash still
        /// matches the configured one.
        /// </summary>
        private bool IsForCurrentFormServer(FormInstanceEntity instance)
        {
            var offlineForm = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetOfflineForm(instance.OfflineFormId);
            string serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl.Trim('/');
            return offlineForm.FormsServerUrl.Trim('/') == serverUrl;
        }

        //task only
        private bool NeedSyncOfflineTaskWR(FormInstanceEntity instance)
        {
            // Compares the worker instance UpdateDate of the stored and the online worker resume.
            // When they differ, the stored one is updated from the online copy and true is
            // returned so the caller can count it. Non-task instances always give false.
            if (instance is TaskInstanceEntity)
            {
                var offlineTaskInstance = instance as TaskInstanceEntity;
                var offlineWR = offlineTaskInstance.OfflineForm.WorkerResume;
                var onlineWR = onlineWorkerResumeDCList.FirstOrDefault(wr => wr.ResumeId == offlineWR.ResumeId);
                if (offlineWR?.WorkerInstance?.UpdateDate != onlineWR?.WorkerInstance?.UpdateDate)
                {
                    //Update offline worker instance
                    Mvx.IoCProvider.Resolve<INLogUtil>().Info($"[[Offline Form Sync]] Update offline task {offlineTaskInstance.Id} {offlineTaskInstance.DisplayName} - {offlineTaskInstance.DetailText}, resumeId is {offlineWR.ResumeId}", "");
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().UpdateOfflineTaskWR(offlineTaskInstance, onlineWR);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Covers instances classified as Upload or SyncWR; uploads chosen in the conflict dialog
        /// are not included. Called either directly when nothing is uploaded or downloaded, or from
        /// Finish.
        /// </summary>
        private void SyncAllOfflineTaskWR()
        {
            foreach (var instance in _SyncWRInstanceList)
            {//Sync WR info to OfflineWR
                if (NeedSyncOfflineTaskWR(instance))
                {
                    _succeedSyncWRList.Add(instance);
                }
            }
        }

        /// <summary>
        /// Asks the user about each conflict: index 0 keeps the online version (download), 1 keeps
        /// the offline one (upload), and 2 does nothing and is preselected. A cancelled dialog
        /// skips that instance. Once an answer sets ApplyAll, later conflicts reuse its index
        /// without asking. Example: three conflicts, the first answered with use offline and
        /// apply-all, all go to the upload list.
        /// </summary>
        private async Task ShowDialogForInstanceConflictAsync()
        {
            bool applytoall = false;
            ListPickerDialogResultEx<ListPickerDialogItem> result = null;
            foreach (var formInstance in _conflictInstanceList)
            {
                if (applytoall && result != null)
                {
                    if (result.SelectedIndex == 0)
                    {
                        _downloadInstanceList.Add(formInstance);
                    }
                    else if (result.SelectedIndex == 1)
                    {
                        _uploadInstanceList.Add(formInstance);
                    }
                    continue;
                }
                else
                {
                    result = await DialogViewPresenter.ShowDialogAsync<ListPickerDialogResultEx<ListPickerDialogItem>>(new ConflictFileDialogViewModel
                    {
                        Title = Strings.UI_CONFLICT_TITLE,
                        Message = Strings.UI_CONFLICT_DRAFT_MESSAGE,
                        Doc = formInstance.DisplayName + "\n" + formInstance.DetailText,
                        Items = new List<ListPickerDialogItem>
                        {
                            new ListPickerDialogItem
                            {
                                ItemText = Strings.UI_CONFLICT_USEONLINE
                            },
                            new ListPickerDialogItem
                            {
                                ItemText = Strings.UI_CONFLICT_USEOFFLINE
                            },
                            new ListPickerDialogItem
                            {
                                ItemText = Strings.UI_CONFLICT_NOTHING,
                                IsSelected = true
                            }
                        }
                    });

                    if (!result.IsCanceled)
                    {
                        applytoall = result.ApplyAll;
                        if (result.SelectedIndex == 0)
                        {
                            _downloadInstanceList.Add(formInstance);
                        }
                        else if (result.SelectedIndex == 1)
                        {
                            _uploadInstanceList.Add(formInstance);
                        }
                    }
                }
            }

            //to check offline WR sync as those are draft related
            if (_downloadInstanceList.Count + _uploadInstanceList.Count == 0)
            {
                SyncAllOfflineTaskWR();
                if (isManualSyncRunning && _succeedSyncWRList.Count > 0)
                {
                    ShowToast(string.Format(Strings.MSG_DRAFTS_SYNC_DONE_FORMATTER, _succeedSyncWRList.Count), ToastType.Save, ToastDuration.Long);
                    Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));
                }
            }

            // The OfflineSync analytics event is tracked only for cloud connections with analytics
            // enabled in the local settings.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                properties.Add("Type", "Form");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "OfflineSync", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }

            // Uploads are only started here, while downloads are awaited one by one. Whichever
            // transfer reports last triggers Finish through instanceSyncFinished.
            uploadToOnline();
            await downloadToOfflineAsync();
        }

        /// <summary>
        /// Re-reads the user's full draft list, not the narrowed cache, stamps sync dates on the
        /// instances that transferred, and reports the outcome. The request is sent without
        /// awaiting, so this work happens in the callback, possibly after IsDone is already set.
        /// </summary>
        private void syncOfflineInstanceInfo()
        {
            string serverSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
            string serverUrl = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.ServerUrl;

            var ws = new GetUserWS
            {
                Sid = serverSid,
                DraftMode = "all",
                UserFields = "none",
                WorkerResumeFields = "all",
                WorkerResumeMode = "all"
            };

            ws.AddResponseCallback(new ResponseCallBack<UserDC>((response) =>
            {
                if (!response.HasError)
                {
                    List<DraftDC> drafts = response.ResponseData.Drafts;
                    foreach (var instance in _succeedDownloadList)
                    {
                        // Each downloaded instance is looked up again in the store by draft id and
                        // owner SID. It is stamped with the server draft's creation time and the
                        // current UTC time, so the next run compares against this sync.
                        FormInstanceEntity formInstance = Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAllOfflineFormInstances().FirstOrDefault(ins => ins.DraftId == instance.DraftId && ins.FormUserSid == serverSid);
                        DraftDC draft = drafts.FirstOrDefault(dft => dft.Id == instance.DraftId);
                        if (draft != null && formInstance != null)
                        {
                            formInstance.LastSyncDateOnline = draft.DateCreated;
                            formInstance.LastSyncDateOffline = DateTime.UtcNow;
                            Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(formInstance);
                        }
                    }

                    foreach (var instance in _succeedUploadList)
                    {
                        //WorkerResume connected
                        WorkerResumeDC workerResumeDC = getWorkerResumeDCFromOfflineFormId(instance.OfflineFormId);
                        // A task's draft is found by worker instance id, because the upload
                        // callback does not set draft ids on tasks; the instance then takes that
                        // draft id.
                        if (workerResumeDC != null)
                        {
                            DraftDC draftDc = drafts.FirstOrDefault(draft => draft.WorkerResume != null && draft.WorkerResume.WorkerInstanceId == workerResumeDC.WorkerInstanceId);
                            if (draftDc != null)
                            {
                                instance.LastSyncDateOnline = draftDc.DateCreated;
                                instance.LastSyncDateOffline = DateTime.UtcNow;
                                instance.DraftId = draftDc.Id;
                                Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                            }
                        }
                        else
                        {
                            // A form is found by its draft id, which the upload callback set for
                            // new plain forms; the current user's SID is written as its owner.
                            DraftDC draftdc = drafts.FirstOrDefault(draft => draft.Id == instance.DraftId);
                            if (draftdc != null)
                            {
                                instance.FormUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
                                instance.LastSyncDateOnline = draftdc.DateCreated;
                                instance.LastSyncDateOffline = DateTime.UtcNow;
                                Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(instance);
                            }
                        }
                    }

                    //The message always for manual sync when there's something synced
                    if (isManualSyncRunning)
                    {
                        // Example: two successful downloads, one successful upload and no
                        // worker-resume refreshes give a toast count of three.
                        if (_succeedDownloadList.Count + _succeedUploadList.Count + _succeedSyncWRList.Count > 0)
                        {
                            ShowToast(string.Format(Strings.MSG_DRAFTS_SYNC_DONE_FORMATTER, _succeedDownloadList.Count + _succeedUploadList.Count + _succeedSyncWRList.Count), ToastType.Save, ToastDuration.Long);
                        }

                        // The names of all failed downloads and uploads, one per line, go into a
                        // single error dialog.
                        if (_failedDownloadList.Count + _failedUploadList.Count > 0)
                        {
                            ShowError(
                            string.Format(Strings.MSG_DRAFTS_FAILURE_MESSAGE, string.Join("\n", _failedDownloadList.Concat(_failedUploadList).Select(e => e.DisplayName)))
                            , null);
                        }
                    }
                }
                else if (isManualSyncRunning)
                {
                    // A run that is not manual drops a failed re-read without a message; the
                    // listing and draft notifications below are sent either way.
                    ShowError(response.Error.Message, null);
                }
                Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new OfflineFormInstanceListingRefreshMessage(this));
                Mvx.IoCProvider.Resolve<global::MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new DraftNotificationMessage(this) { DraftsSynced = true });
            }));
            ws.Send();
        }

        /// <summary>
        /// Fills in the owner SID of instances that have none, but only when the server still lists
        /// their worker resume (for tasks) or their draft (for forms) for this user. It must run
        /// after the caches are loaded and narrowed, and before classification.
        /// </summary>
        void UpdateFormUserIdForOfflineForms()
        {
            List<FormInstanceEntity> formInstances = new OfflineFormInstanceRepository().GetEntities().Where((FormInstanceEntity instance) => string.IsNullOrWhiteSpace(instance.FormUserSid)).ToList();
            foreach (TaskInstanceEntity taskInstance in new OfflineTaskInstanceRepository().GetEntities().Where((TaskInstanceEntity instance) => string.IsNullOrWhiteSpace(instance.FormUserSid)).ToList())
            {
                WorkerResumeDC onlinewrdc;
                WorkerResumeDC offlinewrdc = getWorkerResumeDCFromOfflineFormId(taskInstance.OfflineFormId);
                if (offlinewrdc != null && (onlinewrdc = onlineWorkerResumeDCList.FirstOrDefault(wrdc => wrdc.ResumeId == offlinewrdc.ResumeId)) != null)
                {
                    taskInstance.FormUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(taskInstance);
                }
            }
            foreach (var formInstance in formInstances)
            {
                DraftDC draftdc;
                DraftDC offlinedftdc = getDraftDCFromOfflineFormInstance(formInstance);
                if (offlinedftdc != null && (draftdc = onlineDraftDCList.FirstOrDefault(dftdc => dftdc.Id == offlinedftdc.Id)) != null)
                {
                    formInstance.FormUserSid = Mvx.IoCProvider.Resolve<IUserSettingsManager>().FirstFormServerSettings.Sid;
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().SaveOfflineFormInstance(formInstance);
                }
            }
        }

        /// <summary>
        /// Clears the instance's in-flight mark and checks whether every queued upload and download
        /// has reported; if so, Finish runs. Example: with two uploads and one download, Finish
        /// runs on the third report, whichever direction it comes from.
        /// </summary>
        void instanceSyncFinished(FormInstanceEntity instance)
        {
            if (_inProgressInstanceIdList.Contains(instance.Id))
            {
                _inProgressInstanceIdList.Remove(instance.Id);
            }
            if (_succeedUploadList.Count + _failedUploadList.Count == _uploadInstanceList.Count && _succeedDownloadList.Count + _failedDownloadList.Count == _downloadInstanceList.Count)
            {
                Finish();
            }
        }

        /// <summary>
        /// Worker resumes are refreshed first so that their count is included in the success toast
        /// built by syncOfflineInstanceInfo.
        /// </summary>
        void Finish()
        {
            SyncAllOfflineTaskWR();
            syncOfflineInstanceInfo();
        }

        /// <summary>
        /// Replaces the shared in-flight list, so every instance can be classified again in the
        /// next run.
        /// </summary>
        public static void clearInProgressSync()
        {
            _inProgressInstanceIdList = new List<int>();
        }

        /// <summary>
        /// Keeps a draft when its business process is one of the auto-offline business processes,
        /// or when its worker resume was among the fetched worker resumes. Example: with
        /// auto-offline processes {7}, a draft of process 7 is kept, and a draft of process 9 is
        /// kept only if its worker resume id was fetched.
        /// </summary>
        List<DraftDC> ExtractDownloadableDrafts()
        {
            IEnumerable<int> businessProcessIds = onlineBusinessProcessList.Select(bp => (int)bp.Id);
            IEnumerable<string> resumeIds = onlineWorkerResumeDCList.Select(wr => wr.ResumeId);
            var downloadableDrafts = new List<DraftDC>();
            foreach (var draft in onlineDraftDCList)
            {
                if (businessProcessIds.Contains(draft.BusinessProcessId))
                {
                    downloadableDrafts.Add(draft);
                }
                else if (draft.WorkerResume != null && resumeIds.Contains(draft.WorkerResume.ResumeId))
                {
                    downloadableDrafts.Add(draft);
                }
            }

            return downloadableDrafts;
        }
    }
}
