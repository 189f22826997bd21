/*
 * Saves a new or edited document along one of three paths chosen in Save: a local offline file, an
 * attachment handed to forms, or a server upload. A server upload first asks the server for a name
 * suggestion and only then runs the uploader. The _isSaving flag is set under _writeLock so a
 * second tap cannot start another save, and each early return in Save clears it again. Dialog
 * callbacks call Save again once the user has picked a volume or accepted a warning.
 * BurnSignatures runs before content leaves the view model, and a finished save closes the view,
 * waits a second and, for requests not of type Others, hands control to the next queued URL
 * request.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// The view model for a new document.
    /// </summary>
    public partial class NewDocumentViewModel : ContentViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        protected virtual async void Save()
        {
            // When uploads are limited to Wi-Fi and the device is on a network but not on Wi-Fi,
            // the save stops before the duplicate guard and a dialog offers the settings page.
            // With no network at all, this check does not fire.
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UploadUsingWifiOnly && !Mvx.IoCProvider.Resolve<IDeviceUtil>().IsWifiConnected && Mvx.IoCProvider.Resolve<IDeviceUtil>().IsNetworkConnected)
            {
                ShowDialogForUsingDataWithWifiOnly();
                return;
            }
            // Cleared here so that Finish later refreshes the folder listing, which it skips while
            // mulitfile is true.
            mulitfile = false;

            // Clicking done twice will cause duplicate save
            lock (_writeLock)
            {
                // The check and the set happen under one lock, so of two quick taps only the first
                // passes and the second returns without doing anything.
                if (_isSaving)
                {
                    return;
                }
                _isSaving = true;
            }

            // Local and forms saves complete inside the awaited call, so the flag can be cleared
            // straight after. Neither needs a volume or the server name check.
            if (IsLocalFile)
            {
                await SaveToOffline();
                _isSaving = false;
                return;
            }

            if (IsOpenedFromForms)
            {
                await SaveToForms();
                _isSaving = false;
                return;
            }

            // A volume with key zero or below, or with a blank name, counts as unset. The flag is
            // cleared here so that the Save call made from the picker callback is not stopped by
            // the guard.
            if (_newDocument.Volume.Key <= 0 || string.IsNullOrWhiteSpace(_newDocument.Volume.Value))
            {
                ShowDisplayVolumeError(Strings.MSG_SELECT_VOLUME, (result) =>
                {
                    // Canceling the picker leaves the volume unset and nothing is saved; the user
                    // has to tap save again.
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    _newDocument.Volume = new KeyValuePair<int, string>(result.SelectedItem.ItemId, result.SelectedItem.ItemText);
                    RaisePropertyChanged(() => VolumeName);
                    Save();
                });
                _isSaving = false;
                return;
            }

            // The read-only warning for note-taking documents is shown once. Accepting it records
            // that it was shown and runs Save again, which then skips this branch. Canceling
            // leaves the setting unset, so the warning comes back on the next save.
            if (IsNoteTaking && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonCanReplaceEdoc && !Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasShownReadOnlyTextDocWarning)
            {
                DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_WARNING, ShowTitle = false, Message = Strings.MSG_WARNING_TEXT_DOC_READ_ONLY }, (result) =>
                {
                    if (!result.IsCanceled)
                    {
                        Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.HasShownReadOnlyTextDocWarning = true;
                        Save();
                    }
                });
                _isSaving = false;
                return;
            }

            // The trimmed name is written back to the property, so StartUpload sends the trimmed
            // value, e.g. "  Notes " becomes "Notes". A name of only spaces trims to empty and is
            // rejected below.
            DocumentName = DocumentName.Trim();

            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                ShowError(Strings.MSG_NEW_DOC_EMPTY_NAME);
                _isSaving = false;
                return;
            }

            // Geo-location is copied into the metadata only when a location was picked. Without
            // one, the metadata keeps whatever it already held.
            if (NewDocLocation != null)
            {
                _newDocument.Metadata.SetGeoLocation(NewDocLocation, NewDocLocationDescription);
                RaisePropertyChanged(() => NewDocLocationDescription);
            }

            // An analytics event is tracked only on cloud connections with the setting on. The
            // location counts as default when its description matches an entry in LocationList or
            // equals the current address; any other description is reported as user picked.
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                if (LocationList.Exists(item => item.ItemText == this.NewDocLocationDescription) || this.CurrentLocationAddress == this.NewDocLocationDescription)
                {
                    properties.Add("Type", "Default location");	
                }
                else
                {
                    properties.Add("Type", "User picked location");
                }
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "AddedDocLocation", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }

            // The indicator is stopped in StartUpload's callback on a name conflict or a service
            // error, and also in Finish.
            StartIndicating();

            // When a background helper is registered, StartUpload is wrapped by it; otherwise
            // StartUpload runs directly on the calling thread.
            if (Mvx.IoCProvider.CanResolve<IBackgroundUtil>())
            {
                Mvx.IoCProvider.Resolve<IBackgroundUtil>().RunActionBackgroundSafe(() =>
                {
                    StartUpload();
                });
            }
            else
            {
                StartUpload();
            }
        }

        private void StartUpload()
        {
            // Asks the server for a name for the new document in the target folder, with
            // autoRename on. A suggestion that differs from DocumentName means the name is already
            // taken.
            var nfnswebservice = new NewFolderNameSuggestionWS()
            {
                RequestData = new NewFolderNameSuggestionRequest
                {
                    parentFolderID = _newDocument.LocationFolder.Entity.EntryID,
                    newFolderName = DocumentName,
                    autoRename = true,
                }
            };

            nfnswebservice.AddResponseCallback(new ResponseCallBack<NewFolderNameSuggestionResponse>(async (wsResult) =>
            {
                if (!wsResult.HasError)
                {
                    // The save goes on if the names match, or if the existing item is under
                    // version control and SaveAsNewVersion is set. Otherwise, saving "Report"
                    // where a plain "Report" exists shows the conflict error and puts the
                    // suggestion into DocumentName for the next attempt. A version-controlled
                    // clash without SaveAsNewVersion shows the version dialog instead.
                    if (wsResult.ResponseData.NewFolderNameSuggestion != DocumentName && (!wsResult.ResponseData.IsUnderVersionControl || !_newDocument.SaveAsNewVersion))
                    {
                        StopIndicating();
                        if (wsResult.ResponseData.IsUnderVersionControl)
                        {
                            ShowVersionControlMessageDialog(wsResult.ResponseData.NewFolderNameSuggestion);
                        }
                        else
                        {
                            ShowError(string.Format(Strings.MSG_NEW_DOC_NAME_EXIST, DocumentName));
                            DocumentName = wsResult.ResponseData.NewFolderNameSuggestion;
                        }
                        _isSaving = false;
                        return;
                    }

                    // Note-taking text is fetched as RTF from the editor just before upload, so
                    // the uploaded content holds the latest edits.
                    if (_newDocument.HasEdoc && IsNoteTaking)
                    {
                        Edoc.UploadContent = await GetRtfStringAction();
                    }

                    // Signatures are burned into the content before the uploader reads the files.
                    await BurnSignatures();

                    // StartUpload does not clear _isSaving on this path, so a repeated tap is
                    // still refused while the uploader runs.
                    _newDocument.Uploader?.Save();
                }
                else
                {
                    // On a service error only the indicator stops. Clearing the flag lets the user
                    // tap save again.
                    StopIndicating();
                    _isSaving = false;
                }
            }));

            // The callback is attached before sending, so the response has a handler.
            nfnswebservice.Send();
        }

        /// <summary>
        /// Flattens signatures into the content. For each image, any earlier burned copy is deleted
        /// first, and an image with signatures gets a new cached file holding the burned result.
        /// The image branch takes priority; the edoc branch runs only when there are no images, the
        /// edoc can be signed and it has signatures.
        /// </summary>
        private async Task BurnSignatures()
        {
            if (HasImage)
            {
                foreach (var image in _newDocument.Images)
                {
                    if (!string.IsNullOrWhiteSpace(image.BurnedSignatureFileLocation))
                    {
                        // The old file is deleted and its path cleared even when the image no
                        // longer has signatures, so a stale burned copy is not used.
                        Mvx.IoCProvider.Resolve<IFileCacheManager>().RemoveFileAtLocation(image.BurnedSignatureFileLocation, true);
                        image.BurnedSignatureFileLocation = null;
                    }

                    if (image.Signatures.Count > 0)
                    {
                        var imageBytes = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().BurnSignature(image);

                        //// Save this bitmap to a file.
                        var request = new FileCacheRequest(0, FileCacheType.Upload, DateTime.Now.Ticks.ToString());
                        // The current tick count serves as the cache key, giving each burned file
                        // its own name.
                        var savedFile = await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(request, imageBytes);

                        image.BurnedSignatureFileLocation = savedFile.Path;
                        image.IsSignatureBurned = true;
                    }
                }
            }
            else if (HasEdoc && CanBeSigned && Edoc.Signatures.Count > 0)
            {
                var pdfUtil = Mvx.IoCProvider.Resolve<IPdfUtil>();
                // The PDF is changed in place at its native path, so its signature list is cleared
                // afterwards to keep the next save from burning them again. Clearing the list and
                // raising the change run on the main thread because both touch bound UI.
                var filePath = Mvx.IoCProvider.Resolve<IMvxFileStore>().NativePath(Edoc.LocalLocation);

                await pdfUtil.BurnSignatures(filePath, Edoc.PdfPassword, Edoc.Signatures);

                Edoc.IsSignatureBurned = true;

                InvokeOnMainThread(() =>
                {
                    Edoc.Signatures.Clear();

                    RaisePropertyChanged(() => Edoc);
                });
            }
        }

        /// <summary>
        /// Completes a server save. It sets progress to 100 and scrolls the listing to the new row
        /// when there is one. It unlocks the entry when the document has neither pages nor an edoc,
        /// and refreshes the folder listing unless mulitfile is set. It then finishes the document
        /// in the manager, and a toast appears unless the sender is a NewDocumentAsyncUploader.
        /// </summary>
        private async Task Finish(object sender = null)
        {
            unsubscribelistener = true;
            if (_progressViewModel != null)
            {
                _progressViewModel.Progress = 100;
            }
            StopIndicating();

            // A null row number, or a negative one, means there is no row to scroll to.
            if (_newDocument.RowNumber != null && _newDocument.RowNumber >= 0)
            {
                Messenger.Publish(new ScrollFolderListingMessage(this) { FolderEntryId = _newDocument.LocationFolder.Entity.EntryID, RowNum = _newDocument.RowNumber.Value });
            }

            if (!HasPage && !_newDocument.HasEdoc)
            {
                var entry = Mvx.IoCProvider.Resolve<IEntryManager>().GetEntry(this._newDocument.DocumentId, null);
                entry.OrininalUnLockEntry(null);
            }

            if (!mulitfile)
                Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(_newDocument.LocationFolder.Entity.EntryID), null);
            await _newDocumentManager.FinishNewDocumentAsync();

            // A null sender or any other sender shows the toast; only an uploader sender
            // suppresses it.
            if (sender == null || !(sender is NewDocumentAsyncUploader) )
            {
                ShowToast(string.Format((_newDocument.SaveAsNewVersion ? Strings.MSG_CREATING_DOCUMENT_AS_NEW_VERSION : Strings.MSG_CREATING_DOCUMENT), DocumentName), ToastType.Add);
            }
            // For an image document with no edoc and a paused upload queue, the Wi-Fi dialog is
            // shown and the view is not closed here.
            if (!_newDocument.HasEdoc && 
                _newDocument.ImageCount > 0 &&
                Mvx.IoCProvider.Resolve<IUploadQueueManager>().IsPaused)
            {
                ShowDialogForUsingDataWithWifiOnly();
            }else
                OnCloseView();

            // The next queued request is handled only after a one-second pause that follows the
            // close.
            await Task.Delay(1000);

            // If we get to the view model for saving document, it is for sure that the session manager is able to start revisit the view model stack.
            // If the request type is not others, it means that folder router or order document or import document router is invoked, no need to handle next request
            if (Request.RequestType != ImportContextType.Others)
            {
                UrlViewModel.HandleNextRequest();
            }
        }

        private void ShowDialogForUsingDataWithWifiOnly()
        {
            // The OK button opens the settings screen. Neither answer restarts the save, so the
            // user has to save again later.
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(new MessageDialogViewModel
            {
                Title = Strings.UI_UPLOAD,
                Message = Strings.MSG_NO_WIFI_TO_UPLOAD,
                OKText = Strings.UI_SETTINGS,
                CancelText = Strings.UI_CANCEL
            }, (result) =>
            {
                if (!result.IsCanceled)
                {
                    NavigatePublic<SettingsViewModel,ContentViewModelParameter>(new ContentViewModelParameter
                    {
                        StackType = ViewModelStackType.Setting,
                        HighlightedGroupId = -1,
                        HighlightedChildId = -1
                    }, null);
                }
            });
            // The pending URL request is cleared once ShowDialog returns, whatever the user's
            // answer.
            UrlViewModel.ClearReq();
        }

        /// <summary>
        /// Saves to local storage in one of two ways. An opened offline file is renamed if needed,
        /// then updated with changed edoc content or with per-image diffs. A new offline file is
        /// created under _offlineFileSavedParentId from the images or the edoc. A name clash stops
        /// the save and puts the suggested name into DocumentName; on success the active document
        /// is discarded, the view closes and a listing refresh is published.
        /// </summary>
        private async Task SaveToOffline()
        {
            DocumentName = DocumentName.Trim();

            if (string.IsNullOrWhiteSpace(DocumentName))
            {
                ShowError(Strings.MSG_NEW_DOC_EMPTY_NAME);
                return;
            }

            // The validator combined with __invalidCharactersRegex does not work in Android,
            // so we have to have this logic here
            if (DocumentName.Contains(@"\"))
            {
                // Only the backslash is checked here; other characters are left to the validator.
                ShowError(Strings.MSG_ENTRY_NAME_INVALID);
                return;
            }

            // Burning happens before the name checks, so the burned files already exist even when
            // a clash then stops the save.
            await BurnSignatures();

            if (Request.IsOpeningOfflineFile)
            {
                // The stored name is compared first, so keeping the unchanged name never counts as
                // a clash.
                if (_offlineFileManager.GetFile(Request.OfflineFileId).Name != DocumentName)
                {
                    var suggestedName = _offlineFileManager.GetSuggestedName(0, DocumentName, false);
                    if (suggestedName != DocumentName)
                    {
                        StopIndicating();
                        ShowError(string.Format(Strings.MSG_NEW_DOC_NAME_EXIST, DocumentName));
                        DocumentName = suggestedName;
                        return;
                    }
                    _offlineFileManager.RenameFile(Request.OfflineFileId, DocumentName);
                }

                // Either Edoc or Image
                if (HasEdoc)
                {
                    if (IsLocalEdocChanged)
                    {
                        _offlineFileManager.UpdateDocumentContent(Request.OfflineFileId, Edoc.LocalLocation);
                        _offlineFileManager.ShowSaveToast(DocumentName);
                    }
                }
                else
                {
                    // CalculateImageDiffs marks each saved image as added, removed, or changed in
                    // content or in properties, and the loop applies each mark to the store. An
                    // image marked both content-changed and property-changed gets both updates.
                    CalculateImageDiffs(_newDocumentManager.ActiveNewDocument.SavedImages);

                    var hasContentChanged = false;

                    foreach (var savedImage in _newDocumentManager.ActiveNewDocument.SavedImages)
                    {
                        if (savedImage.IsAdded)
                        {
                            await _offlineFileManager.AddImageAsync(Request.OfflineFileId, savedImage);
                            hasContentChanged = true;
                        }
                        else if (savedImage.IsRemoved)
                        {
                            _offlineFileManager.RemoveImage(savedImage.ImageId);
                            hasContentChanged = true;
                        }
                        else
                        {
                            if (savedImage.IsContentChanged)
                            {
                                await _offlineFileManager.UpdateImageContentAsync(savedImage.ImageId, savedImage);
                                hasContentChanged = true;
                            }

                            if (savedImage.IsPropertyChanged)
                            {
                                _offlineFileManager.UpdateImageProperty(savedImage.ImageId, savedImage);
                                hasContentChanged = true;
                            }
                        }
                    }

                    // The diff list is emptied once it has been applied.
                    _newDocumentManager.ClearSavedImages();

                    // The toast appears only if at least one image was added, removed or changed.
                    if (hasContentChanged)
                    {
                        _offlineFileManager.ShowSaveToast(DocumentName);
                    }
                }
            }
            else if (Request.IsOfflineFile)
            {
                // For a new file, the name is checked against the files in the chosen parent
                // folder.
                var suggestedName = _offlineFileManager.GetSuggestedName(_offlineFileSavedParentId, DocumentName, false);
                if (suggestedName != DocumentName)
                {
                    StopIndicating();
                    ShowError(string.Format(Strings.MSG_NEW_DOC_NAME_EXIST, DocumentName));
                    DocumentName = suggestedName;
                    return;
                }

                if (_newDocument == null)
                    return;
                FileEntity newFile = null;
                // Images are used when there is no edoc. If neither branch runs, newFile stays
                // null and OfflineFileId becomes 0.
                if (!HasEdoc && Images != null)
                {
                    var processedImages = Images.Select(i=> (IProcessedImage)i).ToList();
                    newFile = await _offlineFileManager.CreateImageFileWithImagesAsync(_offlineFileSavedParentId, DocumentName, processedImages);

                    _offlineFileManager.ShowCreateDocumentToast(DocumentName);
                }else if (_newDocument.HasEdoc)
                {
                    newFile = _offlineFileManager.CreateDocumentFile(_offlineFileSavedParentId, DocumentName, Edoc);

                    _offlineFileManager.ShowCreateDocumentToast(DocumentName);
                }
                Request.OfflineFileId = newFile != null ? newFile.Id : 0;
            }

            _newDocumentManager.DiscardActiveNewDocument();
            OnCloseView();

            await Task.Delay(1000);

            // If we get to the view model for saving document, it is for sure that the session manager is able to start revisit the view model stack.
            // If the request type is not others, it means that folder router or order document or import document router is invoked, no need to handle next request
            if (Request.RequestType != ImportContextType.Others)
            {
                UrlViewModel.HandleNextRequest();
            }
            Messenger.Publish(new RefreshOfflineFileListingMessage(this));
        }

        /// <summary>
        /// Does the same offline save as SaveToOffline but without its checks. An empty name or a
        /// backslash is not rejected, and a clashing name is silently replaced by the suggestion.
        /// The view closes without the one-second pause and without handling the next request.
        /// </summary>
        private async Task SaveToOfflineWithRename()
        {
            DocumentName = DocumentName.Trim();
            await BurnSignatures();

            if (Request.IsOpeningOfflineFile)
            {
                if (_offlineFileManager.GetFile(Request.OfflineFileId).Name != DocumentName)
                {
                    // Here the suggestion is looked up under _offlineFileSavedParentId and applied
                    // directly in the rename.
                    DocumentName = _offlineFileManager.GetSuggestedName(_offlineFileSavedParentId, DocumentName, false);
                    _offlineFileManager.RenameFile(Request.OfflineFileId, DocumentName);
                }

                // Either Edoc or Image
                if (HasEdoc)
                {
                    if (IsLocalEdocChanged)
                    {
                        _offlineFileManager.UpdateDocumentContent(Request.OfflineFileId, Edoc.LocalLocation);
                        _offlineFileManager.ShowSaveToast(DocumentName);
                    }
                }
                else
                {
                    CalculateImageDiffs(_newDocumentManager.ActiveNewDocument.SavedImages);

                    var hasContentChanged = false;

                    foreach (var savedImage in _newDocumentManager.ActiveNewDocument.SavedImages)
                    {
                        if (savedImage.IsAdded)
                        {
                            await _offlineFileManager.AddImageAsync(Request.OfflineFileId, savedImage);
                            hasContentChanged = true;
                        }
                        else if (savedImage.IsRemoved)
                        {
                            _offlineFileManager.RemoveImage(savedImage.ImageId);
                            hasContentChanged = true;
                        }
                        else
                        {
                            if (savedImage.IsContentChanged)
                            {
                                await _offlineFileManager.UpdateImageContentAsync(savedImage.ImageId, savedImage);
                                hasContentChanged = true;
                            }

                            if (savedImage.IsPropertyChanged)
                            {
                                _offlineFileManager.UpdateImageProperty(savedImage.ImageId, savedImage);
                                hasContentChanged = true;
                            }
                        }
                    }

                    _newDocumentManager.ClearSavedImages();

                    if (hasContentChanged)
                    {
                        _offlineFileManager.ShowSaveToast(DocumentName);
                    }
                }
            }
            else if (Request.IsOfflineFile)
            {
                // The suggested name is taken as the final name without telling the user.
                DocumentName = _offlineFileManager.GetSuggestedName(_offlineFileSavedParentId, DocumentName, false);
                if (_newDocument == null)
                    return;
                FileEntity newFile = null;

                if (!HasEdoc && Images != null)
                {
                    var processedImages = Images.Select(i => (IProcessedImage)i).ToList();
                    newFile = await _offlineFileManager.CreateImageFileWithImagesAsync(_offlineFileSavedParentId, DocumentName, processedImages);

                    _offlineFileManager.ShowCreateDocumentToast(DocumentName);
                }
                else if (_newDocument.HasEdoc)
                {
                    newFile = _offlineFileManager.CreateDocumentFile(_offlineFileSavedParentId, DocumentName, Edoc);

                    _offlineFileManager.ShowCreateDocumentToast(DocumentName);
                }
                Request.OfflineFileId = newFile != null ? newFile.Id : 0;
            }

            _newDocumentManager.DiscardActiveNewDocument();
            OnCloseView();
            Messenger.Publish(new RefreshOfflineFileListingMessage(this));
        }

        /// <summary>
        /// Hands the document to forms as a single file entry: either the edoc's local file, or the
        /// first image after processing, with its content type and rotation. With neither, the
        /// entry is sent as constructed. The upload happens in the static
        /// StartUploadingFileToFormsAction; when that is null nothing is sent, but the document is
        /// still discarded and the view closed.
        /// </summary>
        private async Task SaveToForms()
        {
            await BurnSignatures();

            var file = new FileInfo();
            var uploads = new FileUploadedToForms();
            uploads.Files.Add(file);

            if (HasEdoc)
            {
                file.FileName = DocumentName;
                file.ContentPath = Edoc.LocalLocation;
                file.ContentType = Edoc.MimeType;
            }
            else if (_newDocument.Images != null && _newDocument.Images.Count > 0)
            {
                file.FileName = DocumentName;
                // Only the first image is sent; any further images are left out.
                file.ContentPath = await _imageProcessingService.GetProcessedImagePathAsync(_newDocument.Images[0]);
                file.ContentType = _newDocument.Images[0].ContentType;
                file.Degrees = (int)_newDocument.Images[0].Degrees;
            }

            NewDocumentViewModelRequest.StartUploadingFileToFormsAction?.Invoke(uploads);

            _newDocumentManager.DiscardActiveNewDocument();
            OnCloseView();

            await Task.Delay(1000);
            // If we get to the view model for saving document, it is for sure that the session manager is able to start revisit the view model stack.
            // If the request type is not others, it means that folder router or order document or import document router is invoked, no need to handle next request
            if (Request.RequestType != ImportContextType.Others)
            {
                UrlViewModel.HandleNextRequest();
            }
        }

        private void CancelUploadToForms()
        {
            OnCloseView();
        }

        private void ShowBlurWarning()
        {
            // The warning has only an OK button and no result callback.
            var muvm = new MessageDialogViewModel
            {
                Message = Strings.UI_IMAGE_BLUR_WARNING,
                ShowCancel = false,
                Title = Strings.UI_WARNING
            };

            DialogViewPresenter.ShowDialog(muvm);
        }

        /// <summary>
        /// Merges the current Images into the saved list in place. A saved entry whose id is still
        /// in Images is replaced by the current image object. Saved entries with no match are
        /// flagged removed and stay in the list, and current images with no saved match are flagged
        /// added and appended. For example, saved ids 1 and 2 with current ids 2 and 3 give the
        /// list 1 (removed), 2, 3 (added).
        /// </summary>
        private void CalculateImageDiffs(List<NewDocumentImage> images)
        {
            // With Images null nothing is marked, so the caller's loop finds no changes to apply.
            if (Images == null)
            {
                return;
            }

            for (var i = 0; i < images.Count; i++)
            {
#pragma warning disable S1854
                var image = images[i];
#pragma warning restore S1854
                var savedImage = Images.FirstOrDefault(m => m.ImageId == image.ImageId);

                if (savedImage != null)
                {
                    // A different image number or orientation marks a property change, e.g. moving
                    // an image from position 1 to position 2.
                    if (!(savedImage.ImageNumber == image.ImageNumber && savedImage.Orientation == image.Orientation))
                    {
                        savedImage.IsPropertyChanged = true;
                    }

                    // A new processing option or any signature marks a content change. A change of
                    // orientation alone counts as content only off Android; on Android it is just
                    // a property change.
                    if (savedImage.ProcessingOption != image.ProcessingOption || savedImage.Signatures.Count > 0
                        || (BaseApp.Platform != PlatformType.Android && savedImage.Orientation != image.Orientation))
                    {
                        savedImage.IsContentChanged = true;
                    }

                    images[i] = savedImage;
                }
                else
                {
                    image.IsRemoved = true;
                }
            }

            var imagesToBeAdded = new List<NewDocumentImage>();

            foreach (var image in Images)
            {
                // Runs after the first loop, so matched entries already hold the current objects.
                // A duplicate id in the saved list makes SingleOrDefault throw.
                var savedImage = images.SingleOrDefault(i => i.ImageId == image.ImageId);
                if (savedImage == null)
                {
                    image.IsAdded = true;
                    imagesToBeAdded.Add(image);
                }
            }

            // Added images are appended after the loop, so they follow every saved entry, removed
            // ones included.
            images.AddRange(imagesToBeAdded);
        }
    }
}
