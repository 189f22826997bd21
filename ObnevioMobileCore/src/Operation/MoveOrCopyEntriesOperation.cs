/*
 * Lets the user move or copy the selected entries of a listing into a folder chosen in a picker
 * dialog, then sends the matching move or copy request to the web service. Start splits the
 * selection into folders and documents, opens the picker with the current folder excluded, and
 * builds the entry IDs to send from the picker's answer. When the user settings report async task
 * support, the request returns a token that AddToRwsTaskList registers with the task manager
 * together with the callback built by MoveOrCopyAction, which reports errors or success once
 * progress reaches 100. Otherwise ResponseReceived handles the direct reply. The class is also its
 * own web service indicator, showing a progress dialog while a request is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Network.Entry.Copy;
using Obnevio.Mobile.Core.Network.Entry.Move;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// MoveOrCopyEntries creates and queues the operation. Source drives every request: its
    /// selection, listing type, ID and sort order all go into the request data.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class MoveOrCopyEntriesOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator
   where TEntryListing : BaseEntryListing<Entry, EntryEntity>
    {
        /// <summary>
        /// Handle returned by ShowProgressDialog in StartIndicating and handed back to CloseDialog
        /// in StopIndicating.
        /// </summary>
        private string _token;
        /// <summary>
        /// Token returned by an async move or copy request, stored only when the response has no
        /// error, and used as the task manager key in AddToRwsTaskList.
        /// </summary>
        private string _operationToken;
        /// <summary>
        /// _docs and _folders split the selection in Start; the picker callback reads them to
        /// choose which IDs go into the request.
        /// </summary>
        private List<Entry> _docs;
        private List<Entry> _folders;


        /// <summary>
        /// Supplies the selection, listing type, listing ID, picker root and source listing, and
        /// has its selection cleared through ClearAll once a request has answered.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> Source { get; set; }

        /// <summary>
        /// Called only from ResponseReceived, with SmallestRowNum from a direct copy response, and
        /// only when the copy lands in the folder the source listing shows.
        /// </summary>
        public Action<int> HandleNewPosition { get; set; }

        /// <summary>
        /// CanMove and CanCopy are passed unchanged as the last two arguments of
        /// ShowFolderPickerDialog. Whether a move or a copy is sent is decided later by the picker
        /// result's IsMovedTo, not by these flags.
        /// </summary>
        public bool CanMove { get; set; }

        public bool CanCopy { get; set; }
        
        /// <summary>
        /// Builds the operation from the arguments, queues it with AddToDefaultQueue and returns it
        /// to the caller.
        /// </summary>
        public static MoveOrCopyEntriesOperation<TEntryListing> MoveOrCopyEntries(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source, bool canMove, bool canCopy, Action<int> callback)
        {
            var operation = new MoveOrCopyEntriesOperation<TEntryListing>
            {
                Source = source,
                CanMove = canMove,
                CanCopy = canCopy,
                HandleNewPosition = callback
            };
            operation.AddToDefaultQueue();

            return operation;
        }

        protected override void Start()
        {
            // Folders are taken by IsFolder, and documents are whatever remains after Except. For
            // example, 2 folders and 3 documents selected give _folders.Count 2 and _docs.Count 3.
            // Except is a set operation, so repeated entries appear once in _docs.
            _folders = Source.SelectedEntries.Where(x => x.Entity.IsFolder).ToList();
            _docs = Source.SelectedEntries.Except(_folders).ToList();

            List<int> exceptIDs = new List<int>();

            // Only a folder listing has its own ID added to the excluded targets. Source.ID is
            // parsed with int.Parse, which throws if it is not numeric.
            if (Source.Type == EntryListingType.Folder)
            {
                exceptIDs.Add(int.Parse(Source.ID));
            }

            // The two booleans tell the picker whether any folders or documents are in the
            // selection. The lambda receives the picker result and runs every later step.
            ShowFolderPickerDialog(FolderPickerAction.MoveOrCopy, _folders != null && _folders.Count > 0, _docs != null && _docs.Count > 0, Source.PickerRootEntry, exceptIDs, Source.SelectedEntryIDs,
                (result) =>
                {
                    if (!result.IsCanceled)
                    {

                        // Document IDs come first and folder IDs second, each only if the picker
                        // result asks for them. For example, with PasteDocuments true,
                        // PasteFolders false, 3 documents and 2 folders, 3 IDs are sent.
                        var tmpEntryIDs = new List<int>();

                        if (result.PasteDocuments)
                        {
                            tmpEntryIDs.AddRange(_docs.Select(x => x.Entity.EntryID).ToList());
                        }

                        if (result.PasteFolders)
                        {
                            tmpEntryIDs.AddRange(_folders.Select(x => x.Entity.EntryID).ToList());
                        }

                      

                        // IsMovedTo selects the move requests; otherwise one of the copy requests
                        // is sent.
                        if (result.IsMovedTo)
                        {
                            // With async support the response carries a string token for a
                            // server-side task, rather than a finished result handled by
                            // ResponseReceived.
                            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
                            {
                                // entryPages is sent empty, isFolder is the listing type cast to
                                // int, and tgtFolderID is the folder chosen in the picker. Unlike
                                // the copy requests, the move requests send no lsort.
                                var h = new MoveEntriesGetPositionAsyncWS()
                                {
                                    RequestData = new MoveEntriesGetPositionAsyncRequest()
                                    {
                                        entryIDs = tmpEntryIDs,
                                        entryPages = new List<int>(),
                                        isFolder = (int) Source.Type,
                                        listingID = Source.ID,
                                        allowAutoRename = true,
                                        tgtFolderID = result.Folder.Entity.EntryID
                                    }
                                };
                                h.AddResponseCallback((wsResult) =>
                                {
                                    // The status request carries a single token typed as Move, and
                                    // is sent only when ResponseData holds a token.
                                    Dictionary<string, MobileEndStatus.RwsTaskType> client = new Dictionary<string, MobileEndStatus.RwsTaskType>();
                                    if (wsResult.ResponseData != null) client.Add(wsResult.ResponseData, MobileEndStatus.RwsTaskType.Move);
                                    Source.ClearAll();
                                    RwsTaskStatusesWS dd = new RwsTaskStatusesWS()
                                    {
                                        RequestData = new RWSTaskListingRequest()
                                        {
                                            tokenDict = client
                                        },
                                        ShouldShowAlert = false
                                    };
                                    // The status response is ignored; the handler returns at once.
                                    dd.AddResponseCallback((res) =>
                                    {
                                        return;
                                    });

                                    if (client.Count > 0) dd.Send();


                                    Source.ClearAll();

                                    // On error no task is registered, so MoveOrCopyAction never
                                    // runs for this request. IsDone is still set on both outcomes.
                                    if (!wsResult.HasError)
                                    {
                                        _operationToken = wsResult.ResponseData;
                                        AddToRwsTaskList(_operationToken, tmpEntryIDs, result, true);
                                    }
                                    IsDone = true;
                                });
                                // Registers this instance so StartIndicating and StopIndicating
                                // show and close the progress dialog around the request.
                                h.AddIndicator(this);
                                h.Send();
                            }
                            else
                            {
                                // Without async support, the move reply goes straight to
                                // ResponseReceived along with the picker result and the IDs that
                                // were sent.
                                var request = new MoveEntriesGetPositionWS()
                                {
                                    RequestData = new MoveEntriesGetPositionRequest()
                                    {
                                        entryIDs = tmpEntryIDs,
                                        entryPages = new List<int>(),
                                        isFolder = (int) Source.Type,
                                        listingID = Source.ID,
                                        allowAutoRename = true,
                                        tgtFolderID = result.Folder.Entity.EntryID
                                    }
                                };
                                request.AddResponseCallback((wsResult) => { ResponseReceived(wsResult, result, tmpEntryIDs); });
                                request.AddIndicator(this);
                                request.Send();
                            }



                        }
                        else
                        {
                            // Copy branch, with the same async and direct split as the move
                            // branch.
                            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
                            {
                                // lsort is the source listing's CurrentSortType cast to int minus
                                // 22, the same offset RenameEntryOperation applies to its parent's
                                // sort type.
                                var h = new CopyEntriesGetPositionAsyncWS()
                                {
                                    RequestData = new CopyEntriesGetPositionAsyncRequest()
                                    {
                                        entryIDs = tmpEntryIDs,
                                        entryPages = new List<int>(),
                                        isFolder = (int) Source.Type,
                                        listingID = Source.ID,
                                        allowAutoRename = true,
                                        tgtFolderID = result.Folder.Entity.EntryID,
                                       lsort =(int)Source.SourceListing.CurrentSortType - 22,
                                    }
                                };
                                // Mirrors the async move callback, but it tags the token as Copy
                                // and registers the task with IsMove false.
                                h.AddResponseCallback((wsResult) =>
                                {
                                    Dictionary<string, MobileEndStatus.RwsTaskType> client = new Dictionary<string, MobileEndStatus.RwsTaskType>();
                                    if (wsResult.ResponseData != null) client.Add(wsResult.ResponseData, MobileEndStatus.RwsTaskType.Copy);
                                    Source.ClearAll();
                                    RwsTaskStatusesWS dd = new RwsTaskStatusesWS()
                                    {
                                        RequestData = new RWSTaskListingRequest()
                                        {
                                            tokenDict = client
                                        },
                                        ShouldShowAlert = false
                                    };
                                    dd.AddResponseCallback((res) =>
                                    {
                                        return;
                                    });

                                    if (client.Count > 0) dd.Send();
                                    if (!wsResult.HasError)
                                    {
                                        _operationToken = wsResult.ResponseData;
                                        AddToRwsTaskList(_operationToken, tmpEntryIDs, result, false);
                                    }
                                    IsDone = true;
                                });
                                h.AddIndicator(this);
                                h.Send();
                            }
                            else
                            {
                                // The direct copy reply is also handled by ResponseReceived, which
                                // recognises it by type to report the new row position.
                                var request2 = new CopyEntriesGetPositionWS()
                                {
                                    RequestData = new CopyEntriesGetPositionRequest()
                                    {
                                        entryIDs = tmpEntryIDs,
                                        entryPages = new List<int>(),
                                        isFolder = (int) Source.Type,
                                        listingID = Source.ID,
                                        allowAutoRename = true,
                                        tgtFolderID = result.Folder.Entity.EntryID,
                                        lsort = (int)Source.SourceListing.CurrentSortType - 22

                                    }
                                };
                                request2.AddResponseCallback((wsResult) => { ResponseReceived(wsResult, result, tmpEntryIDs); });
                                request2.AddIndicator(this);
                                request2.Send();
                            }


                        }
                    }
                    else
                    {
                        // On cancel no request is sent: the selection is resynced and the
                        // operation finishes at once.
                        Source.SyncSelected();
                        IsDone = true;
                    }
                }, CanMove, CanCopy);
        }
        /// <summary>
        /// Hands the completion callback to the task manager under the given token. When
        /// SHouldUseRwsMoveCopy is set, a MobileEndStatus labelled Move or Copy is added first.
        /// AddStatus and PrepareTask are then called inside the task manager's status lock, so
        /// other holders of that lock see both or neither.
        /// </summary>
        private void AddToRwsTaskList(string token, List<int> tmpEntryIDs, FolderPickerDialogResult result, bool IsMove)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().SHouldUseRwsMoveCopy)
            {
                MobileEndStatus status = new MobileEndStatus()
                {
                    Token = token,
                    OperationType = IsMove ? "Move" : "Copy",

                };
                lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(token, status);
                    Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, MoveOrCopyAction(IsMove, tmpEntryIDs, result));
                }
            }
            else
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, MoveOrCopyAction(IsMove, tmpEntryIDs, result));
            }
         }
        /// <summary>
        /// Builds the callback the task manager runs with a task status, capturing the direction,
        /// the IDs sent and the picker result. A non-empty Error clears the selection, shows an
        /// error dialog and runs CancelTaskCommand if it is set. Progress 100 reports and
        /// refreshes. Any other status does nothing.
        /// </summary>
        private Func<AsyncOpStatusForClient, Task> MoveOrCopyAction(bool IsMove, List<int> tmpEntryIDs, FolderPickerDialogResult result)
        {
            return new Func<AsyncOpStatusForClient, Task>(async (status) =>
            {

                if (!String.IsNullOrEmpty(status.Error))
                {
                    Source.ClearAll();
                    await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = IsMove ? "Error Moving " : "Error Copying ",
                        Message = status.Error
                    });

                    status.CancelTaskCommand?.Execute(null);
                }
                else if (status.Progress == 100)
                {
                    // ExtraInfo is JSON whose FailedMessages and FailedEntryIDs are parallel
                    // arrays read by the same index. FailedEntryIDs must be at least as long as
                    // FailedMessages.
                    var extraInfo = JsonConvert.DeserializeObject<EntryMovementExtraInfo>(status.ExtraInfo);
                    var errorMsgs = extraInfo.FailedMessages;
                    var failedEntryIDs = extraInfo.FailedEntryIDs;
                    if(errorMsgs != null && errorMsgs.Length != 0)
                    {
                        // Failures are grouped by message text. For example, messages A, B, A with
                        // IDs 1, 2, 3 give A mapped to the names of entries 1 and 3 and B mapped
                        // to the name of entry 2, so two dialogs are shown.
                        Dictionary<string, List<string>> errorMsgAndNameDict = new Dictionary<string, List<string>>();
                        for (int i = 0; i < errorMsgs.Length; ++i)
                        {
                            List<string> errorMsgEntryNames;
                            if (errorMsgAndNameDict.TryGetValue(errorMsgs[i], out errorMsgEntryNames))
                            {
                                // Entry names are looked up in the local entry manager by ID; the
                                // lookup result is dereferenced without a null check.
                                var name = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(failedEntryIDs[i], null).Entity.Name;
                                errorMsgAndNameDict[errorMsgs[i]].Add(name);
                            }
                            else
                            {
                                errorMsgAndNameDict.Add(errorMsgs[i], new List<string> { Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(failedEntryIDs[i], null).Entity.Name });
                            }
                        }
                        // One dialog per distinct message. Each dialog is awaited, so they appear
                        // one after another.
                        foreach (var keyValuePair in errorMsgAndNameDict)
                        {
                            StringBuilder entryNameStr = new StringBuilder();
                            foreach (var entryName in keyValuePair.Value)
                            {
                                // Names are joined with single spaces and the trailing space is
                                // trimmed. The message is the names, a blank line, then the error
                                // text.
                                entryNameStr.Append(entryName + ' ');
                            }
                            var entryNames = entryNameStr.ToString();
                            entryNames = entryNames.TrimEnd();
                            
                            await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                            {
                                Title = IsMove ? "Error Moving " : "Error Copying ",
                                Message = entryNames + Environment.NewLine + Environment.NewLine + keyValuePair.Key,
                                ShowOK = true,
                                ShowCancel = false
                            });
                        }

                        
                    }
                    else
                    {
                        // The singular text is used unless more than one ID was sent. The count
                        // comes from the IDs requested, not from the server.
                        string toast = IsMove ? Strings.MSG_ITEM_HAS_BEEN_MOVED : Strings.MSG_ITEM_HAS_BEEN_COPIED;
                        if (tmpEntryIDs.Count > 1)
                        {
                            toast = String.Format(IsMove ? Strings.MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER : Strings.MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER, tmpEntryIDs.Count);
                        }
                        ShowToast(toast, IsMove ? ToastType.Move : ToastType.Copy);
                    }


                    // Runs after either outcome at progress 100: refresh the source listing if
                    // there is one, clear the selection, then refresh the target folder's listing.
                    if (Source.SourceListing != null)
                    {
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID, null);
                    }
                    Source.ClearAll();

                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID), null);

                }
                return;

            });
        }

        /// <summary>
        /// Called around requests that were registered with AddIndicator(this). The dialog always
        /// shows the moving message, even for copies.
        /// </summary>
        public void StartIndicating(IWebService ws)
        {
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.MSG_MOVING_ENTRIES);
        }

        public void StopIndicating(IWebService ws)
        {
            CloseDialog(_token);
        }

        /// <summary>
        /// Handles the direct move and copy replies. A success shows a toast, the selection is
        /// cleared on both outcomes, and the affected listings are refreshed only on success.
        /// </summary>
        private void ResponseReceived(IWebService wsResult, FolderPickerDialogResult result, List<int> selectedEntryIds)
        {
            if (!wsResult.HasError)
            {

                String toast = result.IsMovedTo ? Strings.MSG_ITEM_HAS_BEEN_MOVED : Strings.MSG_ITEM_HAS_BEEN_COPIED;
                if (selectedEntryIds.Count > 1)
                {
                    toast = String.Format(result.IsMovedTo ? Strings.MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER : Strings.MSG_ITEMS_HAS_BEEN_COPIED_FORMATTER, selectedEntryIds.Count);
                }
                ShowToast(toast, result.IsMovedTo ? ToastType.Move : ToastType.Copy);
            }

            Source.ClearAll();

            if (!wsResult.HasError)
            {

                if (result.IsMovedTo)
                {
                    // For a move from a listing that is not a folder, each moved entry's parent
                    // folder listing is refreshed, with ParentID read from the local entry manager
                    // at that point.
                    if (Source.Type != EntryListingType.Folder)
                    {
                        foreach (int id in selectedEntryIds)
                        {
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id).Entity.ParentID), null);
                        }
                    }
                    if (Source.SourceListing != null)
                    {
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID, null);
                    }
                }

                // Only a direct copy into the same folder the source listing shows reports a
                // position. The match compares the string Source.ID with the target EntryID as
                // text, so "42" matches 42.
                if (wsResult is CopyEntriesGetPositionWS &&
                    HandleNewPosition != null &&
                    Source.Type == EntryListingType.Folder)
                {
                    if (Source.ID == result.Folder.Entity.EntryID.ToString())
                    {
                        HandleNewPosition.Invoke(((wsResult as CopyEntriesGetPositionWS).ResponseData.SmallestRowNum));
                    }
                }

                // The target refresh is skipped only for a move into the folder the source listing
                // already shows. The source listing refresh above covers that case when
                // SourceListing is set.
                if (!result.IsMovedTo ||
                   Source.Type != EntryListingType.Folder ||
                   Source.ID != result.Folder.Entity.EntryID.ToString()
                   )
                {
                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID), null);
                }
            }
            // Set on error as well, so a failed request still ends the operation.
            IsDone = true;
        }
    }
}
