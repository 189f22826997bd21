/*
 * Backs a gallery album screen where the user selects photos and passes them on to a new document,
 * the camera or a preview. Prepare(request) must run before Initialize, because Initialize loads
 * the album named by the request and wraps each photo in a view model whose selection changes
 * refresh the counters. Setting Photos rebuilds two views of the same photos: date groups, and a
 * flat header-and-cell list that UpdatePhotoHeader and UpdatePhotoCells keep in agreement.
 * Confirming copies the selected gallery photos into the file cache, appends them to the camera's
 * current selection and then runs the navigation callback. The base PhotoPickerViewModel owns the
 * progress dialog and closes the view on PhotoPickerCloseMessage.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.ViewModels;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.ViewModel;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;

#endregion Using Directives

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Model for the Gallery.
    /// </summary>
    /// <seealso cref="Obnevio.Mobile.Core.ViewModel.Upload.PhotoPickerViewModel" />
    public class PhotoListViewModel : PhotoPickerViewModel, IMvxViewModel<PhotoListViewModelRequest>
    {
        #region Instance Fields

        /// <summary>
        /// Navigation parameters set by Prepare; album id, selection mode and document settings are
        /// read from it and filled in before navigating on.
        /// </summary>
        private PhotoListViewModelRequest _request;
        private List<PhotoViewModel> _photos;
        /// <summary>
        /// Album loaded in OldInit; its Id scopes every gallery selection clear and fetch below.
        /// </summary>
        private Album _album;
        /// <summary>
        /// Kept so Dispose can drop the PhotoPreviewCloseMessage subscription made in the
        /// constructor.
        /// </summary>
        private MvxSubscriptionToken _photoPreviewCloseMessageToken;
        /// <summary>
        /// Position of the last single-select pick: one entry, an index into PhotoHeaders, on
        /// Android; two entries, group index then photo index in PhotoGroups, on iOS.
        /// </summary>
        private List<int> _lastSelected;

        #endregion

        #region Properties

        public int NumSelected
        {
            get
            {
                if (!_request.ShouldSingleSelect)
                {
                    // In multi-select mode the count is selected photos in this album plus
                    // SelectedPhotoCount carried in from the caller, e.g. 3 selected here and 2 in
                    // the request gives 5.
                    return (Photos != null ? Photos.Count(p => p.IsSelected) : 0) + (_request != null ? _request.SelectedPhotoCount : 0);
                }
                else
                {
                    // Single select needs to filter against only albums in GalleryManager at the time to prevent mixing up selection from input pane and managed documents.
                    return Mvx.IoCProvider.Resolve<IGalleryProxy>().GetSelectedPhotos(0).Count;
                }
            }
        }

        public string NumSelectedString
        {
            get { return NumSelected.ToString(); }
        }

        public bool ShouldShowConfirmButton
        {
            get { return NumSelected > 0; }
        }

        public bool ShouldSingleSelect
        {
            get { return _request != null && _request.ShouldSingleSelect; }
        }

        /// <summary>
        /// Assigning disposes and detaches the previous view models, sorts the new ones newest
        /// first and rebuilds PhotoGroups and PhotoHeaders before raising change notifications for
        /// all three.
        /// </summary>
        public List<PhotoViewModel> Photos
        {
            get { return _photos; }
            set
            {
                // Unsubscribe from non-null photos from original Photo array
                if (_photos != null)
                {
                    foreach (PhotoViewModel photo in _photos)
                    {
                        photo.PropertyChanged -= OnPhotoViewModelPropertyChanged;
                        photo.Dispose();
                    }
                }

                _photos = value;

                PhotoGroups = new List<PhotoGroupViewModel>();
                PhotoHeaders = new List<PhotoHeaderViewModel>();
                if (_photos != null)
                {
                    // Sorting by date descending keeps photos of the same day adjacent, so one
                    // pass can split them into groups by comparing each date string with the
                    // current group's name.
                    _photos = _photos.OrderByDescending(x => x.Photo.Date).ToList();
                    // Separate Photos into PhotoGroups based on date
                    PhotoGroupViewModel currentPhotoGroup = null;
                    PhotoHeaderViewModel currentPhotoHeader = null;
                    // Stays true only while every photo seen in the current group is selected; it
                    // decides whether the group and its header show as selected.
                    bool modifiedPhotoGroup = true;
                    // Separate Photos into PhotoHeaders and PhotoCells to avoid grouping-inherited bugs 
                    foreach (var photoInfo in _photos)
                    {
                        // Grouping uses the culture's short date string, so photos taken at
                        // different times on the same day share a group.
                        var photoDate = photoInfo.Photo.Date.ToString("d");
                        
                        // Starts a new group when finds a date change
                        if ((currentPhotoGroup == null || currentPhotoGroup.Name != photoDate))
                        {
                            // Checks whether the group just finished retained its original selection state or if splits/joins with another group
                            if (currentPhotoGroup != null)
                            {
                                currentPhotoGroup.IsSelected = modifiedPhotoGroup;
                                currentPhotoHeader.IsHeaderSelected = modifiedPhotoGroup;
                                modifiedPhotoGroup = true;
                            }

                            currentPhotoGroup = new PhotoGroupViewModel(photoDate);
                            PhotoGroups.Add(currentPhotoGroup);

                            // A header row carries no photo; PhotoHeaders becomes a flat sequence
                            // such as [header A, photo, photo, header B, photo], with each header
                            // followed by its photos.
                            currentPhotoHeader = new PhotoHeaderViewModel((Photo)null) { HeaderName = photoDate, IsHeader = true };
                            PhotoHeaders.Add(currentPhotoHeader);
                        }

                        // Example: a day with two selected photos ends with the flag true, while a
                        // day with one selected and one unselected photo ends with it false.
                        modifiedPhotoGroup = modifiedPhotoGroup && photoInfo.IsSelected;
                        PhotoHeaders.Add(new PhotoHeaderViewModel(photoInfo.Photo) { HeaderName = photoDate});
                        currentPhotoGroup.Photos.Add(photoInfo);
                    }

                    // Sets the state of the last group after loop
                    if (currentPhotoGroup != null)
                    {
                        currentPhotoGroup.IsSelected = modifiedPhotoGroup;
                        currentPhotoHeader.IsHeaderSelected = modifiedPhotoGroup;
                        modifiedPhotoGroup = true;
                    }
                }

                RaisePropertyChanged(() => Photos);
                RaisePropertyChanged(() => PhotoGroups);
                RaisePropertyChanged(() => PhotoHeaders);
            }
        }

        public List<PhotoGroupViewModel> PhotoGroups { get; private set; }

        public List<PhotoHeaderViewModel> PhotoHeaders { get; private set; }

        #endregion

        #region Commands

        public string Title { get; set; }

        /// <summary>
        /// Each read builds a new command instance; the same holds for the other commands below.
        /// </summary>
        public ICommand ClearSelectionCommand
        {
            get { return new MvxCommand(ClearSelection); }
        }

        public ICommand PhotoClickedCommand
        {
            get
            {
                return new MvxCommand<PhotoViewModel>((photo) =>
                {
                    // Opens a single-photo preview for the tapped photo, identified by its gallery
                    // id.
                    this.NavigatePublic<SinglePhotoPreviewViewModel, SinglePhotoPreviewViewModelRequest>(new SinglePhotoPreviewViewModelRequest() { GalleryPhotoId = photo.Photo.Id }, null);
                });
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Confirm runs the callback only after it has copied the selection and set the
                    // request's content type and file name, so the preview step sees them.
                    Confirm(ShowPreviewOrNewDocumentView);
                });
            }
        }

        public ICommand CameraCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Confirm(() =>
                    {
                        // The request is marked as coming from the gallery before it is copied
                        // into the camera's request.
                        _request.IsCameraOpenedFromGallery = true;
                        this.NavigatePublic<CameraViewModel, NewDocumentViewModelRequest>(new NewDocumentViewModelRequest(_request) { ShouldSingleSelect = _request.ShouldSingleSelect }, null);
                    });
                });
            }
        }

        #endregion

        #region Life Cycle

        public PhotoListViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            Title = Strings.UI_GALLERY;

            // Closing a photo preview forgets the last single-select position, so the next
            // LastSelected assignment clears the gallery selection instead of reverting one cell.
            _photoPreviewCloseMessageToken = Messenger.Subscribe<PhotoPreviewCloseMessage>(message =>
            {
                _lastSelected = null;
            });
        }

        /// <summary>
        /// Called by framework at design time and other times without any parameters and before Initialize() to prepare the data context.
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Called by framework before Initialize() to prepare the data context with parameters passed through the framework from the calling class.
        /// </summary>
        /// <param name="request">PhotoListViewModelRequest object containing info for this class.</param>
        public void Prepare(PhotoListViewModelRequest request)
        {
            _request = request;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit();
        }

        public void OldInit()
        {
            // Resolves the album by the request's id; if none comes back, Photos and Title keep
            // their current values.
            _album = Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrieveAlbum(_request.AlbumId);
            if (_album != null)
            {
                Photos = _album.Photos.Select(p =>
                {
                    var viewModel = new PhotoViewModel(p);
                    // Each wrapper reports IsSelected changes to this view model so NumSelected
                    // and the confirm button update.
                    viewModel.PropertyChanged += OnPhotoViewModelPropertyChanged;
                    return viewModel;
                }).ToList();
                Title = _album.Name;
            }
        }

		public override void Dispose()
		{
			// The token is nulled after unsubscribing so a second Dispose does not unsubscribe
			// again.
			if (_photoPreviewCloseMessageToken != null)
			{
				Messenger.Unsubscribe<PhotoPreviewCloseMessage>(_photoPreviewCloseMessageToken);
				_photoPreviewCloseMessageToken = null;
			}

			base.Dispose();
		}

	    /// <summary>
	    /// Rebuilds the photo view models from the album already loaded, picking up photos added or
	    /// removed since Initialize; it needs OldInit to have set _album.
	    /// </summary>
	    public void SyncPhotoList()
        {
            // Unsubscribe from Photos prior to setting
            if (Photos != null && Photos.Count > 0)
            {
                foreach (PhotoViewModel photo in Photos)
                {
                    photo.PropertyChanged -= OnPhotoViewModelPropertyChanged;
                }
            }
            //refresh photo list
            Photos = _album.Photos.Select(p =>
            {
                var viewModel = new PhotoViewModel(p);
                viewModel.PropertyChanged += OnPhotoViewModelPropertyChanged;
                return viewModel;
            }).ToList();
        }

        #endregion

        public override void Back()
        {
            // Clearing Photos disposes every photo view model and empties the groups and headers
            // before the close message is sent.
            Photos = null;
            Messenger.Publish(new PhotoListCloseMessage(this));

            base.Back();
        }

        /// <summary>
        /// Method called Updates the PhotoHeader on index change while preserving sync status from cells
        /// </summary>
        /// <param name="cellIndex">The index of the cell that changed</param> 
        /// <returns>Returns the index of the header associated to the changed cell</returns>
        public int UpdatePhotoHeader(int cellIndex)
        {
            // Returns -1 for an index outside the flat list so callers can ignore it.
            if (cellIndex < 0 || cellIndex >= PhotoHeaders.Count)
            {
                return -1;
            }
            int headerIndex = cellIndex;

            // Gets the index of the associated header
            while (headerIndex > 0 && !PhotoHeaders[headerIndex].IsHeader)
            {
                headerIndex--;
            }

            // Updates it's status according to the status of its child cells
            bool hasAllCellsSelected = true;
            // Scans only the cells between this header and the next one; the header counts as
            // selected only if all of them are, and a header with no cells counts as selected.
            for (int i = headerIndex + 1; i < PhotoHeaders.Count && !PhotoHeaders[i].IsHeader; i++)
            {
                if (!PhotoHeaders[i].IsSelected)
                {
                    hasAllCellsSelected = false;
                    break;
                }
            }
            PhotoHeaders[headerIndex].IsHeaderSelected = hasAllCellsSelected;

            UpdateUI();
            return headerIndex;
        }
        
        /// <summary>
        /// Method called to sync cell selection to header selection
        /// </summary>
        /// <param name="headerIndex">The index of the header that changed</param>
        /// <param name="isHeaderSelected">The selection status of the header that changed</param> 
        /// <returns>Amount of cells of the header</returns>
        public int UpdatePhotoCells(int headerIndex, bool isHeaderSelected)
        {
            // Only a header index is accepted; a cell index or one out of range returns -1 and
            // changes nothing.
            if(headerIndex < 0 || headerIndex >= PhotoHeaders.Count || !PhotoHeaders[headerIndex].IsHeader)
            {
                return -1;
            }
            
            // Sync client to model
            PhotoHeaders[headerIndex].IsHeaderSelected = isHeaderSelected;

            // Change children cells
            int i = headerIndex + 1;
            for (; i < PhotoHeaders.Count && !PhotoHeaders[i].IsHeader; i++)
            {
                PhotoHeaders[i].IsSelected = isHeaderSelected;
            }

            // Counts the cells that were set. Example: a header at index 3 in a list of 5 sets
            // index 4 and returns 5 - 3 - 1 = 1.
            return i - headerIndex - 1;
        }

        #region Private

        private void OnPhotoViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if (e.PropertyName == nameof(PhotoViewModel.IsSelected))
            {
                UpdateUI();
            }
		}

        private void ClearSelection()
        {
            // With a selection, this clears it for the album and notifies; with none, the command
            // acts as a back button.
            if (NumSelected > 0)
            {
                Mvx.IoCProvider.Resolve<IGalleryProxy>().ClearSelectedPhotos(_album.Id, true);
            }
            else
            {
                // Back button workaround
                base.Back();
            }
        }

        async Task<IEnumerable<NewDocumentImage>> GetNewDocumentImages(IEnumerable<Photo> photos)
        {
            if (photos == null)
            {
                return null;
            }

            var images = new List<NewDocumentImage>();
            foreach (var photo in photos)
            {
                // Photos without a name are named by the current tick count so each cached file
                // gets a name.
                string ticks = DateTime.Now.Ticks.ToString();
                string name = photo.Name ?? ticks;
                
                // The full-size photo is stored uncompressed in the upload cache under id -1, and
                // only the resulting path is kept.
                string fileLocation = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new FileCacheRequest(-1, FileCacheType.Upload, name), Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(photo.Id, Compression.None), string.Empty)).Path;
                
                // The image now points at its cached file copy, so it is flagged as not from the
                // gallery and has no gallery id.
                images.Add(new NewDocumentImage() 
                {
                    IsFromGallery = false,
                    GalleryPhotoId = -1,
                    FileName = name,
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
        /// Setting this in single-select mode first undoes the previous pick, and setting it in
        /// multi-select mode does nothing.
        /// </summary>
        public List<int> LastSelected
        {
            get { return _lastSelected; }
            set
            {
                if (!_request.ShouldSingleSelect)
                {
                    return;
                }

                // Reverts previous selection on gallery single select
                if (_lastSelected != null)
                {
                    if (BaseApp.Platform == PlatformType.Android && PhotoHeaders != null)
                    {
                        PhotoHeaders[_lastSelected[0]].IsSelected = false;
                    }
                    else if (BaseApp.Platform == PlatformType.iOS && PhotoGroups != null && PhotoGroups[_lastSelected[0]].Photos != null)
                    {
                        PhotoGroups[_lastSelected[0]].Photos[_lastSelected[1]].IsSelected = false;
                    }
                }
                else
                {
                    // Clear selection on input documents
                    Mvx.IoCProvider.Resolve<IGalleryProxy>().ClearSelectedPhotos(0, false);
                }

                _lastSelected = value;
            }
        }

        void ConfirmToNewDocument()
        {
            if (NumSelected == 0)
            {
                return;
            }

            IGalleryProxy galleryManager = Mvx.IoCProvider.Resolve<IGalleryProxy>();

            if (!_request.IsAppending)
            {
                Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(_request.ParentFolderId, _request.SuggestedName, _request.IsOfflineFile, true, false);
            }

            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.AddImagesFromGallery(galleryManager.GetSelectedPhotos(_album.Id));

            _request.IsAppending = false;
            this.NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);

            // Close PhotoPicker
            Messenger.Publish(new PhotoPickerCloseMessage(this));

            galleryManager.ClearSelectedPhotos(_album.Id, true);
        }

        async void Confirm(Action callback = null)
        {
            // StartIndicating closes any dialog still open before showing a new one, so repeated
            // confirms do not stack dialogs.
            StartIndicating();

            IGalleryProxy galleryManager = Mvx.IoCProvider.Resolve<IGalleryProxy>();
            // File copying runs off the calling thread; the await returns here before the request
            // is filled in and the callback runs.
            await Task.Run(async () =>
            {
                List<NewDocumentImage> cameraImages = CameraViewModel.CurrentSelection;
                IEnumerable<NewDocumentImage> galleryImages = await GetNewDocumentImages(galleryManager.GetSelectedPhotos(_album.Id));
                // Gallery images are appended after any photos already taken with the camera, so
                // the combined list keeps camera shots first.
                cameraImages.AddRange(galleryImages);
            });

            _request.IsFromGallery = true;
            // Content type and file name come from the first image in the combined selection,
            // falling back to "image/jpeg" and "Image File" when it is empty.
            _request.ContentType = CameraViewModel.CurrentSelection.Count > 0 ? CameraViewModel.CurrentSelection[0].ContentType : "image/jpeg";
            _request.FileName = CameraViewModel.CurrentSelection.Count > 0 ? CameraViewModel.CurrentSelection[0].FileName : "Image File";

            callback?.Invoke();

            // Reset and the gallery clear run after the callback, so the next screen is already on
            // its way when this screen's selection is emptied.
            Reset();

            galleryManager.ClearSelectedPhotos(_album.Id, true);

            StopIndicating();
        }

        void Reset()
        {
            if (NumSelected > 0)
            {
                Mvx.IoCProvider.Resolve<IGalleryProxy>().ClearSelectedPhotos(_album.Id, true);
            }
            // Per-photo flags are cleared as well, since clearing the gallery proxy alone does not
            // touch these view models.
            foreach (PhotoViewModel photo in Photos)
            {
                photo.IsSelected = false;
            }

            RaisePropertyChanged(() => Photos);
            RaisePropertyChanged(() => NumSelected);
            RaisePropertyChanged(() => NumSelectedString);
            RaisePropertyChanged(() => ShouldShowConfirmButton);
        }

        async void ShowPreviewOrNewDocumentView()
        {
            // Requests from forms show the preview screen; otherwise a preview view model is
            // built, prepared and initialized here and its confirm is run directly, so the preview
            // is not shown.
            if (_request.IsFromForms)
            {
                this.NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request, null);
            }
            else
            {
                var cameraPreviewViewModel = new CameraPreviewViewModel(Mvx.IoCProvider.Resolve<IMvxNavigationService>());
                cameraPreviewViewModel.Prepare(_request);
                await cameraPreviewViewModel.Initialize();
                cameraPreviewViewModel.ConfirmCommand.Execute(null);
            }
        }

        void UpdateUI()
        {
            RaisePropertyChanged(() => NumSelected);
            RaisePropertyChanged(() => NumSelectedString);
            RaisePropertyChanged(() => ShouldShowConfirmButton);
        }

        #endregion
    }

    /// <summary>
    /// Model for the Gallery.
    /// </summary>
    /// <seealso cref="ContentViewModel" />
    public class PhotoPickerViewModel : ContentViewModel
    {
        /// <summary>
        /// Kept so Dispose can remove the PhotoPickerCloseMessage subscription.
        /// </summary>
        private readonly MvxSubscriptionToken _photoPickerCloseMessageToken;

        public PhotoPickerViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            _photoPickerCloseMessageToken = Messenger.Subscribe<PhotoPickerCloseMessage>(MessageReceived);
        }

        public override void Dispose()
        {
            base.Dispose();
            Messenger.Unsubscribe<PhotoPickerCloseMessage>(_photoPickerCloseMessageToken);
        }

        /// <summary>
        /// Token of the progress dialog that is open; null when none is shown.
        /// </summary>
        private string _indicatingToken;
        public void StartIndicating()
        {
            StopIndicating();
            _indicatingToken = ShowProgressDialog(string.Empty, string.Empty, null, false);
        }

        public void StopIndicating()
        {
            if (string.IsNullOrWhiteSpace(_indicatingToken))
            {
                return;
            }

            CloseDialog(_indicatingToken);
            _indicatingToken = null;
        }

        void MessageReceived(PhotoPickerCloseMessage message)
        {
            // Any PhotoPickerCloseMessage closes this view on every platform except Windows.
            if (BaseApp.Platform != PlatformType.Windows)
            {
                OnCloseView(false, false);
            }
        }
    }
}
