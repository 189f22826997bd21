/*
 * Lets the user add the entries selected in Source to a library. Start opens a library picker; on
 * a pick it sends one request with the selected IDs and pages, and a progress dialog stays open
 * while that request is in flight. When the response arrives it shows a toast on success, clears
 * the selection, refreshes the target library's listing and marks the operation done. A cancelled
 * picker resyncs the selection and ends the operation with nothing sent.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(defaultMaxConcurrentOperations: 1)]
    public class AddEntriesToLibraryOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator where TEntryListing : BaseEntryListing<Entry, EntryEntity>
    {
        /// <summary>
        /// Supplies the selected entry IDs, pages, entry type and source listing; the factory sets
        /// it before queuing, so Start always finds it set.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> Source { get; set; }

        /// <summary>
        /// Handle of the progress dialog opened in StartIndicating, kept so StopIndicating closes
        /// that same dialog.
        /// </summary>
        private string _token;
        /// <summary>
        /// Library picked in the dialog; assigned before the request is sent because
        /// StartIndicating and the response callback both read its name and ID.
        /// </summary>
        private Library _library;

        public static AddEntriesToLibraryOperation<TEntryListing> AddEntriesToLibrary(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source) {
            var operation = new AddEntriesToLibraryOperation<TEntryListing>
            {
                Source = source
            };
            operation.AddToDefaultQueue();
            return operation;
        }

        protected override void Start()
        {
            ShowLibraryPickerDialog(result => {
                if (!result.IsCanceled)
                {
                    _library = result.SelectedEntry.Library;

                    // The request is built from Source's selection at pick time; the entry type
                    // goes as its integer value, and the listing ID is empty when Source has no
                    // listing.
                    var addEntriesWS = new AddEntriesToLibraryWS
                    {
                        RequestData = new AddEntriesToLibraryRequest
                        {
                            entryIDs = Source.SelectedEntryIDs,
                            entryPages = Source.SelectedEntryPages,
                            isFolder = (int)(Source.Type),
                            listingID = Source.SourceListing == null? "" : Source.SourceListing.ListingID,
                            libraryID = _library.Entity.Id
                        }
                    };
                    addEntriesWS.AddResponseCallback(wsResult =>
                    {
                        if (!wsResult.HasError)
                        {
                            string txt = string.Format(Resources.Strings.MSG_ITEM_HAS_BEEN_ADDED_TO_LIBRARY_FORMATTER, _library.Entity.Name);
                            // One entry uses the message that takes only the library name; more
                            // than one, e.g. 3 IDs, switches to the plural message filled with 3
                            // and the library name.
                            if (Source.SelectedEntryIDs.Count > 1) {
                                txt = string.Format(Resources.Strings.MSG_ITEMS_HAVE_BEEN_ADDED_TO_LIBRARY_FORMATTER, Source.SelectedEntryIDs.Count, _library.Entity.Name);
                            }
                            ShowToast(txt, ToastType.Add, ToastDuration.Long);
                        }
                        // Runs whether or not the request failed: the selection is cleared and the
                        // library listing refreshed in both cases, and only the toast depends on
                        // success.
                        Source.ClearAll();

                        var listingManager = Mvx.IoCProvider.Resolve<IEntryListingManager>();
                        listingManager.RefreshListingsIfExist(LibraryListing.GetListingID(_library.Entity.Id), null);

                        // Completion is signalled from the response callback, not when Send
                        // returns.
                        IsDone = true;
                    });
                    // Attached before Send so StartIndicating and StopIndicating bracket the
                    // request with the progress dialog.
                    addEntriesWS.AddIndicator(this);
                    addEntriesWS.Send();
                }
                else {
                    // On cancel nothing is sent; the selection is resynchronised and the operation
                    // ends at once.
                    Source.SyncSelected();
                    IsDone = true;
                }
            }, LibraryPickerAction.Add);
        }

        public void StartIndicating(IWebService ws) {
            // Reads _library, which the picker callback has already set by the time the request
            // goes out.
            _token = ShowProgressDialog(Resources.Strings.UI_WAITING, string.Format(Resources.Strings.MSG_ADDING_ENTRIES_TO_LIBRARY, _library.Entity.Name));
        }

        public void StopIndicating(IWebService ws) {
            CloseDialog(_token);
        }
    }
}
