/*
 * Runs one file download as a queued operation: Download picks a subclass by cache type, and Start
 * sends the web service. An export service is sent first; its successful response yields a second
 * service from the RWS manager, which replaces it before the normal send. With ShowProgress the
 * operation registers itself as the service's indicator. StartIndicating then opens a progress
 * dialog fed by download events, and the operation stays unfinished until StopIndicating runs or
 * the dialog closes. Without ShowProgress it counts as done right after sending.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using System;

namespace Obnevio.Mobile.Core.Operation
{
    [BuildOwnQueue(5)]
    public class FileDownloadOperation : ConcurrentOperation, IWebServiceIndicator
    {
        public IWebService WebService { get; set; }

        public bool ShowProgress { get; set; }

        /// <summary>
        /// Tile, Thumbnail, Stamp and Edoc map to their own subclasses, which differ only in their
        /// queue attribute; any other type gets the base class. Pass manualAddToQueue as true to
        /// enqueue the operation yourself after further setup.
        /// </summary>
        public static FileDownloadOperation Download(FileCacheType type, IWebService webService, bool showProgress = false, bool manualAddToQueue = false)
        {
            FileDownloadOperation operation;
            switch (type)
            {
                case FileCacheType.Tile:
                    operation = new ImageDownloadOperation();
                    break;

                case FileCacheType.Thumbnail:
                    operation = new ThumbnailDownloadOperation();
                    break;

                case FileCacheType.Stamp:
                    operation = new StampDownloadOperation();
                    break;

                case FileCacheType.Edoc:
                    operation = new EdocDownloadOperation();
                    break;

                default:
                    operation = new FileDownloadOperation();
                    break;
            }
            operation.WebService = webService;
            operation.ShowProgress = showProgress;

            if (!manualAddToQueue)
            {
                operation.AddToDefaultQueue();
            }

            return operation;
        }

        protected override void Start()
        {
            // An export has to be requested before its file. The export service is sent here, and
            // Start returns without finishing, so completion comes only from its callback.
            if (WebService is ExportEntryWS)
            {
                var exportWS = WebService as ExportEntryWS;
                exportWS.AddResponseCallback(async (res) =>
                {
                    if (!res.HasError)
                    {
                        var req = exportWS.RequestData;
                        // Only the first requested format is passed on. The result service takes
                        // over the callback held by the export service and becomes the service
                        // that NormalStart sends.
                        var newCallback = await Mvx.IoCProvider.Resolve<IRwsManager>().GetExportResult(exportWS, req.EntryIds, req.ExportType, (DocumentFormat)req.Formats[0], -1, req.CompressionQuality);
                        newCallback.exportEntryWS = exportWS;
                        var origin = this.WebService.GetResponseCallBack();
                        newCallback.AddResponseCallback(origin);
                        this.WebService = newCallback;
                        NormalStart();
                    }
                    else
                    {
                        // A failed export ends the operation without sending anything else.
                        IsDone = true;
                    }
                });
                exportWS.Send();
                return;
            }
            NormalStart();
        }

        private void NormalStart()
        {
            if (ShowProgress)
            {
                WebService.AddIndicator(this);
            }
            // Progress display and async sending are switched on or off together.
            WebService.ShouldUseAsync = ShowProgress;

            WebService.Send();
            // The indicator methods receive the service as a parameter, so clearing the property
            // here does not affect them.
            WebService = null;
            // When progress is shown, completion is left to StopIndicating or the dialog callback.
            IsDone = !ShowProgress;
        }

        private string _progressDialogToken;
        private bool _dialogCloseOnSuccess;
        
        private DownloadProgressDialogViewModel _downloadProgressDialogViewModel;
        public void StartIndicating(IWebService ws)
        {
            _downloadProgressDialogViewModel = new DownloadProgressDialogViewModel()
            {
                Title = Strings.UI_DOWNLOADING,
                Message = Strings.MSG_PLEASE_WAIT,
                Progress = 0,
                Max = 100
            };

            ws.DownloadProgressChanged += OnDownloadProgressChanged;
            // The dialog callback always marks the operation done. Only a cancel that did not come
            // from StopIndicating also cancels the operation and the request.
            _progressDialogToken = DialogViewPresenter.ShowDialog(_downloadProgressDialogViewModel, (result) =>
            {
                if (result.IsCanceled && !_dialogCloseOnSuccess)
                {
                    this.Cancel(true);
                    ws.Cancel();
                }
                IsDone = true;
            });
        }

        private void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            _downloadProgressDialogViewModel.BytesReceived = e.BytesReceived;
            _downloadProgressDialogViewModel.TotalBytes = e.TotalBytesToReceive;
        }

        public void StopIndicating(IWebService ws)
        {
            ws.DownloadProgressChanged -= OnDownloadProgressChanged;
            // Set before the dialog is closed, so a canceled result from this programmatic close
            // is not treated as the user's cancel.
            _dialogCloseOnSuccess = true;
            CloseDialog(_progressDialogToken);
            IsDone = true;
        }
    }

    [BuildOwnQueue(5)]
    public class ImageDownloadOperation : FileDownloadOperation { }

    [BuildOwnQueue(1)]
    public class ThumbnailDownloadOperation : FileDownloadOperation { }

    [BuildOwnQueue(1)]
    public class StampDownloadOperation : FileDownloadOperation { }

    [BuildOwnQueue(1)]
    public class EdocDownloadOperation : FileDownloadOperation { }
}
