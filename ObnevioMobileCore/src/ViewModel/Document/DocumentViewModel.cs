/*
 * Drives a document viewer screen: it loads a document by repository and entry id, tracks per-page
 * tile downloads and annotation state, and closes itself when told the entry is gone. Prepare
 * stores the navigation parameter, and Initialize then runs OldInit, so Prepare must run first:
 * OldInit reads the parameter's fields and throws if it is null. OldInit subscribes to messages,
 * builds the Document and its page list over the shared _pages dictionary, registers the document
 * in the manager's cache, and picks the view mode. The constructor's tile handler and the page
 * objects share _downloadComplete and _currentPage.
 */
using MvvmCross;
using System;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Document;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using System.Threading.Tasks;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Navigation;
using Obnevio.Mobile.Core.ViewModel.Listing;
using Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Model.BusinessLayer.Annotation;
using MvvmCross.Plugin.Location;
using MvvmCross.Base;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.ViewModels;
using Obnevio.Mobile.Core.Operation;

namespace Obnevio.Mobile.Core.ViewModel.Document
{
    public partial class DocumentViewModel : ContentViewModel, IClipboardSource, IBaseEntryClipboardSource<EntryListing, Entry, EntryEntity>, IMvxViewModel<DocumentViewModelParameter>
    {

        /// <summary>
        /// Color setting for the entire annotation(not including the border).
        /// </summary>
        public ObservableCollection<AnnotationColor> AnnotationColorList { get; } = new ObservableCollection<AnnotationColor>();

        /// <summary>
        /// Color that separates the annotation from the rest of the document.
        /// </summary>
        public ObservableCollection<AnnotationColor> AnnotationBorderColorList { get; } = new ObservableCollection<AnnotationColor>();

        /// <summary>
        /// Command for saving the edited pdf as a new local copy
        /// </summary>
        public ICommand SavePdfLocalCommand { get; set; } =new MvxCommand(()=> { return; });
        
        /// <summary>
        /// Page currently shown; the tile-download handler enables or disables its scrolling and
        /// skips it while it is null.
        /// </summary>
        private DocumentPageViewModel _currentPage;

        private Model.BusinessLayer.Document.Document _document;
        private DocumentViewModel.DocumentPageViewModelList _documentPageViewModelList;
        private DocumentViewMode _mode;

        /// <summary>
        /// Page view models keyed by page number, handed by reference to the
        /// DocumentPageViewModelList built in OldInit, so both see the same entries.
        /// </summary>
        private readonly Dictionary<int, DocumentPageViewModel> _pages = new Dictionary<int, DocumentPageViewModel>();

        /// <summary>
        /// Copied from the parameter in OldInit; _initAnnotationPageNum also takes InitialPageNum,
        /// so both start equal.
        /// </summary>
        private int _initPageNum;
        private int _initAnnotationPageNum;
        private int _initAnnotationId;
        private bool _initModeEdoc;

        private bool _showImageLoadingSpinner;
        private string _dialogToken;

        public bool IsFromSearchResult;
        private MvxSubscriptionToken _closeEntryToken;
        private MvxSubscriptionToken _tilesDownloadedToken;

        /// <summary>
        /// When true, IsPdfStreaming is false regardless of the other conditions.
        /// </summary>
        private bool NeedEntireFile;

        /// <summary>
        /// Page id to whether all of that page's tiles are downloaded; written under a lock from
        /// the messenger handler, and a page with no entry shows no spinner.
        /// </summary>
        private readonly Dictionary<int, bool> _downloadComplete = new Dictionary<int, bool>();
        private bool _ignorePdfPassword = false;
        private bool _isEditingSignature;
        private bool firsttimecheck = true;
        private MvxSubscriptionToken _versionRefreshToken;
        private MvxSubscriptionToken _SignatureRefreshToken;
        private MvxSubscriptionToken _versionNumberRefreshToken;
        private MvxSubscriptionToken _startTrackingVersionToken;
        private MvxSubscriptionToken _signRefreshToken;
        private MvxSubscriptionToken _checkOutToken;
        private MvxSubscriptionToken _documentCloseToken;
        private MvxSubscriptionToken _signatureUpdatedToken;
        private List<Thumbnail> _thumbnails;
        private bool _showThumbnails;
        private MvxSubscriptionToken _deleteEntriesMessageToken;
        private DocumentViewModel.ViewMode _viewmode;
        private DocumentViewModel.AnnotationMode _annotationmode;
        private bool _isExportClosed;
        private ExportEdocOperation _exportEdocOperation;
        private AnnotationInfo _selectedAnnotationInfo;
        public Entry HighlightedEntry;

