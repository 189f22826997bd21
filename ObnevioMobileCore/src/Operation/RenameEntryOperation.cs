/*
 * Renames one entry. A text dialog opens prefilled with the current name, and the trimmed text is
 * sent to the server. On success, cached files for the entry are removed, the local name is
 * updated, the new row number goes to the callback and the parent listing is refreshed. On failure
 * the error is shown and the dialog reopens, so the operation stays open until a rename succeeds
 * or the dialog is cancelled.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class RenameEntryOperation : ConcurrentOperation
    {
        public Entry Entry;
        public FolderListing Parent;
        public Action<int> HandleNewPosition;

        private string _entryName;

        /// <summary>
        /// folder and callback are optional. Without a folder, lsort is sent as 0 and no listing is
        /// refreshed.
        /// </summary>
        public static RenameEntryOperation RenameEntry(Entry entry, FolderListing folder = null, Action<int> callback = null)
        {
            var operation = new RenameEntryOperation
            {
                Entry = entry,
                HandleNewPosition = callback,
                Parent = folder
            };
            operation.AddToDefaultQueue();

            return operation;
        }

        protected override void Start()
        {
            ShowDialogWithDefaultValue(Entry.Entity.Name);
        }

        private void ShowDialogWithDefaultValue(string text)
        {
            DialogViewPresenter.ShowDialog<TextboxDialogResult>(new TextboxDialogViewModel
            {
                Title = Strings.UI_RENAME,
                Hint = Strings.UI_ENTRY_NAME,
                Text = text,
                EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME,
			}, result =>
            {
                if (result != null && !result.IsCanceled)
                {
                    // The trimmed name is written back into the result, sent as newName and kept
                    // in _entryName for the conflict message.
                    _entryName = result.Text = result.Text.Trim();
                    var req = new RenameEntryReturnRowWS
                    {
                        RequestData = new RenameEntryRequest
                        {
                            autoRename = false,
                            entryID = Entry.Entity.EntryID,
                            newName = result.Text,
                            // pass 0 if the listing parent is null
                            lsort = Parent == null ? 0 : ((int) Parent.CurrentSortType - 22),
                        }
                    };
                    req.AddResponseCallback(RenameReceived);
                    req.Send();
                }
                else
                {
                    // A null result counts as a cancel: the operation is cancelled and finished
                    // without any request.
                    Cancel(true);
                    IsDone = true;
                }
            });
        }

        private void RenameReceived(IWebService<RenameEntryReturnRowResponse> result)
        {
            if (result.HasError)
            {
                var errorMsg = result.Error.Message;
                // An error message containing "[9002]" is replaced by the name-conflict text
                // formatted with the name the user typed.
                if (errorMsg.Contains("[9002]"))
                {
                    errorMsg = string.Format(Strings.MSG_NAME_CONFLICTION, _entryName);
                }
                // After the error is dismissed, the dialog reopens with Entry.Entity.Name, which
                // is still the old name because ChangeName runs only on success.
                ShowError(errorMsg, ignore =>
                {
                    ShowDialogWithDefaultValue(Entry.Entity.Name);
                });

                // prevent the activity from showing alert
                result.ShouldShowAlert = false;
            }
            else
            {
                // Cached files matched by entry ID are dropped before the name changes. The entry
                // then takes the name from the response, not the typed text.
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate(r => r.EntryId == Entry.Entity.EntryID, true);
                Entry.ChangeName(result.ResponseData.Name);
                if (HandleNewPosition != null)
                {
                    HandleNewPosition(result.ResponseData.RowNum);
                }
                if (Parent != null)
                {
                    Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(Parent.ListingID);
                }
                IsDone = true;
            }

        }
    }
}
