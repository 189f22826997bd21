/*
 * Restores recycle-bin entries to their old parent folders and leads the user through fallbacks
 * when that fails. Start resets two failure lists and calls DoRestore. DoRestore either polls an
 * RWS job to completion, or sends one request whose response lists entries whose original location
 * is missing or inaccessible. Missing locations lead to a dialog that resends with
 * NeedRestoreOriginalLocation set. One inaccessible entry leads to a folder picker and a retry
 * into the chosen folder, and several only produce an error. The dialogs call DoRestore again, so
 * the failure lists carry across rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.RecycleBin;
using Obnevio.Mobile.Core.Network.Listing;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation.EntryManOperation
{
    class RestoreEntriesOperation : ConcurrentOperation
    {
        public List<Entry> Entries { get; set; }

        public RecycleBinListing SourceListing { get; set; }

        /// <summary>
        /// Entries from the latest response whose original parent folder no longer exists; Start
        /// creates the list before the first request.
        /// </summary>
        private List<Entry> _originalLocationNotExistEntries { get; set; }

        /// <summary>
        /// Entries from the latest response whose original parent folder the user cannot access;
        /// their count chooses between the picker and an error message.
        /// </summary>
        private List<Entry> _originalLocationNotAccessibleEntries { get; set; }

        public Action<RestoreEntriesOperation> CompleteAction { get; set; }

        /// <summary>
        /// Creates and queues the operation and returns it, so the caller can set CompleteAction on
        /// the instance.
        /// </summary>
        public static RestoreEntriesOperation RestoreEntries(List<Entry> entries, RecycleBinListing sourceListing)
        {
            var operation = new RestoreEntriesOperation() { Entries = entries, SourceListing = sourceListing };
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            _originalLocationNotExistEntries = new List<Entry>();
            _originalLocationNotAccessibleEntries = new List<Entry>();
            // The first round targets each entry's OldParentPath and does not ask for the original
            // location to be restored.
            DoRestore(Entries, false);
        }

        /// <summary>
        /// A non-empty parentPath sends every item to that folder; a null or empty one sends each
        /// item to its own OldParentPath. showFilePicker passes the picked folder's path with a
        /// single entry.
        /// </summary>
        private void DoRestore(List<Entry> entryList, bool needRestoreOriginalLocation, string parentPath = null)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().ShouldUseRWS(RwsManager.WebServices.RecycleBin_Restore))
            {
                RestoreEntriesRWS req = new RestoreEntriesRWS()
                {
                    RequestData = new RestoreEntriesRequest()
                    {
                        itemList = entryList.Select(entry => new ItemToRestore()
                        {
                            EntryId = entry.Entity.EntryID,
                            TargetParentPath = string.IsNullOrEmpty(parentPath) ? entry.Entity.OldParentPath : parentPath,
                            TargetName = entry.Entity.Name,
                            FileId = entry.Entity.FileId,
                            ObjectType = entry.Entity.ObjectType
                        }).ToList(),
                        NeedRestoreOriginalLocation = needRestoreOriginalLocation
                    }
                };
                // As with purge, the callback receives the request, whose ResponseData is the
                // token the polling method queries.
                req.AddResponseCallback(WaitUntilRecycleBinProgressCompletes);
                req.Send();
            }
            else
            {
                RestoreEntriesWS req = new RestoreEntriesWS()
                {
                    RequestData = new RestoreEntriesRequest()
                    {
                        itemList = entryList.Select(entry => new ItemToRestore()
                        {
                            EntryId = entry.Entity.EntryID,
                            TargetParentPath = string.IsNullOrEmpty(parentPath) ? entry.Entity.OldParentPath : parentPath,
                            TargetName = entry.Entity.Name,
                            FileId = entry.Entity.FileId,
                            ObjectType = entry.Entity.ObjectType
                        }).ToList(),
                        NeedRestoreOriginalLocation = needRestoreOriginalLocation
                    }
                };

                req.AddResponseCallback((IWebService<RestoreEntriesResponse> res) =>
                {
                    // The recycle bin listing is refreshed before the response is checked, so it
                    // refreshes even when the request failed.
                    SourceListing.RefreshListing();
                    if (!res.HasError)
                    {
                        // Refreshes each reported parent folder's listing, but only when that
                        // listing is found and already initialized.
                        if (res.ResponseData.succeedParentIds != null && res.ResponseData.succeedParentIds.Count() > 0)
                        {
                            //if this operation was done in a folder listing, then this will also refresh that folder listing if it's not the recycle bin listing
                            foreach (int succeedParentId in res.ResponseData.succeedParentIds)
                            {
                                var targetListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(succeedParentId), true, true, null);
                                if (targetListing != null && targetListing.Initialized)
                                {
                                    targetListing.RefreshListing();
                                }
                            }

                        }

                        if (res.ResponseData.Succeed)
                        {
                            bool showAsMultiple = ((RestoreEntriesWS)res).RequestData.itemList.Count > 1;
                            ShowToast(showAsMultiple ? Strings.MSG_ITEMS_RESTORED : Strings.MSG_ITEM_RESTORED, ToastType.Default, ToastDuration.Long);
                        }
                        else //request with a success response, but there are restoring issues
                        {
                            // Each list is replaced only when the response reports ids for it;
                            // otherwise it keeps the entries from Start or from an earlier round.
                            // Ids are matched against entryList, the entries sent in this round.
                            if (res.ResponseData.OriginalLocationNotExistEntryIds.Count > 0)
                            {
                                _originalLocationNotExistEntries = entryList.Where((e) => res.ResponseData.OriginalLocationNotExistEntryIds.Contains(e.Entity.EntryID)).ToList();
                            }

                            if (res.ResponseData.OriginalLocationNotAccessibleEntryIds.Count > 0)
                            {
                                _originalLocationNotAccessibleEntries = entryList.Where((e) => res.ResponseData.OriginalLocationNotAccessibleEntryIds.Contains(e.Entity.EntryID)).ToList();
                            }

                            // Missing folders take priority, and inaccessible entries join the
                            // same retry. For example, two missing and one inaccessible give three
                            // entries to the dialog; confirming resends all three with
                            // NeedRestoreOriginalLocation set.
                            if (_originalLocationNotExistEntries.Count > 0)
                            {
                                //merge entries that doesn't exist and no access to parent folder
                                List<Entry> failedEntryList = _originalLocationNotExistEntries.Concat(_originalLocationNotAccessibleEntries).ToList();
                                DoRestoreWhenOriginalFolderDeleted(failedEntryList);
                                // Returning here skips the completion below, because the dialog's
                                // callbacks finish the operation.
                                return;
                            }
                            else if (_originalLocationNotAccessibleEntries.Count == 1)
                            {
                                Entry failedEntry = _originalLocationNotAccessibleEntries[0];
                                DoRestoreWhenNoAccessToOriginalLocation(failedEntry);
                                return;
                            }
                            else if (_originalLocationNotAccessibleEntries.Count > 1)
                            {
                                ShowError(string.Format(Strings.MSG_RESTORE_FAILED, _originalLocationNotAccessibleEntries.Count), null);
                            }
                        }

                    }

                    // IsDone is set here only when no dialog was opened above; the dialog
                    // follow-ups report completion themselves.
                    IsDone = true;
                    CompleteAction?.Invoke(this);
                });
                req.Send();
            }
        }

        /// <summary>
        /// Confirming resends the entries without a parentPath, so each goes back to its
        /// OldParentPath with NeedRestoreOriginalLocation set. Cancelling still offers the picker
        /// when exactly one entry was inaccessible; otherwise the operation completes.
        /// </summary>
        private void DoRestoreWhenOriginalFolderDeleted(List<Entry> entryList)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
            {
                Title = Strings.UI_RESTORE_ORIGINAL_LOCATION_TITLE,
                Message = Strings.MSG_RESTORE_ORIGINAL_LOCATION
            },
            (result) =>
            {
                if (result != null && !result.IsCanceled)
                {
                    DoRestore(entryList, true);
                }
                else //cancelled
                {
                    if (_originalLocationNotAccessibleEntries.Count == 1)
                    {
                        DoRestoreWhenNoAccessToOriginalLocation(_originalLocationNotAccessibleEntries[0]);
                    }
                    else
                    {
                        CompleteAction?.Invoke(this);
                        IsDone = true;
                    }
                }
            });
        }

        /// <summary>
        /// Polls the RWS restore job the same way purge does: it queries progress for the token,
        /// and retries every 400 ms while the job is started or in progress.
        /// </summary>
        private void WaitUntilRecycleBinProgressCompletes(IWebService<string> token)
        {
            try
            {
                GetRecycleBinOperationProgress req = new GetRecycleBinOperationProgress
                {
                    RequestData = new GetRecycleBinProgressRequest
                    {
                        token = token.ResponseData
                    }
                };
                req.AddResponseCallback((response) =>
                {
                    // On a transport error the message is shown and IsDone is set, without
                    // invoking CompleteAction.
                    if (response.HasError)
                    {
                        ShowError(response.Error.Message, (ignored) => { });
                        IsDone = true;
                        return;
                    }
                    GetRecycleBinProgressResponse res = new GetRecycleBinProgressResponse();
                    res = response.ResponseData;
                    if (res.State == 0 || res.State == 4)
                    {
                        // 0 = STARTED, 4 = INPROGRESS
                        Task.Delay(400).ContinueWith(_ => WaitUntilRecycleBinProgressCompletes(token)); //pause for 400 milliseconds
                        return;
                    }
                    else if (res.State == 1 || res.State == 2)
                    {
                        // 1 = FINISHEDWITHERROR, 2 = FAILED
                        ShowError(res.errorMessage, (ignored) => { });
                        IsDone = true;
                        return;
                    }
                    // Any state other than 0, 1, 2 or 4 is taken as success. Unlike the non-RWS
                    // path, the toast count and the folders to refresh come from the progress
                    // response, not from the request.
                    bool showAsMultiple = response.ResponseData.entries.Count > 1;
                    ShowToast(showAsMultiple ? Strings.MSG_ITEMS_RESTORED : Strings.MSG_ITEM_RESTORED, ToastType.Default, ToastDuration.Long);
                    SourceListing.RefreshListing();
                    RefreshRestoredFileParentFolders(response.ResponseData.folders);
                    CompleteAction?.Invoke(this);
                    IsDone = true;

                });
                req.Send();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The folders list must be non-null, since the loop walks it directly. Listings that are
        /// not found or not initialized are skipped.
        /// </summary>
        private void RefreshRestoredFileParentFolders(List<int> folders)
        {
            //if the restore operation is done in a folder listing, then this will also refresh that folder listing if it's not the recycle bin listing
            foreach (int parentId in folders)
            {
                var targetListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(parentId), true, true, null);
                if (targetListing != null && targetListing.Initialized)
                {
                    targetListing.RefreshListing();
                }
            }
        }

        /// <summary>
        /// Offers a new destination for a single entry whose original folder the user cannot
        /// access. Confirming opens the folder picker; cancelling or a null result finishes the
        /// operation.
        /// </summary>
        private void DoRestoreWhenNoAccessToOriginalLocation(Entry entry)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
            {
                Title = Strings.UI_RESTORE_ENTRY_TITLE,
                Message = Strings.MSG_RESTORE_ENTRY_NOT_ACCESSIBLE
            },
            (result) =>
            {
                if (result != null && !result.IsCanceled)
                {
                    showFilePicker(entry);
                }
                else
                {
                    CompleteAction?.Invoke(this);
                    IsDone = true;
                }

            });
        }

        /// <summary>
        /// Opens a folder picker at the root entry. Picking a folder restores this one entry into
        /// it with NeedRestoreOriginalLocation set; cancelling finishes the operation.
        /// </summary>
        private void showFilePicker(Entry entry)
        {
            ShowFolderPickerDialog(FolderPickerAction.Restore, entry.IsFolder, !entry.IsFolder, Mvx.IoCProvider.Resolve<IContextManager>().RootEntry, null, null, new Action<FolderPickerDialogResult>(result =>
            {
                if (!result.IsCanceled)
                {
                    // This path becomes the TargetParentPath for the retry. If that retry also
                    // fails, the response handling can offer the dialogs again.
                    string parentPath = result.Folder.Path;
                    //recursive call. So users can change re-pick the original location
                    DoRestore(new List<Entry>() { entry }, true, parentPath);
                }
                else
                {
                    CompleteAction?.Invoke(this);
                    IsDone = true;
                }
            }), includeWebViewableFiles: true, includeVideos: true);
        }
    }
}
