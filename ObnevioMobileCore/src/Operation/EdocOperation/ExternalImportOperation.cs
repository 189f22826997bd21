/*
 * Tracks an external import on the server by its token, then either pulls the imported files into
 * a folder or cancels the import. Start sends a first progress request, waits one second, and from
 * then on CheckProgressAsync calls itself at one-second intervals. While the import is incomplete,
 * a progress dialog is shown, and its cancel button cancels the import. On completion the dialog
 * is hidden and StartImportAsync fetches the file list, asks the server to finish, and queues each
 * file for import into FolderId. An error or an empty progress response hides the dialog and goes
 * through CancelImport, which cancels on the server and then locally.
 */
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.Operation.EdocOperation
{
    [ConcurrentOperation.BuildOwnQueue(1)]
    public class ExternalImportOperation : ConcurrentOperation
    {
        public string Token { get; set; }
        public int FolderId { get; set; }
        /// <summary>
        /// Null while no dialog is open; ShowProgressDialog creates it once and HideProgressDialog
        /// resets it, so at most one dialog exists at a time.
        /// </summary>
        private ProgressBarDialogViewModel _progressBarDialogViewModel;

        /// <summary>
        /// Creates the operation and queues it right away, so the caller gets an instance that is
        /// already queued.
        /// </summary>
        public static ExternalImportOperation ExternalImport(string token, int folderId)
        {
            var op = new ExternalImportOperation() { Token = token, FolderId = folderId };
            op.AddToDefaultQueue();
            return op;
        }

        /// <summary>
        /// The polling chain is started without being awaited by the queue; the operation ends
        /// later through IsDone or Cancel.
        /// </summary>
        protected override async void Start()
        {
            await CheckProgressAsync(true);
        }

        public async Task CheckProgressAsync(bool isFirstCheck)
        {
            var wsObj = new GetExternalImportProgressWS
            {
                RequestData = new BaseExternalImportRequest
                {
                    importToken = Token,
                },
                ShouldShowAlert = false,
            };
            var hasError = await wsObj.SendAsync();
            // Stops polling once the operation has been canceled, for example from the dialog's
            // cancel button, so no further requests follow.
            if(IsCanceled)
                return;
            // The first response is ignored, even its error flag: the code waits a second and
            // polls again, so decisions are made only on the second and later responses.
            if(isFirstCheck)
            {
                await Task.Delay(1000);
                await CheckProgressAsync(false);
                return;
            }
            // A failed progress request cancels the import rather than fetching the files.
            if(hasError)
            {
                HideProgressDialog();
                CancelImport();
                return;
            }
            if(wsObj.ResponseData == null)
            {
                HideProgressDialog();
                CancelImport();
            }
            else if(wsObj.ResponseData != null && wsObj.ResponseData.Complete)
            {
                HideProgressDialog();
                StartImportAsync();
            }
            else
            {
                // After the first call ShowProgressDialog does nothing, so later polls only update
                // the open dialog's text and progress.
                ShowProgressDialog();
                if(wsObj.ResponseData != null)
                {
                    // Stage 0 shows the name of the file being downloaded; any other stage shows
                    // the uploading text.
                    if(wsObj.ResponseData.Stage == 0)
                        _progressBarDialogViewModel.ProgressDetailText = Strings.UI_DOWNLOADING + " " + wsObj.ResponseData.CurrentFileName;
                    else
                        _progressBarDialogViewModel.ProgressDetailText =Strings.UI_UPLOADING;
                    // TotalPercentage is set as is, measured against the dialog's Max of 100.
                    _progressBarDialogViewModel.Progress = wsObj.ResponseData.TotalPercentage;
                }
                // The chain ends only on completion, an error, a null response or cancellation;
                // otherwise it polls again after one more second.
                await Task.Delay(1000);
                await CheckProgressAsync(false);
            }
        }

        void ShowProgressDialog()
        {
            if(_progressBarDialogViewModel == null)
            {
                _progressBarDialogViewModel = new ProgressBarDialogViewModel
                {
                    Max = 100,
                    Title = Strings.UI_UPLOADING,
                };
                // The callback runs when the dialog closes and cancels the import only for a
                // canceled result; HideProgressDialog closes it through OKCommand instead.
                DialogViewPresenter.ShowDialog<MessageDialogResult>(_progressBarDialogViewModel,
                    (result) =>
                    {
                        if (result.IsCanceled)
                        {
                            CancelImport();
                        }
                    });
            }
        }

        void HideProgressDialog()
        {
            if(_progressBarDialogViewModel != null)
            {
                // Closes the dialog through its OK command; clearing the field lets a later
                // ShowProgressDialog open a new one.
                _progressBarDialogViewModel.OKCommand.Execute(null);
                _progressBarDialogViewModel = null;
            }
        }

        /// <summary>
        /// Runs once the server reports completion: it gets the file list, sends the finish
        /// request, then queues one import context per file.
        /// </summary>
        public async void StartImportAsync()
        {
            var retriveExternalImportedFilesWs = new RetriveExternalImportedFilesWS
            {
                RequestData = new BaseExternalImportRequest
                {
                    importToken = Token,
                }
            };
            var hasError = await retriveExternalImportedFilesWs.SendAsync();
            if(hasError)
            {
                CancelImport();
                return;
            }

            var finishWs = new FinishExternalImportWS
            {
                RequestData = new BaseExternalImportRequest
                {
                    importToken = Token,
                },
                ShouldShowAlert = false,
            };
            // The finish request is sent without waiting for its result, and only after the file
            // list has arrived.
            finishWs.Send();

            var files = retriveExternalImportedFilesWs.ResponseData;
            // Only the first queued context carries the total file count and later ones get 0; for
            // three files MultiRequest is 3, 0, 0.
            int multiRequest = files.Length;
            foreach(var fileInfo in files)
            {
                UrlViewModel.Queue(new ImportEdocContext
                {
                    ParentId = FolderId,
                    Type = ImportContextType.Edoc,
                    MultiRequest = multiRequest,
                    SuggestedFileName = fileInfo.FileName,
                    Extension = fileInfo.Extension,
                    MimeType = fileInfo.MimeType,
                    FileToken = fileInfo.FileToken,
                });
                multiRequest = 0;
            }
            IsDone = true;
        }

        /// <summary>
        /// Sends the server-side cancel without waiting for it, then cancels this operation
        /// locally.
        /// </summary>
        public void CancelImport()
        {
            var cancelWs = new CancelExternalImportWS
            {
                RequestData = new BaseExternalImportRequest
                {
                    importToken = Token,
                },
                ShouldShowAlert = false,
            };
            cancelWs.Send();
            Cancel();
        }
    }
}
