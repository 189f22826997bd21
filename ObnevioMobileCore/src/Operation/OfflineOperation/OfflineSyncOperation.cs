/*
 * Brings the locally stored offline copies of the current repository's entries back in line with
 * the server. A static factory picks the entry IDs, sets the wake-up and manual flags and queues
 * the operation. Start then checks the auto-sync setting and the poll period, asks the server
 * about those entries, drops local copies that are gone online, and sorts the rest into download,
 * upload and conflict lists. On Windows, conflicts are settled through a dialog before uploads
 * run; downloads are awaited after that. The last sync time is stored at the end and read by the
 * next wake-up check.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation.OfflineOperation
{
    [BuildOwnQueue(1)]
    public class OfflineSyncOperation : ConcurrentOperation
    {
        /// <summary>
        /// Set only by the two-flag factory; when true, NeedSyncFromWakeUp can skip the run if the
        /// poll period has not passed since the last sync.
        /// </summary>
        private bool IsFromAppWakeup = false;

        /// <summary>
        /// When true, Start runs even if auto-sync of offline documents is turned off in the local
        /// repository settings.
        /// </summary>
        private bool isManualSync = false;

        /// <summary>
        /// Entry IDs sent to the server and walked in Start. The factories fill it only with IDs
        /// that already have an offline record in the current repository, and it is cleared only
        /// when a run gets through without an exception.
        /// </summary>
        private List<int> updateentrylist = new List<int>();
        /// <summary>
        /// Syncs every offline entry of the current repository; the caller decides whether the run
        /// counts as a wake-up, which is subject to the poll period, and as manual, which bypasses
        /// the auto-sync setting.
        /// </summary>
        public static OfflineSyncOperation OfflineSync(bool isFromAppWakeup, bool isManualSync)
        {
            OfflineSyncOperation op = new OfflineSyncOperation()
            {
                updateentrylist = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId).Select(x => x.Key).ToList(),
                IsFromAppWakeup = isFromAppWakeup,
                isManualSync = isManualSync
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Syncs every offline entry with both flags false, so the run does nothing unless
        /// auto-sync is enabled.
        /// </summary>
        public static OfflineSyncOperation OfflineSync()
        {
            OfflineSyncOperation op = new OfflineSyncOperation()
            {
                updateentrylist = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId).Select(x => x.Key).ToList(),
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Returns null without queuing anything when the ID has no offline record; otherwise
        /// queues a manual sync of that single entry, which ignores the auto-sync setting and the
        /// poll period.
        /// </summary>
        public static OfflineSyncOperation OfflineSync(int EntryId)
        {
            var ids = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId).Select(x => x.Key);
            if (!ids.Contains(EntryId)) return null;
            OfflineSyncOperation op = new OfflineSyncOperation()
            {
                updateentrylist = new List<int>() { EntryId },
                IsFromAppWakeup = false,
                isManualSync = true
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Keeps only the requested IDs that have offline records, in the caller's order and with
        /// duplicates kept, and returns null when none remain. For example, [5, 9] with only 9
        /// offline queues a manual sync of [9].
        /// </summary>
        public static OfflineSyncOperation OfflineSync(List<int> EntryIdList)
        {
            var offlineIds = new List<int>();
            var ids = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(Mvx.IoCProvider.Resolve<IUserSettingsManager>().CurrentRepositoryId).Select(x => x.Key);
            foreach(var id in EntryIdList)
            {
                if (ids.Contains(id))
                    offlineIds.Add(id);
            }
            if (offlineIds.Count == 0) return null;
            OfflineSyncOperation op = new OfflineSyncOperation()
            {
                updateentrylist = offlineIds,
                IsFromAppWakeup = false,
                isManualSync = true
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Runs as async void, so completion is signalled only through IsDone; each return and both
        /// catch blocks lead to setting it.
        /// </summary>
        protected async override void Start()
        {
            // A non-manual run stops here when auto-sync of offline documents is off, and the last
            // sync time is left unchanged.
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.AutoSyncOfflineDocuments && !isManualSync)
            {
                IsDone = true;
                return;
            }
            if (!NeedSyncFromWakeUp())
            {
                IsDone = true;
                return;
            }
            try
            {
                var _downloadlist = new List<Entry>();
                var _uploadlist = new List<Core.Model.BusinessLayer.Contracts.OfflineEntry>();
                var _conflictlist = new List<Core.Model.BusinessLayer.Contracts.OfflineEntry>();
                var OnlineEntryIds = new List<int>();

                //update entry info
                var wsobj = new GetEntryInfoWithCheckWS()
                {
                    RequestData = new GetEntryInfoRequest()
                    {
                        entryIds = updateentrylist,
                    },
                    ShouldShowAlert = false,
                };
                // All IDs go out in one request; when the call reports an error the run ends
                // without touching local files or the last sync time.
                await wsobj.SendAsync();
                if (wsobj.HasError)
                {
                    IsDone = true;
                    return;
                }
                // Any error text that looks like a lost session hands off to the session-timeout
                // handler and ends the run; other error texts are ignored and processing continues
                // with the returned rows.
                if (wsobj.ResponseData.Error != null && wsobj.ResponseData.Error.Count > 0)
                {
                    foreach (var err in wsobj.ResponseData.Error)
                    {
                        if (NeedReconnect(err))
                        {
                            SessionOperation.SessionTimeoutOperation.HandleSesionTimeout();
                            IsDone = true;
                            return;
                        }
                    }
                }
                // Each returned row's ID column is parsed as an int, and a requested ID missing
                // from these rows is treated as no longer available online. A parse failure lands
                // in the bare catch below.
                OnlineEntryIds = wsobj.ResponseData.Rows.Select(d => Int32.Parse(d["ID"].ToString())).ToList();
                //offline not on online remove physical files only, careful
                foreach (var fid in updateentrylist)
                {
                    var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(fid);
                    var offlineEntry = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);

                    if (!OnlineEntryIds.Contains(fid))
                    {
                        // A root offline folder (NotRoot false) stays on disk and only its saved
                        // info is rewritten, with the final flag set to true, the slot the
                        // conflict path fills from Removed. A file, or a folder below an offline
                        // root, goes through the remove operation instead.
                        if (offlineEntry.Entity.IsFolder && !offlineEntry.NotRoot) //only remove offline folders (with its contents)
                        {
                            //only remove the offline folder
                            Mvx.IoCProvider.Resolve<IOfflineManager>().SaveEntryInfo(fid, offlineEntry.OfflineFilePath, offlineEntry.OfflineFileCheckSum, offlineEntry.EdocModifyTime, true);
                        }
                        else if (!offlineEntry.Entity.IsFolder || offlineEntry.NotRoot)
                        {
                            OfflineRemoveOperation<EntryListing>.RemoveDocument(entry);
                        }
                    }
                    if (OnlineEntryIds.Contains(fid))
                    {
                        var offline = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);
                        if (offline != null && offline.OfflineModified)
                        {
                            // A locally modified entry is skipped here when its server modify time
                            // differs from the stored one or is DateTime.MinValue and the name is
                            // unchanged, so no download overwrites the local edits. A rename alone
                            // still falls through to the download checks.
                            if (entry.Entity.EdocModifyTime.ToUniversalTime() != offline.EdocModifyTime.ToUniversalTime() || entry.Entity.EdocModifyTime == DateTime.MinValue)
                            {
                                //conflict on server side
                                if (entry.Entity.Name != offline.Entity.Name) //changed name doesn't count as conflict
                                { }
                                else
                                {
                                    continue; //conflict, add after dialog choice
                                }

                            }
                        }
                        //edoc changed on server side
                        if (offline.Type == Model.BusinessLayer.Contracts.OfflineEntryType.Folder)
                        {
                            if (offline.Entity.LastDate != entry.Entity.LastDate || offline.Entity.Name != entry.Entity.Name)
                                _downloadlist.Add(entry);
                        }
                        else if (Mvx.IoCProvider.Resolve<IOfflineManager>().OnlineEdocChanged(entry.Entity.EntryID))
                        {
                            _downloadlist.Add(entry);
                        }
                    }
                }
                //offline modified upload list
                if (BaseApp.Platform == PlatformType.Windows)
                {
                    // Walks every ID the server returned, files only. A modified local copy is a
                    // conflict when its stored modify time no longer matches the server's or the
                    // server time is unset; otherwise its local change is queued for upload.
                    foreach (var fid in OnlineEntryIds)
                    {
                        var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(fid);
                        if (entry.Entity.IsFolder)
                            continue;
                        var offline = Mvx.IoCProvider.Resolve<IOfflineManager>().GetOfflineEntry(entry);
                        if (offline.OfflineModified)
                        {
                            if (offline == null || entry.Entity.EdocModifyTime != offline.EdocModifyTime || entry.Entity.EdocModifyTime == DateTime.MinValue)
                            {
                                _conflictlist.Add(offline);
                            }
                            else
                            {
                                _uploadlist.Add(offline);
                            }
                        }
                    }
                    // applytoall and datamodel carry the user's last answer: once a dialog returns
                    // with ApplyAll set, later conflicts reuse its SelectedIndex without asking. A
                    // cancelled dialog leaves the item as it is and leaves applytoall unchanged,
                    // so the next conflict asks again.
                    var applytoall = false;
                    ViewModel.Dialog.ListPickerDialogResultEx<ViewModel.Dialog.ListPickerDialogItem> datamodel = null;
                    foreach (var item in _conflictlist)
                    {
                        // Index 0 keeps the server version by deleting the local file if present
                        // and clearing the saved path and checksum. Index 1 queues the local
                        // version for upload. Index 2, the preselected third option, does nothing.
                        if (applytoall && datamodel != null)
                        {
                            if (datamodel.SelectedIndex == 0)
                            {
                                //delete offiline file only
                                if (Mvx.IoCProvider.Resolve<IMvxFileStore>().Exists(item.OfflineFilePath))
                                {
                                    Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(item.OfflineFilePath);
                                }
                                Mvx.IoCProvider.Resolve<IOfflineManager>().SaveEntryInfo(item.Entity.EntryID, null, null, item.Entity.EdocModifyTime, item.Removed);
                            }
                            else if (datamodel.SelectedIndex == 1)
                            {
                                //upload
                                _uploadlist.Add(item);
                            }
                        }
                        else
                        {
                            // The item order matches the indexes tested in both branches: online
                            // copy, offline copy, then the preselected do-nothing option.
                            datamodel = await DialogViewPresenter.ShowDialogAsync<ViewModel.Dialog.ListPickerDialogResultEx<ViewModel.Dialog.ListPickerDialogItem>>(new ViewModel.Dialog.ConflictFileDialogViewModel
                            {
                                Title = Resources.Strings.UI_CONFLICT_TITLE,
                                Message = Resources.Strings.UI_CONFLICT_MESSAGE,
                                Doc = item.Entity.Name,
                                Items = new List<ViewModel.Dialog.ListPickerDialogItem>
                                {
                                    new ViewModel.Dialog.ListPickerDialogItem
                                    {
                                        ItemText = Resources.Strings.UI_CONFLICT_USEONLINE
                                    },
                                    new ViewModel.Dialog.ListPickerDialogItem
                                    {
                                        ItemText = Resources.Strings.UI_CONFLICT_USEOFFLINE
                                    },
                                    new ViewModel.Dialog.ListPickerDialogItem
                                    {
                                        ItemText = Resources.Strings.UI_CONFLICT_NOTHING,
                                        IsSelected = true
                                    }
                                }
                            });
                            if (!datamodel.IsCanceled)
                            {
                                applytoall = datamodel.ApplyAll;
                                if (datamodel.SelectedIndex == 0)
                                {
                                    //delete offiline file only
                                    if (Mvx.IoCProvider.Resolve<IMvxFileStore>().Exists(item.OfflineFilePath))
                                    {
                                        Mvx.IoCProvider.Resolve<IMvxFileStore>().DeleteFile(item.OfflineFilePath);
                                    }
                                    Mvx.IoCProvider.Resolve<IOfflineManager>().SaveEntryInfo(item.Entity.EntryID, null, null, item.Entity.EdocModifyTime, item.Removed);
                                }
                                else if (datamodel.SelectedIndex == 1)
                                {
                                    //upload
                                    _uploadlist.Add(item);
                                }
                            }
                        }
                    }
                    // Uploads are awaited before any download starts.
                    if (_uploadlist.Count > 0)
                        await OfflineUploadOperation.UploadFile(_uploadlist, true).WaitUntilFinished();
                }
                // Downloads are awaited, so the last sync time below is written only after the
                // saved copies have been refreshed.
                if (_downloadlist.Count > 0)
                    await OfflineSaveOperation.OfflineSave(_downloadlist).WaitUntilFinished();
                // Usage tracking is sent only when connected to the cloud and the repository's
                // SegmentEnabled setting is on.
                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                {
                    IDictionary<string, Object> seg_properties = new Dictionary<string, Object>();
                    seg_properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    seg_properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    seg_properties.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                    seg_properties.Add("Type", "Doc");
                    Mvx.IoCProvider.Resolve<Util.ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "OfflineSync",
                        seg_properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
                // Reached only when nothing above threw; after an exception, updateentrylist still
                // holds its IDs.
                updateentrylist.Clear();
                _uploadlist.Clear();
                _downloadlist.Clear();
                _conflictlist.Clear();
            }
            catch (System.IO.IOException ex)
            {
                // An IO failure shows a file error message; any other exception is swallowed
                // silently, and both fall through to record the sync time.
                ShowError(Resources.Strings.UI_IO_EXCEPTION_FILE);
            }
            catch
            {
            }
            // Written after a completed run or a caught exception, but not after the early returns
            // above; NeedSyncFromWakeUp compares against this value.
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LastDocSyncTime = DateTime.Now;
            IsDone = true;
        }

        /// <summary>
        /// Returns true unless all three hold: IsWSVersion1032AndUp is true, the run came from an
        /// app wake-up, and PollPeriod minutes have not yet passed since LastDocSyncTime. With a
        /// last sync at 10:00 and a PollPeriod of 15, a wake-up at 10:10 or at exactly 10:15 skips,
        /// and one at 10:16 syncs.
        /// </summary>
        private bool NeedSyncFromWakeUp()
        {
            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1032AndUp)
                return true;
            if (!IsFromAppWakeup)
                return true;

            var lastsynctime = Mvx.IoCProvider.Resolve<IUserSettingsManager>().LastDocSyncTime;
            return Mvx.IoCProvider.Resolve<IUserSettingsManager>().LastDocSyncTime.AddMinutes(Mvx.IoCProvider.Resolve<IUserSettingsManager>().PollPeriod) < DateTime.Now;
        }

        /// <summary>
        /// Matches by case-sensitive substring against fixed phrases and bracketed codes; any match
        /// is treated as needing a new session.
        /// </summary>
        private bool NeedReconnect(string errMsg)
        {
            if (errMsg.Contains("The object must have its connection set before it can be used") ||
                errMsg.Contains("The current session has been terminated") ||
                errMsg.Contains("Session timeout") ||
                errMsg.Contains("[9037]") ||
                errMsg.Contains("[9067]"))
            {
                return true;
            }

            return false;
        }
    }
}
