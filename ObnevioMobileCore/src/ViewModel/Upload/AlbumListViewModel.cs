/*
 * Shows the device gallery as one flat list of album header rows and preloaded photo rows, and
 * tracks which photos are selected across all albums. On confirm, it copies the bytes of the
 * selected photos into the upload file cache and appends them to the shared
 * CameraViewModel.CurrentSelection, then hands off to the preview or document step. The request
 * stored by Prepare drives most branches (single-select, forms, appending, offline) and is passed
 * along on navigation. The constructor loads albums and subscribes to close messages before
 * Prepare runs, and Dispose removes those subscriptions. Initialize then sends one analytics event
 * chosen by the request flags.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class AlbumListViewModel : PhotoPickerViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        /// <summary>
        /// Resolved once at construction and used for loading albums, reading and clearing the
        /// selection, and fetching photo bytes.
        /// </summary>
        private readonly IGalleryProxy _galleryProxy = Mvx.IoCProvider.Resolve<IGalleryProxy>();

        /// <summary>
        /// Set by Prepare and null until then. Back, Confirm and the LastSelected setter read it
        /// without a null check, so they rely on Prepare having run.
        /// </summary>
        private NewDocumentViewModelRequest _request;

        private List<Album> _albums;

        private MvxSubscriptionToken _photoListCloseMessageToken;
        private MvxSubscriptionToken _photoPreviewMessageToken;
        private MvxSubscriptionToken _closeAlbumViewMessageToken;

        public string Title { get; set; }

        /// <summary>
        /// Counts selected photos across each album's full Photos list, not only the preloaded rows
        /// that are shown. A null album or a null Photos list adds nothing. For example, 2 selected
        /// in one album and 1 in another gives 3.
        /// </summary>
        public int NumSelected
        {
            get
            {
                if (Albums == null)
                {
                    return 0;
                }

                int count = 0;
                foreach (Album album in Albums)
                {
                    if (album != null && album.Photos != null)
                    {
                        count += album.Photos.Count(p => p.IsSelected);
                    }
                }

                return count;
            }
        }

        public string NumSelectedString
        {
            get
            {
                return NumSelected.ToString();
            }
        }

        /// <summary>
        /// Computed on every read and has no setter, so bindings only see a change when UpdateUI
        /// raises it.
        /// </summary>
        public bool ShouldShowConfirmButton
        {
            get
            {
                return NumSelected > 0;
            }
        }

        public List<Album> Albums
        {
            get
            {
                return _albums;
            }

            // Rebuilds the flat list: each album adds a header row with no photo, named "Name
            // (Count)", followed by one row per preloaded photo. For example, an album "Camera"
            // with Count 120 and 3 preloaded photos adds 4 entries. Clearing first keeps a
            // reassignment from duplicating rows.
            set
            {
                _albums = value;

                // Regenerate data list
                PhotoHeaderViewModels.Clear();

                if (_albums != null)
                {
                    foreach (Album album in _albums)
                    {
                        Photo photo = null;
                        PhotoHeaderViewModels.Add(new PhotoHeaderViewModel(photo) { HeaderName = string.Format("{0} ({1})", album.Name, album.Count), IsHeader = true });
                        foreach (Photo p in album.PreloadedPhotos)
                        {
                            PhotoHeaderViewModels.Add(new PhotoHeaderViewModel(p) { HeaderName = album.Name });
                        }
                    }
                }

                // The flat list is changed in place rather than replaced, so it is raised
                // explicitly as well as Albums.
                RaisePropertyChanged(() => Albums);
                RaisePropertyChanged(() => PhotoHeaderViewModels);
            }
        }

        public bool ShouldSingleSelect
        {
            get
            {
                return _request != null && _request.ShouldSingleSelect;
            }
        }

        /// <summary>
        /// Created once in the constructor and only mutated afterwards. Header rows and photo rows
        /// are interleaved, and row positions are what IsLastPhotoCell and the Windows branch of
        /// LastSelected index into.
        /// </summary>
        public List<PhotoHeaderViewModel> PhotoHeaderViewModels
        {
            get; private set;
        }

        /// <summary>
        /// Each read builds a new command. isLeaving is true, so the selection is cleared once the
        /// callback has run.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new MvxCommand(()
                    => Confirm(ShowPreviewOrNewDocumentView, true));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new MvxCommand(Back);
            }
        }

        /// <summary>
        /// Opens the photo list for the tapped album. SelectedPhotoCount counts selections in every
        /// other album and excludes this one. For example, 2 selected in album A and 1 in album B
        /// gives 2 when B is tapped. Without a request, a bare request is built that does not carry
        /// single-select.
        /// </summary>
        public ICommand AlbumClickedCommand
        {
            get
            {
                return new MvxCommand<Album>((album) =>
                {
                    PhotoListViewModelRequest request;
                    if (_request != null)
                    {
                        request = new PhotoListViewModelRequest(_request);
                        request.ShouldSingleSelect = _request.ShouldSingleSelect;
                        request.AlbumId = album.Id;
                        request.SelectedPhotoCount = GetSelectedPhotoCount(album.Id);
                    }
                    else
                    {
                        request = new PhotoListViewModelRequest();
                        request.AlbumId = album.Id;
                        request.SelectedPhotoCount = GetSelectedPhotoCount(album.Id);
                    }

                    NavigatePublic<PhotoListViewModel, PhotoListViewModelRequest>(request);
                });
            }
        }

        /// <summary>
        /// Opens a single-photo preview only when a request exists; otherwise the tap does nothing.
        /// </summary>
        public ICommand PhotoClickedCommand
        {
            get
            {
                return new MvxCommand<Photo>((photo) =>
                {
                    if (_request != null)
                    {
                        NavigatePublic<SinglePhotoPreviewViewModel, SinglePhotoPreviewViewModelRequest>(new SinglePhotoPreviewViewModelRequest() { GalleryPhotoId = photo.Id });
                    }
                });
            }
        }

        /// <summary>
        /// Runs Confirm with isLeaving false, so selected gallery photos are copied into
        /// CurrentSelection but stay selected. It then flags the request as camera-from-gallery
        /// and, once camera permission is ensured, opens the camera with a copy of the request.
        /// </summary>
        public ICommand CameraCommand
        {
            get
            {
                return new MvxCommand(()
                    => Confirm(()
                    =>
                    {
                        _request.IsCameraOpenedFromGallery = true;
                        EnsureCameraPermission(() =>
                        {
                            NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest(_request) { ShouldSingleSelect = _request.ShouldSingleSelect });
                        });
                    }, false));
            }
        }

        /// <summary>
        /// Albums load here, before Prepare supplies the request, so the album list does not depend
        /// on request flags. Both close messages reset _lastSelected, so the next single-select
        /// change clears the selection through the gallery proxy instead of by index.
        /// </summary>
        public AlbumListViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            PhotoHeaderViewModels = new List<PhotoHeaderViewModel>();

            ReloadAlbums();

            Title = Strings.UI_SELECT;

            _photoListCloseMessageToken = Messenger.Subscribe<PhotoListCloseMessage>((message) =>
            {
                _lastSelected = null;
            });

            _photoPreviewMessageToken = Messenger.Subscribe<PhotoPreviewCloseMessage>((message) =>
            {
                _lastSelected = null;
            });

            _closeAlbumViewMessageToken = Messenger.Subscribe<CloseAlbumViewMessage>((message) =>
            {
                Back();
            });
        }

        /// <summary>
        /// Any exception leaves Albums unchanged, which is null on the first load. NumSelected,
        /// Update, Reset and GetSelectedPhotoCount return early or count zero when Albums is null.
        /// </summary>
        public void ReloadAlbums()
        {
            try
            {
                Albums = _galleryProxy.RetrieveAlbums();
            }
            catch (Exception)
            {
                // Ignore error; not a big deal
            }
        }

        public override void Prepare()
        {
            // Do nothing
        }
        /// <summary>
        /// MvvmCross calls this overload with the navigation parameter before Initialize, so
        /// _request is set by the time OldInit reads it.
        /// </summary>
        public void Prepare(NewDocumentViewModelRequest request)
        {
            _request = request;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit();
        }

        /// <summary>
        /// Tracks a single "UploadedFileToForms" event, and only when connecting to the cloud with
        /// segment tracking enabled. Offline takes precedence over forms, and each of those
        /// branches returns. Any other request is tracked as "UploadedFile" with the repository id.
        /// </summary>
        public void OldInit()
        {
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud && Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.SegmentEnabled)
            {
                if (_request.IsOfflineFile)
                {
                    IDictionary<string, object> eventProperties = new Dictionary<string, object>();
                    eventProperties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    eventProperties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    eventProperties.Add("Source", "Gallery");
                    eventProperties.Add("Type", "Offline");
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", eventProperties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                    return;
                }
                if (_request.IsFromForms)
                {
                    IDictionary<string, object> eventProperties = new Dictionary<string, object>();
                    eventProperties.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                    eventProperties.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                    eventProperties.Add("Source", "Gallery");
                    eventProperties.Add("Type", "AttathedForms");
                    eventProperties.Add("FormId", Mvx.IoCProvider.Resolve<ISegmentService>().FormId);
                    Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", eventProperties, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
                    return;
                }
                    IDictionary<string, object> eventProperties2 = new Dictionary<string, object>();
                eventProperties2.Add("accountId", Mvx.IoCProvider.Resolve<ISegmentService>().GroupId);
                eventProperties2.Add("UserId", Mvx.IoCProvider.Resolve<ISegmentService>().UserId);
                eventProperties2.Add("Source", "Gallery");
                eventProperties2.Add("Type", "UploadedFile");
                eventProperties2.Add("RepoId", Mvx.IoCProvider.Resolve<ISegmentService>().RepositoryId);
                Mvx.IoCProvider.Resolve<ISegmentUtil>().Track(Mvx.IoCProvider.Resolve<ISegmentService>().UserId, "UploadedFileToForms", eventProperties2, Mvx.IoCProvider.Resolve<ISegmentService>().AccessKey);
            }
        }

        /// <summary>
        /// When appending, the flag is cleared and the document view is reopened with the same
        /// request before this view closes.
        /// </summary>
        public override void Back()
        {
            if (_request.IsAppending)
            {
                _request.IsAppending = false;
                NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request);
            }

            base.Back();
        }

        /// <summary>
        /// Removes each message subscription taken in the constructor, then disposes the base.
        /// </summary>
        public override void Dispose()
        {
            if (_photoListCloseMessageToken != null)
            {
                Messenger.Unsubscribe<PhotoListCloseMessage>(_photoListCloseMessageToken);
                _photoListCloseMessageToken = null;
            }

            if (_photoPreviewMessageToken != null)
            {
                Messenger.Unsubscribe<PhotoPreviewCloseMessage>(_photoPreviewMessageToken);
                _photoPreviewMessageToken = null;
            }

            if (_closeAlbumViewMessageToken != null)
            {
                Messenger.Unsubscribe<CloseAlbumViewMessage>(_closeAlbumViewMessageToken);
            }

            base.Dispose();
        }

        /// <summary>
        /// Index path of the previous pick in single-select mode. On Windows, [0] indexes
        /// PhotoHeaderViewModels. On iOS, [0] is the album index and [1] is the photo index within
        /// that album's Photos.
        /// </summary>
        private List<int> _lastSelected;
        public List<int> LastSelected
        {
            get
            {
                return _lastSelected;
            }
            set
            {
                // Ignored unless single-select. With a previous pick recorded, only that photo is
                // deselected, by the platform's index scheme; for example, [1,4] on iOS deselects
                // Albums[1].Photos[4]. With none recorded, which is the case on the first pick or
                // after a close message, every selection in the gallery proxy is cleared. The new
                // value is stored in both cases.
                if (!_request.ShouldSingleSelect)
                {
                    return;
                }

                if (_lastSelected != null)
                {
                    if (BaseApp.Platform == PlatformType.Windows)
                    {
                        if (PhotoHeaderViewModels != null)
                        {
                            PhotoHeaderViewModels[_lastSelected[0]].IsSelected = false;
                        }
                    }
                    else if (BaseApp.Platform == PlatformType.iOS)
                    {
                        if (Albums != null)
                        {
                            if (Albums[_lastSelected[0]].Photos != null)
                            {
                                Albums[_lastSelected[0]].Photos[_lastSelected[1]].IsSelected = false;
                            }                           
                        }
                    }
                }
                else
                {
                    _galleryProxy.ClearSelectedPhotos(0, false);
                }

                _lastSelected = value;
            }
        }

        public void Update()
        {
            if (Albums == null)
            {
                return;
            }

            foreach (Album album in Albums)
            {
                if (album != null && album.PreloadedPhotos != null)
                {
                    foreach (Photo photo in album.PreloadedPhotos)
                    {
                        if (photo != null)
                        {
                            // Removing before adding keeps exactly one handler per photo, so
                            // repeated Update calls do not stack UpdateUI calls on each refresh.
                            photo.Refreshed -= PhotoOnRefreshed;
                            photo.Refreshed += PhotoOnRefreshed;
                        }
                    }
                }
            }

            UpdateUI();
        }

        public void UpdateUI()
        {
            RaisePropertyChanged(() => NumSelected);
            RaisePropertyChanged(() => NumSelectedString);
            RaisePropertyChanged(() => ShouldShowConfirmButton);
        }

        /// <summary>
        /// A photo row is the last of its album when it is the final entry or the next entry is a
        /// header. For [H, p, p, H, p], index 2 and index 4 are true, index 1 is false, and header
        /// index 0 is false.
        /// </summary>
        public bool IsLastPhotoCell(int index)
        {
            if (index < 0 || index >= PhotoHeaderViewModels.Count)
            {
                return false;
            }

            if (PhotoHeaderViewModels[index].IsHeader)
            {
                return false;
            }

            if (index == PhotoHeaderViewModels.Count - 1)
            {
                return true;
            }

            return PhotoHeaderViewModels[index + 1].IsHeader;
        }

        /// <summary>
        /// Album ids must be unique, because SingleOrDefault throws on duplicates; an unknown id
        /// gives an empty string.
        /// </summary>
        public string GetLastPhotoCellText(int albumId)
        {
            Album album = Albums.SingleOrDefault(a => a.Id == albumId);
            if (album == null)
            {
                return string.Empty;
            }

            // The remaining photo count plus one: for example, Count 50 with 10 preloaded gives
            // "41+".
            return string.Format("{0}+", album.Count - album.PreloadedPhotos.Count + 1);
        }

        public bool NeedToShowMore(int albumId)
        {
            Album album = Albums.SingleOrDefault(a => a.Id == albumId);
            if (album == null)
            {
                return false;
            }

            // True only when the album holds more photos than were preloaded.
            return album.Count > album.PreloadedPhotos.Count;
        }

        private async Task ConfirmToNewDocument(NewDocumentImage image)
        {
            // A new document is created unless photos are being appended to the active one, which
            // then receives the image.
            if (!_request.IsAppending)
            {
                Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(_request.ParentFolderId, _request.SuggestedName, _request.IsOfflineFile, true, false);
            }

            await Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.AddImageAsync(image);
            _request.IsAppending = false;
            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request);
        }

        /// <summary>
        /// Adds the image to the shared CurrentSelection. For forms, it navigates to the preview.
        /// Otherwise it builds a CameraPreviewViewModel without navigating to it, prepares it with
        /// the request and executes its confirm directly.
        /// </summary>
        private void ConfirmToImagePreview(NewDocumentImage image)
        {
            CameraViewModel.CurrentSelection.Add(image);

            if (_request.IsFromForms)
            {
                NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request);
                return;
            }
            else
            {
                var cameraPreviewViewModel = new CameraPreviewViewModel(Mvx.IoCProvider.Resolve<IMvxNavigationService>());
                cameraPreviewViewModel.Prepare(_request);
                cameraPreviewViewModel.OldInit(_request);
                cameraPreviewViewModel.ConfirmCommand.Execute(null);
            }
        }

        /// <summary>
        /// Shows the indicator and reads the gallery's selected photos. Their bytes are copied on a
        /// worker task, and the result is appended to CurrentSelection, where a null result adds
        /// nothing. ContentType and FileName come from the first entry of CurrentSelection, which
        /// may predate this batch; with an empty selection they fall back to "image/jpeg" and
        /// "Image File". The callback runs before Reset so it sees the populated selection.
        /// </summary>
        private async void Confirm(Action callback = null, bool isLeaving = true)
        {
            StartIndicating();
            await Task.Run(async ()
                => CameraViewModel.CurrentSelection.AddRange((await GetNewDocumentImages(_galleryProxy.GetSelectedPhotos(0))) ?? Enumerable.Empty<NewDocumentImage>()));
            _request.IsFromGallery = true;
            _request.ContentType = CameraViewModel.CurrentSelection.Count > 0 ? CameraViewModel.CurrentSelection[0].ContentType : "image/jpeg";
            _request.FileName = CameraViewModel.CurrentSelection.Count > 0 ? CameraViewModel.CurrentSelection[0].FileName : "Image File";

            callback?.Invoke();

            if (isLeaving)
            {
                Reset();
            }
            
            StopIndicating();
        }

        private void Reset()
        {
            // The proxy is cleared only when something is selected, but IsSelected is still reset
            // on every loaded photo.
            if (NumSelected > 0)
            {
                _galleryProxy.ClearSelectedPhotos(0, false);
            }

            if (Albums != null)
            {
                foreach (Album album in Albums)
                {
                    if (album != null && album.Photos != null)
                    {
                        foreach (Photo photo in album.Photos)
                        {
                            if (photo != null)
                            {
                                photo.IsSelected = false;
                            }
                        }
                    }
                }
            }

            UpdateUI();
        }

        /// <summary>
        /// Returns null, dropping any images already cached, as soon as one photo has no binary;
        /// Confirm then adds no images.
        /// </summary>
        private async Task<IEnumerable<NewDocumentImage>> GetNewDocumentImages(IEnumerable<Photo> photos)
        {
            if (photos == null)
            {
                return null;
            }

            var images = new List<NewDocumentImage>();
            foreach (Photo photo in photos)
            {
                // Ticks give a fallback name for photos that have none.
                string defaultName = DateTime.Now.Ticks.ToString();
                string fileName = photo.Name == null ? defaultName : photo.Name;

                byte[] binary = _galleryProxy.RetrievePhotoBinary(photo.Id, Compression.None);
                if (binary == null)
                {
                    return null;
                }

                // The bytes are stored as an upload cache file with id -1, and the returned path
                // becomes the image's FileLocation.
                string fileLocation = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new FileCacheRequest(-1, FileCacheType.Upload, fileName), binary, "")).Path;

                images.Add(new NewDocumentImage()
                {
                    IsFromGallery = false,
                    GalleryPhotoId = -1,
                    FileName = fileName,
                    ContentType = photo.ContentType,
                    FileLocation = fileLocation,
                    Degrees = photo.Degrees,
                    Orientation = photo.Orientation,
                    Latitude = photo.Latitude,
                    Longitude = photo.Longitude,
                    ProcessingOption = ImageProcessingOption.None
                });
            }

            return images;
        }

        /// <summary>
        /// Does nothing without a request; otherwise marks the request as coming from the gallery
        /// before the preview step.
        /// </summary>
        public void ShowPhotoPreviewViewModel(NewDocumentImage image)
        {
            if (_request != null)
            {
                _request.IsFromGallery = true;
                ConfirmToImagePreview(image);
            }
        }

        /// <summary>
        /// Used as ConfirmCommand's callback after Confirm has filled CurrentSelection. It takes
        /// the same forms-or-direct-confirm branch as ConfirmToImagePreview but adds no image.
        /// </summary>
        private void ShowPreviewOrNewDocumentView()
        {
            if (_request.IsFromForms)
            {
                NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request);
                return;
            }
            else
            {
                var cameraPreviewViewModel = new CameraPreviewViewModel(Mvx.IoCProvider.Resolve<IMvxNavigationService>());
                cameraPreviewViewModel.Prepare(_request);
                cameraPreviewViewModel.OldInit(_request);
                cameraPreviewViewModel.ConfirmCommand.Execute(null);
            }
        }

        /// <summary>
        /// Attached to each preloaded photo by Update, so a photo refresh updates the bound counts.
        /// </summary>
        private void PhotoOnRefreshed(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Same count as NumSelected but skipping the album with the given id.
        /// </summary>
        private int GetSelectedPhotoCount(int excludeAlbumId)
        {
            if (Albums == null)
            {
                return 0;
            }

            int count = 0;
            foreach (Album album in Albums)
            {
                if (album != null && album.Id != excludeAlbumId && album.Photos != null)
                {
                    count += album.Photos.Count(p => p.IsSelected);
                }
            }

            return count;
        }

        /// <summary>
        /// Prompts only when a passcode is required and the view was opened from a widget. The
        /// first callback marks offline access authenticated, and the second falls back to the
        /// passcode dialog. The third shows any error before going back, and the fourth goes back.
        /// </summary>
        public void EnsureAuthenticated()
        {
            if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.UsePasscode && _request != null && _request.FromWidget)
            {
                Mvx.IoCProvider.Resolve<Util.ISecurityUtil>().DeviceAuthentication(Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
                () =>
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                },
                () =>
                {
                    RunPasscodeAuthentication();
                },
                (error) =>
                {
                    if (error != null)
                    {
                        ShowError(error, _ => Back());
                    }
                    else
                    {
                        Back();
                    }
                },
                () =>
                {
                    Back();
                });             
            }
        }

        private void RunPasscodeAuthentication()
        {
            DialogViewPresenter.ShowDialog<PasscodeDialogResult>(new PasscodeDialogViewModel(PasscodeDialogStyle.Authentication), (PasscodeDialogResult result) =>
            {
                // A cancelled passcode dialog leaves this view; otherwise offline access is marked
                // authenticated.
                if (!result.IsCanceled)
                {
                    Mvx.IoCProvider.Resolve<IOfflineManager>().Authenticated = true;
                }
                else
                {
                    Back();
                }
            });
        }
    }
}
