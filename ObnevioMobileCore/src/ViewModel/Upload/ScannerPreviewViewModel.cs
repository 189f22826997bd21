/*
 * Runs a scan-and-preview screen. It attaches to the scan instance named in the navigation request
 * and turns each file the scanner writes into a page of both the active new document and a
 * temporary offline file. The user can then rotate, recolor, crop and OCR pages before confirming.
 * Edits go into each page's working ImageProcessingState: preview commands render that state at
 * once, Apply saves it for one page or for every page, and Discard resets it. The Refresh methods
 * copy the working state into the Should* flags the view binds to. Confirm re-renders every page
 * into the offline file and then calls the inherited Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Obnevio.Mobile.Core.Model.BusinessLayer;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Resources;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Dialog;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using System.IO;

namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    /// <summary>
    /// Receives a ScannerPreviewViewModelRequest through Prepare(request) before Initialize runs.
    /// Pages, CurrentPage, dialogs, messaging and Save come from the NewDocumentViewModel base;
    /// this class adds scanning, preview modes and the image-processing panel on top.
    /// </summary>
    public class ScannerPreviewViewModel : NewDocumentViewModel, MvvmCross.ViewModels.IMvxViewModel<ScannerPreviewViewModelRequest>
    {
        /// <summary>
        /// Chooses whether the current page shows its image or its recognized text. PageChanged
        /// applies the same mode to each page that becomes current, so the choice carries over
        /// while paging.
        /// </summary>
        public enum PreviewMode
        {
            Image,
            Text,
        }

        #region Private Variables
        /// <summary>
        /// Set by Prepare(request) so OldInit can read the scan instance id and the offline file
        /// id. If it is null, OldInit returns early and no scan is started.
        /// </summary>
        private ScannerPreviewViewModelRequest _request;

        /// <summary>
        /// All services are resolved from the IoC container as field initializers, so every one of
        /// them must be registered before this view model is constructed.
        /// </summary>
        private readonly IScannerService _scannerService = Mvx.IoCProvider.Resolve<IScannerService>();
        private readonly IOcrUtil _ocrUtil = Mvx.IoCProvider.Resolve<IOcrUtil>();
        private readonly ITiffUtil _tiffUtil = Mvx.IoCProvider.Resolve<ITiffUtil>();
        private readonly IMvxFileStore _fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
        private readonly IFileSystemUtil _fileSystemUtil = Mvx.IoCProvider.Resolve<IFileSystemUtil>();
        private readonly IContextManager _contextManager = Mvx.IoCProvider.Resolve<IContextManager>();
        private readonly IOfflineFileManager _offlineFileManager = Mvx.IoCProvider.Resolve<IOfflineFileManager>();
        private readonly INewDocumentManager _newDocumentManager = Mvx.IoCProvider.Resolve<INewDocumentManager>();
        private readonly IFileCacheManager _fileCacheManager = Mvx.IoCProvider.Resolve<IFileCacheManager>();

        /// <summary>
        /// Offline file that collects scanned pages. AddScannedImage appends to it as images
        /// arrive, SaveScannedFileToLocal rebuilds it on confirm, and Back deletes it.
        /// </summary>
        private int _tempScannedFileId;
        /// <summary>
        /// Scan instance whose progress, complete and stop events are currently subscribed.
        /// StartNewScanning replaces it and Dispose unsubscribes from it.
        /// </summary>
        private IScanInstance _scanInstance;

        /// <summary>
        /// Unlike the other services, this is a shared singleton instance rather than an IoC
        /// lookup.
        /// </summary>
        private readonly OcrService _ocrService = OcrService.Instance;
        private readonly IImageProcessingManager _imageProcessingManager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();
        private readonly IImageProcessingService _imageProcessingService = Mvx.IoCProvider.Resolve<IImageProcessingService>();

        /// <summary>
        /// Recognizer language for local OCR and for auto-rotation. It starts as the input-method
        /// language, is replaced by the first available language whenever local OCR is chosen, and
        /// can be changed through the picker.
        /// </summary>
        private ILanguage _ocrLanguage;
        /// <summary>
        /// Index into ProcessingProfile.GetGenerateTextOptions(), written to the active document
        /// profile's GenerateText for server OCR. Choosing server OCR resets it to 0.
        /// </summary>
        private int _serverocrLanguage;
        private PreviewMode _previewMode;
        private string _scanInstanceId;
        private string _ocrLanguageText;
        /// <summary>
        /// Raw toggle state. The public getter also requires a current page and at least one page
        /// before it reports true.
        /// </summary>
        private bool _shouldShowProcessingOptions;
        private bool _shouldShowScanPauseButton;
        private bool _shouldShowScanStartButton;
        private bool _shouldApplySettingsToCurrent;
        private bool _shouldApplySettingsToAll;
        private bool _shouldRotateNone;
        private bool _shouldRotateLeft;
        private bool _shouldRotateRight;
        private bool _shouldRotateFlip;
        private bool _shouldRotateAuto;
        private bool _shouldColorNone;
        private bool _shouldColorGray;
        private bool _shouldColorBlackWhite;
        private bool _shouldCropNone;
        private bool _shouldCropManual;
        private bool _shouldOcrNone;
        private bool _shouldOcrLocal;
        private bool _shouldOcrServer;
        private bool _shouldEnableDiscardButton;
        private bool _shouldEnableApplyButton;
        private bool _shouldShowLoadingSpinner;
        private bool _shouldEnableConfirmButton;

        #endregion

        #region Constructor
        public ScannerPreviewViewModel(IMvxNavigationService navService = null) : base(navService) { }
        #endregion

        #region Binding Properties
        /// <summary>
        /// Label properties are read from the string resources on every get and never raise change
        /// notifications.
        /// </summary>
        public string ImageText { get { return Strings.UI_VIEW_IMAGES; } }
        public string TextText { get { return Strings.UI_TEXT; } }
        public string NoneText { get { return Strings.UI_NONE; } }
        public string AutoText { get { return Strings.UI_AUTO_CROPPING; } }
        public string FlipText { get { return Strings.UI_FLIP; } }
        public string LeftText { get { return Strings.UI_LEFT; } }
        public string RightText { get { return Strings.UI_RIGHT; } }
        public string OcrText { get { return Strings.UI_PROFILE_GENERATE_TEXT_SUMMARY; } }
        public string OcrNowText { get { return Strings.UI_OCR_NOW; } }
        public string OcrLaterText { get { return Strings.UI_OCR_LATER; } }

        /// <summary>
        /// Holds either a recognizer DisplayName or a server generate-text option. Which one it
        /// holds depends on the last OCR mode chosen or picked.
        /// </summary>
        public string OcrLanguageText
        {
            get { return _ocrLanguageText; }
            set { _ocrLanguageText = value; RaisePropertyChanged(() => OcrLanguageText); }
        }

        public string ApplyToAllText { get { return Strings.UI_APPLYALL; } }
        public string ApplyToCurrentText { get { return Strings.UI_APPLYCURRENT; } }
        public override string ImageProcessingText { get { return Strings.UI_IMAGE_PROCESSING; } }
        public string DiscardText { get { return Strings.UI_DISCARD; } }
        public string ApplyText { get { return Strings.UI_APPLY; } }

        public bool ShouldShowLoadingSpinner
        {
            get { return _shouldShowLoadingSpinner; }
            set { _shouldShowLoadingSpinner = value; RaisePropertyChanged(() => ShouldShowLoadingSpinner); }
        }

        public bool ShouldShowScanPauseButton
        {
            get { return _shouldShowScanPauseButton; }
            set { _shouldShowScanPauseButton = value; RaisePropertyChanged(() => ShouldShowScanPauseButton); }
        }

        public bool ShouldShowScanStartButton
        {
            get { return _shouldShowScanStartButton; }
            set { _shouldShowScanStartButton = value; RaisePropertyChanged(() => ShouldShowScanStartButton); }
        }

        public bool ShouldEnableConfirmButton
        {
            get { return _shouldEnableConfirmButton; }
            set { _shouldEnableConfirmButton = value; RaisePropertyChanged(() => ShouldEnableConfirmButton); }
        }

        /// <summary>
        /// These follow IsLoggedIn but have no setter, so the view only re-reads them when
        /// PageChanged raises their notifications.
        /// </summary>
        public bool ShouldShowMetadataButton { get { return IsLoggedIn; } }
        public bool ShouldShowLocationButton { get { return IsLoggedIn; } }

        /// <summary>
        /// Hidden when there is no current page or the page count is zero. It is re-raised after a
        /// page change and after a page is deleted.
        /// </summary>
        public override bool ShouldShowImageProcessingOptionsButton
        {
            get { return CurrentPage != null && NumPages > 0; }
        }

        public bool ShouldShowImageButton
        {
            get { return CurrentPage != null; }
        }

        /// <summary>
        /// The text view is only offered when server OCR is available, which here means the
        /// repository is logged in.
        /// </summary>
        public bool ShouldShowTextButton
        {
            get { return CurrentPage != null && ShouldShowOcrServerButton; }
        }

        /// <summary>
        /// These highlights come from _previewMode. Their change notifications are raised in
        /// PageChanged.
        /// </summary>
        public bool ShouldHighlightImageButton
        {
            get { return _previewMode == PreviewMode.Image; }
        }

        public bool ShouldHighlightTextButton
        {
            get { return _previewMode == PreviewMode.Text; }
        }

        /// <summary>
        /// Because the getter combines the toggle with page availability, the toggle command flips
        /// the combined value. For example, with no pages the getter reads false, so toggling
        /// stores true, and the panel appears once a page exists.
        /// </summary>
        public bool ShouldShowProcessingOptions
        {
            get { return _shouldShowProcessingOptions && CurrentPage != null && NumPages > 0; }
            set { _shouldShowProcessingOptions = value; RaisePropertyChanged(() => ShouldShowProcessingOptions); }
        }

        /// <summary>
        /// The two apply-target flags are always written as a pair, so only one is set.
        /// ApplyChangesCommand reads only ShouldApplySettingsToAll and treats anything else as
        /// current-page only.
        /// </summary>
        public bool ShouldApplySettingsToCurrent
        {
            get { return _shouldApplySettingsToCurrent; }
            set { _shouldApplySettingsToCurrent = value; RaisePropertyChanged(() => ShouldApplySettingsToCurrent); }
        }

        public bool ShouldApplySettingsToAll
        {
            get { return _shouldApplySettingsToAll; }
            set { _shouldApplySettingsToAll = value; RaisePropertyChanged(() => ShouldApplySettingsToAll); }
        }

        /// <summary>
        /// Rotate flags act as a radio group. RefreshRotateState writes all five from the working
        /// state, and each setter raises its own notification.
        /// </summary>
        public bool ShouldRotateNone
        {
            get { return _shouldRotateNone; }
            set { _shouldRotateNone = value; RaisePropertyChanged(() => ShouldRotateNone); }
        }

        public bool ShouldRotateLeft
        {
            get { return _shouldRotateLeft; }
            set { _shouldRotateLeft = value; RaisePropertyChanged(() => ShouldRotateLeft); }
        }

        public bool ShouldRotateRight
        {
            get { return _shouldRotateRight; }
            set { _shouldRotateRight = value; RaisePropertyChanged(() => ShouldRotateRight); }
        }

        public bool ShouldRotateFlip
        {
            get { return _shouldRotateFlip; }
            set { _shouldRotateFlip = value; RaisePropertyChanged(() => ShouldRotateFlip); }
        }

        public bool ShouldRotateAuto
        {
            get { return _shouldRotateAuto; }
            set { _shouldRotateAuto = value; RaisePropertyChanged(() => ShouldRotateAuto); }
        }

        public bool ShouldColorNone
        {
            get { return _shouldColorNone; }
            set { _shouldColorNone = value; RaisePropertyChanged(() => ShouldColorNone); }
        }

        public bool ShouldColorGray
        {
            get { return _shouldColorGray; }
            set { _shouldColorGray = value; RaisePropertyChanged(() => ShouldColorGray); }
        }

        public bool ShouldColorBlackWhite
        {
            get { return _shouldColorBlackWhite; }
            set { _shouldColorBlackWhite = value; RaisePropertyChanged(() => ShouldColorBlackWhite); }
        }

        public bool ShouldCropNone
        {
            get { return _shouldCropNone; }
            set { _shouldCropNone = value; RaisePropertyChanged(() => ShouldCropNone); }
        }

        public bool ShouldCropManual
        {
            get { return _shouldCropManual; }
            set { _shouldCropManual = value; RaisePropertyChanged(() => ShouldCropManual); }
        }

        public bool ShouldOcrNone
        {
            get { return _shouldOcrNone; }
            set { _shouldOcrNone = value; RaisePropertyChanged(() => ShouldOcrNone); }
        }

        public bool ShouldOcrLocal
        {
            get { return _shouldOcrLocal; }
            set { _shouldOcrLocal = value; RaisePropertyChanged(() => ShouldOcrLocal); }
        }

        public bool ShouldOcrServer
        {
            get { return _shouldOcrServer; }
            set { _shouldOcrServer = value; RaisePropertyChanged(() => ShouldOcrServer); }
        }

        /// <summary>
        /// All three OCR visibility properties resolve the user settings manager on every read and
        /// return the same RepositoryLoggedIn value.
        /// </summary>
        public bool ShouldShowOcrSection
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
            }
        }
        public bool ShouldShowOcrServerButton
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
            }
        }
        public bool ShouldShowOcrLocalButton
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IUserSettingsManager>().RepositoryLoggedIn;
            }
        }

        public bool ShouldEnableDiscardButton
        {
            get { return _shouldEnableDiscardButton; }
            set { _shouldEnableDiscardButton = value; RaisePropertyChanged(() => ShouldEnableDiscardButton); }
        }

        public bool ShouldEnableApplyButton
        {
            get { return _shouldEnableApplyButton; }
            set { _shouldEnableApplyButton = value; RaisePropertyChanged(() => ShouldEnableApplyButton); }
        }

        /// <summary>
        /// Returns null when there is no page. Each read calls GetWorkingImageProcessingState
        /// again, and the Refresh methods read it several times in a row.
        /// </summary>
        public ImageProcessingState CurrentPageWorkingImageProcessingState
        {
            get
            {
                if (CurrentPage == null)
                {
                    return null;
                }

                return CurrentPage.GetWorkingImageProcessingState();
            }
        }

        /// <summary>
        /// Moves the CroppingPointsChanged subscription from the old page's image to the new one,
        /// so only the current page's crop edits reach OnImageCroppingPointsChanged. The
        /// unsubscribe must run before base.CurrentPage is set, because afterwards the getter
        /// returns the new page.
        /// </summary>
        public override NewDocumentImageViewModel CurrentPage
        {
            set
            {
                if (CurrentPage != null)
                {
                    CurrentPage.Image.CroppingPointsChanged -= OnImageCroppingPointsChanged;
                }
                base.CurrentPage = value;
                if (CurrentPage != null)
                {
                    CurrentPage.Image.CroppingPointsChanged += OnImageCroppingPointsChanged;
                }
            }
            get { return base.CurrentPage; }
        }
        #endregion Binding Properties

        #region Start / Stop / Preview Scan
        /// <summary>
        /// A new command object is built on every get. The instance is looked up by id instead of
        /// using _scanInstance; if the lookup returns null, the buttons are left unchanged.
        /// </summary>
        public ICommand StartScanningCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var scanInstance = _scannerService.GetScanInstance(_scanInstanceId);
                    if (scanInstance == null) { return; }
                   
                    ShouldShowScanPauseButton = true;
                    ShouldShowScanStartButton = false;
                    scanInstance.Start();
                });
            }
        }

        /// <summary>
        /// Swaps the pause button for the start button before stopping. The confirm button is only
        /// enabled by the stop or complete event handlers.
        /// </summary>
        public ICommand StopScanningCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    var scanInstance = _scannerService.GetScanInstance(_scanInstanceId);
                    if (scanInstance == null) { return; }

                    ShouldShowScanPauseButton = false;
                    ShouldShowScanStartButton = true;
                    scanInstance.Stop();
                });
            }
        }
        #endregion

        #region Common
        public ICommand ShowOrHideProcessingOptions
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Refreshes right after toggling so the opened panel shows the current page's
                    // working state rather than stale flags.
                    ShouldShowProcessingOptions = !ShouldShowProcessingOptions;
                    RefreshImageProcessingOptionsPanel();
                });
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                // Writes every page into the offline file, then hands off to Save. The confirm
                // button starts disabled in OldInit and is enabled only by the scan complete or
                // stop handlers.
                return new MvxCommand(async() =>
                {
                    await DoUploadScannedFile();
                });
            }
        }

        public ICommand ShowImageViewCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Reloads the page image so edits applied while the text view was showing
                    // become visible.
                    _previewMode = PreviewMode.Image;
                    CurrentPage.ShouldShowImageText = false;
                    ReloadPageImage(CurrentPage);
                });
            }
        }

        public ICommand ShowTextViewCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Only switches the page to show its text. The text itself is filled in by
                    // local OCR or auto-rotation.
                    _previewMode = PreviewMode.Text;
                    CurrentPage.ShouldShowImageText = true;
                });
            }
        }

        public ICommand ApplySettingsToCurrentCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Selecting a target only sets flags; nothing is applied until
                    // ApplyChangesCommand runs.
                    ShouldApplySettingsToCurrent = true;
                    ShouldApplySettingsToAll = false;
                });
            }
        }
        public ICommand ApplySettingsToAllCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShouldApplySettingsToCurrent = false;
                    ShouldApplySettingsToAll = true;
                });
            }
        }
        #endregion Common

        #region Rotate
        /// <summary>
        /// All rotate commands follow the same pattern. They return when there is no page or
        /// working state, or when that rotation is already selected, so repeated taps do not
        /// re-render. Otherwise they write the state, refresh the panel and render a preview.
        /// </summary>
        public ICommand RotateResetCommand
        {
            get
            {
                return new MvxCommand(async () => {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Rotate == RotateState.None) { return; }

                    state.Rotate = RotateState.None;
                    RefreshImageProcessingOptionsPanel();
                    await ApplyPreviewImageProcessingOptions(CurrentPage);
                });
            }
        }

        public ICommand RotateLeftCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Rotate == RotateState.Left) { return; }

                    state.Rotate = RotateState.Left;
                    RefreshImageProcessingOptionsPanel();
                    await ApplyPreviewImageProcessingOptions(CurrentPage);
                });
            }
        }

        public ICommand RotateRightCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Rotate == RotateState.Right) { return; }

                    state.Rotate = RotateState.Right;
                    RefreshImageProcessingOptionsPanel();
                    await ApplyPreviewImageProcessingOptions(CurrentPage);
                });
            }
        }

        public ICommand RotateFlipCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Rotate == RotateState.Flip) { return; }
                    state.Rotate = RotateState.Flip;
                    RefreshImageProcessingOptionsPanel();
                    await ApplyPreviewImageProcessingOptions(CurrentPage);
                });
            }
        }

        public ICommand RotateAutoCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Rotate == RotateState.Auto) { return; }
                    // Auto rotation runs OCR inside ApplyRotate to get the text angle, so this
                    // preview can take noticeably longer and also fills the page text.
                    state.Rotate = RotateState.Auto;
                    RefreshImageProcessingOptionsPanel();
                    await ApplyPreviewImageProcessingOptions(CurrentPage);
                });
            }
        }
        #endregion

        #region OCR
        /// <summary>
        /// Records Local in the working state and refreshes the panel before anything else. This
        /// means the selection sticks even when there is no image or request and no recognition
        /// runs.
        /// </summary>
        public ICommand DoLocalOcrCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Ocr == OcrState.Local) { return; }

                    state.Ocr = OcrState.Local;
                    RefreshImageProcessingOptionsPanel();

                    if (CurrentPage.Image == null || Request == null) { return; }

                    // Each time local OCR is chosen, the language resets to the first available
                    // recognizer, replacing any language picked earlier.
                    _ocrLanguage = _ocrUtil.AvailableRecognizerLanguages[0];
                    OcrLanguageText = _ocrLanguage.DisplayName;
                    CurrentPage.ShouldShowLoadingSpinner = true;
                    var ocrResult = await _ocrService.DoOcrAsync(CurrentPage.Image, _ocrLanguage);
                    CurrentPage.ShouldShowLoadingSpinner = false;

                    // A null OCR result is stored as empty text rather than leaving the previous
                    // text in place.
                    CurrentPage.ImageText = ocrResult != null ? ocrResult.Text : string.Empty;
                });
            }
        }

        public ICommand NoOcrCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentPage == null) { return; }

                    // GenerateText is set to 0 before the state checks, so the profile is reset
                    // even when the working state is missing or already None.
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Profile.GenerateText = 0;                    

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Ocr == OcrState.None) { return; }

                    state.Ocr = OcrState.None;
                    RefreshImageProcessingOptionsPanel();
                    CurrentPage.ImageText = string.Empty;
                });
            }
        }

        /// <summary>
        /// Only records the choice and shows the first server option. The profile's GenerateText is
        /// written later, by ApplyOcr or by the language picker.
        /// </summary>
        public ICommand DoServerOcrCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
                    if (state == null) { return; }

                    if (state.Ocr == OcrState.Server) { return; }

                    _serverocrLanguage = 0;
                    // FirstOrDefault leaves the label null if the profile offers no generate-text
                    // options.
                    OcrLanguageText = ProcessingProfile.GetGenerateTextOptions().FirstOrDefault();
                    state.Ocr = OcrState.Server;
                    RefreshImageProcessingOptionsPanel();
                });
            }
        }

        /// <summary>
        /// The picker lists server generate-text options or local recognizer languages, depending
        /// on the current working OCR state. The list is shown with NativeName, while the label
        /// afterwards uses DisplayName.
        /// </summary>
        public ICommand PickOcrLanguageCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (CurrentPage == null)
                    {
                        return;
                    }

                    List<ListPickerDialogItem> items;
                    if (CurrentPage.GetWorkingImageProcessingState().Ocr == OcrState.Server)
                    {
                        // Each ItemId is the first index of its text. For example, options [A, B,
                        // A] give ids 0, 1, 0, so picking the second A stores 0.
                        items = ProcessingProfile.GetGenerateTextOptions().Select(
                     (item) => new ListPickerDialogItem
                     {
                         ItemId = ProcessingProfile.GetGenerateTextOptions().IndexOf(item),
                         ItemText = item
                     }).ToList();
                    }
                    else
                    {
                        items = _ocrUtil.AvailableRecognizerLanguages.Select(
                    (language, i) => new ListPickerDialogItem
                    {
                        ItemId = i,
                        ItemText = language.NativeName
                    }).ToList();
                    }

                    DialogViewPresenter.ShowDialog(new TextListPickerDialogViewModel()
                    {
                        Title = Strings.UI_PROFILE_GENERATE_TEXT,
                        Items = items,
                    }, 
                        (ListPickerDialogResult<ListPickerDialogItem> result) =>
                        {
                            if (result.IsCanceled)
                            {
                                return;
                            }

                            // The OCR mode is read again when the dialog closes, so the branch
                            // follows whatever mode is active at that moment.
                            if (CurrentPage.GetWorkingImageProcessingState().Ocr == OcrState.Server)
                            {
                                _serverocrLanguage = result.SelectedItem.ItemId;
                                // In server mode the pick is written to the document profile
                                // immediately, without waiting for Apply.
                                Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Profile.GenerateText = _serverocrLanguage;
                                OcrLanguageText = result.SelectedItem.ItemText;
                            }
                            else
                            {
                                _ocrLanguage = _ocrUtil.AvailableRecognizerLanguages[result.SelectedItem.ItemId];
                                OcrLanguageText = _ocrLanguage.DisplayName;
                            }                            
                        }
                    );
                });
            }
        }
        #endregion OCR

        /// <summary>
        /// Saves the working state for the current page, or for every page if Apply to all is
        /// selected. It then re-renders each affected page and reruns its OCR step.
        /// </summary>
        public ICommand ApplyChangesCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    ImageProcessingState workingState = CurrentPage.GetWorkingImageProcessingState();
                    if (workingState == null) { return; }

                    // Clears the list first so points from an earlier apply do not accumulate,
                    // then copies the image's current corners into the state as new tuples.
                    workingState.CroppingPoints.Clear();
                    foreach (var point in CurrentPage.Image.CroppingPoints)
                    {
                        workingState.CroppingPoints.Add(new Tuple<int, int>(point.Item1, point.Item2));
                    }

                    if (ShouldApplySettingsToAll)
                    {
                        // Apply to all pages and clear their current working states.
                        foreach (var page in Pages)
                        {
                            // The same working-state object from the current page is saved into
                            // every page. Rendering and OCR then read each page's working state
                            // after it has been reset.
                            page.SaveImageProcessingState(workingState);
                            page.ResetWorkingImageProcessingState();
                            // Runs on every iteration but always refreshes the panel for
                            // CurrentPage, not for the page in the loop.
                            RefreshImageProcessingOptionsPanel();
                            await ApplyImageProcessingOptions(page);
                            await ApplyOcr(page);
                        }
                    }
                    else
                    {
                        // Apply to current page and clear working state.
                        CurrentPage.SaveImageProcessingState(workingState);
                        CurrentPage.ResetWorkingImageProcessingState();
                        RefreshImageProcessingOptionsPanel();
                        await ApplyImageProcessingOptions(CurrentPage);
                        await ApplyOcr(CurrentPage);
                    }
                });
            }
        }

        /// <summary>
        /// Resets only the current page, then renders it and runs OCR again from the reset state.
        /// With local OCR this runs recognition again.
        /// </summary>
        public ICommand DiscardChangesCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (CurrentPage == null) { return; }

                    CurrentPage.ResetWorkingImageProcessingState();
                    RefreshImageProcessingOptionsPanel();
                    await ApplyImageProcessingOptions(CurrentPage);
                    await ApplyOcr(CurrentPage);
                });
            }
        }


        #region IMvxViewModel


        /// <summary>
        /// Left empty and does not call base, so the parameterless preparation of the base class is
        /// skipped. The request overload does the preparation instead.
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Stores the request for OldInit before passing it to the base Prepare.
        /// </summary>
        public void Prepare(ScannerPreviewViewModelRequest request)
        {
            _request = request;
            base.Prepare(request);
        }

        /// <summary>
        /// OldInit contains no await, so it runs to completion, including starting the scan, before
        /// Initialize returns.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            OldInit();        
        }

        /// <summary>
        /// Sets the starting UI state. Apply targets the current page, the spinner shows until the
        /// first progress event, the pause button is visible, and confirm stays disabled until the
        /// scan completes or stops.
        /// </summary>
        public async void OldInit()
        {
            if (_request == null) { return; }

            _scanInstanceId = _request.ScanInstanceId;
            _tempScannedFileId = _request.OfflineFileId;            
            ShouldApplySettingsToCurrent = true;
            ShouldApplySettingsToAll = false;
            ShouldShowLoadingSpinner = true;
            ShouldShowScanPauseButton = true;
            ShouldEnableConfirmButton = false;
            _ocrLanguage = _ocrUtil.CurrentInputMethodLanguage;
            OcrLanguageText = _ocrLanguage.DisplayName;

            StartNewScanning();
        }


        /// <summary>
        /// Only unsubscribes the scan event handlers so a disposed view model stops updating; it
        /// does not stop the scan.
        /// </summary>
        public override void Dispose()
        {
            if (_scanInstance != null)
            {
                _scanInstance.OnProgress -= ScanInstanceOnProgress;
                _scanInstance.OnComplete -= ScanInstanceOnComplete;
                _scanInstance.OnStop -= ScanInstanceOnStop;
            }

            base.Dispose();
        }

        #endregion IMvxViewModel
        #region Image Processing Options
        /// <summary>
        /// Copies the working state into the option flags, then updates the Apply and Discard
        /// buttons.
        /// </summary>
        public void RefreshImageProcessingOptionsPanel()
        {
            RefreshAllStates();
            RefreshDiscardButton();
        }

        public void RefreshAllStates()
        {
            RefreshRotateState();
            RefreshColorState();
            RefreshCropState();
            RefreshOcrState();
        }

        /// <summary>
        /// Clears every flag first so that with no working state all options show as unselected.
        /// Otherwise each flag compares against a different value, so at most one is true.
        /// </summary>
        public void RefreshRotateState()
        {
            ShouldRotateNone = ShouldRotateLeft = ShouldRotateRight = ShouldRotateFlip = ShouldRotateAuto = false;
            if (CurrentPageWorkingImageProcessingState == null) { return; }

            ShouldRotateNone = CurrentPageWorkingImageProcessingState.Rotate == RotateState.None;
            ShouldRotateLeft = CurrentPageWorkingImageProcessingState.Rotate == RotateState.Left;
            ShouldRotateRight = CurrentPageWorkingImageProcessingState.Rotate == RotateState.Right;
            ShouldRotateFlip = CurrentPageWorkingImageProcessingState.Rotate == RotateState.Flip;
            ShouldRotateAuto = CurrentPageWorkingImageProcessingState.Rotate == RotateState.Auto;
        }

        public void RefreshColorState()
        {
            ShouldColorGray = ShouldColorBlackWhite = false;
            ShouldColorNone = false;
            if (CurrentPageWorkingImageProcessingState == null) { return; }

            ShouldColorNone = CurrentPageWorkingImageProcessingState.Color == ColorState.None;
            ShouldColorGray = CurrentPageWorkingImageProcessingState.Color == ColorState.Gray;
            ShouldColorBlackWhite = CurrentPageWorkingImageProcessingState.Color == ColorState.BlackWhite;
        }

        public void RefreshCropState()
        {
            ShouldCropNone = ShouldCropManual = false;

            if (CurrentPageWorkingImageProcessingState == null) { return; }

            ShouldCropNone = CurrentPageWorkingImageProcessingState.Crop == CropState.None;
            ShouldCropManual = CurrentPageWorkingImageProcessingState.Crop == CropState.Manual;
        }

        public void RefreshOcrState()
        {
            ShouldOcrLocal = ShouldOcrServer = false;
            ShouldOcrNone = false;
            if (CurrentPageWorkingImageProcessingState == null) { return; }

            ShouldOcrNone = CurrentPageWorkingImageProcessingState.Ocr == OcrState.None;
            ShouldOcrLocal = CurrentPageWorkingImageProcessingState.Ocr == OcrState.Local;
            ShouldOcrServer = CurrentPageWorkingImageProcessingState.Ocr == OcrState.Server;
        }

        public void RefreshDiscardButton()
        {
            if (CurrentPage != null)
            {
                // Apply and Discard share one enabled state, based on whether the working state
                // differs. With no current page, both keep their previous values.
                ShouldEnableApplyButton = ShouldEnableDiscardButton = CurrentPage.IsWorkingImageProcessingStateChanged;
            }
        }
        #endregion Image Processing Options

        #region Cropping
        /// <summary>
        /// Copies the image's crop corners into the working state as the user drags them. This lets
        /// the changed check and the Apply and Discard buttons react to crop edits.
        /// </summary>
        private void OnImageCroppingPointsChanged(object sender, EventArgs e)
        {
            if (this.CurrentPage == null) { return; }

            var state = this.CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            state.CroppingPoints.Clear();
            foreach (var point in this.CurrentPage.Image.CroppingPoints)
            {
                state.CroppingPoints.Add(new Tuple<int, int>(point.Item1, point.Item2));
            }
            RefreshDiscardButton();
        }
        #endregion Cropping

        protected override void Cancel(bool isInProgress = false)
        {
            base.Cancel(isInProgress);
        }

        protected override void OpenMetadata(string err = "")
        {
            base.OpenMetadata(err);
        }

        /// <summary>
        /// Asks the user before leaving. On confirm it stops the scan, discards the active
        /// document, deletes the temporary offline file, closes the view and publishes a refresh so
        /// offline listings drop the file. Cancel keeps everything as it is.
        /// </summary>
        public override void Back()
        {
            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
            {
                Title = Strings.UI_NEW_DOC_CANCEL_TITLE,
                Message = Strings.MSG_LOCAL_FILE_CANCEL,
            }, (MessageDialogResult result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                var scanInstance = _scannerService.GetScanInstance(_scanInstanceId);
                if (scanInstance != null)
                {
                    scanInstance.Stop();
                }
                _newDocumentManager.DiscardActiveNewDocument();
                _offlineFileManager.DeleteFile(_tempScannedFileId);

                OnCloseView(false);
                Messenger.Publish(new RefreshOfflineFileListingMessage(this));
            });
        }

        /// <summary>
        /// Removes the current page after confirmation and syncs the page list. The visibility
        /// properties are raised again because removing the last page makes NumPages zero.
        /// </summary>
        protected override void Delete()
        {
            if (CurrentPage == null)
            {
                return;
            }

            DialogViewPresenter.ShowDialog(new MessageDialogViewModel()
            {
                Title = Strings.UI_CONFIRM,
                Message = Strings.MSG_NEW_DOC_DELETE_PAGE,
            }, (MessageDialogResult result) =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                int oldPageNum = CurrentPageNum;
                // The second argument is true unless the request opened an existing offline file.
                _newDocument.RemoveImage(oldPageNum, !Request.IsOpeningOfflineFile);
                SyncPages(CollectionChange.ItemRemoved, oldPageNum);

                RaisePropertyChanged(() => ShouldShowProcessingOptions);
                RaisePropertyChanged(() => ShouldShowImageProcessingOptionsButton);
            });
        }

        /// <summary>
        /// Calls base first so CurrentPage already refers to the new page. It then reapplies the
        /// preview mode and raises every page-dependent visibility property.
        /// </summary>
        protected override void PageChanged(NewDocumentImageViewModel newDocumentImageViewModel)
        {
            base.PageChanged(newDocumentImageViewModel);
            if (CurrentPage != null)
            {
                switch (_previewMode)
                {
                    case PreviewMode.Image:
                        CurrentPage.ShouldShowImageText = false;
                        ReloadPageImage(CurrentPage);
                        break;
                    case PreviewMode.Text:
                        CurrentPage.ShouldShowImageText = true;
                        break;
                }
            }

            RaisePropertyChanged(() => ShouldShowMetadataButton);
            RaisePropertyChanged(() => ShouldShowLocationButton);
            RaisePropertyChanged(() => ShouldShowImageProcessingOptionsButton);
            RaisePropertyChanged(() => ShouldShowImageButton);
            RaisePropertyChanged(() => ShouldShowTextButton);
            RaisePropertyChanged(() => ShouldHighlightImageButton);
            RaisePropertyChanged(() => ShouldHighlightTextButton);
            RefreshImageProcessingOptionsPanel();
        }

        /// <summary>
        /// The color commands follow the rotate pattern: ignore a missing page, a missing state or
        /// an unchanged choice, then update the state, refresh the panel and render a preview.
        /// </summary>
        protected override async void ConvertToOriginalColor()
        {
            if (CurrentPage == null) { return; }

            ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            if (state.Color == ColorState.None) { return; }

            state.Color = ColorState.None;
            RefreshImageProcessingOptionsPanel();
            await ApplyPreviewImageProcessingOptions(CurrentPage);
        }

        protected override async void ConvertToGreyColor()
        {
            if (CurrentPage == null) { return; }

            ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            if (state.Color == ColorState.Gray) { return; }

            state.Color = ColorState.Gray;
            RefreshImageProcessingOptionsPanel();
            await ApplyPreviewImageProcessingOptions(CurrentPage);
        }

        protected override async void ConvertToBlackAndWhiteColor()
        {
            if (CurrentPage == null) { return; }

            ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            if (state.Color == ColorState.BlackWhite) { return; }

            state.Color = ColorState.BlackWhite;
            RefreshImageProcessingOptionsPanel();
            await ApplyPreviewImageProcessingOptions(CurrentPage);
        }

        /// <summary>
        /// Shows the crop overlay before rendering. ApplyManualCrop then detects corners if the
        /// image does not already have four.
        /// </summary>
        protected override async void DoCropping()
        {
            if (CurrentPage == null) { return; }

            ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            if (state.Crop == CropState.Manual) { return; }

            state.Crop = CropState.Manual;
            RefreshImageProcessingOptionsPanel();

            CurrentPage.ShouldShowCroppingArea = true;
            await ApplyPreviewImageProcessingOptions(CurrentPage);
        }

        protected override async void CancelCropping()
        {
            if (CurrentPage == null) { return; }

            ImageProcessingState state = CurrentPage.GetWorkingImageProcessingState();
            if (state == null) { return; }

            if (state.Crop == CropState.None) { return; }

            state.Crop = CropState.None;
            RefreshImageProcessingOptionsPanel();

            CurrentPage.ShouldShowCroppingArea = false;
            await ApplyPreviewImageProcessingOptions(CurrentPage);
        }

        #region Apply State Change And Save
        /// <summary>
        /// Resets rotation before applying the chosen state, so the state is absolute. For example,
        /// applying Left twice gives one left turn, not two. A null OCR result or angle leaves the
        /// image unrotated.
        /// </summary>
        private async Task ApplyRotate(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            ImageProcessingState state = page.GetWorkingImageProcessingState();
            if (state == null) { return; }

            page.RotateReset();
            switch (state.Rotate)
            {
                case RotateState.Left:
                    page.RotateLeft();
                    break;
                case RotateState.Right:
                    page.RotateRight();
                    break;
                case RotateState.Flip:
                    page.RotateFlip();
                    break;
                case RotateState.Auto:
                    var ocrResult = await _ocrService.DoOcrAsync(page.Image, _ocrLanguage);
                    page.ImageText = ocrResult != null ? ocrResult.Text : string.Empty;
                    if (ocrResult?.TextAngle != null)
                    {
                        // Rotates by the negative of the detected text angle. For example, a
                        // TextAngle of 3 calls RotateFree(-3).
                        page.RotateFree(-ocrResult.TextAngle.Value);
                    }
                    break;
                case RotateState.None:
                    break;
            }
        }

        /// <summary>
        /// Maps the color state to a processing option and keeps any existing crop bits. For
        /// example, a page marked ManualCropped with a Gray state ends up as Gray | ManualCropped.
        /// </summary>
        private void ApplyColor(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            ImageProcessingState state = page.GetWorkingImageProcessingState();
            if (state == null) { return; }

            ImageProcessingOption colorProcessingOption = ImageProcessingOption.None;
            switch (state.Color)
            {
                case ColorState.Gray:
                    colorProcessingOption = ImageProcessingOption.Gray;
                    break;
                case ColorState.BlackWhite:
                    colorProcessingOption = ImageProcessingOption.Bitonal;
                    break;
                case ColorState.None:
                    colorProcessingOption = ImageProcessingOption.None;
                    break;
            }

            ImageProcessingOption pastCropping = page.ProcessingOption & ImageProcessingOption.CroppedMask;
            page.ProcessingOption = colorProcessingOption | pastCropping;
        }

        /// <summary>
        /// For Manual, replaces the image's crop corners with the points saved in the state. The
        /// color bits are kept, and the crop bits become ManualCropped or are cleared.
        /// </summary>
        private void ApplyCrop(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            ImageProcessingState state = page.GetWorkingImageProcessingState();
            if (state == null) { return; }

            ImageProcessingOption cropProcessingOption = ImageProcessingOption.None;
            switch (state.Crop)
            {
                case CropState.None:
                    cropProcessingOption = ImageProcessingOption.None;
                    break;
                case CropState.Manual:
                    page.Image.ClearAllCroppingPoints();
                    foreach (var point in state.CroppingPoints)
                    {
                        page.Image.AddCroppingPoint(point.Item1, point.Item2);
                    }
                    cropProcessingOption = ImageProcessingOption.ManualCropped;
                    break;
            }

            ImageProcessingOption pastColor = page.ProcessingOption & ImageProcessingOption.ColorMask;
            page.ProcessingOption = pastColor | cropProcessingOption;
        }

        /// <summary>
        /// Crop handling for previews. It shows or hides the crop overlay and keeps the color bits
        /// while clearing the crop bits, so the preview shows the whole image with the overlay on
        /// top.
        /// </summary>
        private async Task ApplyManualCrop(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            ImageProcessingState state = page.GetWorkingImageProcessingState();
            if (state == null) { return; }

            switch (state.Crop)
            {
                case CropState.None:
                    page.ShouldShowCroppingArea = false;
                    break;
                case CropState.Manual:
                    if (page.Image.CroppingPoints.Count != 4)
                    {
                        // Manual crop points is default if not detected.
                        page.Image.ClearAllCroppingPoints();
                        var cropPoints = await _imageProcessingManager.DetectCropQuad(page.Image);
                        // The result is used only if it holds exactly eight values, taken in
                        // consecutive pairs as four corners (indices 0-1, 2-3, 4-5 and 6-7).
                        // Otherwise the image is left with no crop points.
                        if (cropPoints != null && cropPoints.Length == 8)
                        {
                            for (int i = 0; i < cropPoints.Length; i += 2)
                            {
                                page.Image.AddCroppingPoint(cropPoints[i], cropPoints[i + 1]);
                            }
                        }
                    }
                    page.ShouldShowCroppingArea = true;
                    break;
            }

            ImageProcessingOption pastColor = page.ProcessingOption & ImageProcessingOption.ColorMask;
            page.ProcessingOption = pastColor | ImageProcessingOption.None;
        }

        /// <summary>
        /// Final rendering runs rotate, then color, then crop. Color and crop each keep the other's
        /// bits, so both end up in ProcessingOption.
        /// </summary>
        private async Task ApplyImageProcessingOptions(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            page.ShouldShowLoadingSpinner = true;
            await ApplyRotate(page);
            ApplyColor(page);
            ApplyCrop(page);

            page.ShouldShowLoadingSpinner = false;
            ReloadPageImage(page);
        }

        /// <summary>
        /// Preview variant that calls ApplyManualCrop instead of ApplyCrop, so cropping stays
        /// editable instead of being applied.
        /// </summary>
        private async Task ApplyPreviewImageProcessingOptions(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            page.ShouldShowLoadingSpinner = true;
            await ApplyRotate(CurrentPage);
            ApplyColor(CurrentPage);
            await ApplyManualCrop(CurrentPage);

            page.ShouldShowLoadingSpinner = false;
            ReloadPageImage(page);
        }

        /// <summary>
        /// Local OCR replaces the page text, None clears it, and Server only writes the chosen
        /// option index to the document profile.
        /// </summary>
        private async Task ApplyOcr(NewDocumentImageViewModel page)
        {
            if (page == null) { return; }

            ImageProcessingState state = page.GetWorkingImageProcessingState();
            if (state == null) { return; }

            page.ShouldShowLoadingSpinner = true;
            switch (state.Ocr)
            {
                case OcrState.Local:
                    var ocrResult = await _ocrService.DoOcrAsync(page.Image, _ocrLanguage);
                    page.ImageText = ocrResult != null ? ocrResult.Text : string.Empty;
                    break;
                case OcrState.Server:
                    Mvx.IoCProvider.Resolve<INewDocumentManager>().ActiveNewDocument.Profile.GenerateText = _serverocrLanguage;
                    break;
                case OcrState.None:
                    page.ImageText = string.Empty;
                    break;
            }
            page.ShouldShowLoadingSpinner = false;
        }
        #endregion Apply State Change And Save
        #region Scanning
        /// <summary>
        /// Unsubscribes from any previous instance before replacing it, so handlers are never
        /// attached twice. If the lookup fails, _scanInstance becomes null and the progress handler
        /// does nothing.
        /// </summary>
        private void StartNewScanning()
        {
            if (_scanInstance != null )
            {
                _scanInstance.OnProgress -= ScanInstanceOnProgress;
                _scanInstance.OnComplete -= ScanInstanceOnComplete;
                _scanInstance.OnStop -= ScanInstanceOnStop;
            }

            _scanInstance = _scannerService.GetScanInstance(_scanInstanceId);
            if (_scanInstance == null) { return; }

            _scanInstance.OnProgress += ScanInstanceOnProgress;
            _scanInstance.OnComplete += ScanInstanceOnComplete;
            _scanInstance.OnStop += ScanInstanceOnStop;

            _scanInstance.Start();
        }

        /// <summary>
        /// Each progress event hides the spinner and reads the newest file in the scan folder; the
        /// event argument is not used. A multi-page TIFF adds one page per decoded image.
        /// </summary>
        private async void ScanInstanceOnProgress(object sender, ScanProgress e)
        {
            if (_scanInstance == null) { return; }

            ShouldShowLoadingSpinner = false;
            byte[] bytes;
            // Assumes the most recently created file in the folder is the one just written. The
            // bytes come back through the out parameter.
            var fileName = _fileSystemUtil.GetLatestCreatedFile(_scanInstance.Setting.FolderPath, out bytes);

            // TIFF output from the scan setting is always decoded. Otherwise the file extension
            // decides, compared case-insensitively, so ".TIFF" becomes ".tiff" and matches ".tif".
            if (_scanInstance.Setting.ImageFormat == ImageScannerFormat1.Tiff)
            {
                var images = await _tiffUtil.Decode(bytes);
                foreach (var image in images)
                {
                    await AddScannedImage(fileName, image);
                }
            }
            else
            {
                string extension = Path.GetExtension(fileName);
                if (string.IsNullOrWhiteSpace(extension))
                {
                    await AddScannedImage(fileName, bytes);
                }
                else if (extension.ToLowerInvariant().StartsWith(".tif"))
                {
                    var images = await _tiffUtil.Decode(bytes);
                    foreach (var image in images)
                    {
                        await AddScannedImage(fileName, image);
                    }
                }
                else
                {
                    await AddScannedImage(fileName, bytes);
                }
            }
        }

        /// <summary>
        /// When the scan completes, confirm is enabled and the start button replaces the pause
        /// button.
        /// </summary>
        private void ScanInstanceOnComplete(object sender, ScanComplete e)
        {
            ShouldShowLoadingSpinner = false;
            ShouldEnableConfirmButton = true;
            ShouldShowScanPauseButton = false;
            ShouldShowScanStartButton = true;
        }

        /// <summary>
        /// When the scan stops, confirm is enabled but the start and pause buttons are left as
        /// StopScanningCommand set them.
        /// </summary>
        private void ScanInstanceOnStop(object sender, EventArgs e)
        {
            ShouldShowLoadingSpinner = false;
            ShouldEnableConfirmButton = true;
        }

        /// <summary>
        /// Builds an unrotated, unprocessed, non-gallery image with a content type taken from the
        /// extension, defaulting to image/jpeg. Pages decoded from one TIFF share the same file
        /// name.
        /// </summary>
        private async Task AddScannedImage(string fileName, byte[] fileBytes)
        {
            var newDocmentImage = new NewDocumentImage
            {
                FileName = fileName,
                ContentType = MimeTypeUtil.GetMimeType(Path.GetExtension(fileName)) ?? "image/jpeg",
                Degrees = 0,
                Orientation = NewDocumentImage.GetOrientation(0),
                ProcessingOption = ImageProcessingOption.None,
                IsFromGallery = false,
                GalleryPhotoId = -1,
            };

            newDocmentImage.FileLocation = _imageProcessingService.SetOriginalProcessedImage(newDocmentImage, fileName, fileBytes);            
            // The image goes into the offline file first. It is added to the active document,
            // followed by InitSavedImages, only when an active document exists.
            await _offlineFileManager.AddImageAsync(_tempScannedFileId, newDocmentImage);
            if (_newDocumentManager.ActiveNewDocument != null){
                await _newDocumentManager.ActiveNewDocument.AddImageAsync(newDocmentImage);
                _newDocumentManager.InitSavedImages();
            }
        }

        private async void GenerateTestScannedImages()
        {
            if (_scanInstance == null) { return; }

            int count = 2;
            for (int i = 0; i < count; i++)
            {
                await Task.Delay(1000);

                List<byte[]> list = new List<byte[]>();
                byte[] bytes;
                string fileLoc;
                if (i == 1)
                {
                    bytes = _fileSystemUtil.GetResourceFile($"{i % 5 + 1}.tif");
                    fileLoc = Path.Combine(_scanInstance.Setting.FolderPath, $"test_scanned_image_{i.ToString()}.tif");
                }
                else
                {
                    bytes = _fileSystemUtil.GetResourceFile($"{i % 5 + 1}.bmp");
                    fileLoc = Path.Combine(_scanInstance.Setting.FolderPath, $"test_scanned_image_{i.ToString()}.bmp");
                }
                _fileStore.WriteFile(fileLoc, bytes);

                ScanInstanceOnProgress(null, null);
            }

            ScanInstanceOnComplete(null, null);
        }

        #endregion Scanning

        #region Upload
        /// <summary>
        /// Clears the offline file's images, then adds each page again in page order using its
        /// rendered bytes. Pages with signatures are rendered with the signatures burned in. This
        /// replaces the raw images added during scanning.
        /// </summary>
        private async Task SaveScannedFileToLocal()
        {
            _offlineFileManager.RemoveAllImages(_tempScannedFileId);
            foreach (NewDocumentImageViewModel page in Pages)
            {
                byte[] imageBytes;
                if (page.Image.Signatures != null && page.Image.Signatures.Count > 0)
                {
                    var imageProcessingUtil = Mvx.IoCProvider.Resolve<IImageProcessingUtil>();
                    imageBytes = await imageProcessingUtil.BurnSignature(page.Image);
                }
                else
                {
                    imageBytes = await _imageProcessingService.GetProcessedImageAsync(page.Image);
                }                
                _offlineFileManager.AddImage(_tempScannedFileId, page.Image, imageBytes);
            }
        }

        /// <summary>
        /// Saves locally and refreshes offline listings before Save, so the file appears in
        /// listings even if Save does not finish.
        /// </summary>
        private async Task DoUploadScannedFile()
        {
            await SaveScannedFileToLocal();

            Messenger.Publish(new RefreshOfflineFileListingMessage(this));
            UploadScannedFile();
        }

        /// <summary>
        /// Upload is just the inherited Save.
        /// </summary>
        private void UploadScannedFile()
        {
            Save();
        }
        #endregion Upload
    }
}
