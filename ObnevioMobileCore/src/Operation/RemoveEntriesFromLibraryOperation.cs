/*
 * Asks the user to confirm, then sends one request that removes the selected entry ids and pages
 * from the library behind the source listing. The factory sets Source and queues the operation;
 * Start builds the confirmation message and shows the dialog, whose callback either sends the
 * request or ends the operation. The service reports progress through the two indicator methods,
 * and the response callback shows a toast on success, clears the clipboard, refreshes the listing
 * on success and sets IsDone.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Operation
{
    /// <summary>
    /// Confirms, then removes the clipboard selection from the source library; its queue runs one
    /// operation at a time.
    /// </summary>
    [ConcurrentOperation.BuildOwnQueue(defaultMaxConcurrentOperations: 1)]
    public class RemoveEntriesFromLibraryOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator where TEntryListing : LibraryListing 
    {
        /// <summary>
        /// The type parameter appears only in the constraint and the factory's return type; Source
        /// itself is typed with LibraryListing. Its SourceListing and that listing's Library must
        /// be set, because the request and the toast read Library.Entity.
        /// </summary>
        public IBaseEntryClipboardSource<LibraryListing, Entry, EntryEntity> Source { get; set; }

        /// <summary>
        /// Holds the progress dialog handle from StartIndicating so StopIndicating closes that same
        /// dialog.
        /// </summary>
        private string _token;

        public static RemoveEntriesFromLibraryOperation<TEntryListing> RemoveEntriesFromLibrary(IBaseEntryClipboardSource<LibraryListing, Entry, EntryEntity> source) {
            var operation = new RemoveEntriesFromLibraryOperation<TEntryListing>
            {
                Source = source
            };
            // Source is assigned before queuing because Start reads it as soon as the operation
            // runs.
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            string message = Resources.Strings.MSG_REMOVE_ENTRIES_FROM_LIBRARY;
            // A named message is used only for one entry and no pages; the entry must exist
            // locally, or entry.Entity is dereferenced on null.
            if (Source.SelectedEntryIDs.Count == 1 && Source.SelectedEntryPages.Count == 0) {
                var entryManager = Mvx.IoCProvider.Resolve<IEntryManager>();
                var entry = entryManager.GetEntry(Source.SelectedEntryIDs[0]);
                if (entry.Entity.IsFolder) {
                    message = Resources.Strings.MSG_REMOVE_FOLDER_FROM_LIBRARY + entry.Entity.Name;
                }
                else {
                    message = Resources.Strings.MSG_REMOVE_DOCUMENT_FROM_LIBRARY + entry.Entity.Name;
                }
            }
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Resources.Strings.UI_CONFIRM, Message = message }, result =>
            {
                if (!result.IsCanceled)
                {
                    // The library id is read when the user confirms, not when the operation is
                    // created.
                    var removeWS = new RemoveEntriesFromLibraryWS
                    {
                        RequestData = new RemoveEntriesFromLibraryRequest
                        {
                            entryIDs = Source.SelectedEntryIDs,
                            entryPages = Source.SelectedEntryPages,
                            libraryID = Source.SourceListing.Library.Entity.Id
                        }
                    };
                    removeWS.AddResponseCallback(wsResult =>
                    {
                        if (!wsResult.HasError)
                        {
                            // With 3 selected ids the plural formatter gets 3 and the library
                            // name; with 1 or 0 ids, such as a selection of pages only, the
                            // singular formatter is used.
                            string txt = Source.SelectedEntryIDs.Count > 1? string.Format(Resources.Strings.MSG_ITEMS_REMOVED_FROM_LIBRARY_FORMATTER, Source.SelectedEntryIDs.Count, Source.SourceListing.Library.Entity.Name) : string.Format(Resources.Strings.MSG_ITEM_REMOVED_FROM_LIBRARY_FORMATTER, Source.SourceListing.Library.Entity.Name);
                            ShowToast(txt, ToastType.Remove, ToastDuration.Long);
                        }
                        // The clipboard is cleared whatever the result, while the listing is
                        // refreshed only on success.
                        Source.ClearAll();

                        if (!wsResult.HasError)
                        {
                            // This reloads the listing the entries were removed from, so it no
                            // longer shows them.
                            Source.SourceListing.RefreshListing();
                        }

                        IsDone = true;
                    });
                    removeWS.AddIndicator(this);
                    removeWS.Send();
                }
                else {
                    // On cancel the selection is synced back and nothing is sent.
                    Source.SyncSelected();
                    IsDone = true;
                }
            });
        }

        public void StartIndicating(IWebService ws) {
            // The message is fixed and does not name the library or the entries.
            _token = ShowProgressDialog(Resources.Strings.UI_WAITING, Resources.Strings.MSG_REMOVING_ENTRIES_FROM_LIBRARY);
        }

        public void StopIndicating(IWebService ws) {
            CloseDialog(_token);
        }
    }
}
