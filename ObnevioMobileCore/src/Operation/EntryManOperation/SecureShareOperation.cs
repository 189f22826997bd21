/*
 * Shows a secure share dialog for a list of entries, then finishes or cancels the operation
 * depending on the dialog's result.
 */
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.ViewModel.Dialog;

namespace Obnevio.Mobile.Core.Operation.EntryManOperation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class SecureShareOperation : ConcurrentOperation
    {
        public List<Model.BusinessLayer.Entry> Entries { get; set; }

        /// <summary>
        /// With manualAddToQueue the caller queues the operation itself; by default it is queued
        /// immediately.
        /// </summary>
        public static SecureShareOperation SecureShareEntries(List<Model.BusinessLayer.Entry> entries, bool manualAddToQueue = false)
        {
            var op = new SecureShareOperation() { Entries = entries };
            if (!manualAddToQueue)
                op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            var viewModel = new SecureShareDialogViewModel
            {
                ObservableDocumentEntryListing = new System.Collections.ObjectModel.ObservableCollection<Model.BusinessLayer.Entry>(Entries),
            };

            DialogViewPresenter.ShowDialog<SecureShareDialogResult>(
                viewModel, res =>
                {
                    // A null or canceled result cancels the operation, and IsDone is set in both
                    // cases.
                    if (res!= null && !res.IsCanceled)
                    {
                        IsDone = true;
                        return;
                    }
                    Cancel();
                    IsDone = true;
                });
        }
    }
}
