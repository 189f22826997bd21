/*
 * Undoes the check-out of selected entries after the user confirms. The operation takes its
 * selection from a clipboard source, or, when built from a single entry, acts as its own source
 * with a one-item selection and the parent folder's listing. Start lists the entry names in a
 * confirmation dialog; on confirmation it sends one undo request for all selected IDs. Only a
 * successful response clears cached file info and files, resets the check-out flags and publishes
 * a CheckOutMessage for each entry. StartIndicating and StopIndicating open and close a waiting
 * dialog, sharing the token kept in _token.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Entry.CICO;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;

namespace Obnevio.Mobile.Core.Operation.EntryManOperation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class UndoCheckOutEntryOperation<TEntryListing> : ConcurrentOperation, IWebServiceIndicator, IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> 
        where TEntryListing : BaseEntryListing<Model.BusinessLayer.Entry, EntryEntity>
    {
        /// <summary>
        /// Token returned by ShowProgressDialog and needed by CloseDialog, so StopIndicating
        /// depends on an earlier StartIndicating.
        /// </summary>
        private string _token;
        
         public IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> Source { get; set; }
        
        public static UndoCheckOutEntryOperation<TEntryListing> UndoCheckOutEntry(IBaseEntryClipboardSource<TEntryListing, Model.BusinessLayer.Entry, EntryEntity> source)
        {
            var op = new UndoCheckOutEntryOperation<TEntryListing>() {Source = source};
            op.AddToDefaultQueue();
            return op;
        }

        public static UndoCheckOutEntryOperation<TEntryListing> UndoCheckOutEntry(Model.BusinessLayer.Entry entry)
        {
            var op = new UndoCheckOutEntryOperation<TEntryListing>(entry);
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// Used by the source-based factory, which sets Source afterwards.
        /// </summary>
        public UndoCheckOutEntryOperation()
        {
        }

        public UndoCheckOutEntryOperation(Model.BusinessLayer.Entry entry)
        {
            // The operation becomes its own clipboard source, so Start reads the selection from
            // the properties below.
            Source = this;

            SelectedEntries = new List<Model.BusinessLayer.Entry>{entry};
            SelectedEntryIDs = new List<int>{entry.Entity.EntryID};
            // No pages are selected when undoing a single entry.
            SelectedEntryPages = new List<int>();

            // Finds the parent folder's listing, sorted by name ascending; the as cast gives null
            // when that listing is not a TEntryListing.
            SourceListing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(FolderListing.GetListingID(entry.Entity.ParentID),
                true, true, null, SortType.Name_Asc_Repo) as TEntryListing;
        }
        
        public void StartIndicating(IWebService ws)
        {
            _token = ShowProgressDialog(Strings.UI_WAITING, Strings.UI_UNDOCHECKOUTDOCUMENT);
        }

        public void StopIndicating(IWebService ws)
        {
            CloseDialog(_token);
        }

        protected override void Start()
        {
            // Builds a comma-separated list of names: entries A, B and C give "A, B, C", and an
            // empty selection gives an empty string.
            string message = "";
            foreach (var entry in Source.SelectedEntries)
            {
                if (!string.IsNullOrEmpty(message))
                    message += ", ";
                message += entry.Entity.Name;
            }
            DialogViewPresenter.ShowDialog<MessageDialogResult>(
                new MessageDialogViewModel
                {
                    Title = Strings.UI_UNDOCHECKOUTDOCUMENT,
                    Message = string.Format(Strings.UI_UNDOCHECKOUT_MESSAGE,  message),
                }, (result) =>
                {
                    // A null or canceled result cancels the operation without contacting the
                    // server.
                    if (result != null && !result.IsCanceled)
                    {
                        var checkOutEntryWs = new UndoCheckOutEntryWS
                        {
                            RequestData = new UndoCheckOutEntryRequest
                            {
                                entryID = Source.SelectedEntryIDs
                            }
                        };

                        // Local state changes only after the server answers without an error, so a
                        // failed request leaves the cached files and flags untouched.
                        checkOutEntryWs.AddResponseCallback(response =>
                        {
                            if (response.HasError)
                            {
                                IsDone = true;
                                return;
                            }
                            // For each ID, the cached file info under the current repository name
                            // is removed, along with its check-out and edoc cache files.
                            foreach(var id in Source.SelectedEntryIDs)
                            {
                                Mvx.IoCProvider.Resolve<IAppDataUtil>().RemoveFileInfo(Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepoName, id);
                                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate((r) => r.EntryId == id && (r.Type == FileCacheType.CheckOut || r.Type == FileCacheType.Edoc));
                            }

                            // Both flags are reset and the entry is refreshed before a message
                            // carrying its ID is published.
                            foreach(var entry in Source.SelectedEntries)
                            {
                                entry.Entity.IsCheckedOut = false;
                                entry.Entity.IsOwner = false;
                                entry.Refresh();
                                Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new CheckOutMessage(this)
                                {
                                    DocumentId = entry.Entity.EntryID
                                });
                            }
                            IsDone = true;
                        });

                        checkOutEntryWs.Send();
                    }
                    else
                    {
                        Cancel();
                        IsDone = true;
                    }
                });
        }

        /// <summary>
        /// Set only by the single-entry constructor; when a separate Source is used, these stay
        /// null.
        /// </summary>
        public List<int> SelectedEntryIDs { get; private set; }

        public List<int> SelectedEntryPages { get; private set; }

        public List<Model.BusinessLayer.Entry> SelectedEntries { get; private set; }

        public string ID { get; private set; }

        public TEntryListing SourceListing { get; private set; }

        public Model.BusinessLayer.Entry PickerRootEntry { get; private set; }

        public EntryListingType Type { get; private set; }

        public void ClearAll()
        {
        }

        public void SyncSelected()
        {
        }
    }
}
