/*
 * Refreshes the offline lookup tables for a list of forms one form at a time while a cancellable
 * progress dialog is shown. Start opens the dialog and begins the chain. Each form's update
 * reports progress through a callback, and its completion callback advances _currentIndex and
 * calls UpdateCurrentFormLookupTable again, so only one update is in flight. The chain ends by
 * closing the dialog, showing a toast and setting IsDone, or stops once the operation is
 * cancelled.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Operation.OfflineOperation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class OfflineUpdateFormLookupTableOperation : ConcurrentOperation
    {
        public int[] FormIds { get; set; }

        /// <summary>
        /// Optional; when set it is read at the same index as FormIds, so it needs at least as many
        /// items.
        /// </summary>
        public string[] ResumeIds { get; set; }

        private ProgressBarDialogViewModel _dialogVm;

        private string _token;

        /// <summary>
        /// Position in FormIds; only the skip branch and the completion callback advance it.
        /// </summary>
        private int _currentIndex = 0;

        public static OfflineUpdateFormLookupTableOperation UpdateFormLookupTable(int[] formIds, string[] resumeIds)
        {
            var op = new OfflineUpdateFormLookupTableOperation()
            {
                FormIds = formIds,
                ResumeIds = resumeIds
            };
            op.AddToDefaultQueue();
            return op;
        }

        protected override void Start()
        {
            StartIndicating();
            UpdateCurrentFormLookupTable();
        }

        protected void UpdateCurrentFormLookupTable()
        {
            // After a cancel from the dialog the chain stops here and Finish is not reached, so no
            // toast is shown.
            if (IsCanceled)
            {
                return;
            }
            //complete and finish
            if (FormIds.Length <= _currentIndex)
            {
                Finish();
                return;
            }
            //next
            if (FormIds[_currentIndex] <= 0)
            {
                //skip, FormIds will be set to -1, if entry is a shortcut or a link
                _currentIndex++;
                // Skipped IDs re-enter directly rather than through a callback, so a run of
                // non-positive IDs recurses once per skipped entry.
                _dialogVm.Progress = (int)(((double)_currentIndex / FormIds.Length) * 100);
                UpdateCurrentFormLookupTable();
                return;
            }
            Mvx.IoCProvider.Resolve<IOfflineLookupManager>().UpdateLookupTables(FormIds[_currentIndex],
                ResumeIds != null ? ResumeIds[_currentIndex] : null,
                (double progress) =>
                {
                    // Treats progress as the fraction of the current form done: with 4 forms,
                    // index 1 and progress 0.5, the bar shows (1 + 0.5) / 4 * 100 = 37.5, cast to
                    // 37.
                    _dialogVm.Progress = (int)(((_currentIndex + progress) / FormIds.Length) * 100);
                }, 
                () =>
                {
                    _currentIndex++;
                    _dialogVm.Progress = (int)(((double)_currentIndex / FormIds.Length) * 100);
                    UpdateCurrentFormLookupTable();
                });

        }

        private void StartIndicating()
        {
            _dialogVm = new ProgressBarDialogViewModel
            {
                Title = Strings.UI_DOWNLOADING,
                Max = 100, //always finish within 100%
                ShowOK = false,
                ShowCancel = true,
                CanCancelFromOutside = false
            };
            // The cancel result is acted on only while _token is still set, so the operation is
            // cancelled at most once.
            _token = DialogViewPresenter.ShowDialog<MessageDialogResult>(_dialogVm, result =>
            {
                if (result.IsCanceled && _token != null)
                {
                    _token = null;
                    Cancel(false);
                }
            });
        }

        private void StopIndicating()
        {
            if (!string.IsNullOrWhiteSpace(_token))
            {
                // _token is cleared before CloseDialog, so the dialog callback's _token check
                // fails and closing is not taken as a user cancel.
                var token = _token;
                _token = null;
                CloseDialog(token);
            }
        }

        private void Finish()
        {
            StopIndicating();
            ShowToast(Resources.Strings.UI_UPDATE_LOOKUP_TABLES_TOAST, ToastType.Confirm, ToastDuration.Short);
            IsDone = true;
        }
    }
}
