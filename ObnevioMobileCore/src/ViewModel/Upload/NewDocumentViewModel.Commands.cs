/*
 * Drives the screen for editing a new document before upload, working on whichever document the
 * new-document manager holds as active when CommonInit runs. CommonInit hooks this view model to
 * the document's refresh, image, profile and metadata events, to the uploader's result events and
 * to signature messages, then builds the page view models; Dispose detaches most of these again.
 * Page changes go through SyncPages, which calls UpdatePages to replace the Pages list and then
 * keeps the current page index in range. GetImageExifData and FillInCurrentLocationAndMapOptions
 * both append to CoordinateList and LocationList together, so the coordinate entries line up with
 * their labels by index. Each command property builds a new MvxCommand on every read.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Forms;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Mvx = MvvmCross.Mvx;
using MvxCommand = MvvmCross.Commands.MvxCommand;
using MvxSubscriptionToken = MvvmCross.Plugin.Messenger.MvxSubscriptionToken;
using MvxLocationPermission = MvvmCross.Plugin.Location.MvxLocationPermission;
using MvxLocationPriority = MvvmCross.Plugin.Location.MvxLocationPriority;
using IMvxLocationWatcher = MvvmCross.Plugin.Location.IMvxLocationWatcher;
using MvxGeoLocation = MvvmCross.Plugin.Location.MvxGeoLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentUploader;
using MvvmCross.Navigation.EventArguments;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public partial class NewDocumentViewModel : ContentViewModel, MvvmCross.ViewModels.IMvxViewModel<NewDocumentViewModelRequest>
    {
        /// <summary>
        /// Reads the active document once and binds every handler to that instance. The uploader
        /// handlers are attached before InitUploaderAsync is awaited, so events raised during
        /// initialization already reach them. Pages are built only after the uploader is ready. For
        /// online documents without the Import feature, a dialog then cancels the document and
        /// closes the view.
        /// </summary>
        private async Task CommonInit()
        {
            BlurValueConstant = 300;

            // The token is kept so Dispose can unsubscribe from signature messages.
            _signatureUpdatedToken = Messenger.Subscribe<SignatureUpdateMessage>(SignatureUpdatedMessageReceived);

            _newDocument = _newDocumentManager.ActiveNewDocument;

            _newDocument.Refreshed += NewDocumentOnRefreshed;
            _newDocument.ImagesAdded += NewDocumentOnImagesAdded;
            // This is assigned, not added, so it replaces any earlier handler, and Dispose clears
            // it by setting null. The blur flag is only ever set here, never cleared, so switching
            // blur detection off keeps any pending recalculation request.
            _newDocument.ProfileUpdated = () =>
            {
                RaisePropertyChanged(() => ProcessingProfileSummaryString);
                if (_newDocument.Profile.BlurDetection != BlurDetection.Off)
                {
                    NeedCalculateBlurForAllImages = true;
                }
                RaisePropertyChanged(() => NeedCalculateBlurForAllImages);
                RaisePropertyChanged(() => ShouldShowImageBlurWarn);
                RaisePropertyChanged(() => ShouldShowImageBlurStrict);
            };

            // Only online documents track metadata refreshes, which feed the geolocation fields in
            // OnMetadataRefreshed.
            if(!_newDocument.IsOfflineFile)
            {
                _newDocument.Metadata.Refreshed += OnMetadataRefreshed;
            }
            
            if (_newDocument.Uploader != null)
            {
                _newDocument.Uploader.DocumentCreationSucceed += OnDocumentCreationSucceed;
                _newDocument.Uploader.DocumentCreationError += OnDocumentCreationError;
                _newDocument.Uploader.PdfPasswordError += OnPdfPasswordError;
                _newDocument.Uploader.UpdateMetadataFailed += OnUpdateMetadataFailed;
                _newDocument.Uploader.ExistNameError += OnExistNameError;
                _newDocument.Uploader.VolumeError += OnVolumeError;

                // Awaited only after all six uploader handlers are attached.
                await _newDocument.Uploader.InitUploaderAsync();
            }

            // Reset rebuilds the whole Pages list from Images and reloads every page image.
            SyncPages(CollectionChange.Reset, 0);
            if (!_newDocument.IsOfflineFile)
            {
                var resolver = Mvx.IoCProvider;
                if (!resolver.Resolve<IUserSettingsManager>().HasFeature(FeatureRight.Import))
                {
                    // The dialog has no cancel button, and its callback ignores the result: any
                    // dismissal cancels the new document and closes the view.
                    DialogViewPresenter.ShowDialog(
                   new MessageDialogViewModel()
                   {
                       Title = Strings.UI_ERROR,
                       Message = Strings.MSG_IMPORT_EDOC_NO_PERMISSION,
                       ShowCancel = false
                   },
                   new Action<MessageDialogResult>(
                         (MessageDialogResult ignore) =>
                         {
                             _newDocumentManager.CancelNewDocument();
                             OnCloseView(false);
                         }
                         )
                      );
                }
            }

            // ProfileUpdated only reacts to later profile changes, so this check covers a
            // blur-detecting profile that is already set when the screen opens.
            if (this._newDocument != null && this._newDocument.Profile != null && this._newDocument.Profile.BlurDetection != BlurDetection.Off)
            {
                NeedCalculateBlurForAllImages = true;
            }
        }

        /// <summary>
        /// Copies the metadata geometry into the view's location only when it is a non-empty
        /// Point2D, and leaves the location untouched for other geometries. The tuple is built as
        /// (Y, X), latitude first, matching the order GetImageExifData uses: a point with X = 13.4
        /// and Y = 52.5 becomes (52.5, 13.4). The lock serializes this with any other code that
        /// locks on the same instance.
        /// </summary>
        private void OnMetadataRefreshed(object sender, EventArgs e)
        {
            lock(this)
            {
                var p = _newDocument.Metadata?.Properties;
                if(p != null)
                {
                    if (p.GeometryObject is Point2D point && !point.IsEmpty)
                    {
                        NewDocLocationDescription = _newDocument.Metadata.Properties.GeometryText;
                        RaisePropertyChanged(() => NewDocLocationDescription);
                        NewDocLocation = new Tuple<double, double>(point.P.Y, point.P.X);
                        RaisePropertyChanged(() => CanClearGeolocation);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the description to the prompt text, then proceeds only for online documents
        /// without a location image and with a location provider. Each image whose latitude and
        /// longitude strings both parse, and whose coordinates have not been seen yet, is
        /// reverse-geocoded in turn. Only the first image (i == 0) can become the document
        /// location, and only when Apple Maps is not the provider. If that image lacks parsable
        /// coordinates, no image sets the location.
        /// </summary>
        public async Task GetImageExifData()
        {
            NewDocLocationDescription = Strings.UI_SET_LOCATION;
            RaisePropertyChanged(() => NewDocLocationDescription);
            if (_newDocument.LocationImage == null && _locationApiProvider != null && !_newDocument.IsOfflineFile)
            {
                var imagesWithLocation = new List<NewDocumentImageLocationWrapper>();
                for (int i = 0; i < _newDocument.Images.Count; i++)
                {
                    var image = _newDocument.Images[i];
                    // Duplicates are matched by exact equality of the parsed doubles, and the
                    // first page wins. If pages 1 and 3 share coordinates, only the "page 1" entry
                    // is added.
                    if (double.TryParse(image.Latitude, out double latitude) && double.TryParse(image.Longitude, out double longitude) && !imagesWithLocation.Exists(im => im.Latitude.Equals(latitude) && im.Longtitude.Equals(longitude)))
                    {
                        var point = new Tuple<double, double>(latitude, longitude);

                        // This is the special case of image location service being unknown
                        // So we just grab the most recent known location
                        if(latitude == 0 && longitude == 0 && CurrentLocation != null)
                        {
                            point = CurrentLocation;
                        }

                        // Each lookup is awaited in sequence, so the pages are geocoded one after
                        // another and the list order follows page order.
                        var address = await _locationApiProvider?.DoAddressSearchAsync(point);
                        // The document location and the metadata come only from index 0, never
                        // from later images.
                        if (i == 0 && !UsingAppleMaps)
                        {
                            NewDocLocation = point;
                            NewDocLocationDescription = address ?? Strings.UI_SET_LOCATION;
                            RaisePropertyChanged(() => NewDocLocationDescription);
                            RaisePropertyChanged(() => CanClearGeolocation);

                            // Writes the chosen point and label into the metadata so they travel
                            // with the document.
                            _newDocument.Metadata?.SetGeoLocation(NewDocLocation, NewDocLocationDescription);
                        }

                        // The wrapper keeps the parsed coordinates, not a substituted current
                        // location. Its description joins the raw strings with UI_PAGE and a
                        // 1-based page number, so i = 1 gives "lat,long (UI_PAGE 2)".
                        imagesWithLocation.Add(new NewDocumentImageLocationWrapper(image)
                        {
                            Latitude = latitude,
                            Longtitude = longitude,
                            Description = string.Format("{0},{1} ({2} {3})", image.Latitude, image.Longitude, Strings.UI_PAGE, i + 1)
                        });

                        // A coordinate and its label are added together and only when an address
                        // came back, which keeps the two lists index-aligned.
                        if (address != null)
                        {
                            CoordinateList.Add(point);
                            LocationList.Add(new ListPickerDialogItem()
                            {
                                ItemText = string.Format("{0} ({1} {2})", address, Strings.UI_PAGE, i + 1)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The picker-close message goes out before the images are disposed. The base close is
        /// marshalled to the main thread, while the disposal runs on the calling thread.
        /// </summary>
        protected override void OnCloseView(bool silent = false, bool isLogOut = false)
        {
            Messenger.Publish(new PhotoPickerCloseMessage(this));
            DisposeAllImages();
            InvokeOnMainThread(() => base.OnCloseView(silent, isLogOut));
        }

        /// <summary>
        /// This overload, used for navigation close events, disposes the images but publishes no
        /// picker-close message.
        /// </summary>
        protected override void OnCloseView(CloseViewEventArgs e)
        {
            DisposeAllImages();
            InvokeOnMainThread(() => base.OnCloseView(e));
        }

        /// <summary>
        /// Edoc and Images return null without a document, but the getters below dereference
        /// _newDocument directly and assume it is set.
        /// </summary>
        public Edoc Edoc
        {
            get
            {
                if (_newDocument == null)
                {
                    return null;
                }
                return _newDocument.Edoc;
            }
        }

        public List<NewDocumentImage> Images
        {
            get
            {
                if (_newDocument == null)
                {
                    return null;
                }
                return _newDocument.Images;
            }
        }

        public Entry ParentFolder
        {
            get
            {
                return _newDocument.LocationFolder;
            }
        }

        public string ProfileName
        {
            get
            {
                return _newDocument.Profile.Name;
            }
        }

        public string VolumeName
        {
            get
            {
                return _newDocument.Volume.Value;
            }
        }


        public string DocumentName
        {
            get
            {
                return _newDocument.DocumentName;
            }
            set
            {
                // Both the current name and the new value are trimmed, so both must be non-null. A
                // change that is only whitespace keeps SaveAsNewVersion: "Invoice " to "Invoice"
                // keeps it, while "Invoice" to "Receipt" clears it. Renaming back does not set the
                // flag again.
                if(this._newDocument.DocumentName.Trim() != value.Trim())
                {
                    this._newDocument.SaveAsNewVersion = false;
                }
                _newDocument.DocumentName = value;
                RaisePropertyChanged(() => DocumentName);
            }
        }

        public string DocumentParentFolderName
        {
            get
            {
                // Requires LocationFolder and its Entity to be set.
                return ParentFolder.Entity.Name;
            }
        }

        public string DocumentNameHint
        {
            get
            {
                return Strings.UI_DOCUMENT_NAME;
            }
        }

        public string ProcessingProfileSummaryString
        {
            get
            {
                return _newDocument.Profile.ToString();
            }
        }

        public bool HasProcessing
        {
            get
            {
                return !_newDocument.Profile.IsNone;
            }
        }

        /// <summary>
        /// The summary strings below return empty when their option is Off, and otherwise return
        /// the profile's own summary text.
        /// </summary>
        public string GenerateTextSummaryString
        {
            get
            {
                if (_newDocument.Profile.GenerateText != GenerateText.Off)
                {
                    return Strings.UI_PROFILE_GENERATE_TEXT_SUMMARY;
                }
                return string.Empty;
            }
        }

        public string AutoCropSummaryString
        {
            get
            {
                if (_newDocument.Profile.AutoCrop != AutoCrop.Off)
                {
                    return _newDocument.Profile.AutoCropSummaryString;
                }
                return string.Empty;
            }
        }

        public string ColorConversionSummaryString
        {
            get
            {
                if (_newDocument.Profile.ColorConversion != ColorConversion.Off)
                {
                    return _newDocument.Profile.ColorConversionSummaryString;
                }
                return string.Empty;
            }
        }

        public string CompressionSummaryString
        {
            get
            {
                if (_newDocument.Profile.Compression != Compression.Off)
                {
                    return _newDocument.Profile.CompressionSummaryString;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// A fresh command is built on every read, so no command state carries over between
        /// bindings.
        /// </summary>
        public ICommand ProfileCommand
        {
            get
            {
                return new MvxCommand(OpenProfileEditor);
            }
        }

        public ICommand LocationCommand
        {
            get
            {
                return new MvxCommand(OpenLocation);
            }
        }

        public ICommand LocationAndVolumeCommand
        {
            get
            {
                return new MvxCommand(OpenLocationAndVolume);
            }
        }

        public ICommand AddLocationCommand
        {
            get
            {
                return new MvxCommand(AddLocation);
            }
        }

        public ICommand EdocOptionsCommand
        {
            get
            {
                return new MvxCommand(OpenEdocOptions);
            }
        }

        public ICommand MetadataCommand
        {
            get
            {
                // Opens the metadata editor with an empty string argument.
                return new MvxCommand(()=> OpenMetadata(""));
            }
        }

        public ICommand PhotoCommand
        {
            get
            {
                return new MvxCommand(AddPhotos);
            }
        }

        public ICommand CameraCommand
        {
            get
            {
                return new MvxCommand(TakePhotos);
            }
        }

        public ICommand MoreOptionsCommand
        {
            get
            {
                return new MvxCommand(ShowMoreOptions);
            }
        }

        public ICommand ShareCommand
        {
            get
            {
                return new MvxCommand(Share);
            }
        }

        public ICommand UploadLocalCommand
        {
            get
            {
                return new MvxCommand(UploadLocal);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new MvxCommand(()=>Cancel());
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new MvxCommand(() => {
                    // When blur detection is on and some image is blurry, the user is asked first.
                    // In Warning mode OK is offered so the save can go ahead; in any other mode
                    // ShowOK is false. A canceled result stops the save. On both paths the local
                    // PDF command runs before Save.
                    if (_newDocument.Profile != null && _newDocument.Profile.BlurDetection != BlurDetection.Off && this.HasBlurryImage)
                    {
                        MessageDialogViewModel viewModel = new MessageDialogViewModel()
                        {
                            Title = Strings.UI_WARNING,
                            Message = (_newDocument.Profile.BlurDetection == BlurDetection.Warning ? Strings.UI_WARN_EXIST_BLURRY_IMAGE : Strings.UI_ERROR_EXIST_BLURRY_IMAGE),
                            ShowOK = (_newDocument.Profile.BlurDetection == BlurDetection.Warning ? true : false)

                        };
                        DialogViewPresenter.ShowDialog(viewModel, (MessageDialogResult result) =>
                        {
                            if(result.IsCanceled)
                            {
                                return;
                            }
                            SavePdfLocalCommand.Execute(null);
                            Save();
                        });
                    }
                    else
                    {
                        SavePdfLocalCommand.Execute(null);
                        Save();
                    }

                });
            }
        }

        public ICommand RotateCommand
        {
            get
            {
                return new MvxCommand(Rotate);
            }
        }

        public ICommand RearrangeCommand
        {
            get
            {
                return new MvxCommand(Rearrange);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new MvxCommand(Delete);
            }
        }

        public ICommand CancelUploadToFormsCommand
        {
            get
            {
                return new MvxCommand(CancelUploadToForms);
            }
        }

        public ICommand ShowBlurWarningCommand
        {
            get
            {
                return new MvxCommand(ShowBlurWarning);
            }
        }

        /// <summary>
        /// The document and uploader handlers are detached only when unsubscribelistener is true.
        /// The signature subscription and the location watcher are released in every case, and the
        /// watcher is stopped only if it was started.
        /// </summary>
        public override void Dispose()
        {
            if (_newDocument != null && unsubscribelistener)
            {
                _newDocument.Refreshed -= NewDocumentOnRefreshed;
                _newDocument.ImagesAdded -= NewDocumentOnImagesAdded;
                _newDocument.ProfileUpdated = null;
                if (_newDocument.Uploader != null)
                {
                    _newDocument.Uploader.DocumentCreationError -= OnDocumentCreationError;
                    _newDocument.Uploader.PdfPasswordError -= OnPdfPasswordError;
                    _newDocument.Uploader.DocumentCreationSucceed -= OnDocumentCreationSucceed;
                    _newDocument.Uploader.UpdateMetadataFailed -= OnUpdateMetadataFailed;
                    _newDocument.Uploader.ExistNameError -= OnExistNameError;
                    _newDocument.Uploader.VolumeError -= OnVolumeError;
                }
            }

            Messenger.Unsubscribe<SignatureUpdateMessage>(_signatureUpdatedToken);

            if (_locationWatcher.Started)
            {
                _locationWatcher.Stop();
            }

            base.Dispose();
        }

        /// <summary>
        /// Views opened from forms just close. When no user is logged in and the local repository
        /// uses a passcode, the document is discarded if offline authentication is missing or the
        /// request came from a search result. In every other case Back falls through to Cancel.
        /// </summary>
        public override void Back()
        {
            if (IsOpenedFromForms)
            {
                OnCloseView(false);
                return;
            }

            if (!Mvx.IoCProvider.Resolve<IUserSettingsManager>().LoggedIn && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode)
            {
                if (!Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated || Request.IsFromSearchResult)
                {
                    DiscardNewDocument();
                    return;
                }
            }

            Cancel();
        }

        /// <summary>
        /// Pages is replaced by a new list rather than changed in place. For ItemInserted the index
        /// only picks which image to wrap, and the new view model is appended at the end; an
        /// out-of-range index adds nothing. ItemRemoved expects the index to be valid in Pages.
        /// ItemChanged leaves Pages alone, but every case still reports the change with the index
        /// cast to uint.
        /// </summary>
        public void UpdatePages(CollectionChange collectionChange, int index)
        {
            switch (collectionChange)
            {
                case CollectionChange.ItemInserted:
                    if (index >= 0 && index < Images.Count)
                    {
                        var insertedPage = new NewDocumentImageViewModel(Images[index])
                        {
                            SelectSignatureCommand = SelectSignatureCommand
                        };
                        var pages = new List<NewDocumentImageViewModel>(Pages);
                        pages.Add(insertedPage);
                        Pages = pages;
                    }
                    break;
                case CollectionChange.ItemRemoved:
                    {
                        var pages = new List<NewDocumentImageViewModel>(Pages);
                        pages.RemoveAt(index);
                        Pages = pages;
                        break;
                    }
                case CollectionChange.Reset:
                    // Each page view model gets the shared signature command so pages can start
                    // signing.
                    Pages = Images.Select(image => new NewDocumentImageViewModel(image)
                    {
                        SelectSignatureCommand = SelectSignatureCommand
                    }).ToList();
                    break;
                case CollectionChange.ItemChanged:
                    break;
            }

            OnCollectionChanged(collectionChange, (uint)index);
        }

        /// <summary>
        /// Does nothing without a document. Otherwise it remembers the current page index, rebuilds
        /// the pages and clamps the index to the new count. For example, viewing index 4 of five
        /// pages and removing one leaves four pages, so index 4 becomes 3. With no pages left, a
        /// forms-opened view closes; otherwise the view returns to normal mode with no current
        /// page.
        /// </summary>
        protected void SyncPages(CollectionChange collectionChange, int index)
        {
            if (_newDocument == null)
            {
                return;
            }

            int currentPage = 0;
            if (CurrentPageNum > 0)
            {
                currentPage = CurrentPageNum;
            }

            UpdatePages(collectionChange, index);

            if (NumPages > 0)
            {
                if (currentPage >= NumPages)
                {
                    currentPage = NumPages - 1;
                }
                PageChangedCommand.Execute(Pages[currentPage]);
            }
            else
            {
                if (IsOpenedFromForms)
                {
                    OnCloseView(false);
                    return;
                }
                ViewMode = Mode.Normal;
                RaisePropertyChanged(() => CurrentPageString);
                PageChangedCommand.Execute(null);
            }

            // Button and ability states depend on the page count, so they are all re-announced
            // after every sync.
            RaisePropertyChanged(() => CanRearrange);
            RaisePropertyChanged(() => CanDelete);
            RaisePropertyChanged(() => CanRotate);
            RaisePropertyChanged(() => CanShare);
            RaisePropertyChanged(() => CanBeSigned);
            RaisePropertyChanged(() => ShouldShowReorderButton);
            RaisePropertyChanged(() => ShouldShowDeleteButton);
            RaisePropertyChanged(() => ShouldShowRotateButton);
            RaisePropertyChanged(() => ShouldShowShareButton);
            RaisePropertyChanged(() => ShouldShowSignatureButton);
            RaisePropertyChanged(() => ShouldShowProcessingButton);
            RaisePropertyChanged(() => ShouldShowImageProcessingOptionButton);

            // Reset reloads every page image, while an insert reloads only Pages[index].
            if (collectionChange == CollectionChange.Reset)
            {
                foreach (var page in Pages)
                {
                    ReloadPageImage(page);
                }
            }
            else if (collectionChange == CollectionChange.ItemInserted && index >= 0 && index < Pages.Count)
            {
                ReloadPageImage(Pages[index]);
            }
        }

        /// <summary>
        /// The spinner flag brackets a synchronous ReloadImage call, so it is cleared as soon as
        /// the reload returns.
        /// </summary>
        protected void ReloadPageImage(NewDocumentImageViewModel page)
        {
            if (page == null)
            {
                return;
            }
            page.ShouldShowLoadingSpinner = true;
            page.ReloadImage();
            page.ShouldShowLoadingSpinner = false;
        }

        private void OpenProfileEditor()
        {
            NavigatePublic<ProcessingProfileViewModel>(null);
        }

        /// <summary>
        /// Local files use their own picker. Otherwise the listing starts at the current location
        /// folder, or at the repository root when none is set. The listing is fetched sorted by
        /// name, given a parent and loaded from page 0 when not yet initialized, so the picker
        /// opens on loaded data. Only folders that allow creating documents are offered, and
        /// canceling keeps the current folder.
        /// </summary>
        private void OpenLocation()
        {
            if (IsLocalFile)
            {
                OpenLocalFileLocation();
                return;
            }

            var listingId = FolderListing.GetListingID(_newDocument.LocationFolder == null
                ? Mvx.IoCProvider.Resolve<IContextManager>().RootEntry.Entity.EntryID
                : _newDocument.LocationFolder.Entity.EntryID);

            var folderPicker = new FolderPickerDialogViewModel()
            {
                Action = FolderPickerAction.NewDoc,
                ProhibitedEntryIDs = null,
                RecursiveProhibitedEntryIDs = null,
                RequireCreateDocumentRight = true,
                RequireCreateFolderRight = false
            };

            var listing = Mvx.IoCProvider.Resolve<IEntryListingManager>().GetListing<FolderListing>(listingId, false, true, null, SortType.Name_Asc_Repo);
            if (listing.ParentEntry == null)
            {
                listing.ParentEntry = _newDocument.LocationFolder;
            }
            if (!listing.Initialized)
            {
                listing.DownloadPage(0);
            }

            folderPicker.Init(new EntryListingViewModelParameter()
            {
                ListingID = listingId,
                ShowDocument = true,
                ShowFolder = true
            });

            DialogViewPresenter.ShowDialog(folderPicker, (FolderPickerDialogResult result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }
                _newDocument.LocationFolder = result.Folder;
                RaisePropertyChanged(() => DocumentParentFolderName);
            });
        }

        private List<NewDocumentImageLocationWrapper> _imagesWithLocation { get; set; }
        public string NewDocLocationDescription { get; set; }
        public bool HasFilledInAddressSuggestions { get; set; }

        public bool CanClearGeolocation
        {
            get
            {
                // Clearing is offered only when a location is set and the document is not offline.
                return NewDocLocation != null && !IsOffline;
            }
        }

        /// <summary>
        /// Runs its body only once, because the flag is set at the end even when nothing was added.
        /// The current location is geocoded only when a map provider other than None is configured
        /// and a provider exists. Its list label is the fixed current-location text, not the
        /// address. The choose-from-map item has no coordinate, so LocationList gets one more entry
        /// than CoordinateList whenever Apple Maps is not in use.
        /// </summary>
        public async Task FillInCurrentLocationAndMapOptions()
        {
            if (!HasFilledInAddressSuggestions)
            {
                if (CurrentLocation != null)
                {
                    CurrentLocationAddress = Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.CurrentMapProvider != MapProviderType.None && _locationApiProvider != null ? await _locationApiProvider?.DoAddressSearchAsync(CurrentLocation) : null;
                    var dialogText = Strings.UI_CURRENT_LOCATION;
                    if (CurrentLocationAddress != null)
                    {
                        CoordinateList.Add(CurrentLocation);
                        LocationList.Add(new ListPickerDialogItem()
                        {
                            ItemText = dialogText
                        });
                    }
                }
                if(!UsingAppleMaps)
                {
                    LocationList.Add(new ListPickerDialogItem()
                    {
                        ItemText = Strings.UI_CHOOSE_FROM_MAP
                    });
                }
            }
            HasFilledInAddressSuggestions = true;
        }

        public Tuple<double, double> CurrentLocation { get; set; }
        public string CurrentLocationAddress { get; set; }
        public Tuple<double, double> NewDocLocation { get; set; }

        public bool IsOffline
        {
            get
            {
                return _newDocument.IsOfflineFile;
            }
        }

        /// <summary>
        /// A missing settings manager counts as None, so this is then false.
        /// </summary>
        public bool UsingAppleMaps => (Mvx.IoCProvider.Resolve<IUserSettingsManager>()?.CurrentMapProvider ?? MapProviderType.None) == MapProviderType.Apple;
    }
}