        private ILocationApiProvider _locationApiProvider;
        private IMvxLocationWatcher _locationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
        private DocumentViewModelParameter _parameter;
        private bool _safeToEditAnnotation;
        private bool _shouldShowEditColor;
        private bool _shouldShowEditBorderColor;
        private bool _shouldShowEditWidth;
        private PclTimer _changeWidthTimer;
        private int _annotationWidth;
        public SelectedPos Pos;
        private bool _shouldShowEditPos;
        private bool _hintHasBeenShown;
        private bool _shouldShowEditOpacity;
        private PclTimer _changeOpacityTimer;
        private int _annotationOpacity;
        public Action<int> JumpToPageAction;
        private bool _isEditingName;
        private Task<bool> _renameTask;
        private bool _usePageView;
        private Signature _currentSignature;
        /// <summary>
        /// Annotation history for undo and redo, both starting empty.
        /// </summary>
        private Stack<AnnotationInfo> _undoStack = new Stack<AnnotationInfo>();
        private Stack<AnnotationInfo> _redoStack = new Stack<AnnotationInfo>();

        /// <summary>
        /// Read from the string resources once, when the view model is constructed.
        /// </summary>
        public readonly string NoPage = Resources.Strings.UI_DOCUMENT_NO_PAGES;

        /// <summary>
        /// The setter does no equality check and raises change only for the three toolbar and
        /// button properties that depend on it, not for IsEditingSignature itself.
        /// </summary>
        public bool IsEditingSignature
        {
            get { return _isEditingSignature; }
            set
            {
                _isEditingSignature = value;
                RaisePropertyChanged(() => ShouldShowSignatureToolbar);
                RaisePropertyChanged(() => ShouldShowPdfEditButton);
                RaisePropertyChanged(() => ShouldShowPdfSaveButton);
            }
        }

        /// <summary>
        /// A registered ILocationApiProviderFactory is preferred over a directly registered
        /// ILocationApiProvider; if neither is registered, _locationApiProvider stays null.
        /// </summary>
        public DocumentViewModel(IMvxNavigationService navigationService = null) : base(navigationService)
        {
            if (MvvmCross.Mvx.IoCProvider.CanResolve<ILocationApiProviderFactory>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProviderFactory>().GetLocationApiProvider();
            }
            else if (Mvx.IoCProvider.CanResolve<ILocationApiProvider>())
            {
                _locationApiProvider = Mvx.IoCProvider.Resolve<ILocationApiProvider>();
            }

            // The view closes only when the document is loaded and some entry to close matches on
            // entry id, repository id and offline flag together, so an offline copy with the same
            // ids as an online entry is not closed by the online entry's message.
            _closeEntryToken = Messenger.Subscribe<CloseEntryMessage>(message =>
            {
                if (_document != null && message.EntriesToClose.Any(entryToClose =>
                {
                    return _document.Entry.Entity.EntryID == entryToClose.Entity.EntryID &&
                           _document.Entry.Entity.RepositoryID == entryToClose.Entity.RepositoryID &&
                           _document.Entry.Entity.IsOffline == entryToClose.Entity.IsOffline;
                }))
                {
                    OnCloseView(false, false);
                }
            });

            // The message may arrive for any page. For example, if page 3 reports false while page
            // 3 is current, the spinner shows and scrolling is disabled; a later true for page 3
            // reverses both.
            _tilesDownloadedToken = Messenger.Subscribe<AllTilesDownloadedMessage>(message =>
            {
                lock (_downloadComplete)
                {
                    _downloadComplete[message.PageId] = message.DownloadComplete;
                    // A current page with no recorded download status counts as complete, so no
                    // spinner is shown.
                    _showImageLoadingSpinner = _downloadComplete.ContainsKey(CurrentPageNum) && !_downloadComplete[CurrentPageNum];
                    if (_currentPage != null)
                    {
                        _currentPage.EnableScrollView = !_showImageLoadingSpinner;
                    }
                    RaisePropertyChanged(() => ShowImageLoadingSpinner);
                }
            });
        }

