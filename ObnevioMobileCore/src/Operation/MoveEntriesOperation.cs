/*
 * Moves the entries selected in a clipboard source into a folder the user picks. Start splits the
 * selection into folders and documents and opens a folder picker, and the picked kinds build the
 * list of IDs to move. If user settings report async task support, the server returns a task token
 * registered with the task manager, whose status callback reports failures or success and
 * refreshes listings at completion; otherwise a direct request reports and refreshes in its own
 * callback. The operation is also the request's indicator, showing a progress dialog, and _token
 * is written both with that dialog handle and with the task token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Network.Entry.Move;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using MvvmCross;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Operation {
    [ConcurrentOperation.BuildOwnQueue]
    public class MoveEntriesOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator where TEntryListing : BaseEntryListing<Entry, EntryEntity> {

        /// <summary>
        /// Supplies the selection, listing type and ID, picker root and source listing, and is
        /// cleared or resynced when the move ends; must be set before Start runs.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> Source { get; set; }
        string _token;
        List<Entry> _docs;
        List<Entry> _folders;

        public static MoveEntriesOperation<TEntryListing> MoveEntries(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source) { 
            var op = new MoveEntriesOperation<TEntryListing> { Source = source };
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start() {
            // Except removes every folder from the selection, so each entry lands in one list
            // only; Except also drops duplicate entries.
            _folders = Source.SelectedEntries.Where(x => x.Entity.IsFolder).ToList();
            _docs = Source.SelectedEntries.Except(_folders).ToList();

            var disableFolderList = new List<int>();
            // When the source is a folder listing, its ID is parsed as an int and passed to the
            // picker as a disabled folder; int.Parse throws if the ID is not numeric.
            if (Source.Type == EntryListingType.Folder) {
                disableFolderList.Add(int.Parse(Source.ID));
            }

            ShowFolderPickerDialog(FolderPickerAction.Move, _folders != null && _folders.Count > 0, _docs != null && _docs.Count > 0, Source.PickerRootEntry, disableFolderList, Source.SelectedEntryIDs, result => {
                if(!result.IsCanceled) {
                    // IDs are gathered documents first, then folders; e.g. 2 documents and 1
                    // folder with both kinds pasted give 3 IDs, while pasting only documents gives
                    // 2.
                    var tmpEntryIDs = new List<int>();

                    if(result.PasteDocuments) {
                        tmpEntryIDs.AddRange(_docs.Select(x => x.Entity.EntryID).ToList());
                    }
                    if(result.PasteFolders) {
                        tmpEntryIDs.AddRange(_folders.Select(x => x.Entity.EntryID).ToList());
                    }

                    if(Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask) {
                        // No page numbers are sent, the listing type goes as its int value, and
                        // the server may rename entries on name clashes.
                        var moveEntriesCopyEntriesWs = new MoveEntriesGetPositionAsyncWS {
                            RequestData = new MoveEntriesGetPositionAsyncRequest {
                                entryIDs = tmpEntryIDs,
                                entryPages = new List<int>(),
                                isFolder = (int)Source.Type,
                                listingID = Source.ID,
                                allowAutoRename = true,
                                tgtFolderID = result.Folder.Entity.EntryID
                            }
                        };
                        // The selection is cleared before the error check. IsDone is set right
                        // after the task is registered, so the status callback runs later and
                        // relies on the captured tmpEntryIDs, picker result and Source.
                        moveEntriesCopyEntriesWs.AddResponseCallback(wsResult => {
                            Source.ClearAll();
                            if (!wsResult.HasError) {
                                _token = wsResult.ResponseData;

                                //add task to bottomMenu
                                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(_token, async (AsyncOpStatusForClient status) => {
                                    // A reported error clears the selection, waits for the error
                                    // dialog to close, then cancels the task through its command
                                    // when one is present.
                                    if (!string.IsNullOrEmpty(status.Error)) {
                                        Source.ClearAll();
                                        await DialogViewPresenter.ShowDialogAsync(new MessageDialogViewModel {
                                            Title = "Error Moving ",
                                            Message = status.Error
                                        });
                                        status.CancelTaskCommand?.Execute(null);
                                    }
                                    else if (status.Progress == 100) {
                                        // At 100 percent, ExtraInfo holds JSON describing failed
                                        // entries; FailedMessages[i] pairs with FailedEntryIDs[i].
                                        var response = JsonConvert.DeserializeObject<EntryMovementExtraInfo>(status.ExtraInfo);
                                        if(response.FailedMessages != null && response.FailedMessages.Length > 0) {
                                            // Groups entry names by failure message: messages A,
                                            // B, A for IDs 1, 2, 3 give A with the names of 1 and
                                            // 3, and B with the name of 2. One dialog per message
                                            // follows, each awaited before the next.
                                            var failedEntryDict = new Dictionary<string, List<string>>();
                                            for (int i = 0; i < response.FailedMessages.Length; i++) {
                                                List<string> l = null;
                                                if (failedEntryDict.TryGetValue(response.FailedMessages[i], out l)) {
                                                    var name = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(response.FailedEntryIDs[i]).Entity.Name;
                                                    failedEntryDict[response.FailedMessages[i]].Add(name);
                                                    continue;
                                                }
                                                else {
                                                    failedEntryDict.Add(response.FailedMessages[i], new List<string> { Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(response.FailedEntryIDs[i]).Entity.Name });
                                                }
                                            }
                                            foreach(var r in failedEntryDict) {
                                                // Names are joined by spaces, the trailing space
                                                // trimmed, and the message placed two line breaks
                                                // below them.
                                                var sb = new StringBuilder();
                                                foreach(var s in r.Value) {
                                                    sb.Append(s + " ");
                                                }
                                                var begin = sb.ToString();
                                                begin = begin.TrimEnd();
                                                await DialogViewPresenter.ShowDialogAsync(new MessageDialogViewModel {
                                                    Title = "Error Moving ",
                                                    Message = begin + Environment.NewLine + Environment.NewLine + r.Key,
                                                    ShowOK = true,
                                                    ShowCancel = false
                                                });
                                            }
                                        }
                                        else {
                                            // Singular text for one moved ID; for more, the
                                            // formatted message with the ID count, e.g. 3 IDs give
                                            // the plural text with 3.
                                            var message = Strings.MSG_ITEM_HAS_BEEN_MOVED;
                                            if (tmpEntryIDs.Count > 1) {
                                                message = string.Format(Strings.MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER, tmpEntryIDs.Count);
                                            }
                                            ShowToast(message, ToastType.Move, ToastDuration.Long);
                                        }
                                        // The source listing is refreshed first, then the target
                                        // folder's listing, each only if such a listing exists.
                                        if (Source.SourceListing != null) {
                                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID);
                                        }
                                    
                                        Source.ClearAll();
                                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID));
                                    }
                                }, "");
                            }
                            IsDone = true;
                        });
                        moveEntriesCopyEntriesWs.AddIndicator(this);
                        moveEntriesCopyEntriesWs.Send();
                    }
                    else {
                        var moveEntriesCopyEntriesWs = new MoveEntriesGetPositionWS {
                            RequestData = new MoveEntriesGetPositionRequest {
                                entryIDs = tmpEntryIDs,
                                entryPages = new List<int>(),
                                isFolder = (int)Source.Type,
                                listingID = Source.ID,
                                allowAutoRename = true,
                                tgtFolderID = result.Folder.Entity.EntryID
                            }
                        };
                        // The direct request reports through its own callback.
                        moveEntriesCopyEntriesWs.AddResponseCallback(wsResult => {
                            if (!wsResult.HasError) {
                                var message = Strings.MSG_ITEM_HAS_BEEN_MOVED;
                                if (tmpEntryIDs.Count > 1) {
                                    // The plural count comes from Source.SelectedEntryIDs, read
                                    // before ClearAll below.
                                    message = string.Format(Strings.MSG_ITEMS_HAS_BEEN_MOVED_FORMATTER, Source.SelectedEntryIDs.Count);
                                }
                                ShowToast(message, ToastType.Move, ToastDuration.Long);
                            }
                            Source.ClearAll();
                            if (!wsResult.HasError) {
                                // When the source is not a folder listing, the listing of each
                                // moved entry's parent folder is refreshed, found through the
                                // entry manager.
                                if (Source.Type != EntryListingType.Folder) {
                                    foreach (var sourceId in tmpEntryIDs) {
                                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(sourceId).Entity.ParentID));
                                    }
                                }
                                if (Source.SourceListing != null) {
                                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID);
                                }
                                // The target folder listing is refreshed unless the source is the
                                // folder listing of that same folder.
                                if (Source.Type != EntryListingType.Folder || Source.ID != result.Folder.Entity.EntryID.ToString()) {
                                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(result.Folder.Entity.EntryID));
                                }
                            }
                            IsDone = true;
                        });
                        moveEntriesCopyEntriesWs.AddIndicator(this);
                        moveEntriesCopyEntriesWs.Send();
                    }
                }
                else {
                    // On cancel, nothing is moved; the selection is resynced and the operation
                    // finishes.
                    Source.SyncSelected();
                    IsDone = true;
                }
            }, true, true);
        }

        /// <summary>
        /// Called through the AddIndicator registration; the dialog handle goes into _token, and
        /// StopIndicating closes whatever handle _token holds at that moment.
        /// </summary>
        public void StartIndicating(IWebService ws) {
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.MSG_MOVING_ENTRIES);
        }

        public void StopIndicating(IWebService ws) {
            CloseDialog(_token);
        }
    }
}
