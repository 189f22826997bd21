/*
 * Drives a full-screen preview of one gallery album's photos. The user can swipe between photos,
 * toggle a photo's selection and confirm the result. Prepare(request) must run before Initialize,
 * because OldInit and most properties read _request. OldInit loads the album, wraps each photo and
 * opens on the requested one. On confirm, the selected photos are copied into the upload file
 * cache and appended to CameraViewModel.CurrentSelection. The request is then handed to a
 * CameraPreviewViewModel, and the gallery selection and local flags are cleared.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class PhotoPreviewViewModel : PhotoPickerViewModel, IMvxViewModel<PhotoPreviewViewModelRequest>
    {
        #region fields

        /// <summary>
        /// Set by Prepare(request) and read by nearly every member, so binding before it is set
        /// dereferences null.
        /// </summary>
        private PhotoPreviewViewModelRequest _request;
        /// <summary>
        /// Wrappers built from the album's photos in OldInit; the setter disposes the previous
        /// list's items before replacing it.
        /// </summary>
        private List<PhotoViewModel> _photos;
        private PhotoViewModel _currentPhoto;
        /// <summary>
        /// Loaded in OldInit; its Id keys the gallery proxy's selected-photo lookups and clears
        /// during confirm.
        /// </summary>
        private Album _album;

        #endregion
        #region constructors

        public PhotoPreviewViewModel(MvvmCross.Navigation.IMvxNavigationService navService = null) : base(navService)
        {

        }

        #endregion
        #region public properties

        public List<PhotoViewModel> Photos
        {
            get => _photos;
            set
            {
                if (_photos != null)
                {
                    foreach (PhotoViewModel photo in _photos)
                    {
                        photo.Dispose();
                    }
                }
                _photos = value;
                RaisePropertyChanged(() => Photos);
            }
        }

        public bool IsSelected
        {
            get => CurrentPhoto.IsSelected;
            set
            {
                // In single-select mode, selecting a photo that is not yet selected first calls
                // ClearSelectedPhotos on the proxy with key 0 and false, then marks the current
                // photo.
                if (_request.ShouldSingleSelect && !CurrentPhoto.IsSelected)
                {
                    // clear selection in other tabs and reset color for selecting this in this view

                    Mvx.IoCProvider.Resolve<IGalleryProxy>().ClearSelectedPhotos(0, false);
                }
                CurrentPhoto.IsSelected = value;

                // The counts depend on the selection flags, so they are raised together with
                // IsSelected.
                RaisePropertyChanged(() => IsSelected);
                RaisePropertyChanged(() => NumSelected);
                RaisePropertyChanged(() => NumSelectedString);
            }
        }

        /// <summary>
        /// Binding for image preview swipe to update active photo
        /// </summary>
        public PhotoViewModel CurrentPhoto
        {
            get => _currentPhoto;
            set
            {
                // IsSelected, the counts and CurrentIndex all derive from the current photo, so
                // each is raised again after a swipe.
                _currentPhoto = value;
                RaisePropertyChanged(() => CurrentPhoto);
                RaisePropertyChanged(() => IsSelected);
                RaisePropertyChanged(() => NumSelected);
                RaisePropertyChanged(() => NumSelectedString);

                RaisePropertyChanged(() => CurrentIndex);
            }
        }

        public int CurrentIndex
        {
            // List.IndexOf returns -1 when CurrentPhoto is not in Photos.
            get => Photos.IndexOf(CurrentPhoto);
        }

        /// <summary>
        /// Override for appending camera picture count
        /// </summary>
        public int NumSelected
        {
            // In multi-select mode this adds the selected wrappers here to the request's
            // SelectedPhotoCount: 2 selected here plus 3 passed in gives 5. In single-select mode
            // it takes the proxy's selection count under key 0 instead.
            get => (!_request.ShouldSingleSelect ? (Photos != null ? Photos.Count(p => p.IsSelected) : 0) + (_request != null ? _request.SelectedPhotoCount : 0) : Mvx.IoCProvider.Resolve<IGalleryProxy>().GetSelectedPhotos(0).Count);
        }

        public string NumSelectedString
        {
            get => NumSelected.ToString();
        }

        public ICommand PageChangedCommand
        {
            // A new command is created on each get; it moves CurrentPhoto to the page the view
            // reports.
            get => new MvxCommand<PhotoViewModel>(viewModel => CurrentPhoto = viewModel);
        }

        public ICommand ConfirmCommand
        {
            get => new MvxCommand(() => ConfirmToImagePreview());
        }

        #endregion
        #region lifecycle methods

        public override void Prepare()
        {
            // Value set before navigate to this ViewModel
        }

        /// <summary>
        /// Called by MvvmCross navigation before Initialize, which depends on _request.
        /// </summary>
        public void Prepare(PhotoPreviewViewModelRequest request)
        {
            _request = request;
        }

        public async override Task Initialize()
        {
            await base.Initialize();
            OldInit();
        }

        /// <summary>
        /// OLD init for loading request's album
        /// </summary>
        public void OldInit()
        {
            // If the album is not found, Photos keeps its earlier value. First then throws if no
            // wrapper matches PhotoId.
            _album = Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrieveAlbum(_request.AlbumId);
            if (_album != null)
            {
                Photos = _album.Photos.Select(p => new PhotoViewModel(p)).ToList();
            }
            CurrentPhoto = Photos.First(p => p.Photo.Id == _request.PhotoId);
        }

        public override void Back()
        {
            base.Back();
            // Published after base.Back so listeners learn the preview has closed.
            Messenger.Publish(new PhotoPreviewCloseMessage(this));
        }

        /// <summary>
        /// Get document images with non tiff format
        /// </summary>
        private async Task<IEnumerable<NewDocumentImage>> GetNewDocumentImages(IEnumerable<Photo> photos)
        {
            // A null input yields null, not an empty list.
            if (photos == null)
            {
                return null;
            }

            List<NewDocumentImage> images = new List<NewDocumentImage>();
            foreach (var photo in photos)
            {
                // The current tick count is the cache key and also the file name when the photo
                // has none.
                var guid = DateTime.Now.Ticks.ToString();
                var name = (photo.Name ?? guid);

                var cacheRequest = new FileCacheRequest(-1, FileCacheType.Upload, guid);
                // Reads the photo's bytes from the gallery proxy and stores them in the upload
                // cache under id -1; the returned Path becomes FileLocation.
                var cachedFile = await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(cacheRequest, Mvx.IoCProvider.Resolve<IGalleryProxy>().RetrievePhotoBinary(photo.Id), "");

                // Each entry points at the cached copy, so it is marked not-from-gallery with
                // GalleryPhotoId -1, zero rotation and no processing.
                images.Add(new NewDocumentImage
                {
                    IsFromGallery = false,
                    GalleryPhotoId = -1,
                    FileName = name,
                    ContentType = photo.ContentType,
                    FileLocation = cachedFile.Path,
                    Degrees = 0,
                    Orientation = NewDocumentImage.GetOrientation(0),
                    Latitude = photo.Latitude,
                    Longitude = photo.Longitude,
                    ProcessingOption = ImageProcessingOption.None
                });
            }
            return images;
        }

        /// <summary>
        /// Confirm to upload dialog
        /// </summary>
        private void ConfirmToNewDocument()
        {
            // With nothing selected, confirming does nothing.
            if (NumSelected <= 0)
            {
                return;
            }
            var proxy = Mvx.IoCProvider.Resolve<IGalleryProxy>();
            // Creates a new document unless the request is appending; either way, this album's
            // selected photos go into the active document.
            if (!_request.IsAppending)
            {
                Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(_request.ParentFolderId, _request.SuggestedName, _request.IsOfflineFile, true);
            }
            Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.AddImagesFromGallery(proxy.GetSelectedPhotos(_album.Id));

            // The request is passed on with IsAppending cleared.
            _request.IsAppending = false;

            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request);

            Messenger.Publish(new PhotoPickerCloseMessage(this));

            // The album's selection is cleared only after navigation and the close message.
            proxy.ClearSelectedPhotos(_album.Id);
        }

        private async void ConfirmToImagePreview()
        {
            if (NumSelected <= 0)
            {
                return;
            }
            // The busy indicator stays on for the copy work and is stopped at the end of this
            // method.
            StartIndicating();
            var proxy = Mvx.IoCProvider.Resolve<IGalleryProxy>();

            // add images to be uploaded (CameraViewModel.CurrentSelection)
            await Task.Run(async () =>
            {
                // Runs off the UI thread and appends cached copies to the shared CurrentSelection
                // list, which may already hold camera shots.
                var newDocImages = CameraViewModel.CurrentSelection;
                var images = await GetNewDocumentImages(proxy.GetSelectedPhotos(_album.Id));
                newDocImages.AddRange(images);
            });

            _request.IsFromGallery = true;
            // The content type comes from the first item of the combined selection, falling back
            // to image/jpeg when the list is empty.
            _request.ContentType = CameraViewModel.CurrentSelection.Count > 0 ? CameraViewModel.CurrentSelection[0].ContentType : "image/jpeg";
            _request.FileName = CameraViewModel.CurrentSelection[0].FileName;

            // ShowPreviewOrNewDocumentView is async void and not awaited, so Reset and the proxy
            // clear run as soon as it yields.
            ShowPreviewOrNewDocumentView();
            Reset();
            proxy.ClearSelectedPhotos(_album.Id);
            StopIndicating();
        }

        private void Reset()
        {
            // Clears every wrapper's flag, then raises all bound properties so the view shows no
            // selection.
            CurrentPhoto.IsSelected = false;
            foreach (PhotoViewModel photoVM in Photos)
            {
                photoVM.IsSelected = false;
            }

            RaisePropertyChanged(() => Photos);
            RaisePropertyChanged(() => CurrentPhoto);
            RaisePropertyChanged(() => IsSelected);
            RaisePropertyChanged(() => NumSelected);
            RaisePropertyChanged(() => NumSelectedString);

            RaisePropertyChanged(() => CurrentIndex);
        }

        private async void ShowPreviewOrNewDocumentView()
        {
            // From forms, the request goes through navigation to CameraPreviewViewModel. Otherwise
            // one is built in place, prepared with the request and initialized, and its
            // ConfirmCommand runs without being shown.
            if (_request.IsFromForms)
            {
                NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request);
            }
            else
            {
                var vm = new CameraPreviewViewModel(MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>());
                //HACK: request is actually NewDocumentViewModelRequest
                vm.Prepare(_request);
                await vm.Initialize();
                vm.ConfirmCommand.Execute(null);
            }
        }

        #endregion
    }
}
