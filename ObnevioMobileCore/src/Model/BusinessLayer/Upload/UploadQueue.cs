/*
 * Sends a document's pending pages to the server one at a time, keyed by page number, and keeps
 * the saved upload record and page records in step as each page succeeds. Unpausing, including at
 * construction, starts a single background loop that picks one of three send paths for each page:
 * a four-step cloud upload, a file upload that collects per-page tokens and orientations on the
 * upload record, or an append-image request that can also carry OCR text and text locations.
 * Pausing cancels the shared token source, so a pending retry delay ends and the loop exits.
 * Errors other than cancellation pause the queue and keep the page for a later resume. When the
 * uploaded count reaches the total, CompleteAction is invoked.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Network.Edoc;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Operation;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Plugin.File;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Upload
{
    /// <summary>
    /// Owns the send loop for one upload record. CompleteAction is a field, so it can only be
    /// assigned after the constructor returns. Dispose cancels the current token source but does
    /// not delete any files.
    /// </summary>
    public class UploadQueue : IDisposable
    {
        /// <summary>
        /// The upload record whose UploadedCount and TotalCount drive the loop. It is not readonly
        /// because updateUpload can swap it while the loop runs, and later reads then use the new
        /// object.
        /// </summary>
        Contracts.Upload _upload;
        /// <summary>
        /// Pending pages keyed by page number. Entries are removed as pages succeed, so the loop
        /// skips missing keys instead of treating them as errors.
        /// </summary>
        readonly Dictionary<int, UploadPage> _pages;
        readonly UploadRepository _uploadRepo;
        readonly UploadPageRepository _uploadPageRepo;

        /// <summary>
        /// Key of the page being sent. It is also the index into OrientationList and TokenList and
        /// the PageNumber in the append request. It only moves forward, either past a missing key
        /// or after a successful send.
        /// </summary>
        int _currentUploadingPageNum;
        /// <summary>
        /// Each loop run creates a new source, and a pause or Dispose cancels it. The retry delays
        /// wait on its token, which is how a pause interrupts a wait.
        /// </summary>
        CancellationTokenSource _currentCancellationTokenSource;
        /// <summary>
        /// Number of failed sends allowed within one call before the user is asked what to do. The
        /// append path also compares a page's saved RetryCount against it to set IsRetry.
        /// </summary>
        const int MaxRetryNumber = 5;
        /// <summary>
        /// Resolved when the queue is constructed, so the service must already be registered in the
        /// container before any queue is created.
        /// </summary>
        readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();
        readonly OcrService _ocrService = OcrService.Instance;

        /// <summary>
        /// Backing field for IsPaused. The loop's error handler and the try-later dialog choice
        /// write it directly, which pauses without the setter's cancel and resume side effects.
        /// </summary>
        bool _isPaused;
        /// <summary>
        /// Receives the upload and a cancel flag once every page is counted as sent. Every call in
        /// this class passes false.
        /// </summary>
        public Action<Contracts.Upload, bool> CompleteAction;

        /// <summary>
        /// True while PollUploadImagesAsync is running, so a second resume does not start a
        /// parallel loop.
        /// </summary>
        bool _isUploadingImage;

        /// <summary>
        /// startPageNum lets the loop begin at a later page number. The pages dictionary is stored
        /// by reference, so the caller's dictionary shrinks as pages succeed.
        /// </summary>
        public UploadQueue(Contracts.Upload upload, Dictionary<int, UploadPage> pages,
            UploadRepository uploadRepo, UploadPageRepository pageRepo,
            int startPageNum = 0, bool pause = false)
        {
            _upload = upload;
            _pages = pages;
            _uploadRepo = uploadRepo;
            _uploadPageRepo = pageRepo;
            _currentUploadingPageNum = startPageNum;

            // This goes through the setter, so pause false calls Resume right away. Any
            // UploadComplete call made directly by Resume during construction finds CompleteAction
            // still unassigned.
            IsPaused = pause;
        }

        /// <summary>
        /// Every set raises OnUpdated, even when the value does not change. Setting false calls
        /// Resume. Setting true cancels and drops the current token source, so a waiting retry
        /// delay throws TaskCanceledException and the loop stops.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }
            set
            {
                _isPaused = value;
                _upload.OnUpdated();

                if (_isPaused == false)
                {
                    Resume();
                }
                else
                {
                    // The source is set to null after it is canceled, so a second pause finds
                    // nothing to cancel.
                    if (_currentCancellationTokenSource != null)
                    {
                        _currentCancellationTokenSource.Cancel();
                        _currentCancellationTokenSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the send loop when pages remain. Otherwise it may report completion straight
        /// away, depending on the service version.
        /// </summary>
        private void Resume()
        {
            _isPaused = false;

            // For example, UploadedCount 3 of TotalCount 5 starts the loop, while 5 of 5 goes to
            // the else branch.
            if (_upload.UploadedCount < _upload.TotalCount)
            {
                PollUploadImagesAsync();
            }
            else
            {
                // Completion is reported here only for services below 1030. On 1030 and up, an
                // already finished upload reports nothing from this method.
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp == false)
                {
                    UploadComplete(false);
                }
            }
        }

        /// <summary>
        /// Because it is async void, the caller gets no task to await. The method runs until its
        /// first await and then returns control to whoever set IsPaused.
        /// </summary>
        private async void PollUploadImagesAsync()
        {
            if (_isUploadingImage == true)
            {
                // A running loop may have lost its token source to an earlier pause.
                if (_currentCancellationTokenSource == null)
                    _currentCancellationTokenSource = new CancellationTokenSource();
                return;
            }

            // Set before the first await, so a resume during the three-second delay hits the guard
            // above instead of starting a second loop.
            _isUploadingImage = true;

            // A fresh source for this run. The pause setter and Dispose cancel it, and it is
            // cleared again when the loop ends.
            _currentCancellationTokenSource = new CancellationTokenSource();
            // it is a hack to fix the delay in the start of new uploading: the 'accepted'+ status for several page sends or maybe 'bad' network
            await Task.Delay(3000);
            // ShouldUseRwsUpload is read here to decide on locking, and again for each page to
            // choose the send path.
            var rwsManager = Mvx.IoCProvider.Resolve<IRwsManager>();
            if (!rwsManager.ShouldUseRwsUpload)
            {
                // Only the non-cloud paths lock the document entry before its pages are sent. The
                // cloud path skips this step.
                Entry entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_upload.DocumentId, null);
                if (!entry.Entity.IsLocked)
                {
                    entry.LockEntry(null, true);
                }
            }

            // The counts decide when to stop, not the dictionary. Each page that returns true adds
            // one to UploadedCount, so the loop ends when UploadedCount reaches TotalCount, even
            // if keys remain.
            while (!IsPaused && _upload.UploadedCount < _upload.TotalCount)
            {
                // Page numbers with no entry, such as pages removed after an earlier success, are
                // skipped by moving the cursor forward.
                if (!_pages.ContainsKey(_currentUploadingPageNum))
                {
                    _currentUploadingPageNum++;
                    continue;
                }

                bool success = false;

                // The send path is chosen for each page: cloud upload when the RWS manager asks
                // for it, otherwise the file upload on services 1030 and up, otherwise the
                // append-image request.
                try
                {
                    if (rwsManager.ShouldUseRwsUpload)
                    {
                        success = await UploadRwsImage_Async();
                    }
                    else if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsWSVersion1030AndUp)
                    {
                        success = await UploadImage_Async();
                    }
                    else
                    {
                        success = await UploadImageAsync();
                    }
                }
                catch (TaskCanceledException)
                {
                    // The cancellation comes from a retry delay whose token was canceled by a
                    // pause or Dispose, or from the pre-canceled token that the one-hour wait uses
                    // when no source exists. The page stays queued.
                    break;
                }
                catch (Exception ex)
                {
                    // The page and its cached file are kept, and the queue pauses so the page can
                    // be sent again when the upload is resumed.
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(ex, $"[[Upload]]   Upload error on page {_currentUploadingPageNum} :");
                    }
                    // This writes the field, not the property, so neither Resume nor the setter's
                    // cancel runs. OnUpdated is raised by hand on the next line instead.
                    _isPaused = true;
                    _upload.OnUpdated();
                    break;
                }

                // A false result only happens after the send method saw a pause or a cancel. The
                // page stays in the dictionary, and the while condition, now reading IsPaused as
                // true, ends the loop.
                if (success)
                {
                    // Order matters here. RemoveCachedPage reads the page from _pages, so it must
                    // run before the entry is removed on the following line.
                    _uploadPageRepo.DeleteEntity(_pages[_currentUploadingPageNum].Id);
                    RemoveCachedPage(_currentUploadingPageNum);
                    _pages.Remove(_currentUploadingPageNum);
                    // For an empty page, the send method has already lowered both counters by one,
                    // so this increment only restores UploadedCount. Starting from 2 of 5, an
                    // empty page leaves 2 of 4.
                    _upload.UploadedCount++;
                    _upload.OnUpdated();
                    // The upload is saved after every page, so the stored counts match the page
                    // records removed above.
                    _uploadRepo.SaveEntity(_upload);
                    _currentUploadingPageNum++;
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Uploaded successfully - increase uploaded count to {_upload.UploadedCount} and current uploading page num to {_currentUploadingPageNum}");
                    }
                }
            }

            // The loop also ends after a pause or an error, so completion is reported only when
            // the counts show every page done. Leaving the loop at 4 of 5 reports nothing.
            if (_upload.UploadedCount >= _upload.TotalCount)
            { // If the upload process completed for all the image
                UploadComplete(false);
            }
            _currentCancellationTokenSource = null;
            // Clearing the flag lets the next Resume start a new loop with a new token source.
            _isUploadingImage = false;
        }

        private void UploadComplete(bool cancel)
        {
            // Nothing happens when no handler is assigned.
            CompleteAction?.Invoke(_upload, cancel);
        }

        public void Dispose()
        {
            // This only cancels the token. A pending retry delay ends with TaskCanceledException
            // and the loop exits, but _isPaused is left unchanged and no cached files are removed.
            if (_currentCancellationTokenSource != null)
            {
                _currentCancellationTokenSource.Cancel();
                _currentCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Upload an image in the upload queue
        /// </summary>
        /// <returns></returns>
        private async Task<bool> UploadImageAsync()
        {
            // Append-image path for services below 1030. It builds the page bytes, sends them with
            // up to five automatic attempts, then asks the user. It returns true on success or for
            // an empty image, and false when the queue is paused or the document is canceled.
            // retries counts attempts within this call only, while the page's RetryCount is saved
            // through the page repository across calls.
            int retries = 0;
            byte[] imageBytes = null;
            UploadPage page = _pages[_currentUploadingPageNum];

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Get image data - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}");
            }

            // Get image data
            /*
             * If no signature is involved, the image is obtained from Gallery and processed in one single call.
             * Image bytes will be returned to caller as is.
             * If signature is involved, the image bytes will be processed first and then stored in GalleryProxy again.
             * To avoid touching Repo memory in GalleryProxy (background thread), it would be better not to encapsulate 
             * ProcessGalleryImage() inside in GalleryProxy().
             */
            if (page.IsFromGallery)
            {
                // Gallery pages are read from the gallery with the upload's compression in one
                // call, without the signature file or the processing service.
                imageBytes = Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(page.GalleryPhotoId, _upload.Compression);
            }
            else
            {
                try
                {
                    // Use memory cache if exists
                    byte[] memoryCache = null;
                    // A page with a burned-in signature file uses that file's bytes. If the path
                    // is blank or the read yields nothing, memoryCache stays null and the
                    // processing service builds the image instead.
                    if (!string.IsNullOrWhiteSpace(page.BurnedSignatureFileLocation))
                    {
                        Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(page.BurnedSignatureFileLocation, out memoryCache);
                    }

                    if (memoryCache == null)
                    {
                        memoryCache = await _imageProcessingService.GetProcessedImageAsync(page);
                    }

                    imageBytes = await Mvx.IoCProvider.Resolve<IGalleryProxy>().GetProcessedImageData(page, memoryCache, _upload.Compression);
                }
                catch (OutOfMemoryException e)
                {
                    // Oversized images surface as OutOfMemoryException or ArithmeticException.
                    // Both are logged and reported, imageBytes stays null, and the empty-image
                    // check below then drops the page.
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
                catch (ArithmeticException e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
            }

            // A missing or empty image removes the page from the count instead of failing. Both
            // counters drop by one, and the caller's increment restores UploadedCount, so
            // TotalCount ends one lower.
            if (imageBytes == null || imageBytes.Length == 0)
            {
                _upload.UploadedCount--;
                _upload.TotalCount--;
                return true; // treat as a successful upload of zero byte
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Send image - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}, {imageBytes.Length} bytes");
            }

            // Store the image in the file cache on iOS
            string imagePath = "";
            // On iOS outside an extension, the bytes are written to the upload file cache and only
            // the path goes in the plain request. Elsewhere imagePath stays empty and the bytes
            // travel as the request body.
            if (BaseApp.Platform == PlatformType.iOS && !BaseApp.IsExtension)
            {
                // Using the current tick count gives each cached image its own key.
                string cacheKey = DateTime.Now.Ticks.ToString();
                var cachedFile = await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(
                    new FileCacheRequest(0, FileCacheType.Upload, cacheKey), imageBytes, cacheKey);
                imagePath = cachedFile.Path;
            }

            // Get ocr data
            var text = await _ocrService.GetOcrResultTextAsync(page);
            var ocrBytes = await _ocrService.GetOcrResultTextLocationsAsync(page);

            ImportAppendImageWS wsObj;

            if(text == null || ocrBytes == null)
            {
                // The orientation comes from the page only on Android. Other platforms send
                // Orientation_0.
                wsObj = new ImportAppendImageWS
                {
                    RequestData = new ImportAppendImageRequest
                    {
                        DocumentId = _upload.DocumentId,
                        Orientation = BaseApp.Platform == PlatformType.Android ? page.Orientation : ImageOrientation.Orientation_0,
                        AutoCrop = (AutoCrop)_upload.AutoCrop,
                        ColorConversion = (ColorConversion)_upload.ColorConversion,
                        GenerateText = _upload.GenerateText,
                        Compression = (Compression)_upload.Compression,
                        PageNumber = _currentUploadingPageNum,
                        ImagePath = imagePath
                    },
                    RequestBody = string.IsNullOrEmpty(imagePath) ? imageBytes : null,
                    ShouldShowAlert = false,
                };
            }
            else
            {
                // In this form the image is always sent as bytes inside the file list, so the iOS
                // cache path is not part of the request.
                wsObj = new ImportAppendImageWS
                {
                    RequestData = new ImportAppendImageRequest
                    {
                        DocumentId = _upload.DocumentId,
                        Orientation = BaseApp.Platform == PlatformType.Android ? page.Orientation : ImageOrientation.Orientation_0,
                        AutoCrop = (AutoCrop)_upload.AutoCrop,
                        ColorConversion = (ColorConversion)_upload.ColorConversion,
                        GenerateText = _upload.GenerateText,
                        Compression = (Compression)_upload.Compression,
                        Files = new List<FileUploadRequestEntry>(), 
                        PageNumber = _currentUploadingPageNum,
                    },
                    ShouldShowAlert = false,
                    ShouldUseAsync = false
                };
                
                /*
                 * "Image" refer to "POST /entries/{entryId}/pages" api
                 * "Text" and "TextLocations" refer to "POST /entries/{entryId}/pages/{pageNumber}/text","POST /entries/{entryId}/pages/{pageNumber}/textlocations"
                 */
                wsObj.RequestData.Files.Add(new FileUploadRequestEntry
                {
                    FileName = "Image",
                    ContentBytes = imageBytes,
                    ContentType = page.ContentType ?? "application/octet-stream",
                    Degrees = (int)page.Degrees
                });
                wsObj.RequestData.Files.Add(new FileUploadRequestEntry
                {
                    FileName = "Text",
                    ContentBytes = ImportAppendImageWS.SerializeText(text),
                    ContentType = "text/plain"
                });
                wsObj.RequestData.Files.Add(new FileUploadRequestEntry
                {
                    FileName = "TextLocations",
                    ContentBytes = ImportAppendImageWS.SerializeTextLocations(ocrBytes),
                    ContentType = "application/octet-stream"
                });
            }

            // IsRetry is true while the page's saved RetryCount is under five. A RetryCount of 0
            // gives 5 - 0 = 5 > 0, so true. A RetryCount of 5 gives 0, so false.
            wsObj.RequestData.IsRetry = MaxRetryNumber - _pages[_currentUploadingPageNum].RetryCount > 0;

            // Send POST until success, either auto retry or retry after user tap.
            do
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   About to send page {_currentUploadingPageNum}");
                }
                
                // As used here, SendAsync returns true on failure. The pause check comes first, so
                // a send that finishes after a pause is ignored and the method returns false.
                bool didNetworkError = await wsObj.SendAsync();
                if (IsPaused == false)
                {
                    if (!didNetworkError && wsObj.ResponseData.Success)
                    {
                        // success
                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Server received page {_currentUploadingPageNum}{(wsObj.ResponseData.SendingSize.HasValue ? $" with size {wsObj.ResponseData.SendingSize}" : "")}");
                        }

                        // We manually update entity's HasImage and HasText
                        Entry entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(wsObj.ResponseData.Id, null);
                        // OR-assignment only ever turns HasImage and HasText on. A response
                        // reporting false leaves an earlier true in place.
                        entry.Entity.HasImage |= wsObj.ResponseData.HasImage;
                        entry.Entity.HasText |= wsObj.ResponseData.HasText;

                        // Polling for the server's import status is started after each accepted
                        // page.
                        PollImportStatusOperation.StartPoll();
                        return true;
                    }
                    else
                    {
                        // failed to send page
                        bool retryFlag = true;
                        string errMsg = "";
                        if (didNetworkError)
                        {
                            // A WebException does not count against the page. With retryFlag
                            // false, RetryCount is not increased and the next attempt sends
                            // IsRetry false. A server-side rejection keeps retryFlag true.
                            retryFlag = !(wsObj.Error.Exp is WebException);
                            errMsg = wsObj.Error.Message;
                        }
                        else
                        {
                            errMsg = wsObj.ResponseData.ErrMsg;
                        }

                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Send page {_currentUploadingPageNum} fail with error {errMsg}");
                        }

                        // Failed attempts 1 to 4 wait six seconds and resend, and the fifth
                        // failure reaches the dialog. retries is never reset, so after Try now,
                        // each further failure shows the dialog again at once.
                        retries++;
                        if (retries < MaxRetryNumber)
                        {
                            if (retryFlag)
                            {
                                _pages[_currentUploadingPageNum].RetryCount++;
                                _uploadPageRepo.SaveEntity(page);
                            }
                            wsObj.RequestData.IsRetry = retryFlag;

                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Retry page {_currentUploadingPageNum} in 6 seconds");
                            }

                            // The wait uses the current token, so a pause during the wait throws
                            // TaskCanceledException, which the poll loop treats as a stop.
                            await Task.Delay(6000, _currentCancellationTokenSource.Token);
                            continue;
                        }
                        else
                        {
                            // max retry for auto retry, now ask whether to retry after user's tap.

                            var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>()
                                .ShowDialogAsync<ListPickerDialogResult<ListPickerDialogItem>>(
                                    new TextRadioListDialogViewModel
                                    {
                                        Title = Resources.Strings.UI_ERROR,
                                        Message = string.Format(Resources.Strings.MSG_SEND_PAGE_ERROR_FORMAT,
                                            Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_upload.DocumentId).Entity.Name, errMsg),
                                        ShowCancel = false,
                                        Items = new List<ListPickerDialogItem>
                                        {
                                            new ListPickerDialogItem() { ItemText = Strings.UI_TRY_AGAIN_NOW },
                                            new ListPickerDialogItem() { ItemText = Strings.UI_TRY_AGAIN_UPON_SIGNIN},
                                            new ListPickerDialogItem() { ItemText = Strings.UI_CANCEL_THIS_DOCUMENT}
                                        }
                                    });
                            // The indexes follow the order of Items: 0 tries now, 1 tries later,
                            // and 2 cancels the document.
                            if (result.SelectedIndex == 0)
                            {
                                // try now
                                if (retryFlag)
                                {
                                    _pages[_currentUploadingPageNum].RetryCount++;
                                    _uploadPageRepo.SaveEntity(page);
                                }
                                wsObj.RequestData.IsRetry = retryFlag;
                                continue;
                            }
                            else if (result.SelectedIndex == 1)
                            {
                                // try again later, i.e., until next time user tap the cloud icon
                                _isPaused = true;
                                // The field was set without the setter, so nothing is canceled.
                                // continue jumps to the while check, which now fails, and the
                                // method returns false with the page still queued.
                                continue;
                            }
                            else
                            {
                                // cancel this upload
                                CancelUpload();
                                // CancelUpload pauses the queue and deletes the cached files
                                // before the document is marked completed. break then leaves the
                                // loop, and the method returns false.
                                await Mvx.IoCProvider.Resolve<IUploadQueueManager>().MarkDocumentAsCompletedAsync(_upload.DocumentId);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Cancel this upload
                    return false;
                }
            } while (IsPaused == false);
            // Reached only after a pause or cancel during the loop, so the caller keeps the page
            // in the queue.
            return false;
        }

        private async Task<bool> UploadImage_Async()
        {
            // File-upload path for services 1030 and up. It sends only the image, then records the
            // server's token and the page orientation on the upload at the current page number.
            // Retries work as on the append path, with two differences: success depends only on
            // the network result, and the second dialog choice waits an hour instead of pausing.
            int retries = 0;
            byte[] imageBytes = null;
            UploadPage page = _pages[_currentUploadingPageNum];

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Get image data - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}");
            }

            // Get image data
            /*
             * If no signature is involved, the image is obtained from Gallery and processed in one single call.
             * Image bytes will be returned to caller as is.
             * If signature is involved, the image bytes will be processed first and then stored in GalleryProxy again.
             * To avoid touching Repo memory in GalleryProxy (background thread), it would be better not to encapsulate 
             * ProcessGalleryImage() inside in GalleryProxy().
             */
            if (page.IsFromGallery)
            {
                imageBytes = Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(page.GalleryPhotoId, _upload.Compression);
            }
            else
            {
                try
                {
                    // Use memory cache if exists
                    byte[] memoryCache = null;
                    if (!string.IsNullOrWhiteSpace(page.BurnedSignatureFileLocation))
                    {
                        Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(page.BurnedSignatureFileLocation, out memoryCache);
                    }

                    if (memoryCache == null)
                    {
                        memoryCache = await _imageProcessingService.GetProcessedImageAsync(page);
                    }

                    imageBytes = await Mvx.IoCProvider.Resolve<IGalleryProxy>().GetProcessedImageData(page, memoryCache, _upload.Compression);
                }
                catch (OutOfMemoryException e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
                catch (ArithmeticException e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
            }

            if (imageBytes == null || imageBytes.Length == 0)
            {
                _upload.UploadedCount--;
                _upload.TotalCount--;
                return true; // treat as a successful upload of zero byte
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Send image - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}, {imageBytes.Length} bytes");
            }

            // Get ocr data
            var text = await _ocrService.GetOcrResultTextAsync(page);
            var ocrBytes = await _ocrService.GetOcrResultTextLocationsAsync(page);

            // Add orientation
            if (_upload.OrientationList == null)
            {
                _upload.OrientationList = new List<ImageOrientation>();
            }
            // The entry is overwritten when the list already reaches this page number, for example
            // when page 1 is resent while Count is 3. Otherwise the orientation is appended.
            if (_upload.OrientationList.Count > _currentUploadingPageNum)
            {
                _upload.OrientationList[_currentUploadingPageNum] = page.Orientation;
            }
            else
            {
                _upload.OrientationList.Add(page.Orientation);
            }

            /*
             * "Image" refer to "POST /entries/{entryId}/pages" api
             */
            var wsObj = new FileUploadWS();
            // The image is always added to the request.
            {
                // The token is blank, and the document id travels on the file entry. The same
                // request object is reused for every attempt.
                wsObj.Files.Add(new FileUploadRequestEntry()
                {
                    FileName = "Image",
                    ContentType = "application/octet-stream",
                    ContentBytes = imageBytes,
                    Token = "",
                    DocId = _upload.DocumentId
                });
            }

            // Send POST until success, either auto retry or retry after user tap.
            do
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   About to send page {_currentUploadingPageNum}");
                }

                var didNetworkError = await wsObj.SendAsync();
                if (IsPaused == false)
                {
                    // Unlike the append path, success here means no network error. The response
                    // body is not checked for a success flag.
                    if (!didNetworkError)
                    {
                        // success
                        if (_upload.TokenList == null)
                        {
                            _upload.TokenList = new List<string>();
                        }
                        if (_upload.TokenList.Count > _currentUploadingPageNum)
                        {
                            // The first response item's token is stored at this page's position,
                            // using the same overwrite-or-append rule as OrientationList.
                            _upload.TokenList[_currentUploadingPageNum] = wsObj.ResponseData[0].Token;
                        }
                        else
                        {
                            _upload.TokenList.Add(wsObj.ResponseData[0].Token);
                        }

                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Server received page {_currentUploadingPageNum}");
                        }

                        return true;
                    }
                    else
                    {
                        // failed to send page
                        bool retryFlag = true;
                        string errMsg = "";
                        if (didNetworkError)
                        {
                            // This branch runs only after a network error, so errMsg always comes
                            // from the error object here.
                            retryFlag = !(wsObj.Error.Exp is WebException);
                            errMsg = wsObj.Error.Message;
                        }

                        if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                        {
                            Mvx.IoCProvider.Resolve<INLogUtil>().Error($"[[Upload]]   Send page {_currentUploadingPageNum} fail with error {errMsg}");
                        }

                        retries++;
                        if (retries < MaxRetryNumber)
                        {
                            if (retryFlag)
                            {
                                _pages[_currentUploadingPageNum].RetryCount++;
                                _uploadPageRepo.SaveEntity(page);
                            }
                            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                            {
                                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Retry page {_currentUploadingPageNum} in 6 seconds");
                            }

                            // The same cancellable six-second wait as the append path. RetryCount
                            // has just been increased and saved, but only for failures that are
                            // not WebException.
                            await Task.Delay(6000, _currentCancellationTokenSource.Token);
                            continue;
                        }
                        else
                        {
                            // max retry for auto retry, now ask whether to retry after user's tap.

                            var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>()
                                .ShowDialogAsync<ListPickerDialogResult<ListPickerDialogItem>>(
                                    new TextRadioListDialogViewModel
                                    {
                                        Title = Resources.Strings.UI_ERROR,
                                        Message = string.Format(Resources.Strings.MSG_SEND_PAGE_ERROR_FORMAT,
                                            Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(_upload.DocumentId).Entity.Name, errMsg),
                                        ShowCancel = false,
                                        Items = new List<ListPickerDialogItem>
                                        {
                                            new ListPickerDialogItem() { ItemText = Strings.UI_TRY_AGAIN_NOW },
                                            new ListPickerDialogItem() { ItemText = Strings.UI_TRY_AGAIN_IN_AN_HOUR},
                                            new ListPickerDialogItem() { ItemText = Strings.UI_CANCEL_THIS_DOCUMENT}
                                        }
                                    });
                            if (result.SelectedIndex == 0)
                            {
                                // try now
                                if (retryFlag)
                                {
                                    _pages[_currentUploadingPageNum].RetryCount++;
                                    _uploadPageRepo.SaveEntity(page);
                                }
                                continue;
                            }
                            else if (result.SelectedIndex == 1)
                            {
                                // try again in 1 hour
                                if (retryFlag)
                                {
                                    _pages[_currentUploadingPageNum].RetryCount++;
                                    _uploadPageRepo.SaveEntity(page);
                                }
                                // Waits 1 * 60 * 60 * 1000 = 3,600,000 ms. If no token source is
                                // left, Task.Delay gets an already-canceled token and throws
                                // TaskCanceledException at once, so the poll loop stops instead of
                                // waiting.
                                await Task.Delay(1 * 60 * 60 * 1000, _currentCancellationTokenSource?.Token ?? new CancellationToken(true));
                                continue;
                            }
                            else
                            {
                                // cancel this upload
                                CancelUpload();
                                // The document is marked completed only after CancelUpload has
                                // paused the queue and cleared the cached files.
                                await Mvx.IoCProvider.Resolve<IUploadQueueManager>().MarkDocumentAsCompletedAsync(_upload.DocumentId);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Cancel this upload
                    return false;
                }
            } while (IsPaused == false);
            return false;
        }

        /// <summary>
        /// upload image to the cloud and set relative property 
        /// </summary>
        /// <returns></returns>
        private async Task<bool> UploadRwsImage_Async()
        {
            // Cloud path. It builds the image like the other paths, sends it through UploadRWS,
            // and stores the returned file token and the orientation on the upload. There is no
            // retry loop or dialog: any failure in UploadRWS throws, and the poll loop logs it and
            // pauses the queue.
            byte[] imageBytes = null;
            UploadPage page = _pages[_currentUploadingPageNum];

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Get image data - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}");
            }

            // ext stays empty when the burned-signature file supplies the bytes. It becomes jpg
            // for gallery photos and for images built by the processing service, and the MIME type
            // lookup below uses it.
            string ext = "";
            // Get image data
            /* if no signature is involved, the image is obtained from gallery and processed in one single call
             * image bytes will be returned to caller as is
             * if signature is involved, the image bytes will be processed first and then stored in gallery again
             * to avoid touching repo memory in gallery (background thread), it would be better not to encapsule
             * ProcessGalleryImage in GalleryProxy.
             */
            if (page.IsFromGallery)
            {
                imageBytes = Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(page.GalleryPhotoId, _upload.Compression);
                ext = "jpg";
            }
            else
            {
                try
                {
                    // Use memory cache if exists
                    byte[] memoryCache = null;
                    if (!string.IsNullOrWhiteSpace(page.BurnedSignatureFileLocation))
                    {
                        Mvx.IoCProvider.Resolve<IMvxFileStore>().TryReadBinaryFile(page.BurnedSignatureFileLocation, out memoryCache);
                    }

                    if (memoryCache == null)
                    {
                        memoryCache = await _imageProcessingService.GetProcessedImageAsync(page);
                        ext = "jpg";
                    }

                    imageBytes = await Mvx.IoCProvider.Resolve<IGalleryProxy>().GetProcessedImageData(page, memoryCache, _upload.Compression);

                }
                catch (OutOfMemoryException e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
                catch (ArithmeticException e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Error(e.Message, "");
                    }
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(Strings.MSG_UPLOAD_PAGE_FAIL_DIMENSION_TOO_LARGE);
                }
            }

            if (imageBytes == null || imageBytes.Length == 0)
            {
                _upload.UploadedCount--;
                _upload.TotalCount--;
                return true; // treat as a successful upload of zero byte
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Send image - page {page.PageNum} from {(page.IsFromGallery ? "Gallery" : "Camera")}, {imageBytes.Length} bytes");
            }

            // Get ocr data
            var text = await _ocrService.GetOcrResultTextAsync(page);
            var ocrBytes = await _ocrService.GetOcrResultTextLocationsAsync(page);

            // Add orientation
            if (_upload.OrientationList == null)
            {
                _upload.OrientationList = new List<ImageOrientation>();
            }
            if (_upload.OrientationList.Count > _currentUploadingPageNum)
            {
                _upload.OrientationList[_currentUploadingPageNum] = page.Orientation;
            }
            else
            {
                _upload.OrientationList.Add(page.Orientation);
            }

            var fileName = "Image";
            var mimeType = MimeTypeUtil.GetMimeType(ext);

            // This throws IOException if any step fails. The token list is updated only after it
            // returns, while OrientationList has already been updated above.
            string token = await UploadRWS(imageBytes, fileName, mimeType);

            if (_upload.TokenList == null)
            {
                _upload.TokenList = new List<string>();
            }
            if (_upload.TokenList.Count > _currentUploadingPageNum)
            {
                _upload.TokenList[_currentUploadingPageNum] = token;
            }
            else
            {
                _upload.TokenList.Add(token);
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"[[Upload]]   Server received page {_currentUploadingPageNum}");
            }

            return true;

        }

        /// <summary>
        /// Single-part cloud upload in four calls that must run in order. Begin returns the file
        /// token and upload id, the next call returns the URL for part 1, the bytes are sent to
        /// that URL and the eTag is read back, and end commits the part by its eTag. Each SendAsync
        /// returns true on failure, any failed step throws IOException, and the later steps are
        /// skipped. Returns the file token.
        /// </summary>
        public async Task<string> UploadRWS(byte[] imageBytes, string fileName, string mimeType)
        {
            // lastModifiedTime divides the UTC tick count by 10,000, turning 100-nanosecond ticks
            // into milliseconds, so 10,000 ticks become 1. fileSize is the byte length of the
            // image.
            var beginCloudUploadWS = new BeginCloudUploadWS
            {
                RequestData = new BeginCloudUploadItems
                {
                    filename = fileName,
                    mimeType = mimeType,
                    lastModifiedTime = DateTime.Now.ToUniversalTime().Ticks / 10000,
                    fileSize = imageBytes.Length
                },
            };
            bool beginFailed = await beginCloudUploadWS.SendAsync();
            MultipartUploadInfo uploadIdPackage = beginCloudUploadWS.ResponseData;
            if (beginFailed || uploadIdPackage == null)
                throw new IOException("Begin cloud upload failed");

            // Only part number 1 is requested, so the whole image goes up as one part.
            var getUploadUrlWS = new GetCloudUploadUrlWS
            {
                RequestData = new GetCloudUploadUrlItems
                {
                    fileToken = uploadIdPackage.fileToken,
                    partNumber = 1,
                    uploadId = uploadIdPackage.uploadId
                }
            };
            if (await getUploadUrlWS.SendAsync())
                throw new IOException("Get cloud upload url failed");

            var clouduploadWS = new UploadFileWS(getUploadUrlWS.ResponseData)
            {
                RequestBody = imageBytes
            };
            bool uploadFailed = await clouduploadWS.SendAsync();
            var eTag = clouduploadWS.ResponseData;
            // An empty eTag counts as failure because the end call needs it to commit the part.
            if (uploadFailed || string.IsNullOrEmpty(eTag))
                throw new IOException("Cloud upload failed");

            var endCloudUploadWS = new EndCloudUploadWS
            {
                RequestData = new EndCloudUploadItems
                {
                    fileToken = uploadIdPackage.fileToken,
                    uploadId = uploadIdPackage.uploadId,
                    partEtags = new string[] { eTag },
                }
            };
            if (await endCloudUploadWS.SendAsync())
                throw new IOException("End cloud upload failed");
            return uploadIdPackage.fileToken;
        }

        /// <summary>
        /// Pausing through the property cancels the token and raises OnUpdated before the cached
        /// files are removed. Page entries stay in the dictionary and in the page repository.
        /// </summary>
        public void CancelUpload()
        {
            IsPaused = true;

            RemoveAllCachedPages();
        }

        /// <summary>
        /// Deletes the cached files for every page still queued and clears the per-page token and
        /// orientation lists. RemoveCachedPage does not change _pages, so its keys can be
        /// enumerated safely here.
        /// </summary>
        public void RemoveAllCachedPages()
        {
            foreach (var pageId in _pages.Keys)
            {
                RemoveCachedPage(pageId);
            }
            _upload.TokenList?.Clear();
            _upload.OrientationList?.Clear();
        }

        private void RemoveCachedPage(int pageId)
        {
            // Gallery pages and pages without a file location have nothing in the file cache to
            // delete. The page must still be in _pages, because it is read by key.
            if (_pages[pageId].IsFromGallery || string.IsNullOrWhiteSpace(_pages[pageId].FileLocation))
                return;

            Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(_pages[pageId].FileLocation, true);
        }
        
        /// <summary>
        /// Swaps the upload record. A running loop reads counts and lists from the new object from
        /// its next access onward, while the queue keeps its own pages and cursor.
        /// </summary>
        public void updateUpload(Contracts.Upload upload)
        {
            _upload = upload;
        }
    }
}
