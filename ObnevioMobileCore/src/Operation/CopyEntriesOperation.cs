/*
 * Copies the user's selected entries into a folder chosen in a picker, then clears the selection
 * and refreshes the target folder listing. Start splits the selection into folders and documents,
 * so the picker knows which kinds exist and can return which kinds to paste. The chosen IDs go
 * either to an async web service, when the AddonSupportAsyncTask setting is on, or to a
 * synchronous one. The async service returns a task token, and the task manager reports progress
 * and any failures after this operation is already done. The sync service returns a row position,
 * and the progress dialog from StartIndicating/StopIndicating is shown only for that request.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Network.Entry.Copy;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Copy the selected entries into a folder picked by the user, and refresh the target folder listing.
    /// </summary>
    [BuildOwnQueue(maxOpCount: 1)]
    public class CopyEntriesOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator
        where TEntryListing : BaseEntryListing<Entry, EntryEntity>
    {
        /// <summary>
        /// The entries selected for copying.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> Source { get; set; }
        /// <summary>
        /// Callback for new row position of the copied folder in the target listing.
        /// </summary>
        public Action<int> HandleNewPosition { get; set; }

        /// <summary>
        /// Handle of the progress dialog opened in StartIndicating and closed with it in
        /// StopIndicating.
        /// </summary>
        private string _token;
        /// <summary>
        /// Task token returned by the async copy service and handed to the task manager.
        /// </summary>
        private string _operationToken;

        /// <summary>
        /// Filled in Start and read later in the picker callback to build the ID list.
        /// </summary>
        private List<Entry> _docs;
        private List<Entry> _folders;

        /// <summary>
        /// Copy the Entries.
        /// </summary>
        /// <param name="source">The listing (and its items indicated in SelectedEntryIDs) to copy from.</param>
        /// <param name="callback">Callback for new row position of the copied folder in the target listing.</param>
        /// <returns>Copy entries operation instance, which stores the copy entries parameters.</returns>
        public static CopyEntriesOperation<TEntryListing> CopyEntries(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source, Action<int> callback)
        {
            // Unlike checkout, this factory always queues the operation immediately.
            var mfo = new CopyEntriesOperation<TEntryListing> { Source = source, HandleNewPosition = callback };

            mfo.AddToDefaultQueue();

            return mfo;
        }

        protected override void Start()
        {
            // Example: a selection of A (folder), B (doc) and C (doc) gives _folders [A], and
            // Except gives _docs [B, C].
            _folders = Source.SelectedEntries.Where(x => x.Entity.IsFolder).ToList();
            _docs = Source.SelectedEntries.Except(_folders).ToList();

            // The two booleans tell the picker whether folders and documents exist in the
            // selection. includePages and excludeMyObnevio are passed at the end of the call.
            ShowFolderPickerDialog(
                FolderPickerAction.Copy,
                _folders != null && _folders.Count > 0,
                _docs != null && _docs.Count > 0,
                Source.PickerRootEntry,
                null,
                Source.SelectedEntryIDs,
                result =>
            {
                if (!result.IsCanceled)
                {
                    // Documents are added before folders. If only PasteDocuments is true in the
                    // example above, the list is [B, C].
                    List<int> tmpEntryIDs = new List<int>();
                    if (result.PasteDocuments)
                    {
                        tmpEntryIDs.AddRange(_docs.Select(x => x.Entity.EntryID).ToList());
                    }
                    if (result.PasteFolders)
                    {
                        tmpEntryIDs.AddRange(_folders.Select(x => x.Entity.EntryID).ToList());
                    }
                    // The async task path returns early; otherwise the synchronous path below
                    // runs.
                    if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
                    {
                        var ws = new CopyEntriesGetPositionAsyncWS()
                        {
                            RequestData = new CopyEntriesGetPositionAsyncRequest()
                            {
                                entryIDs = tmpEntryIDs,
                                entryPages = new List<int>(),
                                isFolder = (int)Source.Type,
                                listingID = Source.ID,
                                allowAutoRename = true,
                                tgtFolderID = result.Folder.Entity.EntryID,
                                lsort = (int)Source.SourceListing.CurrentSortType - (int)EntryListingSortType.Folder_FileName,
                            }
                        };
                        // ClearAll runs before the error check, and IsDone is set as soon as the
                        // token arrives. The copy itself continues under the task manager after
                        // this operation has finished.
                        ws.AddResponseCallback(new ResponseCallBack<string>(wsResult =>
                        {
                            Source.ClearAll();
                            if (!wsResult.HasError)
                            {
                                _operationToken = wsResult.ResponseData;
                                // The action is invoked with status updates for the token. Only an
                                // error or Progress == 100 is acted on; intermediate progress
                                // values are ignored.
                                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_operationToken,
                                    action: async (status) =>
                                    {
                                        // On error, the message is shown and awaited first, and
                                        // the task is then cancelled through its command if one
                                        // exists.
                                        if (!string.IsNullOrEmpty(status.Error))
                                        {
                                            Source.ClearAll();
                                            await DialogViewPresenter.ShowDialogAsync(
                                                new MessageDialogViewModel()
                                                {
                                                    Title = $"Error Copying ",
                                                    Message = status.Error,
                                                }, null);
                                            status.CancelTaskCommand?.Execute(null);
                                        }
                                        else if (status.Progress == 100)
                                        {
                                            //check copy entries progress
                                            EntryMovementExtraInfo copyInfo = JsonConvert.DeserializeObject<EntryMovementExtraInfo>(status.ExtraInfo);
                                            // FailedMessages and FailedEntryIDs are read as
                                            // parallel arrays: the message at index i belongs to
                                            // the entry ID at index i.
                                            string[] failedMessages = copyInfo.FailedMessages;
                                            int[] failedEntryIDs = copyInfo.FailedEntryIDs;
                                            if (failedMessages != null && failedMessages.Length > 0)
                                            {
                                                //construct dictionary for conflicting messages and corresponding failed copy entry names
                                                Dictionary<string, List<string>> errorConflictMessage = new Dictionary<string, List<string>>();
                                                // Groups entry names by failure message. Messages
                                                // ["X","Y","X"] with IDs [5,6,7] give X: [name of 5,
                                                // name of 7] and Y: [name of 6].
                                                for (int i = 0; i < failedMessages.Length; ++i)
                                                {
                                                    List<string> failedNames = null;
                                                    if (!errorConflictMessage.TryGetValue(failedMessages[i], out failedNames))
                                                    {
                                                        failedNames = new List<string>();
                                                        errorConflictMessage.Add(failedMessages[i], failedNames);
                                                    }
                                                    // Names are looked up through the local entry
                                                    // manager by the failed ID.
                                                    var copyEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(failedEntryIDs[i]);
                                                    string failedCopyName = copyEntry.Entity.Name;
                                                    failedNames.Add(failedCopyName);
                                                }

                                                //display failed conflicts in seperate dialog based on error message conflicts
                                                foreach (KeyValuePair<string, List<string>> kvp in errorConflictMessage)
                                                {
                                                    // Names are joined with single spaces, and TrimEnd
                                                    // then removes the trailing one; "a b " becomes "a
                                                    // b".
                                                    StringBuilder names = new StringBuilder();
                                                    foreach (var conflictNames in kvp.Value)
                                                    {
                                                        names.Append(conflictNames + " ");
                                                    }
                                                    string namesForFailedCopyConflict = names.ToString();
                                                    namesForFailedCopyConflict = namesForFailedCopyConflict.TrimEnd();
                                                    // One dialog per distinct failure message, each
                                                    // awaited before the next is shown.
                                                    await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(
                                                    new MessageDialogViewModel()
                                                    {
                                                        Title = $"Error Copying ",
                                                        Message = namesForFailedCopyConflict + Environment.NewLine +
                                                                  Environment.NewLine + kvp.Key,
                                                        ShowOK = true,
                                                        ShowCancel = false,
                                                    }, null);
                                                }
                                            }
                                            //all copied successfuly
                                            else
                                            {
                                                string showMessageOneFile = Strings.MSG_ITEM_HAS_BEEN_COPIED;
                                                // The count comes from the requested IDs, not from
                                                // the server's result; 3 IDs gives the plural
                                                // formatter with 3.
                                                if (tmpEntryIDs.Count > 1)
                                                {
                                                    showMessageOneFile = String.Format(Strings.MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER, tmpEntryIDs.Count);
                                                }
                                                ShowToast(showMessageOneFile, ToastType.Copy);
                                            }
                                            Source.ClearAll();
                                            // The target folder listing is refreshed after both
                                            // partial failure and full success.
                                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID));
                                        }
                                    }, "");
                            }
                            IsDone = true;
                        }));
                        ws.Send();
                        // Prevents the synchronous copy from also running.
                        return;
                    }

                    var responseWS = new CopyEntriesGetPositionWS()
                    {
                        RequestData = new CopyEntriesGetPositionRequest()
                        {
                            entryIDs = tmpEntryIDs,
                            entryPages = new List<int>(),
                            isFolder = (int)Source.Type,
                            listingID = Source.ID,
                            allowAutoRename = true,
                            tgtFolderID = result.Folder.Entity.EntryID,
                            lsort = (int)Source.SourceListing.CurrentSortType - (int)EntryListingSortType.Folder_FileName,
                        }
                    };
                    responseWS.AddResponseCallback(new ResponseCallBack<CopyEntriesGetPositionResponse>(wsResult =>
                    {
                        if (!wsResult.HasError)
                        {
                            // show a toast that the items have been copied.
                            string showMessage = Strings.MSG_ITEM_HAS_BEEN_COPIED;
                            if (tmpEntryIDs.Count > 1)
                            {
                                showMessage = String.Format(Strings.MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER, tmpEntryIDs.Count);
                            }
                            ShowToast(showMessage, ToastType.Copy);
                        }

                        // The selection is cleared whether or not the request failed.
                        Source.ClearAll();
                        if (!wsResult.HasError)
                        {
                            // The new position is reported only when the source is a folder
                            // listing whose ID equals the target folder's ID, so the copy landed
                            // in the listing being viewed.
                            if (HandleNewPosition != null && Source.Type == EntryListingType.Folder && Source.ID == result.Folder.Entity.EntryID.ToString())
                            {
                                // SmallestRowNum is the row reported by the server for the copied
                                // items.
                                HandleNewPosition(wsResult.ResponseData.SmallestRowNum);
                            }
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID));
                        }
                        IsDone = true;
                    }));
                    // Registers this operation as the indicator, so StartIndicating and
                    // StopIndicating wrap this request with a progress dialog.
                    responseWS.AddIndicator(this);
                    responseWS.Send();
                    return;
                }
                // A cancelled picker makes no service call; the selection is synced instead and
                // the operation ends.
                Source.SyncSelected();
                IsDone = true;
            }, includePages: true, excludeMyObnevio: true);
        }

        public void StartIndicating(IWebService ws)
        {
            // The returned dialog handle is kept so StopIndicating can close the same dialog.
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.MSG_COPYING_ENTRIES);
        }

        public void StopIndicating(IWebService ws)
        {
            CloseDialog(_token);
        }
    }
}
