using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using Obnevio.Mobile.Core.ViewModel.Forms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// The request arrives through the typed IMvxViewModel interface, so MvvmCross calls
    /// Prepare(request) before Initialize, and Initialize builds the page list from it.
    /// </summary>
    public class CameraPreviewViewModel : BaseCameraViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        /// <summary>
        /// Raised with a zero-based page index so the view scrolls its pager there; jump, reorder
        /// and delete raise it just before they change CurrentPictureViewModel.
        /// </summary>
        public event Action<int> ShowPictureAtPosition;
        /// <summary>
        /// Tells the view how CameraPictures changed: Reset with index 0 after the first load and
        /// after a reorder, ItemRemoved with the removed page's former index after a delete.
        /// </summary>
        public event Action<CollectionChange, uint> CollectionChanged;

        /// <summary>
        /// Starts true; the color, cropping and signature sessions set it false and their confirm
        /// and cancel commands set it back to true.
        /// </summary>
        private bool _enableSwipe = true;
        /// <summary>
        /// Set only in Prepare; TakePicturesCommand, ConfirmCommand and Back read its members
        /// directly, so it has to be non-null by the time those run, while IsOpenedFromForms treats
        /// null as false.
        /// </summary>
        private NewDocumentViewModelRequest _request;
        private bool _shouldShowTopToolbar = true;
        /// <summary>
        /// The page the view currently shows; null only when the list is empty.
        /// </summary>
        private CameraPictureViewModel _currentPictureViewModel;
        /// <summary>
        /// Replaced with a new list instead of being changed in place, so the property setter
        /// raises the count-related notifications on each delete or reorder.
        /// </summary>
        private List<CameraPictureViewModel> _cameraPictures;
        /// <summary>
        /// Full ProcessingOption (color and crop parts) of the current page, taken when a page
        /// becomes current, when a crop session starts and when color or crop is confirmed; both
        /// Cancel commands restore the page from it.
        /// </summary>
        private ImageProcessingOption _lastImageProcessingOption;

        private readonly MvxSubscriptionToken _signatureUpdatedToken;

        public CameraPreviewViewModel(IMvxNavigationService navService = null) : base(navService)
        {
            // Subscribing in the constructor means signature results sent while SignatureViewModel
            // is on screen reach this instance; the token is kept so Dispose can remove the
            // subscription.
            _signatureUpdatedToken = Messenger.Subscribe<SignatureUpdateMessage>(SignatureUpdatedMessageReceived);
        }

        public override void Dispose()
        {
            // Unsubscribing before base.Dispose stops SignatureUpdatedMessageReceived from running
            // on a disposed instance.
            Messenger.Unsubscribe<SignatureUpdateMessage>(_signatureUpdatedToken);
            base.Dispose();
        }

        /// <summary>
        /// The parameterless overload does nothing; the request comes through
        /// Prepare(NewDocumentViewModelRequest).
        /// </summary>
        public override void Prepare()
        {
            //No Implementation
        }

        public void Prepare(NewDocumentViewModelRequest request)
        {
            // Only stores the request; the page list is built later in Initialize.
            _request = request;
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            // The base initialization finishes before the page list is built from the shared
            // selection.
            await base.Initialize();
            OldInit(_request);
        }

        public void OldInit(NewDocumentViewModelRequest request)
        {
            // Builds one CameraPictureViewModel per NewDocumentImage in the shared selection, in
            // the same order; DeletePicture and ReorderPicture rely on that index match.
            CameraPictures = new List<CameraPictureViewModel>(CameraViewModel.CurrentSelection.Select(p => new CameraPictureViewModel(p)));
            // Reset is raised before a current page is chosen, so the view rebuilds its pages
            // first.
            OnCollectionChanged(CollectionChange.Reset, 0);
            // FirstOrDefault leaves no current page when the selection is empty; the color and
            // cropping buttons then stay hidden.
            CurrentPictureViewModel = CameraPictures.FirstOrDefault();
        }

        public List<CameraPictureViewModel> CameraPictures
        {
            get { return _cameraPictures; }
            // Count, delete and page-number bindings all derive from this list, so they are
            // refreshed on every assignment.
            set
            {
                _cameraPictures = value;
                RaisePropertyChanged(() => CameraPictures);
                RaisePropertyChanged(() => TotalPicturesNumber);
                RaisePropertyChanged(() => CanDeletePicture);
            }
        }

        public int TotalPicturesNumber
        {
            // Reads CameraPictures.Count, so it can only be used after OldInit has assigned the
            // list.
            get { return CameraPictures.Count; }
        }

        public int CurrentPictureIndex
        {
            // Returns -1 when there is no current page, because IndexOf finds nothing.
            get { return CameraPictures.IndexOf(CurrentPictureViewModel); }
        }

        public string PictureNumber
        {
            // Converts the zero-based index to the text shown to the user; the third of five pages
            // gives "3/5", and an empty list with no current page gives "0/0".
            get { return (CurrentPictureIndex + 1) + "/" + TotalPicturesNumber; }
        }

        public bool CanDeletePicture
        {
            get
            {
                // Any page at all can be deleted, including the last one.
                return TotalPicturesNumber > 0;
            }
        }

        public bool CanReorderPicture
        {
            get
            {
                // Reordering needs at least two pages; with one page the reorder dialog would have
                // nowhere to move it.
                return TotalPicturesNumber > 1;
            }
        }

        /// <summary>
        /// Selecting a page drops its unconfirmed cropping points, hides its crop area, splits its
        /// ProcessingOption into ColorOption and CroppingOption, and takes a new snapshot for
        /// Cancel.
        /// </summary>
        private CameraPictureViewModel CurrentPictureViewModel
        {
            get => _currentPictureViewModel;
            set
            {
                _currentPictureViewModel = value;
                if (_currentPictureViewModel != null)
                {
                    // DoManualCroppingCommand calls InitCroppingPoints whenever the page does not
                    // hold exactly four points, so crop points cleared here are set up again the
                    // next time manual cropping starts.
                    _currentPictureViewModel.Image.ClearAllCroppingPoints();
                    _currentPictureViewModel.ShouldShowCroppingArea = false;
                    // Masking splits the combined flags into a color part and a crop part; the
                    // option commands later join them again with |.
                    ColorOption = _currentPictureViewModel.ProcessingOption & ImageProcessingOption.ColorMask;
                    CroppingOption = _currentPictureViewModel.ProcessingOption & ImageProcessingOption.CroppedMask;
                    _lastImageProcessingOption = _currentPictureViewModel.ProcessingOption;
                }
                // Page number and the three button visibilities depend on the current page, so
                // they are refreshed even when value is null.
                RaisePropertyChanged(() => PictureNumber);
                RaisePropertyChanged(() => ShouldShowColorButton);
                RaisePropertyChanged(() => ShouldShowCroppingButton);
                RaisePropertyChanged(() => ShouldShowRotationButton);
            }
        }

        /// <summary>
        /// Bound by the view to switch page swiping on and off during editing sessions.
        /// </summary>
        public bool EnableSwipe
        {
            get { return _enableSwipe; }
            set
            {
                _enableSwipe = value;
                RaisePropertyChanged(() => EnableSwipe);
            }
        }

        public bool IsOpenedFromForms
        {
            get
            {
                // A missing request counts as not opened from forms.
                return _request != null && _request.IsFromForms;
            }
        }

        public bool ShouldShowDeleteButton
        {
            get
            {
                // On layouts that use the More menu, delete is offered from MoreCommand instead of
                // as its own button.
                return CanDeletePicture && !ShouldShowMoreCommands;
            }
        }

        public bool ShouldShowReorderButton
        {
            get
            {
                return CanReorderPicture && !ShouldShowMoreCommands;
            }
        }

        public bool ShouldShowMoreCommands
        {
            get
            {
                // The More menu is used only on a Windows phone; every other platform and device
                // shows the separate buttons.
                return (BaseApp.Platform == PlatformType.Windows) && (BaseApp.Device == DeviceType.Phone);
            }
        }

        public string MoreText
        {
            get
            {
                return Strings.UI_MORE;
            }
        }

        public string DoneText
        {
            get
            {
                return Strings.UI_DONE;
            }
        }

        public string BackText
        {
            get
            {
                return Strings.UI_BACK;
            }
        }

        public string DeleteText
        {
            get
            {
                return Strings.UI_DELETE;
            }
        }

        public string RotateText
        {
            get
            {
                return Strings.UI_ROTATE;
            }
        }

        public string ReorderText
        {
            get
            {
                return Strings.UI_REORDER;
            }
        }

        public string ColorText
        {
            get
            {
                return Strings.UI_COLOR;
            }
        }

        public string CropText
        {
            get
            {
                return Strings.UI_PROFILE_FLATPAGE_SUMMARY;
            }
        }

        public string OriginalText
        {
            get
            {
                return Strings.UI_ORIGINAL;
            }
        }

        public string GreyText
        {
            get
            {
                return Strings.UI_GREY;
            }
        }

        public string BlackAndWhiteText
        {
            get
            {
                return Strings.UI_BLACK_AND_WHITE;
            }
        }

        public string SignatureText
        {
            get
            {
                return Strings.UI_SIGNATURE;
            }
        }

        public string AddSignatureText
        {
            get
            {
                return Strings.UI_ADD;
            }
        }

        public string DeleteSignatureText
        {
            get
            {
                return Strings.UI_DELETE;
            }
        }

        /// <summary>
        /// Resolved from the MvvmCross container when the instance is constructed.
        /// </summary>
        private readonly IImageProcessingManager _imageProcessingManager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();

        public bool ShouldShowColorButton
        {
            get
            {
                // Hidden when image processing is off, when there is no page, or when the app
                // config forces gray scale.
                if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled || CurrentPictureViewModel == null || EnforceGrayScale)
                {
                    return false;
                }

                // A page with no content type is treated as a processable image.
                if (string.IsNullOrEmpty(CurrentPictureViewModel.Image.ContentType))
                {
                    return true;
                }

                string lowerContentType = CurrentPictureViewModel.Image.ContentType.ToLower();
                // The lower-cased type has to contain "image" and neither "tiff" nor "gif";
                // "image/jpeg" gives true, "image/TIFF" gives false, and "application/pdf" gives
                // false.
                return lowerContentType.Contains("image") && !lowerContentType.Contains("tiff") && !lowerContentType.Contains("gif");
            }
        }

        /// <summary>
        /// Resolved at construction; ConfirmCommand and the signature handler use it to get the
        /// path of the processed image.
        /// </summary>
        private readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();

        public bool ShouldShowCroppingButton
        {
            get
            {
                // Uses the same checks as the color button except that forced gray scale does not
                // hide cropping.
                if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled || CurrentPictureViewModel == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(CurrentPictureViewModel.Image.ContentType))
                {
                    return true;
                }

                string lowerContentType = CurrentPictureViewModel.Image.ContentType.ToLower();
                return lowerContentType.Contains("image") && !lowerContentType.Contains("tiff") && !lowerContentType.Contains("gif");
            }
        }

        public bool ShouldShowRotationButton
        {
            get
            {
                // When the More menu is used, rotation is offered from MoreCommand instead of as
                // its own button.
                return CanRotatePicture && !ShouldShowMoreCommands;
            }
        }

        public bool CanRotatePicture
        {
            get
            {
                // Outside forms, rotation is always allowed, even with no current page or a
                // non-image content type.
                if (!IsOpenedFromForms) return true;

                // From forms, rotation follows the same processing-enabled and content-type rules
                // as cropping.
                if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled || CurrentPictureViewModel == null)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(CurrentPictureViewModel.Image.ContentType))
                {
                    return true;
                }

                string lowerContentType = CurrentPictureViewModel.Image.ContentType.ToLower();
                return lowerContentType.Contains("image") && !lowerContentType.Contains("tiff") && !lowerContentType.Contains("gif");
            }
        }

        public bool ShouldShowTopToolbar
        {
            // Starts visible; the color, cropping and signature sessions hide it and their confirm
            // and cancel commands show it again.
            get { return _shouldShowTopToolbar; }
            set
            {
                _shouldShowTopToolbar = value;
                RaisePropertyChanged(() => ShouldShowTopToolbar);
            }
        }

        /// <summary>
        /// Set only while the color session opened by ConvertColorCommand is active; Back cancels
        /// that session when this is true.
        /// </summary>
        private bool _shouldShowColorToolbar;

        public bool ShouldShowColorToolbar
        {
            get { return _shouldShowColorToolbar; }
            set
            {
                _shouldShowColorToolbar = value;
                RaisePropertyChanged(() => ShouldShowColorToolbar);
            }
        }

        /// <summary>
        /// Set only while the cropping session opened by DoCroppingCommand is active; it also gates
        /// the ShouldShowCroppingArea setter.
        /// </summary>
        private bool _shouldShowCroppingToolbar;

        public bool ShouldShowCroppingToolbar
        {
            get { return _shouldShowCroppingToolbar; }
            set
            {
                _shouldShowCroppingToolbar = value;
                RaisePropertyChanged(() => ShouldShowCroppingToolbar);
            }
        }

        /// <summary>
        /// Shown together with ShouldShowSignatureTopToolbar while signatures are being placed on
        /// the current page.
        /// </summary>
        private bool _shouldShowSignatureToolbar;
        public bool ShouldShowSignatureToolbar
        {
            get { return _shouldShowSignatureToolbar; }
            set
            {
                _shouldShowSignatureToolbar = value;
                RaisePropertyChanged(() => ShouldShowSignatureToolbar);
            }
        }

        private bool _shouldShowSignatureTopToolbar;
        public bool ShouldShowSignatureTopToolbar
        {
            get { return _shouldShowSignatureTopToolbar; }
            set
            {
                _shouldShowSignatureTopToolbar = value;
                RaisePropertyChanged(() => ShouldShowSignatureTopToolbar);
            }
        }

        public bool EnforceGrayScale
        {
            get
            {
                // CanResolve is checked first, so no gray-scale rule applies when IAppConfigUtil
                // is not registered.
                return Mvx.IoCProvider.CanResolve<IAppConfigUtil>() && Mvx.IoCProvider.Resolve<IAppConfigUtil>().GrayScale;
            }
        }

        public ICommand TakePicturesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Only flags the pages for disposal; the list and the shared selection are
                    // left as they are.
                    DisposeAllImages();
                    // Gallery flows empty the shared selection here; camera flows leave it intact
                    // when the preview closes.
                    if (_request.IsFromGallery)
                    {
                        if (_request.IsAppending)
                        {
                            // Both flags are cleared before the same request object is passed on,
                            // so NewDocumentViewModel receives it as a plain request.
                            _request.IsAppending = _request.IsFromGallery = false;
                            NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);
                            Messenger.Publish(new PhotoPickerCloseMessage(this));
                        }
                        CameraViewModel.CurrentSelection.Clear();
                    }
                    OnCloseView();
                });
            }
        }

        public ICommand PageChangedCommand
        {
            get
            {
                // Bound to the view's swipe; unlike JumpToPageCommand it does not raise
                // ShowPictureAtPosition, it only updates the current page.
                return new MvxCommand<CameraPictureViewModel>(vm =>
                                                              {
                                                                  CurrentPictureViewModel = vm;
                                                              });
            }
        }

        public ICommand JumpToPageCommand
        {
            get
            {
                return new MvxCommand<int>(page =>
                {

                    // Out-of-range pages are ignored; with three pages, page 3 or -1 does nothing.
                    if (page < 0 || page >= CameraPictures.Count)
                    {
                        return;
                    }

                    // The view is scrolled first, and then the current page and its dependent
                    // bindings are updated.
                    ShowPictureAtPositionHandler(page);
                    CurrentPictureViewModel = CameraPictures[page];
                });
            }
        }

        public ICommand DeletePictureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DeletePicture();
                    if (TotalPicturesNumber == 0)
                    {
                        // Deleting the last remaining page runs TakePicturesCommand, which closes
                        // the preview.
                        TakePicturesCommand.Execute(null);
                    }
                });
            }
        }

        public ICommand ReorderCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!CanReorderPicture)
                    {
                        return;
                    }

                    // The dialog counts from 1 and is limited to the page count, and it opens at
                    // the current page's position.
                    var reorderDialog = new NumberBoxDialogViewModel()
                    {
                        Title = Strings.UI_REARRANGE_PICKER_TITLE,
                        MinValue = 1,
                        MaxValue = TotalPicturesNumber,
                        Number = CurrentPictureIndex + 1,
                    };

                    DialogViewPresenter.ShowDialog<NumberBoxDialogResult>(reorderDialog, (NumberBoxDialogResult result) =>
                    {
                        // Result numbers are 1-based; moving page 2 to position 4 gives
                        // CurrentPictureIndex 1 and Number 4, so ReorderPicture(1, 3) runs and
                        // index 3 is selected; a cancel or the same position does nothing.
                        if (result.IsCanceled || CurrentPictureIndex == result.Number - 1) return;
                        ReorderPicture(CurrentPictureIndex, result.Number - 1);
                        ShowPictureAtPositionHandler(result.Number - 1);
                        // After the move, the moved picture sits at the target index, so it stays
                        // the current page.
                        CurrentPictureViewModel = CameraPictures[result.Number - 1];
                    });
                });
            }
        }

        public ICommand RotateCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentPictureViewModel != null)
                    {
                        // Rotation is stored on the picture, and the reload shows the page with
                        // the new rotation; with no current page nothing happens.
                        CurrentPictureViewModel.Rotate();
                        ReloadPageImage(CurrentPictureViewModel);
                    }
                });
            }
        }

        public ICommand MoreCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Items are added in the order rotate, delete, reorder, each only when its Can
                    // check passes, so the menu may be empty.
                    var menuItems = new List<MenuListPickerDialogItem>();
                    if (CanRotatePicture)
                    {
                        menuItems.Add(new MenuListPickerDialogItem() { ItemText = RotateText, ItemCommand = RotateCommand });
                    }
                    if (CanDeletePicture)
                    {
                        menuItems.Add(new MenuListPickerDialogItem() { ItemText = DeleteText, ItemCommand = DeletePictureCommand });
                    }
                    if (CanReorderPicture)
                    {
                        menuItems.Add(new MenuListPickerDialogItem() { ItemText = ReorderText, ItemCommand = ReorderCommand });
                    }

                    var moreDialog = new MenuListPickerDialogViewModel()
                    {
                        Title = Strings.UI_DOC_MORE_OPTIONS,
                        Items = menuItems
                    };

                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(moreDialog, (ListPickerDialogResult<MenuListPickerDialogItem> result) =>
                    {
                        // A null or canceled result does nothing; otherwise the chosen item's
                        // command runs as if its button had been pressed.
                        if (result != null && !result.IsCanceled)
                        {
                            result.SelectedItem.ItemCommand.Execute(null);
                        }
                    });
                });
            }
        }

        public ICommand ConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Swiping is disabled so the whole color session applies to one page.
                    EnableSwipe = false;

                    // All three choices are reset and one is set from the current ColorOption; a
                    // value other than None, Gray or Bitonal leaves none of them selected.
                    IsOriginalColorSelected = IsGrayColorSelected = IsBlackAndWhiteColorSelected = false;
                    switch (ColorOption)
                    {
                        case ImageProcessingOption.None:
                            IsOriginalColorSelected = true;
                            break;
                        case ImageProcessingOption.Gray:
                            IsGrayColorSelected = true;
                            break;
                        case ImageProcessingOption.Bitonal:
                            IsBlackAndWhiteColorSelected = true;
                            break;
                    }

                    ShouldShowTopToolbar = false;
                    ShouldShowColorToolbar = true;
                });
            }
        }

        /// <summary>
        /// Color part of the current page's ProcessingOption; it is joined with CroppingOption each
        /// time a color or crop command writes the page.
        /// </summary>
        public ImageProcessingOption ColorOption { get; set; }

        public string OriginalColorText
        {
            get
            {
                return Strings.UI_ORIGINAL;
            }
        }

        public string GreyColorText
        {
            get
            {
                return Strings.UI_GREY;
            }
        }

        public string BlackAndWhiteColorText
        {
            get
            {
                return Strings.UI_BLACK_AND_WHITE;
            }
        }

        private bool _isOriginalColorSelected;
        public bool IsOriginalColorSelected
        {
            get { return _isOriginalColorSelected; }
            set
            {
                _isOriginalColorSelected = value;
                RaisePropertyChanged(() => IsOriginalColorSelected);
            }
        }

        private bool _isGrayColorSelected;
        public bool IsGrayColorSelected
        {
            get { return _isGrayColorSelected; }
            set
            {
                _isGrayColorSelected = value;
                RaisePropertyChanged(() => IsGrayColorSelected);
            }
        }

        private bool _isBlackAndWhiteColorSelected;
        public bool IsBlackAndWhiteColorSelected
        {
            get { return _isBlackAndWhiteColorSelected; }
            set
            {
                _isBlackAndWhiteColorSelected = value;
                RaisePropertyChanged(() => IsBlackAndWhiteColorSelected);
            }
        }

        public ICommand ConvertToOriginalColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Each color command needs a current page; it writes the new color to the page
                    // right away and reloads it, and only the snapshot decides what Cancel
                    // restores.
                    IsOriginalColorSelected = true;
                    IsGrayColorSelected = IsBlackAndWhiteColorSelected = false;
                    ColorOption = ImageProcessingOption.None;

                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand ConvertToGreyColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsGrayColorSelected = true;
                    IsOriginalColorSelected = IsBlackAndWhiteColorSelected = false;
                    ColorOption = ImageProcessingOption.Gray;

                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand ConvertToBlackAndWhiteColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsBlackAndWhiteColorSelected = true;
                    IsOriginalColorSelected = IsGrayColorSelected = false;
                    ColorOption = ImageProcessingOption.Bitonal;

                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand ConfirmConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Confirming takes the previewed option as the new snapshot, so a later cancel
                    // goes back to this color.
                    _lastImageProcessingOption = CurrentPictureViewModel.ProcessingOption;

                    ShouldShowColorToolbar = false;
                    ShouldShowTopToolbar = true;
                    EnableSwipe = true;
                });
            }
        }

        public ICommand CancelConvertColorCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowColorToolbar = false;
                    ShouldShowTopToolbar = true;
                    EnableSwipe = true;

                    // Both the color choice and the page's full option are restored from the
                    // snapshot taken when the page became current or was last confirmed.
                    ColorOption = _lastImageProcessingOption & ImageProcessingOption.ColorMask;
                    CurrentPictureViewModel.ProcessingOption = _lastImageProcessingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand DoCroppingCommand
        {
            get
            {
                // The async lambda runs as async void, so Execute returns while the warning dialog
                // may still be open.
                return new MvxCommand(async () =>
                {
                    // Cropping removes any signatures on the page, so the user is warned first;
                    // canceling the dialog leaves the page and the toolbars unchanged.
                    if (CurrentPictureViewModel.Image.Signatures.Count > 0)
                    {
                        var resp = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                        {
                            Title = Strings.UI_WARNING,
                            Message = Strings.MSG_CROPPING_CLEAR_SIGNATURE_WARNING
                        }, null);

                        if (resp.IsCanceled)
                        {
                            return;
                        }

                        CurrentPictureViewModel.Image.Signatures.Clear();
                    }

                    EnableSwipe = false;
                    // Resets the cropping choices; DoManualCroppingCommand then marks manual
                    // cropping as selected.
                    IsAutoCroppingSelected = IsBlackAndWhiteColorSelected = false;
                    IsOriginalCroppingSelected = false;
                    ShouldShowTopToolbar = false;
                    ShouldShowCroppingToolbar = true;

                    // The snapshot is taken before any crop change so CancelCroppingCommand can
                    // restore the page.
                    _lastImageProcessingOption = CurrentPictureViewModel.ProcessingOption;

                    // The signatures were just cleared, so the manual cropping command does not
                    // show the warning a second time; its own awaits are not awaited here.
                    DoManualCroppingCommand.Execute(null);
                });
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // The progress dialog stays open for the whole confirm, including the
                    // per-image processing in the forms branch.
                    StartIndicating();
                    if (IsOpenedFromForms)
                    {
                        var fileUploads = new FileUploadedToForms();
                        foreach (var image in CameraViewModel.CurrentSelection)
                        {
                            string path = "";

                            // Pages with signatures are stored as new upload cache files with the
                            // signatures burned in, named from the current tick count, and the
                            // path is saved on the image; other pages use the processed image path
                            // from the service.
                            if (image.Signatures.Count > 0)
                            {
                                byte[] bytes = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().BurnSignature(image);
                                path = (await Mvx.IoCProvider.Resolve<IFileCacheManager>().StoreFileWithContentAsync(new FileCacheRequest(0, FileCacheType.Upload, DateTime.Now.Ticks.ToString()), bytes, "")).Path;
                                image.BurnedSignatureFileLocation = path;
                            }
                            else
                            {
                                path = await _imageProcessingService.GetProcessedImagePathAsync(image);
                            }
                            // Degrees is passed on only on Android; every other platform sends 0.
                            fileUploads.Files.Add(new FileInfo()
                            {
                                ContentPath = path,
                                FileName = image.FileName,
                                ContentType = image.ContentType,
                                Degrees = BaseApp.Platform == PlatformType.Android ? (int)image.Degrees : 0
                            });
                        }
                        // The selection is emptied before the static forms callback runs; if no
                        // callback is set, the files are simply not passed on.
                        CameraViewModel.CurrentSelection.Clear();
                        NewDocumentViewModelRequest.StartUploadingFileToFormsAction?.Invoke(fileUploads);
                    }
                    else
                    {
                        // Appending adds the images to the document that is already active;
                        // otherwise a new document is created under the request's parent folder
                        // with its suggested name and offline flag.
                        if (!_request.IsAppending)
                        {
                            Mvx.IoCProvider.Resolve<INewDocumentManager>().CreateNewDocument(_request.ParentFolderId,
                                _request.SuggestedName,
                                _request.IsOfflineFile, true, false);
                        }

                        //don't wait image processing to be done to start uploading.
                        Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.AddImagesAsync(CameraViewModel.CurrentSelection);
                        // After the images are handed over, the shared selection is emptied and
                        // the preview pages are flagged for disposal.
                        CameraViewModel.CurrentSelection.Clear();
                        DisposeAllImages();
                        // IsAppending is cleared so the request reaches NewDocumentViewModel as a
                        // plain request.
                        _request.IsAppending = false;
                        NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);
                    }
                    // The progress dialog closes before the close messages are published to the
                    // camera and the photo picker.
                    StopIndicating();
                    Messenger.Publish(new CameraCloseMessage(this));
                    Messenger.Publish(new PhotoPickerCloseMessage(this));
                });
            }
        }

        /// <summary>
        /// Token of the open progress dialog, or null when none is open.
        /// </summary>
        private string _indicatingToken;

        public void StartIndicating()
        {
            // Any previous dialog is closed first, so only one progress dialog is tracked at a
            // time.
            StopIndicating();
            _indicatingToken = ShowProgressDialog(string.Empty, string.Empty, null, false);
        }

        public void StopIndicating()
        {
            // Returns at once when no dialog is open, so it can be called more than once.
            if (string.IsNullOrWhiteSpace(_indicatingToken))
            {
                return;
            }

            CloseDialog(_indicatingToken);
            _indicatingToken = null;
        }

        /// <summary>
        /// Crop part of the current page's ProcessingOption: None while cropping is being edited or
        /// reverted, ManualCropped once a crop is confirmed.
        /// </summary>
        public ImageProcessingOption CroppingOption { get; set; }
        public string NoCroppingText
        {
            get
            {
                return Strings.UI_REVERT;
            }
        }

        public string AutoCroppingText
        {
            get
            {
                return Strings.UI_AUTO_CROPPING;
            }
        }

        public string ManuallyCroppingText
        {
            get
            {
                return Strings.UI_MANUALLY_CROPPING;
            }
        }

        private bool _isOriginalCroppingSelected;
        public bool IsOriginalCroppingSelected
        {
            get { return _isOriginalCroppingSelected; }
            set
            {
                _isOriginalCroppingSelected = value;
                RaisePropertyChanged(() => IsOriginalCroppingSelected);
            }
        }

        private bool _isAutoCroppingSelected;
        public bool IsAutoCroppingSelected
        {
            get { return _isAutoCroppingSelected; }
            set
            {
                _isAutoCroppingSelected = value;
                RaisePropertyChanged(() => IsAutoCroppingSelected);
            }
        }

        private bool _isManuallyCroppingSelected;
        public bool IsManuallyCroppingSelected
        {
            get { return _isManuallyCroppingSelected; }
            set
            {
                _isManuallyCroppingSelected = value;
                RaisePropertyChanged(() => IsManuallyCroppingSelected);
            }
        }

        public ICommand DoManualCroppingCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // When this runs directly on a page with signatures, the same warning as in
                    // DoCroppingCommand appears and a cancel stops it.
                    if (CurrentPictureViewModel.Image.Signatures.Count > 0)
                    {
                        var resp = await DialogViewPresenter.ShowDialogAsync<MessageDialogResult>(new MessageDialogViewModel()
                        {
                            Title = Strings.UI_WARNING,
                            Message = Strings.MSG_CROPPING_CLEAR_SIGNATURE_WARNING
                        }, null);

                        if (resp.IsCanceled)
                        {
                            return;
                        }

                        CurrentPictureViewModel.Image.Signatures.Clear();
                    }

                    IsManuallyCroppingSelected = true;
                    IsOriginalCroppingSelected = IsAutoCroppingSelected = false;

                    // New points are set up only when the page does not hold exactly four, for
                    // example after ClearAllCroppingPoints; four existing points are kept so an
                    // earlier crop can be adjusted.
                    if (CurrentPictureViewModel.Image.CroppingPoints.Count != 4)
                    {
                        await CurrentPictureViewModel.Image.InitCroppingPoints();
                    }
                    CurrentPictureViewModel.ShouldShowCroppingArea = true;

                    // The crop bit is cleared while points are edited, so the reload shows the
                    // uncropped image under the crop area.
                    CroppingOption = ImageProcessingOption.None;
                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand NoCroppingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Revert removes the crop points but keeps the crop area visible, and the page
                    // is reloaded uncropped.
                    IsOriginalCroppingSelected = true;
                    IsAutoCroppingSelected = IsManuallyCroppingSelected = false;
                    CurrentPictureViewModel.Image.ClearAllCroppingPoints();
                    CurrentPictureViewModel.ShouldShowCroppingArea = true;

                    CroppingOption = ImageProcessingOption.None;
                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand ConfirmCroppingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Ends the cropping session: the toolbars come back, swiping is allowed again,
                    // and the crop area is hidden.
                    ShouldShowTopToolbar = true;
                    ShouldShowCroppingToolbar = false;
                    EnableSwipe = true;
                    CurrentPictureViewModel.ShouldShowCroppingArea = false;

                    // Sets the crop bit and takes the combined option as the new snapshot, so a
                    // later color cancel keeps this crop.
                    CroppingOption = ImageProcessingOption.ManualCropped;
                    CurrentPictureViewModel.ProcessingOption = ColorOption | CroppingOption;
                    _lastImageProcessingOption = CurrentPictureViewModel.ProcessingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public ICommand CancelCroppingCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldShowTopToolbar = true;
                    ShouldShowCroppingToolbar = false;
                    EnableSwipe = true;
                    CurrentPictureViewModel.ShouldShowCroppingArea = false;

                    // Restores the crop choice and the page's full option from the snapshot taken
                    // when the session started.
                    CroppingOption = _lastImageProcessingOption & ImageProcessingOption.CroppedMask;
                    CurrentPictureViewModel.ProcessingOption = _lastImageProcessingOption;
                    ReloadPageImage(CurrentPictureViewModel);
                });
            }
        }

        public bool ShouldShowCroppingArea
        {
            get
            {
                // Reads from the current page, so it needs a page to be selected.
                return CurrentPictureViewModel.ShouldShowCroppingArea;
            }
            set
            {
                // The area can only be turned on while the cropping toolbar is visible; setting
                // true outside a crop session stores false.
                CurrentPictureViewModel.ShouldShowCroppingArea = ShouldShowCroppingToolbar & value;
                CurrentPictureViewModel.ProcessingOption = CurrentPictureViewModel.ProcessingOption; // Set to the current value to update the display
            }
        }

        private Signature _currentSignature;
        /// <summary>
        /// At most one signature is marked IsSelected: the setter clears the previous one's flag
        /// before setting the new one's.
        /// </summary>
        public Signature CurrentSignature
        {
            get { return _currentSignature; }
            set
            {
                if (_currentSignature != null)
                {
                    _currentSignature.IsSelected = false;
                }

                _currentSignature = value;

                if (_currentSignature != null)
                {
                    _currentSignature.IsSelected = true;
                }

                // The delete button depends only on whether a signature is selected.
                RaisePropertyChanged(() => ShouldShowSignatureDeleteButton);
            }
        }

        public ICommand SelectSignatureCommand
        {
            get
            {
                return new MvxCommand<Signature>((signature) =>
                {
                    CurrentSignature = signature;
                });
            }
        }

        public bool ShouldShowSignatureDeleteButton
        {
            get
            {
                return CurrentSignature != null;
            }
        }

        public ICommand DeleteSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentSignature != null)
                    {
                        // Removes only the selected signature from the current page and then
                        // clears the selection.
                        CurrentPictureViewModel.Image.Signatures.Remove(CurrentSignature);
                        CurrentSignature = null;
                    }
                });
            }
        }

        public ICommand ConfirmSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Marks every signature on the page as saved, so a later
                    // CancelSignatureCommand no longer removes it.
                    CurrentSignature = null;
                    foreach (var savedSignature in CurrentPictureViewModel.Image.Signatures)
                    {
                        if (!savedSignature.IsSaved)
                        {
                            savedSignature.IsSaved = true;
                        }
                    }

                    ShouldShowSignatureTopToolbar = ShouldShowSignatureToolbar = false;
                    EnableSwipe = true;
                    ShouldShowTopToolbar = true;
                });
            }
        }

        public ICommand CancelSignatureCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Removes only signatures added since the last confirm; saved ones stay on the
                    // page.
                    CurrentSignature = null;
                    // A copied array is enumerated so the removals do not change the sequence
                    // being looped over.
                    foreach (var signature in CurrentPictureViewModel.Image.Signatures.ToArray())
                    {
                        if (!signature.IsSaved)
                        {
                            CurrentPictureViewModel.Image.Signatures.Remove(signature);
                        }
                    }

                    ShouldShowSignatureTopToolbar = ShouldShowSignatureToolbar = false;
                    EnableSwipe = true;
                    ShouldShowTopToolbar = true;
                });
            }
        }

        public ICommand OpenSignaturePadCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    OpenSignaturePad();
                });
            }
        }

        /// <summary>
        /// Enters the signature session and then navigates to the pad; the result comes back
        /// through SignatureUpdatedMessageReceived.
        /// </summary>
        public void OpenSignaturePad()
        {
            EnableSwipe = false;

            ShouldShowSignatureTopToolbar = ShouldShowSignatureToolbar = true;
            // Raised explicitly because CurrentSignature may not change here.
            RaisePropertyChanged(() => ShouldShowSignatureDeleteButton);

            ShouldShowTopToolbar = false;
            NavigatePublic<SignatureViewModel, SignatureViewModelParameter>(new SignatureViewModelParameter(), null);
        }

        /// <summary>
        /// Runs as async void on each SignatureUpdateMessage; canceled messages or ones without
        /// signatures are ignored.
        /// </summary>
        private async void SignatureUpdatedMessageReceived(SignatureUpdateMessage message)
        {
            if (message.Canceled || message.Signatures == null)
            {
                return;
            }

            // Signature rectangles are sized against the processed image of the current page, not
            // against the original file.
            string processedImagePath = await _imageProcessingService.GetProcessedImagePathAsync(CurrentPictureViewModel.Image);
            var imageSize = await Mvx.IoCProvider.Resolve<IImageProcessingUtil>().GetImageSizeAsync(processedImagePath);

            // On platforms other than Windows, a page turned by 90 or 270 degrees swaps width and
            // height; a 3000 by 4000 image at 90 degrees is treated as 4000 by 3000.
            if (BaseApp.Platform != PlatformType.Windows && ((int)CurrentPictureViewModel.Image.Degrees % 180) == 90)
            {
                imageSize = new Tuple<int, int>(imageSize.Item2, imageSize.Item1);
            }

            var rectangles = await Signature.GetInitialRectanglesAsync(message.Signatures, imageSize.Item1, imageSize.Item2,
                (int)CurrentPictureViewModel.Image.Degrees);
            int i = 0;
            foreach (var signature in message.Signatures)
            {
                // Rectangles come back in the same order as message.Signatures, so the counter
                // pairs each signature with its own rectangle.
                signature.Rectangle = rectangles[i];

                signature.HeightWidthRatio = signature.Rectangle.Height / signature.Rectangle.Width;
                ++i;

                // by default, normalize to 0 or portrait
                signature.Rotation = (360 - (int)CurrentPictureViewModel.Image.Degrees) % 360;
                CurrentPictureViewModel.Image.Signatures.Add(signature);
            }
            // The last new signature becomes selected, which shows the delete button; with an
            // empty list the selection is cleared.
            CurrentSignature = message.Signatures.LastOrDefault();
        }

        protected void ReloadPageImage(CameraPictureViewModel page)
        {
            // A null page is ignored, so callers do not need to check first.
            if (page == null)
            {
                return;
            }

            // The loading spinner flag is set around ReloadImage.
            page.ShouldShowLoadingSpinner = true;
            page.ReloadImage();
            page.ShouldShowLoadingSpinner = false;
        }

        private void DeletePicture()
        {
            if (!CanDeletePicture)
            {
                return;
            }

            int currentPage = CurrentPictureIndex;
            // With three pages, deleting index 2 (the last) shows index 1; deleting index 0 shows
            // index 0, which now holds the former second page; deleting the only page gives -1,
            // which is never used.
            int nextPage = currentPage == TotalPicturesNumber - 1 ? currentPage - 1 : currentPage; //show the previous page if this is the last page; else show current page

            // The same index is removed from the shared selection and from a copied list, which
            // keeps the two in step; assigning the copy raises the setter's notifications.
            CameraViewModel.CurrentSelection.RemoveAt(currentPage);
            var newList = new List<CameraPictureViewModel>(CameraPictures);
            newList.RemoveAt(currentPage);
            CameraPictures = newList;
            // The view is told about the removal, using the old index, before the next page is
            // selected.
            OnCollectionChanged(CollectionChange.ItemRemoved, (uint)currentPage);

            if (TotalPicturesNumber > 0)
            {
                ShowPictureAtPositionHandler(nextPage);
                CurrentPictureViewModel = CameraPictures[nextPage];
            }

            RaisePropertyChanged(() => TotalPicturesNumber);
            RaisePropertyChanged(() => CanDeletePicture);
            // CanReorderPicture is not raised by the CameraPictures setter, so it is raised here.
            RaisePropertyChanged(() => CanReorderPicture);
        }

        private void ReorderPicture(int fromIndex, int toIndex)
        {
            // Invalid or no-op moves are ignored, and so is any move when fewer than two pages
            // exist.
            if (!CanReorderPicture || fromIndex == toIndex || fromIndex < 0 || toIndex < 0 || fromIndex >= TotalPicturesNumber || toIndex >= TotalPicturesNumber)
            {
                return;
            }

            NewDocumentImage imageToMove = CameraViewModel.CurrentSelection[fromIndex];
            CameraViewModel.CurrentSelection.RemoveAt(fromIndex);
            // The same move is made in the shared selection and in the page list; with [A,B,C,D],
            // moving 1 to 3 removes B to give [A,C,D] and then inserts it to give [A,C,D,B].
            CameraViewModel.CurrentSelection.Insert(toIndex, imageToMove);

            var list = new List<CameraPictureViewModel>(CameraPictures);
            var pictureVM = list[fromIndex];
            list.RemoveAt(fromIndex);
            list.Insert(toIndex, pictureVM);
            CameraPictures = list;
            // A move is reported as a full Reset rather than as a remove and an insert.
            OnCollectionChanged(CollectionChange.Reset, 0);
        }

        private void ShowPictureAtPositionHandler(int position)
        {
            // The delegate is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave it null.
            var handler = ShowPictureAtPosition;
            if (handler != null)
                handler(position);
        }

        public override void Back()
        {
            // While a color or cropping session is open, Back cancels that session and stays on
            // the preview.
            if (ShouldShowColorToolbar)
            {
                CancelConvertColorCommand.Execute(null);
                return;
            }

            if (ShouldShowCroppingToolbar)
            {
                CancelCroppingCommand.Execute(null);
                return;
            }

            DisposeAllImages();
            // Like TakePicturesCommand, except that a gallery flow that is appending keeps the
            // shared selection; base.Back runs in every case.
            if (_request.IsFromGallery)
            {
                if (_request.IsAppending)
                {
                    _request.IsAppending = _request.IsFromGallery = false;
                    NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);
                    Messenger.Publish(new PhotoPickerCloseMessage(this));
                }
                else
                {
                    CameraViewModel.CurrentSelection.Clear();
                }
            }
            base.Back();
        }
        /// <summary>
        /// This class raises only Reset and ItemRemoved.
        /// </summary>
        public enum CollectionChange
        {
            Reset, ItemInserted, ItemRemoved, ItemChanged
        }

        /// <summary>
        /// Only sets ShouldDispose on each page; the list and the shared selection are not changed.
        /// </summary>
        private void DisposeAllImages()
        {
            foreach (var picture in CameraPictures)
            {
                picture.ShouldDispose = true;
            }
        }

        private void OnCollectionChanged(CollectionChange collectionChange, uint index)
        {
            // The same local-copy pattern as ShowPictureAtPositionHandler guards the invocation
            // when there are no subscribers.
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(collectionChange, index);
            }
        }
    }
}
