/*
 * Downloads a list of cache files one after another, fetching Types[i] through WebServices[i] and
 * skipping the indices listed as exempt, while a progress dialog shows which item is running and
 * how many bytes have arrived. Start opens the dialog and begins index 0. Each finished item goes
 * to DownloadSuccess, which moves _currentDownloading forward and calls StartDownloadCurrent again
 * until the last index closes the dialog. A failed response ends the chain early.
 * _dialogCloseOnSuccess lets the dialog's close callback tell a close made by the code apart from
 * a user cancel, which also cancels the running request.
 */
using System;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;
using System.Linq;

namespace Obnevio.Mobile.Core.Operation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class MultiFileDownloadOperation : ConcurrentOperation
    {
        /// <summary>
        /// Types, WebServices and DownloadExemptIndices work as parallel lists: position i pairs a
        /// file type with the web service that fetches it, and an exempt position is counted as
        /// done without any request.
        /// </summary>
        public List<FileCacheType> Types { get; protected set; }
        public List<IWebService> WebServices { get; protected set; }
        public List<int> DownloadExemptIndices { get; protected set; }
        public bool ShowProgress { get; protected set; }

        protected MultiFileDownloadOperation() { }

        /// <summary>
        /// The lists are checked before the operation is queued. Example: with three types, an
        /// exempt list of [3] throws because the only valid indices are 0 to 2. Duplicate exempt
        /// indices pass the check and have no extra effect, because only Contains is used on them.
        /// </summary>
        public static MultiFileDownloadOperation Download(List<FileCacheType> types, List<IWebService> webServices, List<int> downloadExemptIndices, bool showProgress = true)
        {
            if (types == null)
                throw new ArgumentNullException("types");
            if (webServices == null)
                throw new ArgumentNullException("webServices");
            if (downloadExemptIndices == null)
                throw new ArgumentNullException("downloadExemptIndices");
            if (types.Count != webServices.Count)
                throw new ArgumentException("List length does not match");
            if (downloadExemptIndices.Any(i => i < 0 || i > types.Count - 1))
                throw new ArgumentException("Argument downloadExemptIndices contains invalid indices");

            var op = new MultiFileDownloadOperation
            {
                Types = types,
                WebServices = webServices,
                DownloadExemptIndices = downloadExemptIndices,
                ShowProgress = showProgress
            };

            op.AddToDefaultQueue();

            return op;
        }

        private DownloadProgressDialogViewModel _progressDialogViewModel;
        /// <summary>
        /// Index of the item in progress. Only DownloadSuccess moves it forward, so the response
        /// and cancel callbacks use it to reach the web service that is currently running.
        /// </summary>
        private int _currentDownloading = 0;
        private FileDownloadOperation _currentOp;
        /// <summary>
        /// Set just before the code closes the dialog itself, so the close callback does not run
        /// the cancel path for a download that finished or failed.
        /// </summary>
        private bool _dialogCloseOnSuccess = false;
        private string _progressDialogToken;

        protected override void Start()
        {
            // An empty list finishes at once and never shows a dialog.
            if (Types.Count == 0)
            {
                IsDone = true;
                return;
            }

            _progressDialogViewModel = new DownloadProgressDialogViewModel()
            {
                Title = Strings.UI_DOWNLOADING,
                Max = 100
            };

            // The close callback sets IsDone on every close, whether the user cancelled or the
            // code closed the dialog.
            _progressDialogToken = DialogViewPresenter.ShowDialog<MessageDialogResult>(_progressDialogViewModel,
                (result) =>
                {
                    if (result.IsCanceled && !_dialogCloseOnSuccess)
                    {
                        if (_currentOp != null)
                        {
                            _currentOp.Cancel();
                            _currentOp = null;
                        }
                        // The progress handler is detached here as well, so a cancelled request
                        // can no longer update the view model.
                        WebServices[_currentDownloading].Cancel();
                        WebServices[_currentDownloading].DownloadProgressChanged -= OnDownloadProgressChanged;
                        Cancel();
                    }
                    IsDone = true;
                });

            StartDownloadCurrent();
        }

        private void StartDownloadCurrent()
        {
            // Example: at index 1 of three items, the title is formatted with 2 and 3.
            _progressDialogViewModel.Title = string.Format(Strings.UI_DOWNLOADING_MULTIPLE_FORMAT, _currentDownloading + 1, Types.Count);
            // The byte counts are reset so the bar does not keep showing the previous file's
            // figures, including for exempt items that never report progress.
            _progressDialogViewModel.BytesReceived = 0;
            _progressDialogViewModel.TotalBytes = 0;

            if (!DownloadExemptIndices.Contains(_currentDownloading))
            {
                WebServices[_currentDownloading].DownloadProgressChanged += OnDownloadProgressChanged;
                // The response callback is registered before FileDownloadOperation.Download starts
                // the request. _currentDownloading still points at this item when the callback
                // runs, because only DownloadSuccess advances it.
                WebServices[_currentDownloading].AddResponseCallback((wsResponse) =>
                {
                    WebServices[_currentDownloading].DownloadProgressChanged -= OnDownloadProgressChanged;
                    if (wsResponse.HasError)
                    {
                        // On error the remaining items are never attempted, and the dialog closes
                        // without the cancel path running.
                        _dialogCloseOnSuccess = true;
                        CloseDialog(_progressDialogToken);
                        IsDone = true;
                    }
                    else
                    {
                        DownloadSuccess();
                    }
                });

                _currentOp = FileDownloadOperation.Download(Types[_currentDownloading], WebServices[_currentDownloading], false, false);
            }
            else
            {
                DownloadSuccess();
            }
        }

        private void DownloadSuccess()
        {
            _currentOp = null;

            // If the operation was already finished by a cancel, the chain stops here and does not
            // start the next item.
            if(IsDone)
                return;

            // The last index closes the dialog; an empty Types list is never reached here because
            // Start finishes at once when there is nothing to fetch.
            if (_currentDownloading == Types.Count - 1)
            {
                _dialogCloseOnSuccess = true;
                CloseDialog(_progressDialogToken);
                IsDone = true;
            }
            else
            {
                _currentDownloading++;
                StartDownloadCurrent();
            }
        }

        private void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            _progressDialogViewModel.BytesReceived = e.BytesReceived;
            _progressDialogViewModel.TotalBytes = e.TotalBytesToReceive;
        }
    }
}