        /// <summary>
        /// Awaits the base initialization before OldInit, which uses the parameter that Prepare
        /// stored.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            OldInit(_parameter);
        }

        public void Prepare(DocumentViewModelParameter parameter)
        {
            _parameter = parameter;
        }

        public void OldInit(DocumentViewModelParameter parameter)
        {
            IsEditingName = false;

            IsShowingContextMenu = false;

            // The returned tokens are kept in fields because MvvmCross messenger subscriptions are
            // weakly held by default and stop firing once their token is garbage collected.
            _deleteEntriesMessageToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<DeleteEntriesMessage>(DeleteEntriesMessageReceived);
            _versionRefreshToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<VersionNumberMessage>(HandleVersionNumberMessage);
            _SignatureRefreshToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<RefreshSignatureListMessage>(HandleRefreshSignatureListMessage);
            _versionNumberRefreshToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<RefreshVersionCountMessage>(HandleRefreshVersionCountMessage);
            _startTrackingVersionToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<StartVersionTrackingMessage>(HandleStartVersionTrackingMessage);
            _signRefreshToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<RefreshSignMessage>(HandleRefreshSignMessage);
            _checkOutToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<CheckOutMessage>(HandleCheckOutMessage);
            _documentCloseToken = MvvmCross.Mvx.IoCProvider.Resolve<IMvxMessenger>().Subscribe<DocumentCloseMessage>(HandleDocumentCloseMessage);
            _signatureUpdatedToken = Messenger.Subscribe<SignatureUpdateMessage>(SignatureUpdatedMessageReceived);

            // Search ids travel in the Context; the starting version number comes from the
            // parameter's IntialVersion.
            _document = new Model.BusinessLayer.Document.Document(parameter.RepositoryId, parameter.EntryID, new Context { SearchId = parameter.SearchId, MobileSearchCacheId = parameter.MobileSearchId }, parameter.OfflineMode)
            {
                VersionNumber = parameter.IntialVersion
            };
            _documentPageViewModelList = new DocumentPageViewModelList(this, _document, _pages);
            _document.Refreshed += new EventHandler(DocumentRefreshed);
            _document.Entry.Refreshed += new EventHandler(Name_Refreshed);

            // With no annotation object, no annotation handlers are attached and the stamp and
            // reason downloads are skipped; each download also needs its add-on setting enabled.
            if (_document.Annotation != null)
            {
                _document.Annotation.Refreshed += new EventHandler(OnDocumentAnnotationRefreshed);
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportEditAnnotations)
                {
                    _document.Annotation.DownloadRecentAndAllStamps();
                }
                if (Mvx.IoCProvider.Resolve<IUserSettingsManager>().AddonSupportAnnotationReason)
                {
                    _document.Annotation.RefreshAnnotationReasons();
                }
                _document.Annotation.Annotations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnAnnotationsCollectionChanged);
            }

            _initPageNum = parameter.InitialPageNum;
            _initAnnotationPageNum = parameter.InitialPageNum;
            _initAnnotationId = parameter.InitialAnnotationId;
            _initModeEdoc = parameter.InitModeEdoc;
            IsFromSearchResult = parameter.IsFromSearchResult;

            // The shared cache is keyed by entry id alone, so this document replaces any earlier
            // cached document with the same id, even one from another repository.
            Dictionary<int, Model.BusinessLayer.Document.Document> docCache = Mvx.IoCProvider.Resolve<IDocumentManager>().DocumentCache;

            if (docCache.ContainsKey(parameter.EntryID))
            {
                docCache[parameter.EntryID] = _document;
            }
            else
            {
                docCache.Add(parameter.EntryID, _document);
            }

            // load with an annotation from scan and search
            // should use the initial serverpageNum 
            if (_initAnnotationId > 0 && _initPageNum > -1)
            {
                InitActions.Add(() =>
                {
                    ShowAnnotationCommand.Execute(null);
                });
                if (_document.Annotation != null)
                {
                    _document.Annotation.BurnOnAnnotation = true;
                }
            }

            // Image is the default. Text is chosen only when there is text but no image, and Edoc
            // only when there is neither image nor text; Edoc goes through the Mode setter while
            // the others set the field directly.
            _mode = DocumentViewMode.Image;
            if (!HasImage && HasText)
            {
                _mode = DocumentViewMode.Text;
            }
            else if (!HasImage && !HasText && HasEdoc)
            {
                Mode = DocumentViewMode.Edoc;
            }
            // Offline mode calls the refresh handler directly instead of waiting for a Refreshed
            // event.
            if (parameter.OfflineMode)
            {
                DocumentRefreshed(this, EventArgs.Empty); // To populate document if we are in offline mode
            }

            Name = OldEntryName;

            // Starts the shared watcher only if nothing has started it. Fine accuracy with a zero
            // movement threshold and zero interval asks for every update, and each fix overwrites
            // CurrentLocation as a latitude and longitude pair; no error callback is given.
            if (!_locationWatcher.Started)
            {
                _locationWatcher.Start(new MvxLocationOptions
                {
                    Accuracy = MvxLocationAccuracy.Fine,
                    MovementThresholdInM = 0,
                    TimeBetweenUpdates = TimeSpan.Zero
                },
                location =>
                {
                    CurrentLocation = new Tuple<double, double>(location.Coordinates.Latitude, location.Coordinates.Longitude);
                },
                null);
            }
        }

        public bool IsReadonly
        {
            get
            {
                // Because && binds tighter than ||, this is read-only when the user setting says
                // so, or when the entry is checked out and the current user is not its owner.
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsReadOnly || Entry.Entity.IsCheckedOut && !Entry.Entity.IsOwner;
            }
        }

        /// <summary>
        /// Close the left navigation panel on pad
        /// </summary>
        public Action CloseAnnotationPanelAction { get; set; }

        /// <summary>
        /// The burn-on toggle needs annotations present, image mode, and the thumbnail view hidden.
        /// </summary>
        public bool ShouldShowBurnOnAnnotationToggle
        {
            get
            {
                return HasAnnotation && Mode == DocumentViewMode.Image && !ShowThumbnails;
            }
        }
        /// <summary>
        /// False before initialization, in offline mode, with no annotation object, or when the
        /// annotation list is empty.
        /// </summary>
        public bool HasAnnotation => Initialized && !IsOfflineMode && _document.Annotation != null && _document.Annotation.Annotations.Count > 0;

        public bool ShouldShowAnnotation => _document != null && _document.Annotation != null && _document.Annotation.BurnOnAnnotation;

        /// <summary>
        /// Both properties depend on the annotation count, so any add or remove must refresh both.
        /// </summary>
        private void OnAnnotationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => HasAnnotation);
            RaisePropertyChanged(() => ShouldShowBurnOnAnnotationToggle);
        }

        /// <summary>
        /// Streaming needs streaming support, no request for the whole file, and the RWS manager
        /// not requiring a download from S3.
        /// </summary>
        public bool IsPdfStreaming
        {
            get
            {
                return SupportStreamPdf &&
                      !NeedEntireFile &&
                      !MvvmCross.Mvx.IoCProvider.Resolve<IRwsManager>().ShouldDownloadFileFromS3;
            }
        }
    }
}
