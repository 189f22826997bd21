/*
 * Downloads repository entries, forms business processes, tasks and drafts for offline use as a
 * queued ConcurrentOperation. Each static OfflineSave factory fills one of the four lists and
 * usually adds the operation to the default queue. Start settles storage location, write
 * permission and passcode, calling itself again after each dialog. It then hands all items at once
 * to MakeAllEntitiesOffline on iOS outside an extension, and elsewhere walks them one by one with
 * _ptr through MakeNextDocumentOffline. Both paths end in Finish, which reports results from the
 * failed lists and _lastError and sets IsDone; folders are listed recursively and their stale
 * offline children removed.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.Listing.Entry;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Network.Session;

using MvvmCross;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(int.MaxValue)]
    public partial class OfflineSaveOperation : ConcurrentOperation
    {
        /// <summary>
        /// The entries that users chose to download offline. Its value can be set by the outer caller if needed.
        /// </summary>
        public List<Entry> Entries { get; set; }

        /// <summary>
        /// Forms business processes that users chose to download offline.
        /// </summary>
        public List<BusinessProcessDC> FormsEntries { get; set; }

        /// <summary>
        /// Tasks that users chose to download offline.
        /// </summary>
        public List<WorkerResumeDC> TaskEntries { get; set; }

        /// <summary>
        /// Used to keep device active if on iOS
        /// </summary>
        public Action<bool> KeepDeviceActiveIfiOS { get; set; }

        /// <summary>
        /// If the target to save offline is repository documents.
        /// </summary>
        public bool AreTargetEntries => Entries != null;

        /// <summary>
        /// If the target to save offline is forms business processes.
        /// </summary>
        public bool AreTargetForms => FormsEntries != null;

        /// <summary>
        /// If the target to save offline is forms tasks.
        /// </summary>
        public bool AreTargetTasks => TaskEntries != null;

        /// <summary>
        /// Drafts that users chost to download offline.
        /// </summary>
        public List<DraftDC> DraftEntries { get; set; }

        /// <summary>
        /// For repo, the count is the entities count; for forms, it's the number of business processes.
        /// </summary>
        public int Count =>
            Entries?.Count ??
            FormsEntries?.Count ??
            (TaskEntries?.Count ?? 0) +
            (DraftEntries?.Count ?? 0);

        /// <summary>
        /// This event is fired when an entry is made offline. The entry that's made offline is the event's argument.
        /// </summary>
        public static event EventHandler<Entry> OfflineDocumentAdded;

        /// <summary>
        /// While no manager has been assigned, each read resolves ITaskManager from the MvvmCross
        /// container again; the resolved instance is not stored in _taskManager. The two manager
        /// properties below follow the same rule.
        /// </summary>
        public ITaskManager taskManager
        {
            get { return _taskManager ?? Mvx.IoCProvider.Resolve<ITaskManager>(); }
            set { _taskManager = value; }
        }
        public IUserSettingsManager userSettingsManager
        {
            get { return _userSettingsManager ?? Mvx.IoCProvider.Resolve<IUserSettingsManager>(); }
            set { _userSettingsManager = value; }
        }
        public IOfflineManager offlineManager
        {
            get { return _offlineManager ?? Mvx.IoCProvider.Resolve<IOfflineManager>(); }
            set { _offlineManager = value; }
        }

        #region Static Query

        /// <summary>
        /// Builds an operation for one repository entry. With manualAddToQueue the caller gets the
        /// operation back unqueued and must queue it; otherwise it is put on the default queue
        /// here. isConnectingToCloud only gates the analytics event below.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(Entry entry, Action<bool> keepDeviceAwakeIfiOS = null, bool manualAddToQueue = false, bool isConnectingToCloud = false)
        {
            // On iOS the keep-awake callback is dropped when the server context disables sleep
            // prevention, so UpdateTaskProgress has nothing to invoke. On other platforms the
            // callback is kept as passed.
            if (BaseApp.Platform == PlatformType.iOS && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                keepDeviceAwakeIfiOS = null;
            }
            // Unlike the other factories, this one assigns all three managers up front, so the
            // properties return these instances instead of resolving on every read.
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                Entries = new List<Entry> { entry },
                KeepDeviceActiveIfiOS = keepDeviceAwakeIfiOS,
                taskManager = Mvx.IoCProvider.Resolve<ITaskManager>(),
                userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>(),
                offlineManager = Mvx.IoCProvider.Resolve<IOfflineManager>()
            };
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            // All three conditions must hold: the caller's flag, the server context reporting a
            // cloud connection, and Segment being enabled in the local repository settings. The
            // event is sent when the operation is created, whatever the later download result.
            if (isConnectingToCloud && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<String, object> properties = new Dictionary<String, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Repository");
                properties.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                // Properties is "Folder" or "File" depending on the entity's IsFolder flag; the
                // account, user and repository values come from ISegmentService.
                properties.Add("Properties", entry.Entity.IsFolder ? "Folder" : "File");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "MadeOffline", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            // Raised with a null sender once the operation exists, not when the download
            // completes, so listeners see the entry even if its download later fails.
            OfflineDocumentAdded?.Invoke(null, entry);
            return op;
        }

        /// <summary>
        /// Business process overload: always queued at once, with no keep-awake callback and no
        /// manual-queue option. It raises no OfflineDocumentAdded event.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(BusinessProcessDC entry)
        {
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                FormsEntries = new List<BusinessProcessDC> { entry }
            };
            op.AddToDefaultQueue();
            // Sends the MadeOffline event with Type "Form" when the server context reports a cloud
            // connection and Segment is enabled; there is no caller flag gating it here.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<String, object> properties = new Dictionary<String, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Form");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "MadeOffline", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            return op;
        }

        /// <summary>
        /// Task overload, built like the business process one. Its analytics event also uses Type
        /// "Form", so tasks and business processes are reported under the same type.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(WorkerResumeDC entry)
        {
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                TaskEntries = new List<WorkerResumeDC> { entry }
            };
            op.AddToDefaultQueue();
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<String, object> properties = new Dictionary<String, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                properties.Add("Type", "Form");
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "MadeOffline", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
            return op;
        }

        /// <summary>
        /// Batch overload for repository entries, with the same iOS keep-awake and queuing rules as
        /// the single-entry one but no analytics event and no manager assignment. entries must be
        /// non-null: the loop below reads it after the operation has already been queued.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(List<Entry> entries, Action<bool> keepDeviceAwakeIfiOS = null, bool manualAddToQueue = false)
        {
            if (BaseApp.Platform == PlatformType.iOS && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                keepDeviceAwakeIfiOS = null;
            }
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                Entries = entries,
                KeepDeviceActiveIfiOS = keepDeviceAwakeIfiOS
            };
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            // One OfflineDocumentAdded per entry, in list order, all raised at creation time.
            foreach (Entry entry in entries)
            {
                OfflineDocumentAdded?.Invoke(null, entry);
            }
            return op;
        }

        /// <summary>
        /// The batch overloads for business processes, tasks and drafts share one shape: keep-awake
        /// filtering on iOS and optional manual queuing, with neither events nor analytics.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(List<BusinessProcessDC> entries, Action<bool> keepDeviceAwakeIfiOS = null, bool manualAddToQueue = false)
        {
            if (BaseApp.Platform == PlatformType.iOS && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                keepDeviceAwakeIfiOS = null;
            }
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                FormsEntries = entries,
                KeepDeviceActiveIfiOS = keepDeviceAwakeIfiOS
            };
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            return op;
        }

        public static OfflineSaveOperation OfflineSave(List<WorkerResumeDC> entries, Action<bool> keepDeviceAwakeIfiOS = null, bool manualAddToQueue = false)
        {
            if (BaseApp.Platform == PlatformType.iOS && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                keepDeviceAwakeIfiOS = null;
            }
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                TaskEntries = entries,
                KeepDeviceActiveIfiOS = keepDeviceAwakeIfiOS
            };
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            return op;
        }

        /// <summary>
        /// DraftEntries is read by none of AreTargetEntries, AreTargetForms or AreTargetTasks, so
        /// Finish words a draft-only batch with the task messages.
        /// </summary>
        public static OfflineSaveOperation OfflineSave(List<DraftDC> entries, Action<bool> keepDeviceAwakeIfiOS = null, bool manualAddToQueue = false)
        {
            if (BaseApp.Platform == PlatformType.iOS && !Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                keepDeviceAwakeIfiOS = null;
            }
            OfflineSaveOperation op = new OfflineSaveOperation
            {
                DraftEntries = entries,
                KeepDeviceActiveIfiOS = keepDeviceAwakeIfiOS
            };
            if (!manualAddToQueue)
            {
                op.AddToDefaultQueue();
            }
            return op;
        }

        #endregion

        #region ConcurrentOperation Implementation

        /// <summary>
        /// Runs the preconditions in order and returns early whenever it must wait for a dialog.
        /// Each dialog callback that can proceed calls Start again, so the checks run from the top
        /// once more and those already settled pass through. Only after storage, permission and
        /// passcode are settled does it choose the download path.
        /// </summary>
        protected override async void Start()
        {
            // Informational only: on iOS with sleep prevention enabled the user is told the app
            // stays active during the download. The toast is shown on every pass through Start,
            // including re-entries after a dialog.
            if (BaseApp.Platform == PlatformType.iOS
                && Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled)
            {
                ShowToast(Strings.MSG_APP_REMAINS_ACTIVE_OFFLINE_DOWNLOAD, ToastType.Default,
                    ToastDuration.Long);
            }
            // UseDeviceExternalStorage is a nullable bool, and null means the user has not chosen
            // yet, so Android asks and stores the answer before going on.
            if (BaseApp.Platform == PlatformType.Android && userSettingsManager.LocalRepo.UseDeviceExternalStorage == null)
            {
                DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
                {
                    Title = Strings.UI_DESTINATION_FOLDER,
                    Message = Strings.UI_SAVE_TO_EXTERNAL_PROMPT,
                    OKText = Strings.UI_SD_CARD,
                    CancelText = Strings.UI_DEVICE
                }, result =>
                {
                    // OK is labelled SD card and maps to true; Cancel is labelled device and maps
                    // to false. Either answer is non-null, so the re-entered Start skips this
                    // prompt.
                    userSettingsManager.LocalRepo.UseDeviceExternalStorage = !result.IsCanceled;
                    Start();
                });
                return;
            }
            // True means external storage, which needs the write-storage permission. A refusal
            // shows an error and ends the operation with IsDone before any download task or
            // progress dialog exists.
            if (userSettingsManager.LocalRepo.UseDeviceExternalStorage == true)
            {
                if (!await Mvx.IoCProvider.Resolve<IDeviceUtil>().EnsurePermission(CorePermission.WriteStorage))
                {
                    ShowError(Strings.UI_PERMISSION_DENIED);
                    IsDone = true;
                    return;
                }
            }

            // When logged into forms, the auto-offline drafts and the user's time zone are loaded
            // here; the sequential path passes both to UpdateSyncDate after each task or draft.
            // Because this runs before the passcode check, a re-entry after passcode setup loads
            // them again.
            if (userSettingsManager.IsFormLoggedIn)
            {
                startFormsDrafts = await Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetAutoOfflineFormsDraftsAsync();
                timezone = await Mvx.IoCProvider.Resolve<IOfflineFormManager>().GetUserTimeZone();
            }
            // An enforced passcode that is not yet set up blocks the download: the user must first
            // confirm the alert, then set up a passcode.
            if (userSettingsManager.EnforcePasscode && !userSettingsManager.LocalRepo.UsePasscode)
            {
                DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
                {
                    Title = Strings.UI_ERROR,
                    Message = Strings.MSG_SETUP_PASSCODE
                }, alertResult =>
                {
                    // Dismissing the alert ends the operation without downloading anything.
                    if (alertResult.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }

                    DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Setup)
                    {
                        Title = Strings.UI_PASSCODE
                    }, result =>
                    {
                        // A passcode set up successfully is recorded and Start runs again, where
                        // this check now passes. Cancelling the setup ends the operation.
                        if (!result.IsCanceled)
                        {
                            userSettingsManager.LocalRepo.UsePasscode = true;
                            Start();
                        }
                        else
                        {
                            IsDone = true;
                        }
                    });
                });
                return;
            }
            // Outside iOS, or in an extension, entries share one task entry; forms, tasks and
            // drafts share a progress dialog instead.
            if (BaseApp.Platform != PlatformType.iOS || BaseApp.IsExtension)
            {
                // CreateTask stores the new status in _status; UpdateTaskProgress, UpdateTaskTitle
                // and the RemoveTask call in Finish all act on it later.
                if (Entries != null)
                {
                    CreateTask();
                }
                else
                {
                    // StartIndicating creates _dialogVm, which MakeNextDocumentOffline writes
                    // progress and detail text into, so it has to run before that method for
                    // non-entry lists.
                    StartIndicating();
                }
            }

            // Use this if we want to make all entries offline concurrently.
            if (BaseApp.Platform == PlatformType.iOS &&
                !BaseApp.IsExtension)
            {
                // The list is presized to the sum of the four list sizes, with null lists counted
                // as zero, and filled in a fixed order: entries, business processes, tasks,
                // drafts. Each factory fills only one list, so normally just one block below adds
                // anything.
                List<IOfflineEntity> allEntities =
                    new List<IOfflineEntity>((Entries?.Count ?? 0) + (FormsEntries?.Count ?? 0) + (TaskEntries?.Count ?? 0) + (DraftEntries?.Count ?? 0));
                if (Entries != null)
                {
                    allEntities.AddRange(Entries);
                }
                if (FormsEntries != null)
                {
                    allEntities.AddRange(FormsEntries);
                }
                if (TaskEntries != null)
                {
                    allEntities.AddRange(TaskEntries);
                }
                if (DraftEntries != null)
                {
                    allEntities.AddRange(DraftEntries);
                }
                // All items start at once from here; this path does not use _ptr or _dialogVm.
                this.MakeAllEntitiesOffline(allEntities);
            }
            else // The old implementation, use it we want to make those offline one after another.
            {
                // Processes one item at a time: each completion callback advances _ptr and calls
                // MakeNextDocumentOffline again until _ptr reaches Count.
                MakeNextDocumentOffline();
            }
        }
        #endregion

        #region Private Property/Field/Method

          /// <summary>
          /// Items whose download reported an error, kept per kind; Finish builds its success count
          /// and failure messages from them.
          /// </summary>
          private readonly List<Entry> _failedEntries = new List<Entry>();

        private readonly List<BusinessProcessDC> _failedFormsEntries = new List<BusinessProcessDC>();

        private readonly List<WorkerResumeDC> _failedTaskEntries = new List<WorkerResumeDC>();

        private readonly List<DraftDC> _failedDraft = new List<DraftDC>();

        /// <summary>
        /// Appended to by the failure callback in MakeAllEntitiesOffline for every kind of item;
        /// Finish does not read it.
        /// </summary>
        private List<IOfflineEntity> _failedEntities = new List<IOfflineEntity>();
        private readonly List<int> _succeedDraftIds = new List<int>();

        private ITaskManager _taskManager;
        private IUserSettingsManager _userSettingsManager;
        private IOfflineManager _offlineManager;

        /// <summary>
        /// Loaded by Start when the user is logged into forms and passed to UpdateSyncDate after
        /// each task or draft on the sequential path; both stay null when not logged in.
        /// </summary>
        private List<DraftDC> startFormsDrafts;
        private string timezone;
        /// <summary>
        /// Index of the current item in whichever list the sequential path is walking; the progress
        /// dialog's cancel handler also uses it to pick the item to cancel.
        /// </summary>
        private int _ptr;
        /// <summary>
        /// Progress dialog model for business processes, tasks and drafts on the sequential path,
        /// created by StartIndicating.
        /// </summary>
        private ProgressBarDialogViewModel _dialogVm;
        /// <summary>
        /// Last reported error, overwritten by each failure. Finish shows its message for a
        /// one-item operation and logs it for larger ones.
        /// </summary>
        private Error _lastError;
        /// <summary>
        /// Completion counters shared by MakeTasksOffline and MakeDraftsOffline; whichever list
        /// settles last sees both counts reached and calls Finish.
        /// </summary>
        private int draftCount;
        private int taskCount;

        /// <summary>
        /// Static, so shared by every OfflineSaveOperation: it holds the items of concurrent
        /// batches still in progress, and Finish closes the task dialog only when it is empty. Adds
        /// and removes take a lock on the list itself.
        /// </summary>
        private static List<IOfflineEntity> _globalEntities = new List<IOfflineEntity>();
        /// <summary>
        /// Token of the dialog shown by StartIndicating; StopIndicating clears it.
        /// </summary>
        private string _token;
        private bool canceled;
        /// <summary>
        /// The most recently created task status. CreateTask overwrites it for every item, so on
        /// the per-item paths it names the newest task, not necessarily the one a callback belongs
        /// to.
        /// </summary>
        private SaveOfflineStatus _status;
        /// <summary>
        /// Fine progress inside a folder on the sequential path: _secondaryPtr counts finished
        /// children plus the root, _secondaryCount the listed rows plus one for the root.
        /// UpdateTaskProgress turns them into a fraction of one item.
        /// </summary>
        private int _secondaryPtr;
        private int _secondaryCount;

        /// <summary>
        /// Failures counted for Finish: _failedEntries when Entries is set, else
        /// _failedFormsEntries when FormsEntries is set, else 0. Example: 5 entries with 2 in
        /// _failedEntries give 2, and Finish reports 3 successes.
        /// </summary>
        private int FailedCount
        {
            get
            {
                if (Entries == null)
                {
                    if (FormsEntries == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return _failedFormsEntries.Count;
                    }
                }
                else
                {
                    return _failedEntries.Count;
                }
            }
        }

        /// <summary>
        /// Per-item variant for repository entries: each entry gets its own task status and every
        /// download is started without waiting for the previous one. The counter count is captured
        /// by all callbacks, and the callback that raises it to Entries.Count calls Finish.
        /// </summary>
        private void MakeDocumentsOffline()
        {
            if (Entries != null)
            {
                int count = 0;
                foreach (Entry entry in Entries)
                {
                    #region Cancel handler
                    // A cancel stops any further downloads from starting and marks the operation
                    // done; downloads already started are not stopped here and Finish is not
                    // called.
                    if (canceled || IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    #endregion

                    SaveOfflineStatus status = CreateTask();

                    status.SetOperationTitle(Strings.UI_DOWNLOADING + " " + entry.Entity.Name);
                    // Counts the entry, sets its status to 100 and removes its task; the failure
                    // callback counts into the same variable, so Finish runs once every entry has
                    // settled either way.
                    Action doneAction = () =>
                    {
                        count++;
                        status.ProgressChanged(_status, new StatusProgressArgs { Progress = 100 });
                        RemoveTask(status, true);
                        if (Entries.Count <= count)
                        {
                            Finish();
                        }
                    };

                    Action<Error> failAction = e =>
                    {
                        _lastError = e;
                        _failedEntries.Add(entry);
                        count++;
                        RemoveTask(status, true);
                        if (Entries.Count <= count)
                        {
                            Finish();
                        }
                    };

                    Action<double> progressAction = progress =>
                    {
                        status.ProgressChanged(status, new StatusProgressArgs
                        {
                            Progress = (int)(100 * progress)
                        });
                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                    };

                    if (entry.Entity.IsFolder)
                    {

                        MakeFolderOfflineWithoutPointer(entry, doneAction, failAction, status);
                    }
                    else
                    {
                        #region Cancel handler
                        status.CancelTaskCommand = null;
                        #endregion

                        OfflineEntry offlineEntry = offlineManager.GetOfflineEntry(entry);
                        // A locally modified offline copy is left as it is when the server's
                        // modify time differs from the stored one or is DateTime.MinValue, and the
                        // entry is counted as done without downloading. When both times match, it
                        // is downloaded again.
                        if (offlineEntry != null && offlineEntry.OfflineModified)
                        {
                            if (entry.Entity.EdocModifyTime.ToUniversalTime() != offlineEntry.EdocModifyTime.ToUniversalTime()
                                || entry.Entity.EdocModifyTime == DateTime.MinValue)
                            {
                                doneAction();
                                continue;
                            }
                        }
                        // The final false is passed through to the offline manager; completion,
                        // failure and progress come back through the three callbacks above.
                        offlineManager.MakeDocumentOffline(entry.Entity.EntryID, doneAction, failAction, progressAction, false);
                    }
                }
            }
        }
        /// <summary>
        /// Same per-item pattern for business processes: one task status each, all started at once,
        /// and Finish when the local counter reaches FormsEntries.Count.
        /// </summary>
        private void MakeFormsOffline()
        {
            if (FormsEntries != null)
            {
                int count = 0;
                foreach (BusinessProcessDC forms in FormsEntries)
                {
                    #region Cancel handler
                    if (canceled || IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    #endregion

                    SaveOfflineStatus status = CreateTask();

                    status.SetOperationTitle(Strings.UI_DOWNLOADING + " " + forms.Name);
                    Action doneAction = () =>
                    {
                        count++;
                        status.ProgressChanged(_status, new StatusProgressArgs { Progress = 100 });
                        RemoveTask(status, true);
                        if (FormsEntries.Count <= count)
                        {
                            Finish();
                        }
                    };

                    Action<Error> failAction = e =>
                    {
                        _lastError = e;
                        _failedFormsEntries.Add(forms);
                        count++;
                        RemoveTask(status, true);
                        if (FormsEntries.Count <= count)
                        {
                            Finish();
                        }
                    };

                    Action<double> progressAction = delegate (double progress)
                    {
                        status.ProgressChanged(status, new StatusProgressArgs
                        {
                            Progress = (int)(100 * progress)
                        });
                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                    };

                    #region Cancel handler
                    status.CancelTaskCommand = null;
                    #endregion

                    // The forms server address is passed as a string. Success and failure are
                    // logged when a log utility is registered, then forwarded to the shared
                    // callbacks.
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(forms, Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info("Forms " + forms.Name + " download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info("Forms " + forms.Name + " download fail " + e, "");
                        }
                        failAction(e);
                    }, progressAction);
                }
            }
        }

        /// <summary>
        /// Same pattern for tasks, but the counter is the field taskCount so that MakeDraftsOffline
        /// can read it; Finish also waits for the drafts to settle.
        /// </summary>
        private void MakeTasksOffline()
        {
            if (TaskEntries != null)
            {
                taskCount = 0;
                foreach (WorkerResumeDC task in TaskEntries)
                {
                    #region Cancel handler
                    if (canceled || IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    #endregion

                    SaveOfflineStatus status = CreateTask();

                    status.SetOperationTitle(Strings.UI_DOWNLOADING + " " + task.Instance.BPName);
                    Action doneAction = () =>
                    {
                        taskCount++;
                        status.ProgressChanged(_status, new StatusProgressArgs { Progress = 100 });
                        RemoveTask(status, true);
                        if (TaskEntries.Count <= taskCount)
                        {
                            // Finish runs only when drafts are absent, empty or all settled.
                            // Example: 2 tasks and 3 drafts; after both tasks draftCount may still
                            // be 1, so nothing happens until the third draft settles and its
                            // callback, seeing taskCount 2, calls Finish.
                            if (DraftEntries == null || DraftEntries.Count == 0 || DraftEntries.Count <= draftCount)
                            {
                                Finish();
                            }
                        }
                    };

                    Action<Error> failAction = e =>
                    {
                        _lastError = e;
                        _failedTaskEntries.Add(task);
                        taskCount++;
                        RemoveTask(status, true);
                        if (TaskEntries.Count <= taskCount)
                        {
                            if (DraftEntries == null || DraftEntries.Count == 0 || DraftEntries.Count <= draftCount)
                            {
                                Finish();
                            }
                        }
                    };

                    Action<double> progressAction = delegate (double progress)
                    {
                        status.ProgressChanged(status, new StatusProgressArgs
                        {
                            Progress = (int)(100 * progress)
                        });
                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                    };

                    #region Cancel handler
                    status.CancelTaskCommand = null;
                    #endregion

                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(task, Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Task {task.StepName} {task.Instance.BPName} {task.Instance.ID} download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Task {task.StepName} {task.Instance.BPName} {task.Instance.ID} download fail {e}", "");
                        }
                        failAction(e);
                    }, progressAction);
                }
            }
        }

        /// <summary>
        /// Draft counterpart of MakeTasksOffline; it resets draftCount to 0 before starting and
        /// counts both successes and failures into it.
        /// </summary>
        private void MakeDraftsOffline()
        {
            if (DraftEntries != null)
            {
                draftCount = 0;
                foreach (DraftDC draft in DraftEntries)
                {
                    #region Cancel handler
                    if (canceled || IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    #endregion

                    SaveOfflineStatus status = CreateTask();

                    status.SetOperationTitle(Strings.UI_DOWNLOADING + " " + draft.DraftName);
                    Action doneAction = () =>
                    {
                        draftCount++;
                        status.ProgressChanged(_status, new StatusProgressArgs { Progress = 100 });
                        RemoveTask(status, true);
                        if (DraftEntries.Count <= draftCount)
                        {
                            // Mirror of the task-side check: Finish waits for any tasks that have
                            // not settled yet.
                            if (TaskEntries == null || TaskEntries.Count == 0 || TaskEntries.Count <= taskCount)
                            {
                                Finish();
                            }
                        }
                    };

                    Action<Error> failAction = e =>
                    {
                        _lastError = e;
                        _failedDraft.Add(draft);
                        draftCount++;
                        RemoveTask(status, true);
                        if (DraftEntries.Count <= draftCount)
                        {
                            if (TaskEntries == null || TaskEntries.Count == 0 || TaskEntries.Count <= taskCount)
                            {
                                Finish();
                            }
                        }
                    };

                    Action<double> progressAction = delegate (double progress)
                    {
                        status.ProgressChanged(status, new StatusProgressArgs
                        {
                            Progress = (int)(100 * progress)
                        });
                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                    };

                    #region Cancel handler
                    status.CancelTaskCommand = null;
                    #endregion

                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(draft, Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {draft.DraftName} {draft.BusinessProcessName} {draft.Id} download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {draft.DraftName} {draft.BusinessProcessName} {draft.Id} download fail {e}", "");
                        }
                        failAction(e);
                    }, progressAction);
                }
            }
        }

        // Concurrently implementation
        private void MakeAllEntitiesOffline(List<IOfflineEntity> currentBatchEntities)
        {
            
            // Concurrent path: every item in the batch is started without waiting, and completions
            // may arrive in any order. A null batch does nothing; an empty batch starts no
            // download and its callbacks never call Finish.
            if (currentBatchEntities != null)
            {
                // The batch is registered globally before any download starts, so another
                // operation whose Finish runs meanwhile does not see the list empty and close the
                // task dialog while this batch is running.
                lock (_globalEntities)
                {
                    _globalEntities.AddRange(currentBatchEntities);
                }

                // Counter shared by this batch's callbacks; the callback that makes it reach the
                // batch size calls Finish.
                int entityCount = 0;
                foreach (IOfflineEntity entity in currentBatchEntities)
                {
                    # region Cancel handler
                    if (canceled || IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    #endregion

                    // Each item gets its own task status, and _status ends up pointing at the last
                    // one created.
                    SaveOfflineStatus status = CreateTask();
                    status.SetOperationTitle(Strings.UI_DOWNLOADING + " " + entity.FirstName);
                    Action doneAction = () =>
                    {
                        entityCount++;
                        status.ProgressChanged(_status, new StatusProgressArgs { Progress = 100 });
                        RemoveTask(status, true);
                        // The item leaves the global list whether it succeeded or failed, under
                        // the same lock used when adding it.
                        lock (_globalEntities)
                        {
                            _globalEntities.Remove(entity);
                        }
                        if (currentBatchEntities.Count <= entityCount)
                        {
                            Finish();
                        }
                    };

                    Action<Error> failAction = e =>
                    {
                        _lastError = e;
                        _failedEntities.Add(entity);
                        // Entries and business processes are also recorded by type, which is what
                        // FailedCount and Finish's failure messages read; tasks and drafts go into
                        // _failedEntities alone.
                        if (entity is Entry failedEntry)
                        {
                            _failedEntries.Add(failedEntry);
                        }
                        else if (entity is BusinessProcessDC failedForm)
                        {
                            _failedFormsEntries.Add(failedForm);
                        }
                        entityCount++;
                        RemoveTask(status, true);
                        lock (_globalEntities)
                        {
                            _globalEntities.Remove(entity);
                        }
                        if (currentBatchEntities.Count <= entityCount)
                        {
                            Finish();
                        }
                    };

                    Action<double> progressAction = progress =>
                    {
                        status.ProgressChanged(status, new StatusProgressArgs
                        {
                            Progress = (int)(100 * progress)
                        });
                        Mvx.IoCProvider.Resolve<ITaskManager>().UpdateProgress();
                    };



                    #region Cancel handler
                    status.CancelTaskCommand = null; // Loosen permission now to avoid trouble in the future.
                    #endregion

                    // Entries go to the repository offline manager; every other IOfflineEntity,
                    // such as a business process, task or draft, goes to the forms offline
                    // manager.
                    if (entity is Entry)
                    {
                        Entry entryEntity = entity as Entry;
                        // Folders are listed and downloaded child by child with progress on their
                        // own status; documents follow the same locally-modified skip rule as
                        // MakeDocumentsOffline.
                        if (entity.IsFolder)
                        {
                            MakeFolderOfflineWithoutPointer(entryEntity, doneAction, failAction, status);
                        }

                        else if (entity.IsEntry)
                        {
                            #region Cancel handler
                            status.CancelTaskCommand = null; // Loosen permission now to avoid trouble in the future.
                            #endregion

                            OfflineEntry offlineEntry = this.offlineManager.GetOfflineEntry(entryEntity);
                            if (offlineEntry != null && offlineEntry.OfflineModified)
                            {
                                if (entryEntity.Entity.EdocModifyTime.ToUniversalTime() != offlineEntry.EdocModifyTime.ToUniversalTime()
                                    || entryEntity.Entity.EdocModifyTime == DateTime.MinValue)
                                {
                                    doneAction();
                                    // continue moves to the next item; doneAction has already
                                    // counted this one and may have called Finish if it was the
                                    // last.
                                    continue;
                                }
                            }
                            this.offlineManager.MakeDocumentOffline(entryEntity.Entity.EntryID, doneAction, failAction, progressAction, false);
                        }
                    }
                    else
                    {
                        // The item is handed over as IOfflineEntity with the same done, fail and
                        // progress callbacks that entries use.
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(entity, Network.BaseWebService.FormsServerUri.ToString(), () =>
                        {
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {entity.FirstName} {entity.SecondName} {entity.ThirdName} download success", "");
                            }
                            doneAction();
                        }, e =>
                        {
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {entity.FirstName} {entity.SecondName} {entity.ThirdName} download fail {e}", "");
                            }
                            failAction(e);
                        }, progressAction);
                    }
                      
                 
                }
            }
        }

        /// <summary>
        /// Sequential path: handles the item at _ptr and is called again from its own completion
        /// callbacks, so only one download runs at a time. The list it walks is the first one set,
        /// in the order Entries, FormsEntries, DraftEntries, TaskEntries.
        /// </summary>
        private void MakeNextDocumentOffline()
        {

            // On cancel the shared task status is removed and the operation marked done without
            // Finish.
            if (canceled)
            {
                RemoveTask(_status, true);
                IsDone = true;
                return;
            }

            // Shared success callback for every list. It reads _ptr before advancing it, so the
            // sync-date updates below refer to the item that just finished.
            System.Action doneAction = () =>
            {
                // For a task that carries a DraftId, and for every draft, the forms manager
                // records the sync date using the time zone and auto-offline drafts loaded in
                // Start.
                if (TaskEntries != null && TaskEntries[_ptr] != null)
                {
                    if (TaskEntries[_ptr].DraftId != null)
                        Mvx.IoCProvider.Resolve<IOfflineFormManager>().UpdateSyncDate((int)TaskEntries[_ptr].DraftId, timezone, startFormsDrafts);
                }

                if (DraftEntries != null && DraftEntries[_ptr] != null)
                {
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().UpdateSyncDate(DraftEntries[_ptr].Id, timezone, startFormsDrafts);
                }

                _ptr++;
                UpdateTaskProgress();
                // Example: with 3 items, the third completion makes _ptr 3, and 3 <= 3 calls
                // Finish; earlier completions recurse to the next item.
                if (Count <= _ptr)
                {
                    Finish();
                }
                else
                {
                    MakeNextDocumentOffline();
                }
            };

            if (Entries != null)
            {
                // Entry failure: the entry is recorded and the walk goes on with the next item, so
                // one failure does not stop the batch.
                Action<Error> failAction = e =>
                {
                    _lastError = e;
                    _failedEntries.Add(Entries[_ptr]);
                    _ptr++;
                    UpdateTaskProgress();
                    if (Count <= _ptr)
                    {
                        Finish();
                    }
                    else
                    {
                        MakeNextDocumentOffline();
                    }
                };
                // Fine progress is reset for each entry; MakeFolderOffline fills it for folders,
                // while documents leave it at zero.
                _secondaryCount = 0;
                _secondaryPtr = 0;
                // Folders take the listing-based path that reports fine progress through
                // _secondaryPtr and _secondaryCount.
                if (Entries[_ptr].Entity.IsFolder)
                {
                    // Old implementation
                    MakeFolderOffline(Entries[_ptr], doneAction, failAction);
                }
                else
                {
                    OfflineEntry offlineEntry = this.offlineManager.GetOfflineEntry(Entries[_ptr]);
                    // Same skip rule for locally modified copies: the entry is reported done at
                    // once, and return leaves the recursion to doneAction.
                    if (offlineEntry != null && offlineEntry.OfflineModified)
                    {
                        if (Entries[_ptr].Entity.EdocModifyTime.ToUniversalTime() != offlineEntry.EdocModifyTime.ToUniversalTime()
                            || Entries[_ptr].Entity.EdocModifyTime == DateTime.MinValue)
                        {
                            doneAction();
                            return;
                        }
                    }
                    UpdateTaskTitle(Strings.UI_DOWNLOADING + " " + Entries[_ptr].Entity.Name);
                    // No progress callback is passed for single documents, so their task progress
                    // moves only when _ptr advances.
                    this.offlineManager.MakeDocumentOffline(Entries[_ptr].Entity.EntryID, doneAction, failAction, null, false);
                }
            }
            else
            {
                // The dialog's Max switches to 100 on the first progress report, so Progress is a
                // percentage. Example: 0.42 gives 42 of 100.
                Action<double> progressAction = progress =>
                {
                    this._dialogVm.Max = 100;
                    this._dialogVm.Progress = (int)(100 * progress);
                };
                // Reset for each item: until a progress report arrives, the dialog shows 0 of 1.
                this._dialogVm.Progress = 0;
                this._dialogVm.Max = 1;
                if (FormsEntries != null)
                {
                    // Detail text is the name followed by an x-of-n counter. Example: the second
                    // of 3 forms has _ptr 1, so the formatter gets 2 and 3.
                    _dialogVm.ProgressDetailText = FormsEntries[_ptr].Name + " (" + string.Format(Strings.UI_X_OF_N_FORMATTER, _ptr + 1, FormsEntries.Count) + ")";
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(FormsEntries[_ptr], Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info("Forms " + FormsEntries[_ptr].Name + " download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info("Forms " + FormsEntries[_ptr].Name + " download fail " + e, "");
                        }
                        // A null error is handled as cancellation: the operation is cancelled and
                        // marked done with no Finish, so no result toast. Any other error is
                        // recorded and the walk continues.
                        if (e == null)
                        {
                            Cancel(true);
                            IsDone = true;
                            return;
                        }
                        // Unlike the entry failure callback, this one does not call
                        // UpdateTaskProgress; progress for these lists lives in the dialog.
                        _lastError = e;
                        _failedFormsEntries.Add(FormsEntries[_ptr]);
                        _ptr++;
                        if (Count <= _ptr)
                        {
                            Finish();
                        }
                        else
                        {
                            MakeNextDocumentOffline();
                        }
                    }, progressAction);
                }
                else if (DraftEntries != null)
                {
                    // Drafts are handled like business processes, with DraftName as the detail
                    // text and the same null-error cancellation rule.
                    _dialogVm.ProgressDetailText = DraftEntries[_ptr].DraftName + " (" + string.Format(Strings.UI_X_OF_N_FORMATTER, _ptr + 1, DraftEntries.Count) + ")";
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(DraftEntries[_ptr], Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {DraftEntries[_ptr].DraftName} {DraftEntries[_ptr].BusinessProcessName} {DraftEntries[_ptr].Id} download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Draft {DraftEntries[_ptr].DraftName} {DraftEntries[_ptr].BusinessProcessName} {DraftEntries[_ptr].Id} download fail {e}", "");
                        }
                        if (e == null)
                        {
                            Cancel(true);
                            IsDone = true;
                            return;
                        }
                        _lastError = e;
                        _failedDraft.Add(DraftEntries[_ptr]);
                        _ptr++;
                        if (Count <= _ptr)
                        {
                            Finish();
                        }
                        else
                        {
                            MakeNextDocumentOffline();
                        }
                    }, progressAction);
                }
                else
                {
                    // Fallback when none of the other lists is set: TaskEntries is indexed
                    // directly, with StepName as the detail text.
                    _dialogVm.ProgressDetailText = TaskEntries[_ptr].StepName + " (" + string.Format(Strings.UI_X_OF_N_FORMATTER, _ptr + 1, TaskEntries.Count) + ")";
                    Mvx.IoCProvider.Resolve<IOfflineFormManager>().MakeOffline(TaskEntries[_ptr], Network.BaseWebService.FormsServerUri.ToString(), () =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Task {TaskEntries[_ptr].StepName} {TaskEntries[_ptr].Instance.BPName} {TaskEntries[_ptr].Instance.ID} download success", "");
                        }
                        doneAction();
                    }, e =>
                    {
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Info($"Task {TaskEntries[_ptr].StepName} {TaskEntries[_ptr].Instance.BPName} {TaskEntries[_ptr].Instance.ID} download fail {e}", "");
                        }
                        if (e == null)
                        {
                            Cancel(true);
                            IsDone = true;
                            return;
                        }
                        _lastError = e;
                        _failedTaskEntries.Add(TaskEntries[_ptr]);
                        _ptr++;
                        if (Count <= _ptr)
                        {
                            Finish();
                        }
                        else
                        {
                            MakeNextDocumentOffline();
                        }
                    }, progressAction);
                }
            }
        }

        /// <summary>
        /// Common end of every path that completes normally: closes the shared task or progress
        /// dialog, shows a success toast and, if anything failed, an error, then closes the task
        /// dialog when no concurrent batch is pending and sets IsDone.
        /// </summary>
        private void Finish()
        {
            // Mirrors the choice made in Start: the shared task or progress dialog created there
            // is closed here. On the iOS concurrent path each item's callback has already removed
            // its own task.
            if (BaseApp.Platform != PlatformType.iOS || BaseApp.IsExtension)
            {
                if (Entries != null)
                {
                    RemoveTask(_status);
                }
                else
                {
                    StopIndicating();
                }
            }

            // Successful entries are Entries minus those in _failedEntries; they decide between
            // folder and document wording.
            List<Entry> succEntries = new List<Entry>();
            if (AreTargetEntries)
            {
                succEntries.AddRange(Entries.Except(_failedEntries));
            }

            // Count - FailedCount is the number of successes, and FailedCount is 0 for tasks and
            // drafts, so every one of those counts here. Example: 3 entries with 2 failed leave 1,
            // so the single-item toast uses succEntries[0].
            if (Count - FailedCount == 1)
            {
                // Single Document
                if (AreTargetEntries)
                {
                    ShowToast(succEntries[0].Entity.IsFolder ? Strings.MSG_FOLDER_OFFLINE_DONE : Strings.MSG_DOCUMENT_OFFLINE_DONE, ToastType.Save, ToastDuration.Long);
                }
                // Forms Binder
                else if (AreTargetForms)
                {
                    ShowToast(Strings.MSG_FORM_OFFLINE_DONE, ToastType.Save, ToastDuration.Long);
                }
                // Forms Task
                else
                {
                    ShowToast(Strings.MSG_TASK_OFFLINE_DONE, ToastType.Save, ToastDuration.Long);
                }
            }
            // Batch of Documents
            else if (Count - FailedCount > 1)
            {
                if (AreTargetEntries)
                {
                    string formatter = Strings.MSG_ENTRIES_OFFLINE_DONE_FORMATTER;
                    // Batch wording is the folders message when every success is a folder, the
                    // documents message when none is, and the mixed entries message otherwise.
                    // Example: 4 entries, 1 failed, 3 folders left gives the folders formatter
                    // with 3.
                    if (succEntries.All(en => en.Entity.IsFolder))
                    {
                        formatter = Strings.MSG_FOLDERS_OFFLINE_DONE_FORMATTER;
                    }
                    else if (succEntries.All(en => !en.Entity.IsFolder))
                    {
                        formatter = Strings.MSG_DOCUMENTS_OFFLINE_DONE_FORMATTER;
                    }

                    ShowToast(string.Format(formatter, Count - FailedCount), ToastType.Save, ToastDuration.Long);
                }
                else if (AreTargetForms)
                {
                    ShowToast(string.Format(Strings.MSG_FORMS_OFFLINE_DONE_FORMATTER, Count - FailedCount), ToastType.Save, ToastDuration.Long);
                }
                else
                {
                    ShowToast(string.Format(Strings.MSG_TASKS_OFFLINE_DONE_FORMATTER, Count - FailedCount), ToastType.Save, ToastDuration.Long);
                }
            }

            // Error handling
            if (FailedCount > 0)
            {
                // A one-item operation shows the error's own message; larger ones log the last
                // error and list the failed names, one per line.
                if (Count == 1)
                {
                    if (_lastError != null)
                    {
                        ShowError(_lastError.Message);
                    }
                }
                else
                {
                    // Only _lastError is logged, not each individual failure.
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(_lastError.ToString(), "");
                    }
                    if (AreTargetEntries)
                    {
                        string failureMessageId = Strings.MSG_ENTRIES_FAILURE_MESSAGE;
                        if (_failedEntries.All(en => en.Entity.IsFolder))
                        {
                            failureMessageId = Strings.MSG_FOLDERS_FAILURE_MESSAGE;
                        }
                        else if (_failedEntries.All(en => !en.Entity.IsFolder))
                        {
                            failureMessageId = Strings.MSG_DOCUMENTS_FAILURE_MESSAGE;
                        }

                        ShowError(string.Format(failureMessageId, string.Join("\n", _failedEntries.Select(e => e.Entity.Name))));
                    }
                    else if (AreTargetForms)
                    {
                        ShowError(string.Format(Strings.MSG_FORMS_FAILURE_MESSAGE, string.Join("\n", _failedFormsEntries.Select(e => e.Name))));
                    }
                    else
                    {
                        ShowError(string.Format(Strings.MSG_TASKS_FAILURE_MESSAGE, string.Join("\n", _failedTaskEntries.Select(e => e.StepName))));
                    }
                }
            }

            // _globalEntities is shared by all operations, so the task dialog stays open while
            // another operation's concurrent batch is still running.
            if (_globalEntities.Count == 0)
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().CloseTaskDialog();
            }

            // IsDone is set last, after the toasts and dialogs above.
            IsDone = true;
        }

        /// <summary>
        /// Closes any earlier dialog first so only one token is kept. Entries get a plain progress
        /// dialog; the other lists get a cancellable progress bar whose model _dialogVm the
        /// sequential path updates.
        /// </summary>
        private void StartIndicating()
        {
            StopIndicating();
            if (Entries != null)
            {
                _token = ShowProgressDialog("", "", null, false);
            }
            else
            {
                _dialogVm = new ProgressBarDialogViewModel
                {
                    Title = Strings.UI_DOWNLOADING,
                    ShowOK = false,
                    ShowCancel = true,
                    CanCancelFromOutside = false
                };

                // On cancel the forms manager is asked to cancel the item at the current _ptr,
                // checking business processes, then tasks, then drafts.
                _token = DialogViewPresenter.ShowDialog<MessageDialogResult>(_dialogVm,
                       result =>
                       {
                           if (result.IsCanceled)
                           {
                               // A null token means StopIndicating has already closed the dialog,
                               // so a late cancel result does nothing.
                               if (_token != null)
                               {
                                   if (FormsEntries != null)
                                   {
                                       Mvx.IoCProvider.Resolve<IOfflineFormManager>().CancelMakeOffline(FormsEntries[_ptr],
                                           Network.BaseWebService.FormsServerUri.ToString());
                                   }
                                   else if (TaskEntries != null)
                                   {
                                       Mvx.IoCProvider.Resolve<IOfflineFormManager>().CancelMakeOffline(TaskEntries[_ptr],
                                           Network.BaseWebService.FormsServerUri.ToString());
                                   }
                                   else if (DraftEntries != null)
                                   {
                                       Mvx.IoCProvider.Resolve<IOfflineFormManager>().CancelMakeOffline(DraftEntries[_ptr],
                                           Network.BaseWebService.FormsServerUri.ToString());
                                   }
                               }
                           }
                       });
            }
        }

        private void StopIndicating()
        {
            if (!string.IsNullOrWhiteSpace(_token))
            {
                // The token is cleared before CloseDialog is called, so anything that runs during
                // or after closing, such as the cancel callback in StartIndicating, sees no open
                // dialog. A blank token means nothing to close.
                string token = _token;
                _token = null;
                base.CloseDialog(token);
            }
        }
        /// <summary>
        /// Folder download for the concurrent and per-item paths: lists the whole subtree, makes
        /// the root and then each listed child offline one after another with progress on the given
        /// status, then drops offline children the server no longer lists. It normally ends in one
        /// call to done or fail; a cancel calls neither.
        /// </summary>
        private async void MakeFolderOfflineWithoutPointer(Entry folder, Action done, Action<Error> fail, SaveOfflineStatus status)
        {
            GetFolderListingWS ws = new GetFolderListingWS
            {
                RequestData = new GetFolderListingRequest
                {
                    folderID = folder.Entity.EntryID,
                    recursive = false
                }
            };
            // A true result is the failure case here as well; the folder fails with ws.Error
            // before anything is made offline.
            if (await ws.SendAsync())
            {
                fail?.Invoke(ws.Error);
                return;
            }
            // rows holds the folder's direct rows followed by all deeper rows. Null means a
            // listing failed and fail has already been called, so this method only returns.
            List<Dictionary<string, object>> rows = GetAllSubRows(ws.ResponseData.Rows, fail);
            if (rows == null)
            {
                return;
            }
            // The root is made offline first with false as the second argument, children later
            // with true. A root error fails the whole folder before any child is touched.
            var rootOfflineEntry = await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeFolderOfflineAsync(folder.Entity.EntryID, false);
            if (rootOfflineEntry.Item2 != null)
            {
                fail?.Invoke(rootOfflineEntry.Item2);
                return;
            }

            Dictionary<int, List<int>> treeDict = new Dictionary<int, List<int>>();
            int totalNum = rows.Count;
            int count = 0;
            foreach (Dictionary<string, object> row in rows)
            {
                // A cancel removes the shared task status and marks the operation done; neither
                // done nor fail is called.
                if (canceled || IsCanceled)
                {
                    RemoveTask(_status, true);
                    IsDone = true;
                    return;
                }
                // ID may arrive as a boxed int or as another value whose text parses as an int.
                // Example: a boxed long 42 is not an int?, so it is parsed from "42".
                int id = (row["ID"] as int?) ?? int.Parse(row["ID"].ToString());
                Entry entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id, null);
                int parentId = entry.Entity.ParentID;

                // treeDict maps each parent ID to the child IDs listed under it. Children are
                // recorded before the skip check below, so a skipped child still counts as current
                // and is not removed as outdated later.
                if (!treeDict.ContainsKey(parentId))
                {
                    treeDict[parentId] = new List<int>();
                }
                treeDict[parentId].Add(id);
                OfflineEntry offlineEntry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);
                // Same rule as for single documents: a locally modified child is skipped and does
                // not count toward progress.
                if (offlineEntry != null && offlineEntry.OfflineModified)
                {
                    if (entry.Entity.EdocModifyTime.ToUniversalTime() != offlineEntry.EdocModifyTime.ToUniversalTime()
                        || entry.Entity.EdocModifyTime == DateTime.MinValue)
                    {
                        continue;
                    }
                }
                Tuple<OfflineEntry, Error> childOfflineEntry;
                if (entry.Entity.IsFolder)
                {
                    childOfflineEntry = await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeFolderOfflineAsync(entry.Entity.EntryID, true);
                }
                else
                {
                    childOfflineEntry = await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeDocumentOfflineAsync(entry.Entity.EntryID, true);
                }
                // A child that fails ends the folder as failed, as the root's own failure does.
                if (childOfflineEntry?.Item2 != null)
                {
                    fail?.Invoke(childOfflineEntry.Item2);
                    return;
                }
                // count advances only for children actually downloaded, and progress is count out
                // of all listed rows. Example: 3 of 12 gives 25.
                Interlocked.Increment(ref count);

                UpdateFolderTaskProgress(status, totalNum, count);
            }

            // Once every child is done, the root's offline record, if one exists, gets its last
            // date updated from the folder entity.
            var rootOfflineInfo = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(folder);
            if (rootOfflineInfo != null)
            {
                Mvx.IoCProvider.Resolve<IOfflineManager>().UpdateOfflineEntryLastDate(rootOfflineInfo, folder.Entity);
            }

            #region Remove some outdated subEntries that are offline before
            // For every parent seen in the listing, offline children missing from its listed IDs
            // are removed. Example: parent 10 listed with 11 and 12 while 11, 12 and 13 are
            // offline removes 13. Parents with no listed children are not in treeDict and are not
            // checked.
            foreach (var tree in treeDict)
            {
                IEnumerable<Entry> outdatedEntries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetSubEntries(tree.Key).Where(e => !tree.Value.Contains(e.Entity.EntryID));
                foreach (Entry outdatedEntry in outdatedEntries)
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveOfflineEntry(outdatedEntry, false, false);
                }
            }
            #endregion
            done?.Invoke();
        }

        /// <summary>
        /// Returns every row under the folder: the given top-level rows first, then each
        /// subfolder's rows as they are listed. On a listing error it calls fail once and returns
        /// null. It blocks the calling thread until all listings are done.
        /// </summary>
        private List<Dictionary<string, object>> GetAllSubRows(List<Dictionary<string, object>> responserows, Action<Error> fail)
        {
            ConcurrentStack<int> pendingFolderStack = new ConcurrentStack<int>();
            var rows = new List<Dictionary<string, object>>();
            rows.AddRange(responserows);
            foreach (var row in responserows)
            {
                // Only rows whose IsFolder value is true are descended into; a row without the key
                // counts as a document. The value must be a boxed bool for the cast to succeed.
                if (row.ContainsKey("IsFolder") && ((bool)row["IsFolder"]))
                {
                    pendingFolderStack.Push((row["ID"] as int?) ?? int.Parse(row["ID"].ToString()));
                }
            }

            List<Task> subTasks = new List<Task>();
            Error listingError = null;
            // This is a depth-first walk over the folder tree. Subfolders found in each listing
            // are pushed back onto the stack until no folder is left unlisted or a listing fails.
            while (!pendingFolderStack.IsEmpty && listingError == null)
            {
                int id;
                if (pendingFolderStack.TryPop(out id))
                {
                    subTasks.Add(Task.Run(async () =>
                    {
                        GetFolderListingWS subWs = new GetFolderListingWS
                        {
                            RequestData = new GetFolderListingRequest
                            {
                                folderID = id,
                                recursive = false
                            }
                        };
                        // SendAsync returning true is treated as a failure here, and ws.Error is
                        // kept. The walk stops and fail is raised once after it.
                        if (await subWs.SendAsync())
                        {
                            listingError = subWs.Error;
                            return;
                        }
                        // Each subfolder's row count is added to _secondaryCount, so the total
                        // used for fine progress grows as the tree is discovered.
                        Interlocked.Add(ref _secondaryCount, subWs.ResponseData.RowCount);
                        // Rows are appended in the order folders are popped; with the WaitAll
                        // below, only one listing appends at a time.
                        rows.AddRange(subWs.ResponseData.Rows);
                        foreach (var row in subWs.ResponseData.Rows)
                        {
                            if (row.ContainsKey("IsFolder") && (bool)row["IsFolder"])
                            {
                                pendingFolderStack.Push((row["ID"] as int?) ?? int.Parse(row["ID"].ToString()));
                            }
                        }
                    }));
                    // Waiting right after each Task.Run covers that listing and all earlier ones,
                    // so listings run one at a time and the loop condition sees the folders just
                    // pushed and any listingError just set.
                    Task.WaitAll(subTasks.ToArray());
                }
            }
            // fail is raised here, once, after the walk has stopped, rather than inside a listing
            // task.
            if (listingError != null)
            {
                fail?.Invoke(listingError);
                return null;
            }
            return rows;
        }

        /// <summary>
        /// Folder download for the sequential path. It reports fine progress through _secondaryPtr
        /// and _secondaryCount instead of a status argument, and collects the child downloads as
        /// deferred tasks before running them.
        /// </summary>
        private async void MakeFolderOffline(Entry folder, Action done, Action<Error> fail)
        {
            UpdateTaskTitle(Strings.UI_DOWNLOADING + " " + folder.Entity.Name);
            GetFolderListingWS ws = new GetFolderListingWS
            {
                RequestData = new GetFolderListingRequest
                {
                    folderID = folder.Entity.EntryID,
                    recursive = false
                }
            };
            if (await ws.SendAsync())
            {
                fail?.Invoke(ws.Error);
                return;
            }
            // Total for fine progress: the folder's direct rows plus one for the root itself;
            // GetAllSubRows then adds each subfolder's rows. Example: 4 direct rows and a
            // subfolder holding 3 give 5 + 3 = 8.
            _secondaryCount = ws.ResponseData.RowCount + 1;
            List<Dictionary<string, object>> rows = GetAllSubRows(ws.ResponseData.Rows, fail);
            if (rows == null)
            {
                return;
            }

            // Progress is reported as 0 of the total before the root download and 1 after it,
            // which uses up the extra one counted for the root.
            _secondaryPtr = 0;
            UpdateTaskProgress();
            var rootOfflineEntry = await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeFolderOfflineAsync(folder.Entity.EntryID, false);
            if (rootOfflineEntry.Item2 != null)
            {
                fail?.Invoke(rootOfflineEntry.Item2);
                return;
            }

            _secondaryPtr = 1;
            UpdateTaskProgress();
            Dictionary<int, List<int>> treeDict = new Dictionary<int, List<int>>();
            List<Func<Task>> downLoadTasks = new List<Func<Task>>();
            Error childError = null;
            foreach (Dictionary<string, object> row in rows)
            {
                // Cancellation here is read from the canceled field; on cancel the shared status
                // is removed and the operation marked done without calling done or fail.
                if (canceled)
                {
                    RemoveTask(_status, true);
                    IsDone = true;
                    return;
                }
                int id = (row["ID"] as int?) ?? int.Parse(row["ID"].ToString());
                Entry entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id, null);
                // The title is updated on the main thread for each listed row while the download
                // list is being built, before any child download runs; the downloads themselves do
                // not change the title.
                InvokeOnMainThread(() =>
                {
                    UpdateTaskTitle(Strings.UI_DOWNLOADING + " " + entry.Entity.Name);
                }, true);
                int parentId = entry.Entity.ParentID;
                if (!treeDict.ContainsKey(parentId))
                {
                    treeDict[parentId] = new List<int>();
                }
                treeDict[parentId].Add(id);

                OfflineEntry offlineEntry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);

                if (offlineEntry != null && offlineEntry.OfflineModified)
                {
                    if (entry.Entity.EdocModifyTime.ToUniversalTime() != offlineEntry.EdocModifyTime.ToUniversalTime()
                        || entry.Entity.EdocModifyTime == DateTime.MinValue)
                    {
                        // Skipped children get no download task, so _secondaryPtr then never
                        // reaches _secondaryCount; the coarse progress still moves when the caller
                        // advances _ptr.
                        continue;
                    }
                }

                if (entry.Entity.IsFolder)
                {
                    // The lambdas are only created here and run later in the loop below; each
                    // stores its error, or null on success, in childError, which that loop checks
                    // after every one.
                    downLoadTasks.Add(async () =>
                    {
                        childError = (await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeFolderOfflineAsync(entry.Entity.EntryID, true))?.Item2;
                        Interlocked.Increment(ref _secondaryPtr);
                        UpdateTaskProgress();
                    });
                }
                else
                {
                    downLoadTasks.Add(async () =>
                    {
                        childError = (await Mvx.IoCProvider.Resolve<IOfflineManager>().MakeDocumentOfflineAsync(entry.Entity.EntryID, true))?.Item2;
                        Interlocked.Increment(ref _secondaryPtr);
                        UpdateTaskProgress();
                    });
                }
            }

            // The downloads are awaited one after another, not at the same time. Each task
            // advances _secondaryPtr and refreshes progress once it has finished; the first one
            // that fails ends the folder as failed, as the root's own failure does.
            for (int i = 0; i < downLoadTasks.Count; i++)
            {
                await downLoadTasks[i]();
                if (childError != null)
                {
                    fail?.Invoke(childError);
                    return;
                }
            }

            var rootOfflineInfo = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(folder);
            if (rootOfflineInfo != null)
            {
                Mvx.IoCProvider.Resolve<IOfflineManager>().UpdateOfflineEntryLastDate(rootOfflineInfo, folder.Entity);
            }
            #region Remove some outdated subEntries that are offline before
            foreach (var tree in treeDict)
            {
                IEnumerable<Entry> outdatedEntries = Mvx.IoCProvider.Resolve<IOfflineManager>().GetSubEntries(tree.Key).Where(e => !tree.Value.Contains(e.Entity.EntryID));
                foreach (Entry outdatedEntry in outdatedEntries)
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveOfflineEntry(outdatedEntry, false, false);
                }
            }
            #endregion
            done?.Invoke();
        }

        /// <summary>
        /// Creates a task status with a fresh GUID token, registers it with the task manager and
        /// stores it in _status, replacing the previous one.
        /// </summary>
        private SaveOfflineStatus CreateTask()
        {
            _status = new SaveOfflineStatus
            {
                Token = Guid.NewGuid().ToString(),
                OperationType = "Offline"
            };
            // Registration happens under the task manager's status lock, so AddStatus and
            // PrepareTask run together with respect to any other code taking that lock.
            lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
            {
                taskManager.AddStatus(_status.Token, _status);
                taskManager.PrepareTask(_status.Token, null, "");
            }
            return _status;
        }

        /// <summary>
        /// Sets a folder's own task status to the share of its children done; a null status is
        /// ignored.
        /// </summary>
        private void UpdateFolderTaskProgress(SaveOfflineStatus status, int total, int count)
        {
            if (status != null)
            {
                // Example: count 3 and total 12 give 0.25, reported as 25. When called from the
                // child loop, total is at least 1.
                double progress = (double)(count) / (double)total;
                status.ProgressChanged(status, new StatusProgressArgs
                {
                    Progress = (int)(progress * 100)
                });
            }
        }

        /// <summary>
        /// Progress of the shared task on the sequential path: finished items out of Count, plus
        /// the current folder's fine share of one item. Does nothing while _status is null.
        /// </summary>
        private void UpdateTaskProgress()
        {
            if (_status != null)
            {
                // Example: Count 4, _ptr 1 and 3 of 8 secondary rows give 0.25 + 0.375 / 4 =
                // 0.34375, reported as 34. The fine share is added only while the coarse part is
                // below 1.
                double progress = (double)(_ptr) / (double)Count; // Coarse progress.
                if (_secondaryCount > 0 && progress < 1)
                {
                    progress += ((double)_secondaryPtr / (double)_secondaryCount) / Count; // Fine progress.
                }
                // The keep-awake callback gets true while work remains and false once progress
                // reaches 1, after the last item.
                KeepDeviceActiveIfiOS?.Invoke(progress < 1);
                _status.ProgressChanged(_status, new StatusProgressArgs
                {
                    Progress = (int)(progress * 100)
                });
            }
        }

        /// <summary>
        /// No-op while _status is null, as on the dialog path for business processes, tasks and
        /// drafts.
        /// </summary>
        private void UpdateTaskTitle(string title)
        {
            if (_status != null)
            {
                _status.SetOperationTitle(title);
            }
        }

        /// <summary>
        /// Removes a task status by its token, passing removestatus through unchanged. Per-item
        /// callbacks pass true; Finish passes the default false for the shared status.
        /// </summary>
        private void RemoveTask(SaveOfflineStatus status, bool removestatus = false)
        {
            if (status != null)
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().RemoveStatus(status.Token, removestatus);
            }
        }

        #endregion
    }
}
