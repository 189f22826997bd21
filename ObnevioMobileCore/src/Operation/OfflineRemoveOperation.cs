/*
 * Takes one entry, or every entry selected through a clipboard source, out of offline storage
 * while a non-cancellable progress dialog is shown. After the removals it publishes a single
 * DeleteEntriesMessage, flagged Offline, with the removed entry IDs, then shows a toast. When the
 * clipboard source is used, its selection is cleared afterwards. Document wins if both inputs are
 * set. All work runs synchronously inside Start, which closes the dialog and sets IsDone before
 * returning.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Listing;
using MvvmCross;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation
{
    public class OfflineRemoveOperation<TEntryListing> : ConcurrentOperation
        where TEntryListing : BaseEntryListing<Entry, EntryEntity>
    {
        /// <summary>
        /// Single entry to remove; when non-null, Start uses only this and ignores ClipboardSource.
        /// </summary>
        public Entry Document { get; set; }

        /// <summary>
        /// Multi-entry source; read only when Document is null, and its selection is cleared once
        /// removal finishes.
        /// </summary>
        public IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> ClipboardSource { get; set; }

        /// <summary>
        /// Builds a single-entry operation and enqueues it before handing it back.
        /// </summary>
        public static OfflineRemoveOperation<TEntryListing> RemoveDocument(Entry entry)
        {
            var op = new OfflineRemoveOperation<TEntryListing>
            {
                Document = entry,
            };

            op.AddToDefaultQueue();

            return op;
        }

        public static OfflineRemoveOperation<TEntryListing> RemoveDocument(IBaseEntryClipboardSource<TEntryListing, Entry, EntryEntity> source)
        {
            var op = new OfflineRemoveOperation<TEntryListing>
            {
                ClipboardSource = source,
            };

            op.AddToDefaultQueue();

            return op;
        }

        /// <summary>
        /// Id of the progress dialog opened at the start of Start and closed at its end.
        /// </summary>
        string dialogId;
        protected override void Start()
        {
            dialogId = ShowProgressDialog(Strings.UI_LOADING, Strings.UI_WAITING, null, isCancellable: false);

            // If neither input is set, both branches are skipped and the dialog is simply opened
            // and closed.
            if (Document != null)
            {
                Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveOfflineEntry(Document, true, true);
                // The message carries a one-element ID list, so listeners handle a single entry
                // the same way as a batch.
                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new DeleteEntriesMessage(this, new DeleteEntriesParameter(new System.Collections.Generic.List<int> { Document.Entity.EntryID }, string.Empty) { Offline = true }));
                ShowToast(Strings.MSG_DOCUMENT_REMOVE_FROM_OFFLINE, ToastType.Remove, ToastDuration.Long);
            }
            else if (ClipboardSource != null)
            {
                var entryList = ClipboardSource.SelectedEntries;
                foreach (var item in entryList)
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().RemoveOfflineEntry(item, true, true);
                }
                // IDs are collected after the loop into one message, e.g. three selected entries
                // give one message with three IDs, not three messages.
                Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new DeleteEntriesMessage(this, new DeleteEntriesParameter(entryList.Select(entry=>entry.Entity.EntryID).ToList(), string.Empty) { Offline = true }));
                // A count of 1 uses the singular text; otherwise the formatter gets the count,
                // e.g. 4 fills the plural message with 4.
                ShowToast(entryList.Count == 1 ? Strings.MSG_DOCUMENT_REMOVE_FROM_OFFLINE : string.Format(Strings.MSG_DOCUMENTS_REMOVE_FROM_OFFLINE_FORMATTER, entryList.Count), ToastType.Remove, ToastDuration.Long);
                // Cleared last, after the IDs and the count have already been read from the
                // selection.
                ClipboardSource.ClearAll();
            }

            CloseDialog(dialogId);

            IsDone = true;
        }
    }
}
