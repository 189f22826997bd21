/*
 * Runs one document print or export as a queued operation, driven by a chain of dialog and web
 * service callbacks. PrintDocument creates the job through the print manager and queues the
 * operation. Start may first register a pseudo task to get a token. The flow then goes through
 * compression choice (PDF only), the print info request, the page range (per-page mode only),
 * watermark, audit reason, and finally page downloads one at a time. All-in-one jobs end by
 * opening, sharing or handing the single file to CustomAction, per-page jobs end in the platform
 * print interface, and normal completion and cancellation go through FinishPrinting or
 * CancelPrinting, which reach CleanUpAndDone to release the job and set IsDone.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Setting;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Print;
using Obnevio.Mobile.Core.Network.TaskProgress;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Upload;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Model;
using System.Text;

namespace Obnevio.Mobile.Core.Operation
{
    public partial class PrintOperation : ConcurrentOperation
    {
        /// <summary>
        /// Set once a watermark or audit reason dialog has been shown, and passed to ShareByDetail
        /// as dialogPoppedUp.
        /// </summary>
        private bool _dialogOpened;
        /// <summary>
        /// Type is stored as an int, so it is compared against the PrintType value cast to int.
        /// </summary>
        private bool IsPdf => Type == (int)PrintType.PDF;

        /// <summary>
        /// When set, this replaces opening or sharing of the finished all-in-one file. It is called
        /// with the MIME type, extension, local file path and file name, in that order.
        /// </summary>
        public Action<String, String, String, String> CustomAction;
        /// <summary>
        /// Defaults to false for directly constructed operations, while PrintDocument sets it from
        /// showtask, which defaults to true. Together with the async add-on setting and UseShare,
        /// it decides whether a pseudo task is registered and later ended or cancelled.
        /// </summary>
        private bool ShowTaskbar = false;
        /// <summary>
        /// Pseudo task token from RegisterPseudoTask. It stays null when no task was registered,
        /// and is read by FinishPrinting and both cancel-task calls.
        /// </summary>
        private String Token;
        /// <summary>
        /// ShowPrintingInterface refuses to open until this is true; both paths in ShowAuditReason
        /// set it before downloading starts.
        /// </summary>
        private bool _auditReasonSelected;
        /// <summary>
        /// True when the all-in-one file was found in the file cache; StartPrintWS, EndPrintWS and
        /// CancelPrintWS are then all skipped.
        /// </summary>
        private bool _useLocal;
        public bool UseShare { get; set; }
        public bool ShowDownloadDialog { get; set; }
        /// <summary>
        /// When true, the whole document is fetched as a single PrintPage with page number -1 and
        /// opened or shared instead of printed. The range picker is skipped and export audit
        /// reasons are used instead of print reasons.
        /// </summary>
        public bool AllInOne { get; set; }
        /// <summary>
        /// Holds a PrintType value as int; it is copied to the job and to every PrintPage built in
        /// GetPrintInfo.
        /// </summary>
        public int Type { get; set; }
        public PrintJob Job { get; set; }
        /// <summary>
        /// Navigation callback used on the share path to show the edoc preview; without it, sharing
        /// falls back to ShareByDetail.
        /// </summary>
        public Action<Type, ContentViewModelParameter> ShowViewModel { get; set; }

        /// <summary>
        /// Returns null without queuing anything when the print manager already reports a print for
        /// this document, so a second request does not start a parallel job.
        /// </summary>
        public static PrintOperation PrintDocument(int documentId, bool showDownloadDialog = false, bool allInOne = false, int type = (int)PrintType.TIFF, bool useShare = false
            , Action<Type, ContentViewModelParameter> showViewModel = null, bool showtask = true)
        {
            var printManager = Mvx.IoCProvider.Resolve<IPrintManager>();
            if (printManager.IsPrintingDocument(documentId))
            {
                return null;
            }

            PrintOperation operation = new PrintOperation(documentId, allInOne)
            {
                ShowDownloadDialog = showDownloadDialog,
                Type = type,
                UseShare = useShare,
                ShowViewModel = showViewModel,
                ShowTaskbar = showtask
            };
            // CreateJob runs inside the constructor, before the object initializer assigns Type,
            // so the job's type is set here afterwards. Job can be null, in which case Start
            // completes the operation at once.
            if (operation.Job != null)
            {
                operation.Job.Type = type;
            }
            operation.AddToDefaultQueue();
            return operation;
        }

        protected PrintOperation(int docId, bool allInOne)
        {
            AllInOne = allInOne;
            // The operation is handed to the job it creates; CleanUpAndDone later clears
            // Job.Operation again.
            Job = Mvx.IoCProvider.Resolve<IPrintManager>().CreateJob(docId, this);
        }

        protected override void Start()
        {
            // Without a job there is nothing to print, so the operation completes without any
            // dialog or request.
            if (Job == null)
            {
                IsDone = true;
                return;
            }
            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            // A pseudo task is registered only when files do not come from S3, the async task
            // add-on is supported, the result is not being shared, and the taskbar is wanted. In
            // that case the compression dialog waits for the registration reply.
            if (!rwsManager.ShouldDownloadFileFromS3 && userSettingsManager.AddonSupportAsyncTask && !UseShare && ShowTaskbar)
            {
                RegisterPseudoTask( delegate(String token)
                {
                    // Stored before continuing so that FinishPrinting and CancelPrinting can end
                    // or cancel this task later.
                    Token = token;
                    ShowCompressionDialog(token);
                });
            }
            else {
                ShowCompressionDialog(null);
            }
            
        }

        private void ShowCompressionDialog(String token = null) {
            
            // Only PDF output asks for compression. Every other type goes straight to GetPrintInfo
            // at quality 100 with a null token, so its pages carry no token.
            if (IsPdf)
            {
                var model = new TextListPickerDialogViewModel()
                {
                    Title = Strings.UI_PROFILE_COMPRESSION,
                    Items = new List<ListPickerDialogItem>()
                    {
                        new ListPickerDialogItem()
                        {
                            ItemId =(int)CompressionQualityType.High, ItemText = Strings.UI_PROFILE_HIGH_SUMMARY
                        },
                        new ListPickerDialogItem()
                        {
                            ItemId =(int)CompressionQualityType.Medium, ItemText = Strings.UI_PROFILE_MEDIUM_SUMMARY
                        },
                        new ListPickerDialogItem()
                        {
                            ItemId =(int)CompressionQualityType.NoCompression, ItemText = Strings.UI_HIGH_QUALITY
                        },
                    }
                };
                DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(model, delegate (ListPickerDialogResult<ListPickerDialogItem> result)
                {
                    if (result.IsCanceled)
                    {
                        CancelPrinting();
                    }
                    else {
                        // Maps the choice to a quality value: High gives 50, Medium 75, and
                        // NoCompression or any other id keeps 100. Picking Medium, for example,
                        // sends 75 to every PrintPage.
                        var compressionQuality = 100;
                        switch (result.SelectedItem.ItemId)
                        {
                            case (int)CompressionQualityType.High:
                                compressionQuality = 50;
                                break;
                            case (int)CompressionQualityType.Medium:
                                compressionQuality = 75;
                                break;
                        }
                        GetPrintInfo(compressionQuality, token);
                    }
                    
                });
            }
            else {
                GetPrintInfo(100, null);
            }

        }

        /// <summary>
        /// Asks the server for the document's print info, rebuilds Job.PrintPages from it and
        /// stores the watermarks and audit reasons. It then moves on to the range picker, or for
        /// all-in-one straight to the watermark step. A failed request cancels the print.
        /// </summary>
        protected void GetPrintInfo(int compressionQuality = 100, String token = null)
        {
            GetPrintInfoWS ws = new GetPrintInfoWS
            {
                RequestData = new GetPrintInfoRequest()
                {
                    entryId = Job.Document.Entity.EntryID,
                    type = Type
                }
            };
            ws.AddResponseCallback(delegate (IWebService<GetPrintInfoResponse> wsResult)
            {
                if (wsResult.HasError)
                {
                    CancelPrinting();
                    return;
                }

                // Cleared first so the list holds only pages from this reply.
                Job.PrintPages.Clear();
                if (AllInOne)
                {
                    // All-in-one ignores the returned page list and builds one page, with empty
                    // text and page number -1, that stands for the whole document.
                    Job.PrintPages.Add(
                        new PrintPage(Job.Document.Entity.EntryID, String.Empty, -1)
                        {
                            DownloadSuccessAction = PageDownloadSuccess,
                            DownloadFailAction = PageDownloadFail,
                            DownloadProgressAction = PageDownloadProgress,
                            Type = Type,
                            CompressionQuality = compressionQuality,
                            Name = Job.Document.Entity.Name,
                            Token = token
                        });
                }
                else
                {
                    // Pages is a flat list of alternating text and page number. For Pages =
                    // ["Cover", "1", "Body", "2"], the loop runs with i = 1 and i = 3 and creates
                    // pages ("Cover", 1) and ("Body", 2). An odd trailing element is skipped, and
                    // int.Parse throws if a number slot is not an integer.
                    for (int i = 1; i < wsResult.ResponseData.Pages.Count; i += 2)
                    {
                        String pageText = wsResult.ResponseData.Pages[i - 1].ToString();

                        int pageNum = int.Parse(wsResult.ResponseData.Pages[i].ToString());
                        Job.PrintPages.Add(
                            new PrintPage(Job.Document.Entity.EntryID, pageText, pageNum)
                            {
                                DownloadSuccessAction = PageDownloadSuccess,
                                DownloadFailAction = PageDownloadFail,
                                DownloadProgressAction = PageDownloadProgress,
                                Type = Type,
                                CompressionQuality = compressionQuality,
                                Name = Job.Document.Entity.Name,
                                Token = token
                            });
                    }
                }
                Job.AvailableWatermarks = wsResult.ResponseData.Watermarks;
                // Export reasons are used for all-in-one, print reasons otherwise. Each pair is
                // inverted, so the dictionary is keyed by the reply's Value, and that key later
                // becomes AuditReasonId. Two reasons with the same Value make ToDictionary throw.
                Job.AuditReasons = ((AllInOne ? wsResult.ResponseData.ExportAuditReasons : wsResult.ResponseData.Reasons)).ToDictionary(a => a.Value, a => a.Key);

                if (AllInOne) {
                    ShowWatermarksPicker();
                }
                else {
                    ShowRangePicker();
                }
            });
            ws.Send();
        }

        /// <summary>
        /// Registers a server-side pseudo task with an empty request and hands the returned token
        /// to callback.
        /// </summary>
        private void RegisterPseudoTask(Action<string> callback) {
            var ws = new RegisterPseudoTaskWS()
            {
                RequestData = new RegisterPseudoTaskRequest()
                {
                }
            };
            ws.AddResponseCallback(delegate (IWebService<RegisterPseudoTaskResponse> result)
            {
                // On failure the callback is never invoked, so the compression dialog does not
                // appear and the operation cleans up and finishes.
                if (result.HasError)
                {
                    CleanUpAndDone();
                    return;
                }

                // With a non-blank token, the task manager is prepared to watch the task. A status
                // that carries an error shows that error in a dialog and then runs the status's
                // cancel command, if one is present.
                if (!String.IsNullOrWhiteSpace(result.ResponseData.Token))
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>()
                        .PrepareTask(result.ResponseData.Token, async delegate (AsyncOpStatusForClient status)
                        {
                            if (!string.IsNullOrEmpty(status.Error))
                            {
                                await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel { Title = Strings.UI_ERROR, Message = status.Error });
                                status.CancelTaskCommand?.Execute(null);
                            }
                        });
                }
                // Invoked even when the token is null or blank, so printing still continues
                // without a tracked task.
                callback?.Invoke(result.ResponseData.Token);
            });
            ws.Send();
        }

        protected void ShowRangePicker()
        {
            
            // The range dialog receives all pages from GetPrintInfo and returns the chosen subset,
            // which replaces Job.PrintPages; cancelling stops the whole print.
            DialogViewPresenter.ShowDialog<PrintRangeDialogResult>(new PrintRangeDialogViewModel(Job.PrintPages), delegate (PrintRangeDialogResult result)
            {
                if (result.IsCanceled)
                {
                    CancelPrinting();
                    return;
                }

                Job.PrintPages = result.SelectedPrintPages;

                ShowWatermarksPicker();
            });
        }

        protected void ShowWatermarksPicker()
        {
            // Watermarks apply only to TIFF. With two or more the user picks one, with exactly one
            // it is applied silently, and with none, or for any other type, pages keep no
            // watermark.
            if (Job.AvailableWatermarks.Count > 1 && Type == (int)PrintType.TIFF)
            {
                _dialogOpened = true;
                DialogViewPresenter.ShowDialog<ListPickerDialogResult<ListPickerDialogItem>>(new TextListPickerDialogViewModel()
                {
                    Title = Strings.UI_SELECT_GROUP_WATERMARK,
                    Items = Job.AvailableWatermarks.Select((String t, Int32 i) => new ListPickerDialogItem() { ItemId = i, ItemText = t }).ToList()
                }, delegate (ListPickerDialogResult<ListPickerDialogItem> result)
                {
                    if (result.IsCanceled)
                    {
                        CancelPrinting();
                        return;
                    }
                    // The watermark text, not its index ItemId, is stored and copied onto each
                    // page still in the job.
                    Job.SelectedWatermark = result.SelectedItem.ItemText;
                    foreach (var page in Job.PrintPages)
                    {
                        page.Watermark = Job.SelectedWatermark;
                    }

                    ShowAuditReason();
                });
            }
            else 
            {
                if (Job.AvailableWatermarks.Count == 1 && Type == (int)PrintType.TIFF)
                {
                    Job.SelectedWatermark = Job.AvailableWatermarks[0];
                    foreach (var page in Job.PrintPages)
                    {
                        page.Watermark = Job.SelectedWatermark;
                    }
                }
                ShowAuditReason();
            }
        }

        protected void ShowAuditReason()
        {
            // The audit dialog is skipped when there are no reasons, or for a non-shared PDF on
            // Windows. The job then carries reason id -1 and an empty comment, which
            // FinishPrinting sends to EndPrintWS.
            if (Job.AuditReasons == null || Job.AuditReasons.Count == 0 || (BaseApp.Platform == PlatformType.Windows && !UseShare && IsPdf))
            {
                _auditReasonSelected = true;
                Job.AuditReasonId = -1;
                Job.Comment = "";
                BeginDownloadingPages();
                return;
            }

            _dialogOpened = true;
            DialogViewPresenter.ShowDialog<AuditReasonDialogResult>(new AuditReasonDialogViewModel(Job.AuditReasons), delegate (AuditReasonDialogResult result)
            {
                if (result.IsCanceled)
                {
                    CancelPrinting();
                    return;
                }
                Job.AuditReasonId = result.AuditReason.Key;
                // A null comment becomes an empty string before it is stored.
                Job.Comment = result.AuditComment ?? "";
                _auditReasonSelected = true;
                BeginDownloadingPages();
            });
        }

        /// <summary>
        /// Starts the download phase by one of three routes. A cached all-in-one file is reused
        /// locally, S3 downloads start directly, and otherwise StartPrintWS, carrying the selected
        /// watermark, must succeed before page 0 is fetched.
        /// </summary>
        protected void BeginDownloadingPages()
        {
            Job.NumDownloadedPages = 0;
            // Subscribes Job_Refreshed so the all-in-one progress dialog follows the job's byte
            // counts.
            Job.Refreshed += Job_Refreshed;

            if (AllInOne)
            {
                // In all-in-one mode the list holds only the single page built in GetPrintInfo, so
                // index 0 is that page. No progress dialog is opened for a cached file.
                var isExisted = Mvx.IoCProvider.Resolve<IFileCacheManager>().IsFileCacheExisted(Job.PrintPages[0].NewRequest);
                if (isExisted)
                {
                    _useLocal = true;
                    DownloadPageAtIndex(0);
                    return;
                }
            }

            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            if (rwsManager.ShouldDownloadFileFromS3)
            {
                if (ShowDownloadDialog)
                {
                    OpenDownloadDialog();
                }
                DownloadPageAtIndex(0);
                return;
            }

            StartPrintWS startPrintWS = (new StartPrintWS()
            {
                RequestData = new StartPrintRequest()
                {
                    entryId = Job.Document.Entity.EntryID,
                    watermarks = string.IsNullOrWhiteSpace(Job.SelectedWatermark) ? new string[0] : new string[]
                            {
                                Job.SelectedWatermark
                            }
                }
            });
            startPrintWS.AddResponseCallback(delegate (IWebService<StartPrintResponse> wsResult)
            {
                if (wsResult.HasError)
                {
                    CancelPrinting();
                    return;
                }
                if (ShowDownloadDialog)
                {
                    OpenDownloadDialog();
                }
                DownloadPageAtIndex(0);
            });
            startPrintWS.Send();

        }

        private int _currentDownloadingIndex = -1;
        /// <summary>
        /// Downloads run one at a time. This records the index that PageDownloadSuccess and
        /// PageDownloadFail use to count progress and pick the next page, and it resets the job's
        /// progress for the new page.
        /// </summary>
        protected void DownloadPageAtIndex(int index)
        {
            _currentDownloadingIndex = index;
            Job.DownloadProgress = 0;
            Job.PrintPages[_currentDownloadingIndex].Download();
        }

        private readonly List<PrintPage> _failedPages = new List<PrintPage>();
        /// <summary>
        /// Called by each PrintPage when its file arrives. For three pages, finishing index 0 sets
        /// NumDownloadedPages to 1 and starts index 1; finishing index 2 sets it to 3, which equals
        /// the count, so the job completes.
        /// </summary>
        protected void PageDownloadSuccess(PrintPage page)
        {
            // While the cancel confirmation is open, the result is parked instead of acted on.
            // Only the latest success or failure is kept, and CancelDownload replays it if the
            // user keeps downloading.
            if (_cancelDownloadDialog != null)
            {
                _pendingSuccessPage = page;
                _pendingFailPage = null;
                return;
            }

            Job.NumDownloadedPages = _currentDownloadingIndex + 1;
            if (Job.NumDownloadedPages == Job.PrintPages.Count)
            {
                if (AllInOne)
                {
                    var viewer = Mvx.IoCProvider.Resolve<IOpenEdocTask>();

                    String mime = String.Empty;
                    String extension = String.Empty;

                    // Any other Type leaves the MIME type and extension empty.
                    switch (Type)
                    {
                        case (int)PrintType.TIFF:
                            mime = "image/tiff";
                            extension = "tif";
                            break;
                        case (int)PrintType.Text:
                            mime = "text/plain";
                            extension = "txt";
                            break;
                        case (int)PrintType.PDF:
                            mime = "application/pdf";
                            extension = "pdf";
                            break;
                    }
                    var localFile = Mvx.IoCProvider.Resolve<IAbsoluteFileStore>();
                    var fileName = localFile.GetFileName(page.FilePath);
                    // The order of precedence is CustomAction first, then sharing, then opening in
                    // a viewer.
                    if (CustomAction != null)
                    {
                        CustomAction(mime, extension, page.FilePath, fileName);
                    }
                    else if (UseShare)
                    {
                        // With a file path and a navigation callback, the downloaded file becomes
                        // a new document under the entry's parent, with a PDF edoc pointing at the
                        // local file, and its preview is shown. Otherwise the file is shared
                        // directly.
                        if (!String.IsNullOrWhiteSpace(page.FilePath) && ShowViewModel != null) {
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(Job.Document.Entity.ParentID, fileName, true, true, false);
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.HasEdoc = true;
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Edoc = new Edoc(null, "pdf", false, true, true)
                            {
                                Filename = fileName,
                                MimeType = "application/pdf",
                                LocalLocation = page.FilePath
                            };
                            ShowViewModel(typeof(EdocPreviewViewModel), new EdocPreviewViewModelRequest());
                        }
                        else {
                            viewer.ShareByDetail(mime, extension, page.FilePath, fileName, isEncrypted: false, iv: Mvx.IoCProvider.Resolve<ISecurityUtil>().GetEdocIv(Job.Document.Entity.EntryID), dialogPoppedUp: _dialogOpened);
                        }
                        
                    }
                    else
                    {
                        viewer.OpenByDetail(mime, extension, page.FilePath, fileName, isEncrypted: false, iv: Mvx.IoCProvider.Resolve<ISecurityUtil>().GetEdocIv(Job.Document.Entity.EntryID), offline: false);
                    }
                    // Passes false so the cached file at page.FilePath, which has just been handed
                    // on to be opened, shared or attached, is not deleted.
                    FinishPrinting(false);
                }
                else
                {
                    // Per-page jobs announce readiness and then call ShowPrintingInterface, which
                    // still checks its own conditions before opening.
                    ShowToast(string.Format(Strings.UI_READY_TO_PRINT_FORMATTER, Job.Document.Entity.Name), ToastType.Print, ToastDuration.Long);
                    ShowPrintingInterface();
                }
            }
            else
            {
                DownloadPageAtIndex(_currentDownloadingIndex + 1);
            }
        }

        /// <summary>
        /// A failed page still counts as processed, so the count reaches the total and the
        /// remaining pages still download. The failed page is kept aside to be excluded from
        /// printing and reported afterwards.
        /// </summary>
        protected void PageDownloadFail(PrintPage page)
        {
            if (_cancelDownloadDialog != null)
            {
                _pendingFailPage = page;
                _pendingSuccessPage = null;
                return;
            }

            _failedPages.Add(page);
            Job.NumDownloadedPages = _currentDownloadingIndex + 1;
            // Stops here once the operation has ended, for example after CancelPrinting, so no
            // further download starts.
            if (IsDone)
            {
                return;
            }
            if (Job.NumDownloadedPages == Job.PrintPages.Count)
            {
                ShowPrintingInterface();
                return;
            }
            
            DownloadPageAtIndex(_currentDownloadingIndex + 1);
        }

        protected void PageDownloadProgress(PrintPage page, float progress)
        {
            Job.DownloadProgress = progress;
        }

        /// <summary>
        /// Identifier of the open cancel confirmation, or null when none is open. While it is set,
        /// download completions are parked and ShowPrintingInterface does nothing.
        /// </summary>
        private string _cancelDownloadDialog;
        /// <summary>
        /// Asks the user to confirm cancelling. Yes cancels the print. No reopens the progress
        /// dialog if one was requested and replays any completion that arrived while the question
        /// was open.
        /// </summary>
        public void CancelDownload()
        {
            _cancelDownloadDialog = DialogViewPresenter.ShowDialog(new MessageDialogViewModel
            {
                Title = Strings.UI_CONFIRM,
                OKText = Strings.UI_YES,
                CancelText = Strings.UI_NO,
                Message = string.Format(Strings.MSG_PRINT_CANCEL_CONFIRM_FORMATTER, Job.Document.Entity.Name)
            },
            delegate (MessageDialogResult result)
            {
                // Cleared before replaying, so the replayed PageDownloadSuccess or
                // PageDownloadFail runs normally instead of being parked again.
                _cancelDownloadDialog = null;
                // OKText is Yes, so a result that is not cancelled means the user confirmed
                // cancelling.
                if (!result.IsCanceled)
                {
                    CancelPrinting();
                    return;
                }
                else
                {
                    if (ShowDownloadDialog)
                    {
                        OpenDownloadDialog();
                    }
                    if (_pendingSuccessPage != null)
                    {
                        PageDownloadSuccess(_pendingSuccessPage);
                        _pendingSuccessPage = null;
                        return;
                    }

                    if (_pendingFailPage != null)
                    {
                        PageDownloadFail(_pendingFailPage);
                        _pendingFailPage = null;
                        return;
                    }
                }
            });
        }

        private PrintPage _pendingSuccessPage;
        private PrintPage _pendingFailPage;
        private DownloadProgressDialogViewModel _downloadProgressDialogViewModel;
        /// <summary>
        /// All-in-one shows byte progress of its single page, kept current by Job_Refreshed; other
        /// jobs show a progress bar built from the whole job. Cancelling either dialog only asks
        /// for confirmation through CancelDownload.
        /// </summary>
        public void OpenDownloadDialog()
        {
            if (AllInOne)
            {
                // With no pages there is nothing to measure, so no dialog is shown.
                if (Job.PrintPages.Count == 0)
                {
                    return;
                }

                _downloadProgressDialogViewModel = new DownloadProgressDialogViewModel()
                {
                    Title = Strings.UI_DOWNLOADING,
                    Max = 100,
                    BytesReceived = Job.PrintPages[0].BytesReceived,
                    TotalBytes = Job.PrintPages[0].TotalBytes,
                };

                DialogViewPresenter.ShowDialog<MessageDialogResult>(_downloadProgressDialogViewModel, delegate (MessageDialogResult result)
                {
                    _downloadProgressDialogViewModel = null;
                    if (result.IsCanceled)
                    {
                        CancelDownload();
                    }
                });

                return;
            }

            DialogViewPresenter.ShowDialog<MessageDialogResult>(new PrintProgressBarDialogViewModel(Job), delegate (MessageDialogResult result)
            {
                if (result.IsCanceled)
                {
                    CancelDownload();
                }
            });
        }

        /// <summary>
        /// Acts only while the all-in-one dialog is open. Once the job reports ready to print, it
        /// closes the dialog through its OK command and drops the reference.
        /// </summary>
        private void Job_Refreshed(object sender, EventArgs e)
        {
            if (_downloadProgressDialogViewModel != null)
            {
                _downloadProgressDialogViewModel.BytesReceived = Job.PrintPages[0].BytesReceived;
                _downloadProgressDialogViewModel.TotalBytes = Job.PrintPages[0].TotalBytes;
                if (Job.IsReadyToPrint)
                {
                    _downloadProgressDialogViewModel.OKCommand.Execute(null);
                    _downloadProgressDialogViewModel = null;
                }
            }
        }

        /// <summary>
        /// Opens the print interface only when no cancel confirmation is open, the audit step is
        /// done, and every page has been processed. Pages that failed are left out, and if none
        /// remain the print is cancelled.
        /// </summary>
        protected void ShowPrintingInterface()
        {
            if (_cancelDownloadDialog == null && _auditReasonSelected && Job.NumDownloadedPages == Job.PrintPages.Count)
            {
                var leftPages = Job.PrintPages.Except(_failedPages).ToList();
                if (leftPages.Count == 0)
                {
                    // Print all fail, just cancel.
                    CancelPrinting();
                }
                else
                {
                    // The print utility decides the outcome: a completed print finishes the job
                    // and a dismissed one cancels it.
                    Mvx.IoCProvider.Resolve<IPrintUtil>().ShowPrintInterface(
                        leftPages,
                        () => FinishPrinting(), // do this when print is successful
                        () => CancelPrinting()); // do this when print is cancelled
                }


                // Failed pages are listed after the general message, one line each as page number
                // and error text, for example "4 - timeout". The message is shown whether or not
                // any pages were printed.
                if (_failedPages.Count > 0)
                {
                    var msg = new StringBuilder(Strings.MSG_PRINT_PAGE_FAIL);
                    msg.AppendLine();
                    foreach (var page in _failedPages)
                    {
                        msg.AppendLine();
                        msg.AppendLine($"{page.PageNum} - {page.Error.Message}");
                    }

                    ShowError(msg.ToString(), null);
                }
            }
        }

        /// <summary>
        /// Ends a completed job. It tells the server unless the file was local or came from S3,
        /// then ends the pseudo task and cleans up.
        /// </summary>
        protected void FinishPrinting(bool removeCache = true)
        {
            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            // EndPrintWS carries the audit reason, the comment and whether this was an export. It
            // is sent with alerts suppressed and without a response callback.
            if (!_useLocal && !rwsManager.ShouldDownloadFileFromS3)
            {
                (new EndPrintWS
                {
                    RequestData = new EndPrintRequest()
                    {
                        entryId = Job.Document.Entity.EntryID,
                        auditComment = Job.Comment,
                        auditReasonId = Job.AuditReasonId,
                        isExportReason = AllInOne
                    },
                    ShouldShowAlert = false
                }).Send();
            }
            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            // Ends the task registered under Token when the async add-on is supported, the result
            // is not shared and the taskbar is shown.
            if (userSettingsManager.AddonSupportAsyncTask && !UseShare && ShowTaskbar)
            {
                Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(Token);
            }
            CleanUpAndDone(removeCache);
            CleanUpAndDone(removeCache);
        }

        /// <summary>
        /// Cancels from any step. With S3 downloads nothing is sent and only cleanup runs.
        /// Otherwise the server print is cancelled unless the file was local, and the pseudo task
        /// is cancelled through the RWS or the classic endpoint.
        /// </summary>
        public void CancelPrinting(bool removeCache = true)
        {
            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            if (rwsManager.ShouldDownloadFileFromS3)
            {
                CleanUpAndDone(removeCache);
                return;
            }

            if (!_useLocal)
            {
                (new CancelPrintWS
                {
                    RequestData = new CancelPrintRequest()
                    {
                        entryId = Job.Document.Entity.EntryID
                    },
                    ShouldShowAlert = false
                }).Send();
            }

            var userSettingsManager = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
            if (userSettingsManager.AddonSupportAsyncTask && !UseShare && ShowTaskbar)
            {
                if (rwsManager.ShouldUseRWS(RwsManager.WebServices.CancelTask))
                {
                    CallRwsCancelTaskWS();
                }
                else
                {
                    CallCancelTaskWS();
                }
            }
            CleanUpAndDone(removeCache);
        }

        /// <summary>
        /// Ends the task in the task manager only when the server accepts the cancellation; on
        /// error the task is left as it is.
        /// </summary>
        public void CallCancelTaskWS()
        {
            CancelTaskWS ws = new CancelTaskWS
            {
                RequestData = new ImportContextRequest()
                {
                    token = Token
                }
            };
            ws.AddResponseCallback(delegate (IWebService<AsyncOpStatusForClient> wsResult)
            {
                if (!wsResult.HasError)
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(Token);
                }
            });
            ws.Send();
        }

        /// <summary>
        /// RWS variant of CallCancelTaskWS, with the same rule: the task is ended only on a reply
        /// without error.
        /// </summary>
        public void CallRwsCancelTaskWS()
        {
            CancelTaskRWS ws = new CancelTaskRWS
            {
                RequestData = new CancelRequest()
                {
                    token = Token
                }
            };
            ws.AddResponseCallback(delegate (IWebService<bool> wsResult)
            {
                if (!wsResult.HasError)
                {
                    Mvx.IoCProvider.Resolve<ITaskManager>().EndTask(Token);
                }
            });
            ws.Send();
        }

        /// <summary>
        /// Final step: removes the job from the print manager by entry id, detaches the operation
        /// from the job, optionally deletes this entry's cached print files, and marks the
        /// operation done.
        /// </summary>
        protected void CleanUpAndDone(bool removeCache = true)
        {
            Mvx.IoCProvider.Resolve<IPrintManager>().RemoveJob(Job.Document.Entity.EntryID);
            Job.Operation = null;
            if (removeCache)
            {
                // Only cache entries of type Print for this entry id are removed, so other cached
                // files of the document remain.
                Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFilesWithPredicate((Model.BusinessLayer.Managers.FileCacheRequest req) => req.Type == Model.BusinessLayer.Contracts.FileCacheType.Print && req.EntryId == Job.Document.Entity.EntryID);
            }

            IsDone = true;
        }
    }
}
