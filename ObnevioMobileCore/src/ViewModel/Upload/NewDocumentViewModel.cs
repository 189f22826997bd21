/*
 * Holds the state and commands for a document being built from page images, or from a single
 * electronic document, before it is saved. Both constructors resolve optional location services
 * from the MvvmCross container. They call CommonInit only when the new-document manager already
 * has an active document. The Pages list and CurrentPage drive most view state: selecting a page
 * splits its processing option into color and cropping parts and can start an asynchronous blur
 * measurement whose result feeds the blur warning properties. The menu commands build item lists
 * from the Can* and ShouldShow* flags and run whichever command the user picks.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Location;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Task = System.Threading.Tasks.Task;
using MvvmCross.Commands;
using Obnevio.Mobile.Core.Resources;
using MvvmCross.Plugin.Messenger;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public partial class NewDocumentViewModel : ContentViewModel, IMvxViewModel<NewDocumentViewModelRequest>
    {
        #region Constructors

        private ProgressBarDialogViewModel _progressViewModel;

        private PclTimer _progressTimer;

        private DateTime _startTime;

        /// <summary>
        /// These services are resolved in field initializers, so they are in place before either
        /// constructor body runs; they are resolved without a CanResolve check, unlike the location
        /// services the constructors treat as optional.
        /// </summary>
        readonly INewDocumentManager _newDocumentManager = Mvx.IoCProvider.Resolve<INewDocumentManager>();

        readonly IOfflineFileManager _offlineFileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();

        readonly IImageProcessingManager _imageProcessingManager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();

        readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();

        /// <summary>
        /// The document being edited; many getters below test it for null before use, since it is
        /// read by members that can run before a document is attached.
        /// </summary>
        protected NewDocument _newDocument;
        /// <summary>
        /// Token for a messenger subscription; MvvmCross messenger subscriptions last only as long
        /// as their token is referenced, so it is held in a field.
        /// </summary>
        private MvxSubscriptionToken _signatureUpdatedToken;

        /// <summary>
        /// Page view models shown by the pager; CurrentPage is expected to be one of these, and its
        /// setter keeps the IsSelected flags in step.
        /// </summary>
        private List<NewDocumentImageViewModel> _imageViewModels;
        private NewDocumentImageViewModel _currentImageViewModel;

        private Mode _mode;

        private string _token;

        private int _offlineFileSavedParentId;

        private bool _isSaving;

        /// <summary>
        /// Left null when no IAsyncLocationWatcher is registered, whereas _locationWatcher below is
        /// resolved unconditionally.
        /// </summary>
        private IAsyncLocationWatcher _asyncLocationWatcher;
        private IMvxLocationWatcher _locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();

        /// <summary>
        /// Public fields rather than properties, so replacing or filling them raises no
        /// property-changed notification to bound views.
        /// </summary>
        public List<Tuple<double, double>> CoordinateList = new List<Tuple<double, double>>();
        public List<ListPickerDialogItem> LocationList = new List<ListPickerDialogItem>();

        /// <summary>
        /// Starts as a no-op command so a binding never sees null before a real command is
        /// assigned.
        /// </summary>
        public ICommand SavePdfLocalCommand { get; set; } = new MvxCommand(() => { });

        /// <summary>
        /// Callback a view may assign; it is null until something sets it.
        /// </summary>
        public Action<int> JumpToPageAction;

        private bool unsubscribelistener = true;

        object _writeLock = new object();

        /// <summary>
        /// Stays null when neither a provider factory nor a provider is registered.
        /// </summary>
        private ILocationApiProvider _locationApiProvider;

        /// <summary>
        /// Set only by the request constructor; it stays null when the navigation-service
        /// constructor is used.
        /// </summary>
        protected NewDocumentViewModelRequest Request { get; set; }

        /// <summary>
        /// Navigation constructor: resolves the optional location services, then initializes from
        /// the manager's active document if there is one.
        /// </summary>
        public NewDocumentViewModel(IMvxNavigationService navService = null) :
            base(navService)
        {
            if (Mvx.IoCProvider.CanResolve<IAsyncLocationWatcher>())
            {
                _asyncLocationWatcher = Mvx.IoCProvider.Resolve<IAsyncLocationWatcher>();
            }


            // A registered factory takes precedence; a directly registered provider is used only
            // when no factory exists.
            if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
            {
                var locationApiFactory = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>();
                _locationApiProvider = locationApiFactory.GetLocationApiProvider();

            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }

            var manager = Mvx.IoCProvider.Resolve<INewDocumentManager>();
            // CommonInit is skipped entirely when the manager holds no active document.
            if (manager.ActiveNewDocument != null)
            {
                CommonInit();
            }
        }

        /// <summary>
        /// Request constructor: same service setup as the other constructor, then edoc-specific
        /// options from the request, then SaveWithoutWindow as the final step.
        /// </summary>
        public NewDocumentViewModel(NewDocumentViewModelRequest request) :
            base(null)
        {
            // Stored before CommonInit and the edoc block run, so the request is available to
            // both.
            Request = request;
            if (Mvx.IoCProvider.CanResolve<IAsyncLocationWatcher>())
            {
                _asyncLocationWatcher = Mvx.IoCProvider.Resolve<IAsyncLocationWatcher>();
            }


            if (Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
            {
                var locationApiFactory = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>();
                _locationApiProvider = locationApiFactory.GetLocationApiProvider();

            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }

            var manager = Mvx.IoCProvider.Resolve<INewDocumentManager>();
            if (manager.ActiveNewDocument != null)
            {
                CommonInit();
            }

            // For an electronic document the uploader's default edoc options are turned off and
            // the image and text generation choices are taken from the request instead.
            if (HasEdoc)
            {
                _newDocument.Uploader.ShouldSetDefaultEdocOptions = false;

                _newDocument.GenerateImages = request.GenerateImage;
                _newDocument.GenerateTexts = request.GenerateText;
            }

            
            // Runs on every construction through this constructor, whether or not an active
            // document was found.
            SaveWithoutWindow();
        }
        #endregion

        #region Public Properties

        public event Action<CollectionChange, uint> CollectionChanged;
        /// <summary>
        /// Subscribers return a bool; PageClickedCommand stops when OnPageClick reports false.
        /// </summary>
        public event Func<bool> PageClick;
        public event Func<bool> EdocClick;
        public event EventHandler RearrangeDone;
        /// <summary>
        /// Does nothing when no handler is attached, because of the null-conditional invoke.
        /// </summary>
        protected void OnRearrangeDone()
        {
            RearrangeDone?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Assigning a new list raises change notices for the count-based properties too; adding or
        /// removing items in the existing list raises none of these.
        /// </summary>
        public List<NewDocumentImageViewModel> Pages
        {
            get
            {
                return _imageViewModels;
            }
            set
            {
                _imageViewModels = value;
                RaisePropertyChanged(() => Pages);
                RaisePropertyChanged(() => NumPages);
                RaisePropertyChanged(() => HasPage);
                RaisePropertyChanged(() => ShouldShowImageProcessingOption);
            }
        }

        /// <summary>
        /// Treats a null page list as zero pages, so HasPage and CurrentPageString work before
        /// Pages is set.
        /// </summary>
        public int NumPages
        {
            get
            {
                if (_imageViewModels == null)
                {
                    return 0;
                }

                return _imageViewModels.Count;
            }
        }

        /// <summary>
        /// The setter scales by platform: on iOS a value of 90 is stored as 30, on Android and
        /// Windows it is kept as 90; on any other platform the set is ignored and the previous
        /// value stays.
        /// </summary>
        public double BlurValueConstant
        {
            get
            {
                return _blurValueConstant;
            }
            set
            {
                if (BaseApp.Platform == PlatformType.Android || BaseApp.Platform == PlatformType.Windows)
                {
                    _blurValueConstant = value;
                }
                else if (BaseApp.Platform == PlatformType.iOS)
                {
                    _blurValueConstant = value / 3.0;
                }
            }
        }

        /// <summary>
        /// The setter clears selection on the old page, marks the new one, derives the color and
        /// cropping options from its processing option, and may start a blur measurement before
        /// raising every property that depends on the current page.
        /// </summary>
        public virtual NewDocumentImageViewModel CurrentPage
        {
            get
            {
                return _currentImageViewModel;
            }
            set
            {
                if (_currentImageViewModel != null)
                {
                    _currentImageViewModel.IsSelected = false;
                }

                _currentImageViewModel = value;

                if (_currentImageViewModel != null)
                {
                    _currentImageViewModel.IsSelected = true;

                    // ProcessingOption combines a color part and a cropping part as flags; ANDing
                    // with each mask isolates one part so the two pickers can be set
                    // independently.
                    ColorOption = _currentImageViewModel.ProcessingOption & ImageProcessingOption.ColorMask;
                    CroppingOption = _currentImageViewModel.ProcessingOption & ImageProcessingOption.CroppedMask;

                    // Remembers the page's full option at selection time, separate from the split
                    // color and cropping values.
                    _lastImageProcessingOption = _currentImageViewModel.ProcessingOption;

                    // A blur value of -1 means not yet measured; a null profile also passes this
                    // test, since null compares unequal to Normal.
                    if (_currentImageViewModel.Image.BlurValue == -1 && _newDocument.Profile?.BlurDetection != BlurDetection.Normal)
                    {
                        // The measurement runs asynchronously, so the setter returns first; when
                        // it finishes, the value is stored on the image and both blur warning
                        // properties are raised again.
                        InvokeOnMainThread(async () =>
                        {
                            _currentImageViewModel.Image.BlurValue = await Mvx.IoCProvider.Resolve<IImageProcessingService>().GetImageBlurValAsync(_currentImageViewModel.Image, 100, 100);
                            RaisePropertyChanged(() => ShouldShowImageBlurWarn);
                            RaisePropertyChanged(() => ShouldShowImageBlurStrict);
                        });
                    }
                }

                RaisePropertyChanged(() => CurrentPage);
                RaisePropertyChanged(() => CurrentPageNum);
                RaisePropertyChanged(() => CurrentPageString);
                RaisePropertyChanged(() => ShouldShowDeleteButton);
                RaisePropertyChanged(() => ShouldShowRotateButton);
                RaisePropertyChanged(() => ShouldShowReorderButton);
                RaisePropertyChanged(() => ShouldShowColorButton);
                RaisePropertyChanged(() => ShouldShowCroppingButton);
                RaisePropertyChanged(() => ShouldShowProcessingButton);
                RaisePropertyChanged(() => ShouldShowImageBlurWarn);
                RaisePropertyChanged(() => ShouldShowImageBlurStrict);
            }
        }

        public bool HasPage
        {
            get
            {
                return NumPages > 0;
            }
        }

        public int CurrentPageNum
        {
            get
            {
                return GetPageNumber(CurrentPage);
            }
        }

        /// <summary>
        /// Empty for electronic documents, a no-pages message for an empty document, otherwise a
        /// one-based label: page index 2 of 5 shows "3 / 5".
        /// </summary>
        public string CurrentPageString
        {
            get
            {
                if (HasEdoc)
                {
                    return string.Empty;
                }

                if (NumPages <= 0)
                {
                    return Strings.UI_DOCUMENT_NO_PAGES;
                }

                return $"{CurrentPageNum + 1} / {NumPages}";
            }
        }

        /// <summary>
        /// Each read creates a new command instance, as do the other command getters below.
        /// </summary>
        public ICommand PageChangedCommand
        {
            get
            {
                return new MvxCommand<NewDocumentImageViewModel>((page) => { PageChanged(page); });
            }
        }

        public bool IsShowingContextMenu { get; set; }

        /// <summary>
        /// Ignores the click when a PageClick handler declines it or there are no pages; Normal,
        /// FullScreen and Edit all switch to Edit, and any other mode is left unchanged.
        /// </summary>
        public ICommand PageClickedCommand
        {
            get
            {
                return new MvxCommand<NewDocumentImageViewModel>((page) =>
                {
                    if (!OnPageClick() || NumPages == 0)
                    {
                        return;
                    }

                    switch (ViewMode)
                    {
                        case Mode.Normal:
                            ViewMode = Mode.Edit;
                            break;

                        case Mode.FullScreen:
                        case Mode.Edit:
                            ViewMode = Mode.Edit;
                            break;

                    }
                });
            }
        }

        /// <summary>
        /// Adds only the Share, Processing and Location entries whose flags allow them, so the menu
        /// may hold fewer than three items; the chosen item's command runs with a null parameter,
        /// and a cancel or null result does nothing.
        /// </summary>
        public ICommand MoreCommand
        {
            get
            {
                return new MvxCommand(() => {

                    var menuList = new List<MenuListPickerDialogItem>();
                    if (CanShare)
                    {
                        menuList.Add(new MenuListPickerDialogItem
                        {
                            ItemText = ShareText,
                            ItemCommand = ShareCommand
                        });
                    }

                    if (ShouldShowImageProcessingOption)
                    {
                        menuList.Add(new MenuListPickerDialogItem
                        {
                            ItemText = ProcessingText,
                            ItemCommand = ProfileCommand
                        });
                    }

                    if (ShouldShowLocationAndVolume)
                    {
                        menuList.Add(new MenuListPickerDialogItem
                        {
                            ItemText = LocationText,
                            ItemCommand = LocationAndVolumeCommand
                        });
                    }


                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel
                    {
                        Title = Strings.UI_DOC_MORE_OPTIONS,
                        Items = menuList
                    },
                    (result) =>
                    {
                        if (result != null && !result.IsCanceled)
                        {
                            result.SelectedItem.ItemCommand.Execute(null);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Offered only when there is an image and the document is not an electronic one; entries
        /// appear in the order Rotate, Delete, Reorder, each only when its Can* flag allows.
        /// </summary>
        public ICommand MoreEditCommand
        {
            get
            {
                return new MvxCommand(() => {

                    if (!HasImage || HasEdoc)
                    {
                        return;
                    }

                    var menuList = new List<MenuListPickerDialogItem>();

                    if (CanRotate)
                    {
                        menuList.Add(
                            new MenuListPickerDialogItem { ItemText = RotateText, ItemCommand = RotateCommand });
                    }

                    if (CanDelete)
                    {
                        menuList.Add(
                            new MenuListPickerDialogItem { ItemText = DeleteText, ItemCommand = DeleteCommand });
                    }

                    if (CanRearrange)
                    {
                        menuList.Add(
                            new MenuListPickerDialogItem { ItemText = ReorderText, ItemCommand = RearrangeCommand });
                    }

                    DialogViewPresenter.ShowDialog<ListPickerDialogResult<MenuListPickerDialogItem>>(new MenuListPickerDialogViewModel
                    {
                        Title = Strings.UI_DOC_MORE_OPTIONS,
                        Items = menuList
                    },
                    (result) =>
                    {
                        if (result != null && !result.IsCanceled)
                        {
                            result.SelectedItem.ItemCommand.Execute(null);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// The text properties below return localized resource strings for views to bind to.
        /// </summary>
        public string DoneText
        {
            get
            {
                return Strings.UI_DONE;
            }
        }

        public string CancelText
        {
            get
            {
                return Strings.UI_CANCEL;
            }
        }

        public string AddText
        {
            get
            {
                return Strings.UI_ADD;
            }
        }

        public string AddImagesText
        {
            get
            {
                return Strings.UI_ADD_IMAGES;
            }
        }

        public string AddPhotoText
        {
            get
            {
                return Strings.UI_ADD_EXISTING_PHOTO;
            }
        }

        public string TakePhotoText
        {
            get
            {
                return Strings.UI_TAKE_PHOTOS;
            }
        }

        public string MoreText
        {
            get
            {
                return Strings.UI_MORE;
            }
        }

        public string MoreOptionsMenuTitle
        {
            get
            {
                return Strings.UI_DOC_MORE_OPTIONS;
            }
        }

        public string LocationText
        {
            get
            {
                return Strings.UI_DESTINATION_FOLDER;
            }
        }

        public string LocationAndVolumeText
        {
            get
            {
                return Strings.UI_LOCATION_AND_VOLUME;
            }
        }

        public string AddLocationText
        {
            get
            {
                return Strings.UI_LOCATION;
            }
        }

        public string EdocImportOptionsText
        {
            get
            {
                return Strings.UI_EDOC_IMPORT_OPTIONS;
            }
        }

        public string MetadataText
        {
            get
            {
                return Strings.UI_FIELDS;
            }
        }

        public virtual string ImageProcessingText
        {
            get
            {
                return Strings.UI_IMAGE_PROCESSING;
            }
        }

        public string ProcessingText
        {
            get
            {
                return Strings.UI_PROCESSING;
            }
        }

        public string OCRText
        {
            get
            {
                return Strings.UI_PROFILE_GENERATE_TEXT_SUMMARY;
            }
        }

        public string EditText
        {
            get
            {
                return Strings.UI_EDIT;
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

        public string BoldText
        {
            get
            {
                return Strings.UI_BOLD;
            }
        }

        public string ItalicText
        {
            get
            {
                return Strings.UI_ITALIC;
            }
        }

        public string UnderlineText
        {
            get
            {
                return Strings.UI_UNDERLINE;
            }
        }

        public string StrikeoutText
        {
            get
            {
                return Strings.UI_STRIKEOUT;
            }
        }

        public string BulletsText
        {
            get
            {
                return Strings.UI_BULLETS;
            }
        }

        public string NumbersText
        {
            get
            {
                return Strings.UI_NUMBERS;
            }
        }

        public string IndentText
        {
            get
            {
                return Strings.UI_INDENT;
            }
        }

        public string UnindentText
        {
            get
            {
                return Strings.UI_UNINDENT;
            }
        }

        public string ImageProcessingPrompt
        {
            get
            {
                return Strings.UI_IMAGE_PROCESSING_PROMPT;
            }
        }

        public string GenerateImagesString
        {
            get
            {
                return Strings.UI_GENERATE_OBNEVIO_PAGES;
            }
        }

        public string GenerateTextsString
        {
            get
            {
                return Strings.UI_GENERATE_SEARCHABLE_TEXT;
            }
        }

        public string SignatureText
        {
            get
            {
                return Strings.UI_SIGNATURE;
            }
        }

        public string ShareText
        {
            get
            {
                return Strings.UI_SHARE;
            }
        }

        public string DeletePageText
        {
            get
            {
                return Strings.UI_DELETE_PAGE;
            }
        }

        public string SaveToRepositoryText
        {
            get
            {
                return Strings.UI_SAVE_TO_REPOSITORY;
            }
        }

        /// <summary>
        /// Reordering needs at least two images, deletion at least one.
        /// </summary>
        public bool CanRearrange
        {
            get
            {
                return _newDocument != null && _newDocument.ImageCount > 1;
            }
        }

        public bool CanDelete
        {
            get
            {
                return _newDocument != null && _newDocument.ImageCount > 0;
            }
        }

        /// <summary>
        /// Needs at least one image; when opened from forms it also needs image processing enabled
        /// and a first image that is not TIFF or GIF. Only the first image's content type is
        /// checked, and a null type counts as empty, which passes.
        /// </summary>
        public bool CanRotate
        {
            get
            {
                if (_newDocument == null || _newDocument.ImageCount < 1)
                {
                    return false;
                }

                if (IsOpenedFromForms)
                {
                    if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled)
                    {
                        return false;
                    }

                    var contentType = _newDocument.Images[0].ContentType?.ToLowerInvariant() ?? string.Empty;
                    if (contentType.Contains("tiff") || contentType.Contains("gif"))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Swiping between pages is turned off while color conversion, cropping or signature mode
        /// is active.
        /// </summary>
        public bool EnableSwipe
        {
            get
            {
                return !(ViewMode == Mode.ConvertColor || ViewMode == Mode.Cropping || ViewMode == Mode.Signature);
            }
        }

        /// <summary>
        /// Reads false and ignores writes when there is no document; setting it raises no change
        /// notice.
        /// </summary>
        public bool ShouldEdocGenerateText
        {
            get
            {
                return _newDocument != null && _newDocument.GenerateTexts;
            }

            set
            {
                if (_newDocument != null)
                {
                    _newDocument.GenerateTexts = value;
                }
            }
        }

        public bool ShouldEdocGenerateImage
        {
            get
            {
                return _newDocument != null && _newDocument.GenerateImages;
            }

            set
            {
                if (_newDocument != null)
                {
                    _newDocument.GenerateImages = value;
                }
            }
        }

        /// <summary>
        /// Each generate option is hidden for local files or when the document says that option is
        /// ignored.
        /// </summary>
        public bool ShowGenerateTextsOption
        {
            get
            {
                return _newDocument != null && !_newDocument.ShouldIgnoreGenerateTexts && !IsLocalFile;
            }
        }

        public bool ShowGenerateImagesOption
        {
            get
            {
                return _newDocument != null && !_newDocument.ShouldIgnoreGenerateImages && !IsLocalFile;
            }
        }

        /// <summary>
        /// Shown when either generate option is available, except in note-taking.
        /// </summary>
        public bool ShowGenerateOptions
        {
            get
            {
                return (ShowGenerateImagesOption || ShowGenerateTextsOption) && !IsNoteTaking;
            }
        }

        /// <summary>
        /// Reads Request directly, so it depends on the request constructor having set it.
        /// </summary>
        public bool ShouldShowOptionsToolbar
        {
            get
            {
                return !Request.IsOfflineFile;
            }
        }

        public bool ShouldShowImageViewPager
        {
            get
            {
                // The pager shows a page when its content type is empty or is one the view can
                // display. HasPage is checked first so CurrentPage is not read on an empty
                // document, and a null CurrentPage (no page selected yet) hides the pager.
                return !HasEdoc && HasPage && CurrentPage != null &&
                    (string.IsNullOrEmpty(CurrentPage.Image.ContentType)
                    || CanImageBeViewed(CurrentPage.Image.ContentType.ToLowerInvariant()));
            }
        }

        /// <summary>
        /// The page number is shown only when both the float bar and the image pager are visible.
        /// </summary>
        public bool ShouldShowPageNumberText
        {
            get
            {
                return ShouldShowFloatBar && ShouldShowImageViewPager;
            }
        }

        /// <summary>
        /// False when blur detection is switched off or the current page has no measured value yet;
        /// otherwise true when the value is below the threshold and the profile uses Warning, e.g.
        /// threshold 30 and value 25 gives true.
        /// </summary>
        public bool ShouldShowImageBlurWarn
        {
            get
            {
                if (!Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsBlurDetectionEnabled)
                {
                    return false;
                }

                double currentPagePercentage = 1;
                if (CurrentPage != null && CurrentPage.Image.BlurValue != -1)
                {
                    currentPagePercentage = (CurrentPage?.Image.BlurValue) ?? BlurValueConstant;

                    return (currentPagePercentage < BlurValueConstant) && (_newDocument.Profile?.BlurDetection == BlurDetection.Warning);
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as the warning property but for a Strict profile, so at most one of the two is
        /// true at a time.
        /// </summary>
        public bool ShouldShowImageBlurStrict
        {
            get
            {
                if (!Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsBlurDetectionEnabled)
                {
                    return false;
                }

                double currentPagePercentage = 1;
                if (CurrentPage != null && CurrentPage.Image.BlurValue != -1)
                {
                    currentPagePercentage = (CurrentPage?.Image.BlurValue) ?? BlurValueConstant;

                    return (currentPagePercentage < BlurValueConstant) && (_newDocument.Profile?.BlurDetection == BlurDetection.Strict);
                }
                return false;
            }
        }

        /// <summary>
        /// The warning text takes the pager's place whenever the pager is hidden.
        /// </summary>
        public bool ShouldShowWarningText
        {
            get
            {
                return !ShouldShowImageViewPager;
            }
        }

        /// <summary>
        /// Distinguishes an empty document from one whose content cannot be previewed.
        /// </summary>
        public string WarningText
        {
            get
            {
                if (!HasPage)
                {
                    return Strings.UI_DOC_NO_PAGES;
                }

                return Strings.UI_CANNOT_PREVIEW_EDOC;
            }
        }

        public bool ShouldShowMoreCommands
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Counts pages whose blur value is -1; if any, shows a progress dialog sized to that count
        /// and starts one asynchronous measurement per page. With 3 of 5 pages unmeasured, Max is 3
        /// and the dialog closes once the third result arrives. The method returns without waiting
        /// for the results.
        /// </summary>
        public void CalculateBlurForAllImages()
        {
            int uncheckedImages = 0;
            foreach (var page in Pages)
            {
                if (page.Image.BlurValue == -1)
                {
                    uncheckedImages++;
                }
            }

            if (uncheckedImages > 0)
            {
                ProgressBarDialogViewModel checkProgressViewModel = new ProgressBarDialogViewModel()
                {
                    Max = uncheckedImages,
                    Title = Strings.UI_BLUR_CHECK_PROGRESS_TITLE,
                    ShowCancel = false
                };
                // The returned token is what each completion uses to close the dialog once
                // progress reaches Max.
                var token = DialogViewPresenter.ShowDialog<MessageDialogResult>(checkProgressViewModel);

                for (int i = 0; i < Pages.Count; i++)
                {
                    if (Pages[i].Image.BlurValue == -1)
                    {
                        // Copied into a local so each lambda captures its own page; the loop index
                        // i is shared and keeps changing while the lambdas are still pending.
                        var page = Pages[i];

                        InvokeOnMainThread(async () =>
                        {
                            page.Image.BlurValue = await _imageProcessingService.GetImageBlurValAsync(page.Image, 100, 100);
                            checkProgressViewModel.Progress++;
                            if (checkProgressViewModel.Progress >= checkProgressViewModel.Max)
                            {
                                DialogViewPresenter.CloseDialog(token);

                            }
                            // Raising CurrentPage makes bound views re-read the current page after
                            // each measurement completes.
                            RaisePropertyChanged(() => CurrentPage);
                        });
                    }
                }
            }
        }


        /// <summary>
        /// True only when the flag has been set and blur detection is switched on.
        /// </summary>
        public bool NeedCalculateBlurForAllImages
        {
            get
            {
                return _needCalculateBlurForAllImages && Mvx.IoCProvider.Resolve<IFeatureSwitchService>().IsBlurDetectionEnabled;
            }
            set
            {
                _needCalculateBlurForAllImages = value;
            }
        }

        /// <summary>
        /// False when no IAppConfigUtil is registered, rather than failing to resolve it.
        /// </summary>
        public bool EnforceGrayScale
        {
            get
            {
                return Mvx.IoCProvider.CanResolve<IAppConfigUtil>() && Mvx.IoCProvider.Resolve<IAppConfigUtil>().GrayScale;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Stays 0 until BlurValueConstant is set, and on platforms the setter does not handle it
        /// keeps its earlier value.
        /// </summary>
        double _blurValueConstant;

        bool _needCalculateBlurForAllImages;

        bool _usePageView;
        bool mulitfile;

        bool _isOriginalColorSelected;

        bool _isGrayColorSelected;

        bool _isBlackAndWhiteColorSelected;

        bool _isOriginalCroppingSelected;

        bool _isAutoCroppingSelected;

        bool _isManuallyCroppingSelected;

        bool _shouldShowGrid;

        /// <summary>
        /// These hold the color and cropping parts of the current page's option, as masked in the
        /// CurrentPage setter.
        /// </summary>
        ImageProcessingOption _colorOption;

        ImageProcessingOption _croppingOption;

        /// <summary>
        /// The current page's full, unmasked processing option captured when it was selected.
        /// </summary>
        ImageProcessingOption _lastImageProcessingOption;

        Tuple<int, int>[] _lastCroppingPoints;

        Signature _currentSignature;

        #endregion
    }
}
