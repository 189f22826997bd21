/*
 * Deletes entries on the server after the user confirms, and can ask for an audit reason first. A
 * static factory creates and queues the operation, and Start shows the confirmation dialog. On
 * accept, the operation either fetches delete reasons, when the audit add-on setting is on, or
 * sends the request directly. SendDeleteRequest uses one of two web services. The async one
 * returns a token that is handed to the task manager, and the callback from DeleteAction handles
 * completion later. The synchronous one's callback shows a toast, refreshes or evicts listings,
 * publishes a DeleteEntriesMessage and clears the selection. All selection data is read through
 * Source, which is either a caller's clipboard source or, for a single entry, the operation
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.Delete;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Resources;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Network.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(queueCapacity: 1)]
    public class DeleteEntriesOperation<TEntryListing>
        : ConcurrentOperation, IWebServiceIndicator, IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity>
        where TEntryListing : Model.BusinessLayer.Listing.Entry.BaseEntryListing<Model.BusinessLayer.Entry, EntryEntity>
    {
        /// <summary>
        /// Handle of the progress dialog opened in StartIndicating, passed back to CloseDialog in
        /// StopIndicating.
        /// </summary>
        private string _token;
        /// <summary>
        /// Token returned by the async delete service, used as the key under which the task manager
        /// tracks the server-side deletion.
        /// </summary>
        private string _operationToken;
        private string parentID;

        /// <summary>
        /// Every read of the selection, listing ID, type and sort goes through this, so it must be
        /// set before Start runs. The parameterless constructor leaves it null.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> Source { get; set; }

        /// <summary>
        /// Invoked only by the synchronous path, and only when the response has no error. The async
        /// path never calls it.
        /// </summary>
        public Action SuccessAction { get; set; }

        public DeleteEntriesParameter Parameter { get; set; }

        /// <summary>
        /// Queues the operation at once. ClearAll and SyncSelected later call back into the
        /// caller's source, so that source's selection is cleared or resynced by the outcome.
        /// </summary>
        public static DeleteEntriesOperation<TEntryListing> DeleteEntries(IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> source)
        {
            DeleteEntriesOperation<TEntryListing> op = new DeleteEntriesOperation<TEntryListing>()
            {
                Source = source
            };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Deletes one entry. Source becomes the operation itself, whose ClearAll and SyncSelected
        /// do nothing.
        /// </summary>
        public static DeleteEntriesOperation<TEntryListing> DeleteEntry(Model.BusinessLayer.Entry entry, Action successAction)
        {
            DeleteEntriesOperation<TEntryListing> op = new DeleteEntriesOperation<TEntryListing>(entry)
            {
                SuccessAction = successAction
            };
            op.AddToDefaultQueue();
            return op;
        }

        public DeleteEntriesOperation()
        {

        }

        /// <summary>
        /// Builds a one-entry selection with an empty page list. This lets Start's single-item
        /// check (one ID, no pages) pass, so the confirmation names the entry.
        /// </summary>
        public DeleteEntriesOperation(Model.BusinessLayer.Entry entry)
        {
            Source = this;

            SelectedEntries = new List<Model.BusinessLayer.Entry>()
            {
                entry
            };

            SelectedEntryIDs = new List<int>()
            {
                entry.Entity.EntryID
            };

            SelectedEntryPages = new List<int>();

            // The entry is deleted from its parent's folder listing: the type stays Folder, the
            // default, and the ID is the parent's entry ID, as a folder listing reports it.
            ID = entry.Entity.ParentID.ToString();

            // The cast yields null when the folder listing is not a TEntryListing; later code
            // checks SourceListing for null, and the request then sends sort 0.
            SourceListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().
                GetListing<FolderListing>(FolderListing.GetListingID(entry.Entity.ParentID)) as TEntryListing;
        }

        protected override void Start()
        {
            string message = Strings.MSG_DELETE_ENTRIES;
            // The specific folder or document message, with the quoted name, is used only for
            // exactly one ID and zero pages. For example, 2 IDs, or 1 ID plus a page, falls back
            // to the generic MSG_DELETE_ENTRIES.
            if (Source.SelectedEntryIDs.Count == 1 && Source.SelectedEntryPages.Count == 0)
            {
                var selectedEntry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(Source.SelectedEntryIDs.First(), null);

                if (selectedEntry.Entity.IsFolder)
                {
                    message = Strings.MSG_DELETE_FOLDER + "\n\"" + selectedEntry.Entity.Name + "\"";
                }
                else
                {
                    message = Strings.MSG_DELETE_DOCUMENT + "\n\"" + selectedEntry.Entity.Name + "\"";
                }
            }

            // The dialog callback decides the outcome. Canceling sends no request, resyncs the
            // source selection and finishes the operation.
            DialogViewPresenter.ShowDialog<MessageDialogResult>(new MessageDialogViewModel
            {
                Title = Strings.UI_CONFIRM,
                Message = message,
            }, (MessageDialogResult result) =>
            {
                if (!result.IsCanceled)
                {
                    // With the audit add-on on, a reason is requested before deleting. Otherwise
                    // the delete is sent with reason 0 and an empty comment.
                    bool addonAuditDeleteEntry = Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonAuditDeleteEntry;
                    if (addonAuditDeleteEntry)
                    {
                        CheckDeleteReasons();
                    }
                    else
                    {
                        SendDeleteRequest();
                    }
                }
                else
                {
                    Source.SyncSelected();
                    IsDone = true;
                }
            });
        }

        private void CheckDeleteReasons()
        {

            // Alerts are suppressed, so a failed reasons request is silent and the deletion then
            // proceeds without a reason.
            GetDeleteReasonsWS getDeleteReasonsWS = new GetDeleteReasonsWS
            {
                RequestData = new EmptyRequest(),
                ShouldShowAlert = false

            };
            getDeleteReasonsWS.AddResponseCallback(delegate (IWebService<GetDeleteReasonsResponse> wsResult)
            {
                // Only a successful, non-empty reason list opens the reason dialog. Any error,
                // null data or empty list falls through to a plain delete. ToDictionary keys
                // reasons by ReasonID and throws if two reasons share an ID.
                if (!wsResult.HasError && wsResult.ResponseData != null && wsResult.ResponseData.Reasons != null && wsResult.ResponseData.Reasons.Count > 0)
                {
                    DialogViewPresenter.ShowDialog(new AuditReasonDialogViewModel(wsResult.ResponseData.Reasons.ToDictionary((AuditReason r) => r.ReasonID, (AuditReason r) => r.ReasonText), null), new Action<AuditReasonDialogResult>((auditResult) =>
                    {
                        // Canceling the reason dialog ends the operation just as canceling the
                        // confirmation does.
                        if (auditResult.IsCanceled)
                        {
                            Source.SyncSelected();
                            IsDone = true;
                        }
                        else
                        {
                            SendDeleteRequest(auditResult.AuditReason.Key, auditResult.AuditComment);
                        }
                    }));
                    return;
                }
                SendDeleteRequest();
                return;
            });
            getDeleteReasonsWS.Send();
        }

        /// <summary>
        /// Defaults 0 and "" are what both services receive when no audit reason was chosen. The
        /// AddonSupportAsyncTask setting picks between the async and synchronous services.
        /// </summary>
        private void SendDeleteRequest(int reasonId = 0, string comment = "")
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAsyncTask)
            {
                // lsort is 0 when there is no source listing; otherwise it is the integer value of
                // CurrentSortType minus 22. isFolder carries the listing type's integer value.
                DeleteMultiEntriesAsyncWS deleMultiEntriesWS = new DeleteMultiEntriesAsyncWS
                {
                    RequestData = new DeleteMultiEntriesAsyncRequest
                    {
                        entryIDs = Source.SelectedEntryIDs,
                        entryPages = Source.SelectedEntryPages,
                        isFolder = (int)Source.Type,
                        listingID = Source.ID,
                        auditReasonID = reasonId,
                        auditComment = comment,
                        lsort = Source.SourceListing == null ? 0 : ((int)Source.SourceListing.CurrentSortType - 22)
                    }
                };

                // For folder-type sources, the cached folder listing of each deleted ID is evicted
                // as soon as the request is built, before any response arrives.
                if (Source.Type == EntryListingType.Folder)
                {
                    foreach (var l in Source.SelectedEntryIDs)
                    {
                        Mvx.IoCProvider.Resolve<IEntryListingManager>().RemoveListingFromCache(
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(l)));
                    }
                }

                parentID = Source.ID;
                // On success the token is registered with the task manager. IsDone is set in both
                // cases, so the operation ends once the request is answered, not when the server
                // finishes deleting. On error nothing else happens here.
                deleMultiEntriesWS.AddResponseCallback(delegate (IWebService<string> wsResult)
                {
                    if (!wsResult.HasError)
                    {
                        _operationToken = wsResult.ResponseData;
                        AddToRwsTaskList(_operationToken);
                    }
                    IsDone = true;
                });
                
                // Registers this operation as the indicator, so StartIndicating and StopIndicating
                // open and close the progress dialog around the request.
                deleMultiEntriesWS.AddIndicator(this);
                deleMultiEntriesWS.Send();
            }
            else
            {
                DeleteMultiEntriesWS deleMultiEntriesWS = new DeleteMultiEntriesWS
                {
                    RequestData = new DeleteMultiEntriesRequest
                    {
                        entryIDs = Source.SelectedEntryIDs,
                        entryPages = Source.SelectedEntryPages,
                        isFolder = (int)Source.Type,
                        listingID = Source.ID,
                        auditReasonID = reasonId,
                        auditComment = comment,
                        lsort = Source.SourceListing == null ? 0 : ((int)Source.SourceListing.CurrentSortType - 22)
                    }

                };
                deleMultiEntriesWS.AddResponseCallback(delegate (IWebService<bool> wsResult)
                {
                    // The toast appears only on success. For example, 3 selected IDs produce
                    // MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER formatted with 3, while 1 ID uses the
                    // singular text.
                    if (!wsResult.HasError)
                    {
                        string toastText = Strings.MSG_ITEM_HAS_BEEN_DELETED;
                        if (Source.SelectedEntryIDs.Count > 1)
                        {
                            toastText = string.Format(Strings.MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER, Source.SelectedEntryIDs.Count);
                        }
                        ShowToast(toastText, ViewModel.Dialog.ToastType.Delete, ToastDuration.Long);
                    }

                    // For non-folder sources, each deleted entry's parent folder listing is
                    // refreshed; the parent is found through the entry manager. For folder
                    // sources, the deleted IDs' own folder listings are evicted instead. Both run
                    // whether or not the request failed.
                    if (Source.Type != EntryListingType.Folder)
                    {
                        foreach (var id in Source.SelectedEntryIDs)
                        {
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(id).Entity.ParentID));
                        }
                    }
                    else
                    {
                        foreach (var l in Source.SelectedEntryIDs)
                        {
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RemoveListingFromCache(
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(l)));
                        }
                    }

                    // Empty on success, so subscribers can tell failure by a non-empty error text.
                    string errorMessage = wsResult.HasError ? wsResult.Error.Message : "";

                    // Published on success and on failure, carrying the selected IDs with the
                    // error text.
                    var message = new DeleteEntriesMessage(this, new DeleteEntriesParameter(Source.SelectedEntryIDs, errorMessage));

                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);

                    Source.ClearAll();

                    if (Source.SourceListing != null)
                    {
                        // A search listing is updated in place by the deleted IDs; any other
                        // listing is refreshed by its listing ID.
                        if (Source.SourceListing is SearchListing)
                        {
                            int[] entryIDs = Source.SelectedEntryIDs.ToArray();
                            (Source.SourceListing as SearchListing).UpdateDeletionIndicesByEntryIds(entryIDs);
                        }
                        else
                        {
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID);
                        }
                    }

                    // Runs after the listing updates and before IsDone, so the success callback
                    // sees refreshed listings.
                    if (!wsResult.HasError && SuccessAction != null)
                    {
                        SuccessAction.Invoke();
                    }

                    IsDone = true;
                });
                deleMultiEntriesWS.AddIndicator(this);
                deleMultiEntriesWS.Send();
            }
        }

        /// <summary>
        /// With RWS delete on, a MobileEndStatus tagged "Delete" is stored under the token and the
        /// task is prepared. Both steps run inside the task manager's status lock so they are added
        /// as a pair. Otherwise only the two-argument PrepareTask is called.
        /// </summary>
        private void AddToRwsTaskList(string token)
        {
            if (Mvx.IoCProvider.Resolve<IRwsManager>().SHouldUseRwsDelete)
            {
                MobileEndStatus deleteStatus = new MobileEndStatus()
                {
                    Token = token,
                    OperationType = "Delete"
                };

                lock (Mvx.IoCProvider.Resolve<ITaskManager>().GetStatusLock())
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().AddStatus(token, deleteStatus);
                    Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, DeleteAction(), "");
                }
            }
            else
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().PrepareTask(token, DeleteAction());
            }
        }

        /// <summary>
        /// Returns the callback the task manager invokes with status updates for the token. A
        /// non-empty Error clears the selection and shows it. Progress 100 processes the result.
        /// Any other progress value does nothing.
        /// </summary>
        private Func<AsyncOpStatusForClient, Task> DeleteAction()
        {
            return async (status) =>
            {
                if (!string.IsNullOrEmpty(status.Error))
                {
                    Source.ClearAll();

                    await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                    {
                        Title = "Error Deleting ",
                        Message = status.Error
                    });
                }
                else if (status.Progress == 100)
                {
                    // ExtraInfo JSON holds FailedMessages and FailedEntryIDs as parallel arrays:
                    // the message at an index belongs to the entry ID at the same index.
                    EntryMovementExtraInfo extraInfo = JsonConvert.DeserializeObject<EntryMovementExtraInfo>(status.ExtraInfo);
                    string[] errorMessaes = extraInfo.FailedMessages;
                    int[] errorID = extraInfo.FailedEntryIDs;
                    bool errorToShow = false;

                    Dictionary<string, List<string>> error_fileName_dict = new Dictionary<string, List<string>>();
                    if (errorMessaes != null && errorMessaes.Length > 0)
                    {
                        for (int index = 0; index < errorMessaes.Length; index++)
                        {
                            // Messages containing "9001" are skipped entirely. They open no
                            // dialog, add no names to the grouping and do not suppress the success
                            // toast.
                            if (!errorMessaes[index].Contains("9001"))
                            {
                                errorToShow = true;
                                List<string> error_Filename = null;
                                string fileName = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(errorID[index]).Entity.Name;
                                // Groups entry names by message text. For example, messages A, A,
                                // B for entries x, y, z give A → [x, y] and B → [z], which yields
                                // two dialogs.
                                if (error_fileName_dict.TryGetValue(errorMessaes[index], out error_Filename))
                                {
                                    (error_fileName_dict[errorMessaes[index]]).Add(fileName);
                                }
                                else
                                {
                                    error_fileName_dict.Add(errorMessaes[index], new List<string>() { fileName });
                                }
                            }
                        }

                        // One dialog per distinct message, awaited in turn. The body is the
                        // space-joined names, a blank line, then the message.
                        foreach (KeyValuePair<string, List<string>> entry in error_fileName_dict)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (string filename in entry.Value)
                            {
                                sb.Append(filename + " ");
                            }
                            string affectEntryMessage = sb.ToString();
                            affectEntryMessage = affectEntryMessage.TrimEnd();
                            await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                            {
                                Title = "Error Deleting ",
                                Message = affectEntryMessage + System.Environment.NewLine + System.Environment.NewLine + entry.Key,
                                ShowOK = true,
                                ShowCancel = false
                            });
                        }
                    }
                    // The success toast appears only when no failure with a non-skipped message
                    // was found.
                    if (!errorToShow)
                    {
                        string toastText = Strings.MSG_ITEM_HAS_BEEN_DELETED;
                        if (Source.SelectedEntryIDs.Count > 1)
                        {
                            toastText = string.Format(Strings.MSG_ITEMS_HAS_BEEN_DELETED_FORMATTER, Source.SelectedEntryIDs.Count);
                        }
                        ShowToast(toastText, ViewModel.Dialog.ToastType.Delete, ToastDuration.Long);
                    }

                    // Each message key gets a leading space and keys are joined by CRLF plus a
                    // space. Keys A and B give " A\r\n B"; no keys give a single space.
                    var message = new DeleteEntriesMessage(this, new DeleteEntriesParameter(Source.SelectedEntryIDs,
                        " " + String.Join("\r\n ", error_fileName_dict.Keys)));
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);

                    if (Source.SourceListing != null)
                    {
                        if (Source.SourceListing is SearchListing)
                        {
                            // Only IDs absent from FailedEntryIDs are marked deleted, including
                            // IDs whose message was skipped. Except also removes duplicate IDs.
                            var deletionIndices = Source.SelectedEntryIDs.Except(errorID ?? new int[] { }).ToArray();
                            (Source.SourceListing as SearchListing).UpdateDeletionIndicesByEntryIds(deletionIndices);
                        }
                        else
                        {
                            Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Source.SourceListing.ListingID);
                        }
                    }
                    // The selection is cleared last, after the toast count, the message and the
                    // search-listing update have all read SelectedEntryIDs.
                    Source.ClearAll();
                }
            };
        }

        public void StartIndicating(IWebService ws)
        {
            // The dialog is not cancelable, and its handle is kept for StopIndicating.
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.MSG_DELETING_ENTRIES, null, false);
        }

        public void StopIndicating(IWebService ws)
        {
            CloseDialog(_token);
        }

        /// <summary>
        /// Assigned only by the single-entry constructor. When the operation is built through
        /// DeleteEntries these stay null and are never read, since Source points elsewhere.
        /// </summary>
        public List<int> SelectedEntryIDs
        {
            get;
            private set;
        }

        public List<int> SelectedEntryPages
        {
            get;
            private set;
        }

        public List<Model.BusinessLayer.Entry> SelectedEntries
        {
            get;
            private set;
        }

        public string ID
        {
            get;
            private set;
        }

        public TEntryListing SourceListing
        {
            get;
            private set;
        }

        public Model.BusinessLayer.Entry PickerRootEntry
        {
            get;
            private set;
        }

        public EntryListingType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Both are no-ops, so when the operation is its own Source, clearing or resyncing the
        /// selection has no effect.
        /// </summary>
        public void ClearAll()
        {
        }

        public void SyncSelected()
        {
        }
    }
}
