/*
 * Turns user actions on the new-document screen into dialogs, navigation and edits of the active
 * document. Most handlers show a dialog through the dialog presenter and apply its result in a
 * callback or after an await. The result is written to _newDocument or _newDocumentManager, and
 * property-changed events are raised so bound views refresh. Navigation goes through
 * NavigatePublic and often passes the shared Request object, whose flags (IsAppending,
 * IsFromGallery, IsOpeningOfflineFile, IsInitiallyOpenedFromCamera) decide how later screens and
 * this one behave. Many handlers are async void, so callers start them without waiting for them to
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Obnevio.Mobile.Core.ViewModel;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Document;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.ViewModel.Metadata;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.Offline;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public partial class NewDocumentViewModel : ContentViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        /// <summary>
        /// Chooses between three routes for setting the document location, and returns at once with
        /// an error when no location API provider is configured.
        /// </summary>
        private async void AddLocation()
        {
            if (_locationApiProvider == null)
            {
                ShowError(Strings.MSG_ERROR_MAP_API_NOT_SET);
                return;
            }

            // With a single entry in LocationList, no picker is shown and the address screen opens
            // with no preset locations.
            if (LocationList.Count == 1)
            {
                // The license check is awaited before each address-screen navigation, but its
                // returned value is not read here, so navigation follows whatever it returns.
                await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter());
            }
            else if (UsingAppleMaps)
            {
                await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter
                {
                    Locations = JsonConvert.SerializeObject(new List<ListPickerDialogItem>(LocationList)),
                    Coordinates = JsonConvert.SerializeObject(new List<Tuple<double, double>>(CoordinateList))
                });
            }
            else
            {
                // The dialog's OK button is shown on every platform except iOS.
                var enableOK = BaseApp.Platform == PlatformType.iOS ? false : true;
                var result = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<ListPickerDialogResult<ListPickerDialogItem>>(new TextRadioListDialogViewModel
                {
                    Title = Strings.UI_LOCATION,
                    Message = " ",
                    ShowOK = enableOK,
                    Items = LocationList,
                    CanCancelFromOutside = false
                });

                // The choose-from-map entry opens an empty address screen; the null-conditional
                // access covers a result with no selected item.
                if (result.SelectedItem?.ItemText == Strings.UI_CHOOSE_FROM_MAP && !result.IsCanceled)
                {
                    await Mvx.IoCProvider.Resolve<IEsriUtil>().IsValidEsriLicense();
                    NavigatePublic<AddressViewModel, AddressViewModelParameter>(new AddressViewModelParameter());
                }
                else
                {
                    if (!result.IsCanceled)
                    {
                        // LocationList and CoordinateList are index-parallel, so picking item 2
                        // stores CoordinateList[2]. For the current-location entry, the resolved
                        // address replaces the label text when one is known.
                        NewDocLocation = CoordinateList[result.SelectedIndex];
                        NewDocLocationDescription = result.SelectedItem.ItemText == Strings.UI_CURRENT_LOCATION && !string.IsNullOrEmpty(CurrentLocationAddress) ? CurrentLocationAddress : LocationList[result.SelectedIndex].ItemText;
                        // The bound description and the clear-location state are refreshed, and
                        // then the same coordinate and description pair is stored in the document
                        // metadata.
                        RaisePropertyChanged(() => NewDocLocationDescription);
                        RaisePropertyChanged(() => CanClearGeolocation);
                        _newDocument.Metadata.SetGeoLocation(NewDocLocation, NewDocLocationDescription);
                    }
                }
            }
        }

        /// <summary>
        /// Each read of this property builds a new command. After the user confirms, the location
        /// is cleared, the placeholder text is restored and the metadata geolocation is reset;
        /// cancelling changes nothing.
        /// </summary>
        public ICommand ResetGeolocationCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    var resetQuestion = await Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialogAsync<MessageDialogResult>(
                        new MessageDialogViewModel
                        {
                            Title = Strings.UI_DELETE,
                            Message = Strings.UI_DELETE_LOCATION
                        });

                    if (!resetQuestion.IsCanceled)
                    {
                        NewDocLocation = null;
                        NewDocLocationDescription = Strings.UI_SET_LOCATION;
                        RaisePropertyChanged(() => NewDocLocationDescription);
                        RaisePropertyChanged(() => CanClearGeolocation);
                        _newDocument.Metadata.ResetGeoLocation();
                    }
                });
            }
        }

        /// <summary>
        /// Local files choose an offline folder, and every other document opens the repository
        /// location and volume screen.
        /// </summary>
        private void OpenLocationAndVolume()
        {
            if (IsLocalFile)
            {
                OpenLocalFileLocation();
            }
            else
            {
                NavigatePublic<LocationVolumeViewModel, ContentViewModelParameter>(new ContentViewModelParameter());
            }
        }

        /// <summary>
        /// Opens the same location screen but passes an error message for it to show.
        /// </summary>
        private void OpenLocationAndVolume(string errorMessage)
        {
            NavigatePublic<LocationVolumeViewModel, ContentViewModelParameter>(new ContentViewModelParameter
            {
                ErrorMessage = errorMessage
            });
        }

        /// <summary>
        /// The folder picker starts at the last folder chosen, and a confirmed result stores its
        /// FileId as the new parent folder. A null or cancelled result keeps the previous folder.
        /// </summary>
        private void OpenLocalFileLocation()
        {
            var OfflineFilePickerDialogViewModel = new OfflineFilePickerDialogViewModel { AllowMoveCopySelection = false };
            OfflineFilePickerDialogViewModel.Init(new OfflineFileListingViewModelParameter { ParentId = _offlineFileSavedParentId });
            DialogViewPresenter.ShowDialog(OfflineFilePickerDialogViewModel, (result) =>
            {
                if (result == null || result.IsCanceled)
                {
                    return;
                }
                _offlineFileSavedParentId = result.FileId;
            });
        }

        /// <summary>
        /// Volume errors are routed to the location screen together with their message.
        /// </summary>
        private void ShowDisplayVolumeError(string errorMessage, Action<ListPickerDialogResult<ListPickerDialogItem>> dialogCallback)
        {
            OpenLocationAndVolume(errorMessage);
        }

        /// <summary>
        /// The dialog is seeded with the current generate flags, and each option is hidden when the
        /// document says it is ignored. Cancelling leaves both flags unchanged.
        /// </summary>
        private void OpenEdocOptions()
        {
            DialogViewPresenter.ShowDialog(new EdocImportOptionsDialogViewModel
            {
                Title = Strings.UI_EDOC_IMPORT_OPTIONS,
                GenerateImages = _newDocument.GenerateImages,
                GenerateTexts = _newDocument.GenerateTexts,
                ShowGenerateImagesOption = !_newDocument.ShouldIgnoreGenerateImages,
                ShowGenerateTextsOption = !_newDocument.ShouldIgnoreGenerateTexts
            }, (result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                _newDocument.GenerateImages = result.GenerateImages;
                _newDocument.GenerateTexts = result.GenerateTexts;
            });
        }

        /// <summary>
        /// A snapshot of the metadata fields is taken before the fields screen opens, so the field
        /// values are captured as they stood before any edit made there.
        /// </summary>
        protected virtual void OpenMetadata(string err = "")
        {
            _newDocument.Metadata.Fields.TakeSnapshot();
            NavigatePublic(typeof(FieldsViewModel), new FieldsViewModelRequestParameter
            {
                EntryId = 0,
                ErrorMessage = err
            });
        }

        /// <summary>
        /// IsShowingContextMenu stops a second menu from opening. It is set before the dialog and
        /// cleared in the callback on any result, including a cancelled one.
        /// </summary>
        private void ShowMoreOptions()
        {
            if (IsShowingContextMenu) return;

            // Only actions whose Can or Should flag holds are added, so the menu can have anywhere
            // from zero to four entries.
            List<MenuListPickerDialogItem> items = new List<MenuListPickerDialogItem>();
            IsShowingContextMenu = true;

            if (CanDelete)
            {
                items.Add(new MenuListPickerDialogItem { ItemText = DeletePageText, ItemCommand = DeleteCommand });
            }

            if (ShouldShowLocationAndVolume)
            {
                items.Add(new MenuListPickerDialogItem { ItemText = LocationText, ItemCommand = LocationAndVolumeCommand });
            }

            if (CanUploadLocal)
            {
                items.Add(new MenuListPickerDialogItem { ItemText = SaveToRepositoryText, ItemCommand = UploadLocalCommand });
            }

            if (CanShare)
            {
                items.Add(new MenuListPickerDialogItem { ItemText = ShareText, ItemCommand = ShareCommand });
            }

            var dialog = new MenuListPickerDialogViewModel { Title = MoreOptionsMenuTitle, Items = items, CancelText = CancelText };
            Mvx.IoCProvider.Resolve<IDialogViewPresenter>().ShowDialog(dialog, result =>
            {
                IsShowingContextMenu = false;
                if (result != null && !result.IsCanceled)
                {
                    // The chosen entry runs its own command with a null parameter.
                    result.SelectedItem.ItemCommand.Execute(null);
                }
            });
        }

        /// <summary>
        /// Shows a progress dialog that cannot be cancelled, then builds the share on a thread-pool
        /// task and closes the dialog at the end of that task.
        /// </summary>
        private async void Share()
        {
            if (!CanShare)
            {
                return;
            }

            var token = DialogViewPresenter.ShowDialog(new ProgressDialogViewModel
            {
                CancelDisabled = true
            });

            await Task.Run(async () =>
            {
                if (HasEdoc)
                {
                    // The RTF text is fetched only for note-taking documents, so
                    // GetRtfStringAction must be set whenever IsNoteTaking is true.
                    var rtfString = IsNoteTaking ? await GetRtfStringAction() : null;
                    Mvx.IoCProvider.Resolve<IOpenEdocTask>().ShareByDetail(Edoc.MimeType, Edoc.Extension, Edoc.LocalLocation, DocumentName, false, string.Empty, false, rtfString);
                }
                else
                {
                    var images = new List<ImageEntity>();
                    // Each image's processed path is awaited in turn, so the shared list keeps
                    // page order and carries each page's coordinates.
                    foreach (var image in Images)
                    {
                        images.Add(new ImageEntity
                        {
                            Name = image.FileName,
                            Type = image.ContentType,
                            FullPath = await _imageProcessingService.GetProcessedImagePathAsync(image),
                            Latitude = image.Latitude,
                            Longitude = image.Longitude
                        });
                    }
                    Mvx.IoCProvider.Resolve<IOpenEdocTask>().ShareMultipleImages(images, DocumentName);
                }
                DialogViewPresenter.CloseDialog(token);
            });
        }

        protected bool IsLoggedIn { get { return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn; } }

        /// <summary>
        /// Local edits are saved, with a rename, before the upload starts, so the upload reads the
        /// saved offline file.
        /// </summary>
        private async void UploadLocal()
        {
            if (!CanUploadLocal) return;

            await SaveToOfflineWithRename(); // Save local changes first
            await DoUploadLocal();
        }

        /// <summary>
        /// Rebuilds an offline file as a new active document and opens a new NewDocumentViewModel
        /// in uploading mode under the root folder. A null file, or one that is neither an image
        /// file nor a document file, does nothing.
        /// </summary>
        private async Task UploadLocalFile(File file)
        {
            if (file == null)
            {
                return;
            }

            if (file.IsImageFile)
            {
                // Each page is copied into the upload cache with entry id -1 and keyed by its page
                // number, keeping the page's orientation and coordinates, with no image
                // processing.
                _newDocumentManager.CreateNewDocument(file.Entity.Name, false);
                var images = new List<NewDocumentImage>();
                foreach (var image in _offlineFileManager.GetImages(file.Entity.Id))
                {
                    images.Add(new NewDocumentImage
                    {
                        FileLocation = (await (Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new FileCacheRequest(-1, FileCacheType.Upload, image.PageNumber.ToString()), _offlineFileManager.ReadFile(image.FullPath), image.Name))).Path,
                        FileName = image.Name,
                        ContentType = image.Type,
                        ImageId = image.Id,
                        ImageNumber = image.PageNumber,
                        Orientation = image.Orientation,
                        Latitude = image.Latitude,
                        Longitude = image.Longitude,
                        ProcessingOption = ImageProcessingOption.None
                    });
                }

                // The images are added and the saved-image state is initialised before the new
                // screen opens, so that screen finds them in place.
                await _newDocumentManager.ActiveNewDocument.AddImagesAsync(images);
                _newDocumentManager.InitSavedImages();
                NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest
                {
                    ParentFolderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID,
                    SuggestedName = file.Entity.Name,
                    IsUploading = true
                });
            }
            else if (file.IsDocumentFile)
            {
                // The new document's edoc points at this view model's Edoc local location and MIME
                // type, so the existing local file is reused rather than copied.
                _newDocumentManager.CreateNewDocument(file.Entity.Name, false);
                var active = _newDocumentManager.ActiveNewDocument;
                active.HasEdoc = true;
                active.Edoc = new Edoc(null, Edoc.Extension, false, false, true)
                {
                    LocalLocation = Edoc.LocalLocation,
                    MimeType = Edoc.MimeType
                };

                NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest
                {
                    ParentFolderId = Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID,
                    SuggestedName = file.Entity.Name,
                    IsUploading = true
                });
            }
        }

        /// <summary>
        /// When the user is logged in, the upload runs at once. Otherwise the upload is stored in
        /// OfflineLoggedInAction with the file captured, and the login view is shown to run it
        /// later.
        /// </summary>
        private async Task DoUploadLocal()
        {
            var file = new File(_offlineFileManager.GetFile(Request.OfflineFileId));
            if (IsLoggedIn)
            {
                await UploadLocalFile(file);
                return;
            }

            Messenger.Publish(new CloseOfflineLoginViewMessage(this));
            Mvx.IoCProvider.Resolve<ILoginProfileManager>().OfflineLoggedInAction = async () =>
            {
                await UploadLocalFile(file);
            };

            ShowOfflineLoginViewModel();
        }

        /// <summary>
        /// The append and gallery flags are set on the shared Request before this view closes, so
        /// the album list, which receives the same Request, appends the chosen photos to this
        /// document.
        /// </summary>
        private void AddPhotos()
        {
            Request.IsAppending = true;
            Request.IsFromGallery = true;
            OnCloseView(false, false);
            NavigatePublic<AlbumListViewModel, NewDocumentViewModelRequest>(Request);
        }

        /// <summary>
        /// The flags are set before the permission check, but the view closes and the camera opens
        /// only when EnsureCameraPermission runs its callback.
        /// </summary>
        private void TakePhotos()
        {
            Request.IsAppending = true;
            Request.IsFromGallery = false;

            EnsureCameraPermission(() =>
            {
                OnCloseView(false, false);
                NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(Request);
            });
        }

        public Func<Task<string>> GetRtfStringAction { get; set; }
        public bool IsNoteTaking { get; set; }

        /// <summary>
        /// An offline file that is opened but unchanged is discarded without asking, and its image
        /// copies are deleted from disk. In every other case the user must confirm.
        /// </summary>
        protected virtual async void Cancel(bool isInProgress = false)
        {
            if (Request.IsOpeningOfflineFile && !IsLocalFileChanged)
            {
                foreach (var image in _newDocumentManager.ActiveNewDocument.Images)
                {
                    await _offlineFileManager.RemoveImageFromDiskAsync(image);
                }
                _newDocumentManager.DiscardActiveNewDocument();
                OnCloseView(false, false);
                return;
            }

            var cancelQuestion = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(
                new MessageDialogViewModel
                {
                    Title = Strings.UI_NEW_DOC_CANCEL_TITLE,
                    Message = Request.IsOpeningOfflineFile ? Strings.MSG_LOCAL_FILE_CANCEL : Strings.MSG_NEW_DOC_CANCEL,
                });

            if (cancelQuestion.IsCanceled)
            {
                // When the user declines to cancel while an edoc is still in progress, the
                // progress dialog is shown again.
                if (_newDocument.HasEdoc & isInProgress)
                {
                    OpenEdocProgressDialog();
                }
                return;
            }
            DiscardNewDocument();
        }

        /// <summary>
        /// Clears the apply-to-next-document setting first. Documents opened from offline files
        /// delete their images and are discarded, and all other documents are cancelled through the
        /// manager.
        /// </summary>
        private async void DiscardNewDocument()
        {
            await Mvx.IoCProvider.Resolve<INewDocumentManager>().ApplytoNextDocumentAsync(null);
            if (Request.IsOpeningOfflineFile)
            {
                foreach  (var image in _newDocumentManager.ActiveNewDocument.Images)
                {
                    await _offlineFileManager.RemoveImageFromDiskAsync(image);
                }
                _newDocumentManager.DiscardActiveNewDocument();
            }
            else
            {
                _newDocumentManager.CancelNewDocument();
            }

            // The target folder's listing is refreshed only for repository documents that did not
            // come from forms.
            if (!IsLocalFile && !Request.IsFromForms)
            {
                Mvx.IoCProvider.Resolve<IEntryListingManager>().RefreshListingsIfExist(FolderListing.GetListingID(_newDocument.LocationFolder.Entity.EntryID));
            }

            OnCloseView(false, false);
            await Task.Delay(1000); // Give some time for the view navigation animation to complete.
            // Requests of any type other than Others move on to the next queued URL request.
            if (Request.RequestType != ImportContextType.Others)
            {
                UrlViewModel.HandleNextRequest();
            }
            Mvx.IoCProvider.Resolve<ITaskManager>().RemovePrepareNum();
            // A flow that started from the camera reopens the camera with the append and gallery
            // flags reset, so the next capture starts a fresh document.
            if (Request.IsInitiallyOpenedFromCamera)
            {
                Request.IsAppending = false;
                Request.IsFromGallery = false;
                NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(Request);
            }
        }

        /// <summary>
        /// The page index is read inside the callback, at the moment of confirmation. The second
        /// argument to RemoveImage is false only for documents opened from offline files.
        /// </summary>
        protected virtual void Delete()
        {
            if (CurrentPage == null)
                return;

            DialogViewPresenter.ShowDialog(new MessageDialogViewModel { Title = Strings.UI_CONFIRM, Message = Strings.MSG_NEW_DOC_DELETE_PAGE },
                (result) =>
                {
                    if (result.IsCanceled)
                    {
                        return;
                    }

                    var pageIndex = CurrentPageNum;
                    _newDocument.RemoveImage(pageIndex, !Request.IsOpeningOfflineFile);
                    SyncPages(CollectionChange.ItemRemoved, pageIndex);
                    RaisePropertyChanged(() => ShouldShowImageProcessingOptionsButton);
                });
        }

        public virtual bool ShouldShowImageProcessingOptionsButton { get; set; }

        /// <summary>
        /// Rotates and reloads the current page, and sends a Segment tracking event only when
        /// connected to the cloud with Segment enabled.
        /// </summary>
        private void Rotate()
        {
            if (CurrentPage != null)
            {
                CurrentPage.Rotate();
                ReloadPageImage(CurrentPage);

                if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
                {
                    IDictionary<string, object> properties = new Dictionary<String, object>();
                    properties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    properties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    properties.Add("Option", "Rotated");
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "SetImageProcessingOptions", properties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                }
            }
        }

        /// <summary>
        /// The dialog uses 1-based numbers and Pages is 0-based. For example, with 5 pages and the
        /// current page at index 1, the dialog shows 2; entering 4 calls MoveImage(1, 3), moves the
        /// page view model from index 1 to index 3, syncs both indexes and makes Pages[3] current.
        /// Entering the same number does nothing.
        /// </summary>
        private void Rearrange()
        {
            if (CurrentPage == null || NumPages <= 1)
            {
                return;
            }

            var fromPageNumber = CurrentPageNum;
            DialogViewPresenter.ShowDialog(new NumberBoxDialogViewModel
            {
                Title = Strings.UI_REARRANGE_PICKER_TITLE,
                MinValue = 1,
                MaxValue = NumPages,
                Number = fromPageNumber + 1
            }, (result) =>
            {
                if (result.IsCanceled || fromPageNumber == result.Number - 1)
                {
                    return;
                }

                if (_newDocument.MoveImage(fromPageNumber, result.Number - 1))
                {
                    NewDocumentImageViewModel pageModel = Pages[fromPageNumber];
                    Pages.RemoveAt(fromPageNumber);
                    Pages.Insert(result.Number - 1, pageModel);
                }
                SyncPages(CollectionChange.ItemChanged, fromPageNumber);
                SyncPages(CollectionChange.ItemChanged, result.Number - 1);
                CurrentPage = Pages[result.Number - 1];
                OnRearrangeDone();
            });
        }

        /// <summary>
        /// Yes marks the document to be saved as a new version and saves again, and No restores the
        /// name to newDocName.
        /// </summary>
        private void ShowVersionControlMessageDialog(string newDocName)
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel
            {
                Message = Strings.UI_NEW_DOCUMENT_VERSION_MESSAGE,
                Title = Strings.UI_WARNING,
                OKText = Strings.UI_YES,
                CancelText = Strings.UI_NO
            }, (result) =>
            {
                if (!result.IsCanceled)
                {
                    // Saves as a new version
                    _newDocument.SaveAsNewVersion = true;
                    Save();
                }
                else
                {
                    DocumentName = newDocName;
                }
            });
        }

        /// <summary>
        /// Edoc documents that are neither audio nor note-taking skip the rename dialog and save
        /// directly.
        /// </summary>
        protected virtual void EditName()
        {
            if (_newDocument.HasEdoc && !Request.IsAudio && !IsNoteTaking)
            {
                Save();
                return;
            }

            DialogViewPresenter.ShowDialog(new TextboxDialogViewModel
            {
                Title = Strings.UI_RENAME,
                Hint = Strings.UI_ENTRY_NAME,
                Text = DocumentName,
                EmptyErrorMessage = Strings.MSG_EMPTY_ENTRY_NAME
            }, (result) =>
            {
                if (result != null && !result.IsCanceled)
                {
                    // The trimmed text is written back into the result and becomes the document
                    // name before the save.
                    DocumentName = result.Text = result.Text.Trim();
                    Save();
                }
            });
        }
    }
}
