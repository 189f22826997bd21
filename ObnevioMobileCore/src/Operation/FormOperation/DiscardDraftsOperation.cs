/*
 * Asks the user to confirm, then discards drafts on the server, picking one of two request styles
 * from the current IsPA setting. In the IsPA case, all task ids go in one PADiscardDraftWS request
 * and its callback closes the dialog and reports the outcome. Otherwise one DeleteDraftWS is sent
 * per draft id; _wsList and the allSendOut flag, shared under one lock, decide which thread calls
 * FinishDraftDiscard. Every path ends by setting IsDone, which lets the next operation in this
 * class's one-slot queue run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Forms;
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using Obnevio.Mobile.Core.Network.PAForms;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Obnevio.Mobile.Core.Operation.FormOperation
{
    [BuildOwnQueue(1)]
    public class DiscardDraftsOperation : ConcurrentOperation
    {
        public int[] DraftIds { get; set; }
        public List<Guid> PATaskIds { get; set; }

        /// <summary>
        /// The caller gets the queued operation back; the confirmation dialog appears only once the
        /// queue calls Start.
        /// </summary>
        public static DiscardDraftsOperation DiscardDrafts(int[] draftIds)
        {
            var operation = new DiscardDraftsOperation() { DraftIds = draftIds };
            operation.AddToDefaultQueue();
            return operation;
        }

        public static DiscardDraftsOperation DiscardPADrafts(List<Guid> paTaskIds) {
            var operation = new DiscardDraftsOperation() { PATaskIds = paTaskIds };
            operation.AddToDefaultQueue();
            return operation;
        }

        /// <summary>
        /// Counts the list that matches the current IsPA setting, and a null list counts as 0. An
        /// operation built by the other factory therefore has a count of 0 and ends in Start
        /// without a dialog.
        /// </summary>
        private int NumberOfDrafts
        {
            get
            {
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    return PATaskIds?.Count ?? 0;
                }
                else
                {
                    return DraftIds?.Length ?? 0;
                } 
            }
        }

        protected override void Start()
        {
            // With nothing to discard, no dialog is shown and no request is sent.
            if (NumberOfDrafts == 0)
            {
                IsDone = true;
                return;
            }

            string message = Strings.MSG_DISCARD_DRAFT_CONFIRMATION;
            // One draft gets the singular message; two or more get the multi message.
            if (NumberOfDrafts > 1)
            {
                message = Strings.MSG_DISCARD_DRAFT_CONFIRMATION_MULTI;
            }
            ShowMessageDialog(Strings.UI_CONFIRM, message, result =>
            {
                // On cancel no request is sent and no progress dialog is opened.
                if (result.IsCanceled)
                {
                    IsDone = true;
                    return;
                }
                _loadingDialogToken = ShowProgressDialog();

                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsPA)
                {
                    var ws = new PADiscardDraftWS()
                    {
                        RequestData = new GeneralTaskOperationDC() { SelectedIds = PATaskIds }
                    };

                    ws.AddResponseCallback(response =>
                    {
                        // Success UI is shown only when every task reports success; a failing task
                        // is reported with the server's reasons (an error reply by the call's own
                        // alert). IsDone is set either way so the queue is freed.
                        if (!string.IsNullOrWhiteSpace(_loadingDialogToken))
                        {
                            CloseDialog(_loadingDialogToken);
                            _loadingDialogToken = null;
                        }
                        if (!response.HasError && response.ResponseData.All(s => s.IsSuccess))
                        {
                            ShowToast(Strings.MSG_DISCARD_DRAFT, ToastType.Remove, ToastDuration.Long);
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DraftNotificationMessage(this) { DraftsDiscarded = true, PATaskIds = PATaskIds });
                        }
                        else if (!response.HasError)
                        {
                            // Only the failing tasks' messages are joined, one per line. For
                            // example, failures "A" and "B" give "A\nB".
                            ShowError(string.Join("\n", response.ResponseData.Where(s => !s.IsSuccess).Select(s => s.ErrorMessage)));
                        }
                        IsDone = true;
                    });
                    ws.Send();
                    return;
                }
                else
                {
                    // Every delete callback captures this flag. While it is false, a callback that
                    // empties the list leaves the finishing to the code after the loop.
                    bool allSendOut = false;

                    //Discard all drafts.
                    foreach (var DraftId in DraftIds)
                    {
                        // An id of 0 sends no request. If every id is 0, the list stays empty and
                        // the check after the loop finishes at once.
                        if (DraftId == 0)
                        {
                            continue;
                        }
                        var ws = new DeleteDraftWS()
                        {
                            Id = DraftId
                        };
                        // The request is counted before it is sent, so a fast reply can't find the
                        // list empty while this delete is still pending.
                        lock (_wsList)
                        {
                            _wsList.Add(ws);
                        }


                        ws.AddResponseCallback(response => {
                            bool finish;
                            lock (_wsList)
                            {
                                _wsList.Remove(response as DeleteDraftWS);
                                // The operation finishes only when the last outstanding delete has
                                // answered after all of them were sent.
                                finish = _wsList.Count == 0 & allSendOut;
                            }
                            if (finish)
                            {
                                FinishDraftDiscard();
                            }

                        });

                        ws.Send();

                    }
                    // The flag is set after the loop; if no delete is still outstanding here,
                    // the operation is finished now.
                    bool finishNow;
                    // The flag and the count are read under the same lock the callbacks use, so
                    // exactly one side finishes. For example, with three ids and two replies in
                    // before this point, the count is 1 and the last reply finishes.
                    lock (_wsList)
                    {
                        allSendOut = true;
                        finishNow = _wsList.Count == 0;
                    }
                    if (finishNow)
                    {
                        FinishDraftDiscard();
                    }
                }
            }, true);
        }

        /// <summary>
        /// Runs on any reply to the last delete: the callbacks only count replies and do not look
        /// at their content. The published DraftIds are the full array, including any skipped zero
        /// ids.
        /// </summary>
        private void FinishDraftDiscard()
        {
            if (!string.IsNullOrWhiteSpace(_loadingDialogToken))
            {
                CloseDialog(_loadingDialogToken);
                _loadingDialogToken = null;
            }
            ShowToast(Strings.MSG_DISCARD_DRAFT, ToastType.Remove, ToastDuration.Long);
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(new DraftNotificationMessage(this) { DraftsDiscarded = true, DraftIds = DraftIds });
            IsDone = true;
        }

        /// <summary>
        /// Holds the DeleteDraftWS requests that were sent but have not yet replied; every access
        /// is under lock(_wsList).
        /// </summary>
        List<DeleteDraftWS> _wsList = new List<DeleteDraftWS>();

        /// <summary>
        /// Set when the progress dialog opens and cleared after closing, so a later finish path
        /// does not close it again.
        /// </summary>
        private string _loadingDialogToken;
    }
}
