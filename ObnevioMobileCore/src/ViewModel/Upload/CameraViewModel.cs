/*
 * Backs the capture screen that turns camera shots into images for a new or existing document, or
 * into attachments for a form. Prepare stores the request and Initialize then calls OldInit. Each
 * SavePicture call writes the photo to the file cache and appends it to a static selection list
 * that every instance shares and that other screens read through CurrentSelection. ConfirmCommand
 * hands that list on, and Back or OnCloseView clears or restores it. UpdateQuadHint,
 * ShowHoldStillHint and HideQuadHint drive the document-detection hint and share throttling state.
 */
namespace Obnevio.Mobile.Core.ViewModel.Upload
{
    public class CameraViewModel : BaseCameraViewModel, MvvmCross.ViewModels.IMvxViewModel<NewDocumentViewModelRequest>
    {
/// <summary>
/// Static, so the captured list outlives this view model and is seen by every instance; callers
/// must clear it themselves.
/// </summary>
private static readonly System.Collections.Generic.List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage> Selection = new System.Collections.Generic.List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage>();
private NewDocumentViewModelRequest _request;
private MvvmCross.Plugin.Location.MvxGeoLocation _location;
private Obnevio.Mobile.Core.Model.BusinessLayer.Gallery.ImageProcessingOption _imageProcessingOption;
private bool _shouldDispose;
private bool _isBack;
private bool _isPictureTaken;
private bool _shouldUseAutoCapture;
/// <summary>
/// Holds what was already selected when the camera was opened from the gallery, so ConfirmCommand
/// and Back can put those items back.
/// </summary>
private System.Collections.Generic.List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage> _previousSelection = new System.Collections.Generic.List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage>();
private readonly MvvmCross.Plugin.Location.IMvxLocationWatcher _geoLocationWatcher = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Location.IMvxLocationWatcher>();
private readonly MvvmCross.Plugin.File.IMvxFileStore _fileStore = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Plugin.File.IMvxFileStore>();
/// <summary>
/// These three fields throttle UpdateQuadHint; an UnKnown result makes its next call only record
/// the result.
/// </summary>
private Obnevio.Mobile.Core.Util.AddQuadsResult _lastResult = Obnevio.Mobile.Core.Util.AddQuadsResult.UnKnown;
private System.DateTime _lastIndicate = System.DateTime.MinValue;
private float _lastAngle = -1f;
 public static System.Collections.Generic.List<Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage> CurrentSelection {get { return Selection; }}
 public bool ShouldShowGrid {get;set;}
 /// <summary>
 /// The setter resets the hint throttling, so the next UpdateQuadHint call only records its result
 /// and hints resume from the call after.
 /// </summary>
 public bool ShouldUseAutoCapture
 {
     get { return _shouldUseAutoCapture; }
     set
     {
         _shouldUseAutoCapture = value;
         _lastResult = Obnevio.Mobile.Core.Util.AddQuadsResult.UnKnown;
         _lastIndicate = System.DateTime.MinValue;
     }
 }
 public bool ShouldShowAutoCapture {get { return InDocumentMode; }}
 public bool EnforceAutoCrop
 {
     get
     {
         // Returns false when no IAppConfigUtil is registered, instead of failing to resolve it.
         return MvvmCross.Mvx.IoCProvider.CanResolve<Obnevio.Mobile.Core.Util.IAppConfigUtil>() && MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.IAppConfigUtil>().AutoCrop;
     }
 }
 public bool EnforceGrayScale
 {
     get
     {
         return MvvmCross.Mvx.IoCProvider.CanResolve<Obnevio.Mobile.Core.Util.IAppConfigUtil>() && MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.IAppConfigUtil>().GrayScale;
     }
 }
 public bool InDocumentMode
 {
     get
     {
         // A forced auto-crop keeps document mode on whatever the stored setting is; the setter
         // still writes the setting in that case.
         return EnforceAutoCrop || MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().LocalRepo.IsCameraDocumentMode;
     }
     set
     {
         MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().LocalRepo.IsCameraDocumentMode = value;
     }
 }
 public string DocModeString {get { return Obnevio.Mobile.Core.Resources.Strings.UI_DOC_MODE; }}
 public string PhotoModeString {get { return Obnevio.Mobile.Core.Resources.Strings.UI_PHOTO_MODE; }}
 public string DocModeEnterToastString {get { return Obnevio.Mobile.Core.Resources.Strings.UI_DOC_MODE_ENTER_TOAST; }}
 public string AutoCaptureOnString {get { return Obnevio.Mobile.Core.Resources.Strings.UI_AUTO_CAPTURE_ON; }}
 public string AutoCaptureOffString {get { return Obnevio.Mobile.Core.Resources.Strings.UI_AUTO_CAPTURE_OFF; }}
 public bool IsInForm {get { return _request.IsFromForms; }}
 public int Count {get { return CurrentSelection.Count; }}
 public bool CanPreview {get { return Count > 0; }}
 /// <summary>
 /// Unlike CanPreview, this also needs a picture taken in this session, not just items already in
 /// the shared selection.
 /// </summary>
 public bool CanThumbnail {get { return Count > 0 && _isPictureTaken; }}
 public bool IsPictureTaken
 {
     get { return _isPictureTaken; }
     set { _isPictureTaken = value; }
 }
 public string LastPictureLocalPath
 {
     get
     {
         if (!CanPreview)
         {
             return string.Empty;
         }
         // The newest capture is the last item, because SavePicture appends.
         return CurrentSelection[Count - 1].FileLocation;
     }
 }
 public Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage LastPicture
 {
     get
     {
         if (!CanPreview)
         {
             return null;
         }
         return CurrentSelection[Count - 1];
     }
 }
 public byte[] LastPictureBytes
 {
     get
     {
         byte[] bytes;
         bool isRead = _fileStore.TryReadBinaryFile(LastPictureLocalPath, out bytes);
         // Returns null when there is no selection or the file could not be read.
         if (!(CanPreview & isRead))
         {
             return null;
         }
         return bytes;
     }
 }
 public int RequiredWidth {get { return 128; }}
 public int RequiredHeight {get { return 128; }}
 public bool ShouldDispose
 {
     get { return _shouldDispose; }
     set
     {
         _shouldDispose = value;
         // Raised so the view can release the camera when the screen is left.
         RaisePropertyChanged(() => ShouldDispose);
     }
 }
 public Obnevio.Mobile.Core.Model.BusinessLayer.Gallery.ImageProcessingOption ImageProcessingOption
 {
     get { return _imageProcessingOption; }
     set { _imageProcessingOption = value; }
 }
 public System.Windows.Input.ICommand CameraPreviewCommand
 {
     get
     {
         // A new command is built on each get; it does nothing outside the forms flow.
         return new MvvmCross.Commands.MvxCommand(() =>
         {
             if (_request.IsFromForms)
             {
                 ShouldDispose = true;
                 this.NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request, null);
             }
         });
     }
 }
 public System.Windows.Input.ICommand ConfirmCommand
 {
     get
     {
         return new MvvmCross.Commands.MvxCommand(() =>
         {
             if (_request.IsCameraOpenedFromGallery)
             {
                 // Drops any gallery item already present and then appends the gallery items, so
                 // they follow the new shots; for example current [C1, C2] and previous [G1]
                 // becomes [C1, C2, G1].
                 CurrentSelection.RemoveAll(_previousSelection.Contains);
                 CurrentSelection.AddRange(_previousSelection);
             }
             if (_request.IsFromForms)
             {
                 this.NavigatePublic<CameraPreviewViewModel, NewDocumentViewModelRequest>(_request, null);
             }
             else
             {
                 // A new document is created only when the images are not being appended to the
                 // active one.
                 if (!_request.IsAppending)
                 {
                     MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.INewDocumentManager>().CreateNewDocument(_request.ParentFolderId, _request.SuggestedName, _request.IsOfflineFile, true, false);
                 }
                 // The call is not awaited; the selection is cleared on the next line.
                 MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.INewDocumentManager>().ActiveNewDocument.AddImagesAsync(CurrentSelection);
                 CurrentSelection.Clear();
                 ShouldDispose = true;
                 // The flag is reset so a later camera session opened with this request starts a
                 // new document.
                 _request.IsAppending = false;
                 this.NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);
             }
             if (!IsInForm)
             {
                 // CameraCloseMessage is skipped in the forms flow, but PhotoPickerCloseMessage is
                 // always published.
                 Messenger.Publish(new Obnevio.Mobile.Core.Model.BusinessLayer.CameraCloseMessage(this));
             }
             Messenger.Publish(new Obnevio.Mobile.Core.Model.BusinessLayer.PhotoPickerCloseMessage(this));
         });
     }
 }
 public string QuadHint {get;set;}
 public float QuadHintRotation {get;set;}
 public bool ShouldShowQuadHint {get;set;}
public CameraViewModel(MvvmCross.Navigation.IMvxNavigationService navService = default) : base(navService)
{
}
public void Prepare(NewDocumentViewModelRequest request)
{
    _request = request;
}
 public override async System.Threading.Tasks.Task Initialize()
 {
     await base.Initialize();
     OldInit();
 }
public void OldInit()
{
    // With no request from Prepare, no tracking is sent and the selection is left as it is.
    if (_request == null)
    {
        return;
    }
    if (MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IContextManager>().ServerContext.IsConnectingToCloud && MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().LocalRepo.SegmentEnabled)
    {
        var segmentService = MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.ISegmentService>();
        System.Collections.Generic.IDictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
        properties.Add("accountId", segmentService.GroupId);
        properties.Add("UserId", segmentService.UserId);
        properties.Add("Source", "Camera");
        // The offline check comes first, so an offline request from forms is tracked as Offline.
        if (_request.IsOfflineFile)
        {
            properties.Add("Type", "Offline");
        }
        else if (_request.IsFromForms)
        {
            properties.Add("Type", "AttathedForms");
            properties.Add("FormId", segmentService.FormId);
        }
        else
        {
            properties.Add("Type", "UploadedFile");
            properties.Add("RepoId", segmentService.RepositoryId);
        }
        MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.ISegmentUtil>().Track(segmentService.UserId, "UploadedFileToForms", properties, segmentService.AccessKey);
    }
    if (_request.FromWelcomeCapture)
    {
        // Starting from the welcome capture clears offline authentication; EnsureAuthenticated or
        // the passcode dialog can set it again.
        MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IOfflineManager>().Authenticated = false;
    }
    if (_request.IsCameraOpenedFromGallery)
    {
        // Moves the gallery selection aside so this session starts with an empty list;
        // ConfirmCommand or Back merges it back.
        _previousSelection.AddRange(CurrentSelection);
        CurrentSelection.Clear();
    }
}
public Obnevio.Mobile.Core.Util.AddQuadsResult GetLastResult()
{
    return _lastResult;
}
public void UpdateQuadHint(Obnevio.Mobile.Core.Util.AddQuadsResult addResult, float degree)
{
    if (_lastResult != Obnevio.Mobile.Core.Util.AddQuadsResult.UnKnown)
    {
        // A changed result is shown only when more than 1000 ms have passed since the last shown
        // hint; for example BadAngle shown at 0 s and TooSmall at 0.5 s with the same angle is
        // skipped, while at 1.2 s it is shown. A Good result or a new angle always passes.
        if ((addResult != _lastResult && System.DateTime.Now - _lastIndicate > System.TimeSpan.FromMilliseconds(1000d)) || addResult == Obnevio.Mobile.Core.Util.AddQuadsResult.Good || _lastAngle != degree)
        {
            string hint = null;
            switch (addResult)
            {
                case Obnevio.Mobile.Core.Util.AddQuadsResult.BadAngle:
                    hint = Obnevio.Mobile.Core.Resources.Strings.UI_DOCUMENT_BAD_ANGLE;
                    break;
                case Obnevio.Mobile.Core.Util.AddQuadsResult.TooSmall:
                    hint = Obnevio.Mobile.Core.Resources.Strings.UI_DOCUMENT_TOO_SMALL;
                    break;
                case Obnevio.Mobile.Core.Util.AddQuadsResult.InValid:
                    hint = Obnevio.Mobile.Core.Resources.Strings.UI_DOCUMENT_NO_DETECTION;
                    break;
                case Obnevio.Mobile.Core.Util.AddQuadsResult.Good:
                    // With auto-capture on, a Good result changes no hint, because the capture
                    // happens by itself.
                    if (!ShouldUseAutoCapture)
                    {
                        QuadHint = Obnevio.Mobile.Core.Resources.Strings.UI_DOCUMENT_GOOD_TO_TAKE_PIC;
                        ShouldShowQuadHint = true;
                        QuadHintRotation = degree;
                        // MinValue lifts the 1000 ms wait, so the next changed result is shown at
                        // once.
                        _lastIndicate = System.DateTime.MinValue;
                        UpdateQuadHintUI();
                    }
                    break;
            }
            if (hint != null)
            {
                QuadHint = hint;
                ShouldShowQuadHint = true;
                QuadHintRotation = degree;
                // Records when this hint appeared, which starts the 1000 ms wait for the next
                // changed result.
                _lastIndicate = System.DateTime.Now;
                UpdateQuadHintUI();
            }
        }
        // The angle is recorded only when a previous result is known, so the first call after a
        // reset never counts as an angle change.
        _lastAngle = degree;
    }
    _lastResult = addResult;
}
public void ShowHoldStillHint(float degree)
{
    QuadHint = Obnevio.Mobile.Core.Resources.Strings.UI_DOCUMENT_HOLD_STILL;
    ShouldShowQuadHint = true;
    QuadHintRotation = degree;
    // Lifts the throttle so the next detection result can replace this hint at once.
    _lastIndicate = System.DateTime.MinValue;
    UpdateQuadHintUI();
}
public void HideQuadHint()
{
    ShouldShowQuadHint = false;
    _lastIndicate = System.DateTime.MinValue;
    UpdateQuadHintUI();
}
private void UpdateQuadHintUI()
{
    // In photo mode the hint is always hidden, whatever the caller set.
    if (!InDocumentMode)
    {
        ShouldShowQuadHint = false;
        _lastIndicate = System.DateTime.MinValue;
    }
    RaisePropertyChanged(() => QuadHint);
    RaisePropertyChanged(() => ShouldShowQuadHint);
}
 public override void Prepare()
 {
 }
 public ImageProcessing.IBlurValueCalculator BlurValueCalculator {get { return new ImageProcessing.BlurValueCalculator(); }}
 public async System.Threading.Tasks.Task SavePicture(byte[] data, int degrees, double blurValue)
 {
     // The file name uses UTC ticks, so two captures in a row get different names.
     string name = string.Format("Image_{0}.jpg", System.DateTime.UtcNow.Ticks);
     string path = (await MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IFileCacheManager>().StoreFileWithContentAsync(new Obnevio.Mobile.Core.Model.BusinessLayer.Managers.FileCacheRequest(-1, Obnevio.Mobile.Core.Model.BusinessLayer.Contracts.FileCacheType.Upload, System.DateTime.Now.Ticks.ToString()), data, name)).Path;
     double latitude = 0d;
     double longitude = 0d;
     try
     {
         // Falls back to the last seen fix when there is no current one, and uses 0,0 when neither
         // exists or reading them throws.
         _location = _geoLocationWatcher.CurrentLocation ?? _geoLocationWatcher.LastSeenLocation;
         // Rounding to 6 decimals keeps about a tenth of a metre of precision.
         latitude = _location != null ? System.Math.Round(_location.Coordinates.Latitude, 6) : 0d;
         longitude = _location != null ? System.Math.Round(_location.Coordinates.Longitude, 6) : 0d;
     }
     catch (System.Exception)
     {
         latitude = longitude = 0d;
     }
     // In single-select mode each new shot replaces the previous one, so the list holds at most
     // one image.
     if (_request.ShouldSingleSelect)
     {
         CurrentSelection.Clear();
     }
     CurrentSelection.Add(new Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage
     {
         FileName = name,
         FileLocation = path,
         ContentType = "image/jpeg",
         Degrees = degrees,
         Orientation = Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage.GetOrientation(degrees),
         Latitude = latitude.ToString(),
         Longitude = longitude.ToString(),
         ProcessingOption = ImageProcessingOption,
         IsFromGallery = false,
         GalleryPhotoId = -1,
         BlurValue = blurValue
     });
     // Raises the properties derived from the selection so the thumbnail and counter update.
     RefreshUi();
 }
 public override void Back()
 {
     // Tells OnCloseView that the screen is closing through Back, so it keeps the restored gallery
     // selection.
     _isBack = true;
     // Deletes the cached files of this session's captures in the selection, skipping the
     // gallery's own picks.
     foreach (Obnevio.Mobile.Core.Model.BusinessLayer.Upload.NewDocumentImage image in CurrentSelection)
     {
         // Items from _previousSelection belong to the gallery and keep their files.
         if (!string.IsNullOrWhiteSpace(image.FileLocation) && !_previousSelection.Contains(image))
         {
             MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IFileCacheManager>().RemoveFileAtLocation(image.FileLocation, true);
         }
     }
     ShouldDispose = true;
     // After the files are deleted, the selection is reset to the gallery picks alone.
     if (_request.IsCameraOpenedFromGallery)
     {
         CurrentSelection.Clear();
         CurrentSelection.AddRange(_previousSelection);
     }
     else if (_request.IsAppending)
     {
         _request.IsAppending = false;
         Messenger.Publish(new Obnevio.Mobile.Core.Model.BusinessLayer.CameraCloseMessage(this));
         this.NavigatePublic<NewDocumentViewModel, NewDocumentViewModelRequest>(_request, null);
     }
     base.Back();
 }
 protected override void OnCloseView(bool silent = false, bool isLogOut = false)
 {
     // The selection is kept only when leaving through Back from a camera opened by the gallery,
     // where Back has just restored the gallery picks; every other close clears it.
     if (!_isBack || !_request.IsCameraOpenedFromGallery)
     {
         CurrentSelection.Clear();
     }
     base.OnCloseView(silent, isLogOut);
 }
public void RefreshUi()
{
    RaisePropertyChanged(() => Count);
    RaisePropertyChanged(() => CanPreview);
    RaisePropertyChanged(() => CanThumbnail);
    RaisePropertyChanged(() => LastPictureLocalPath);
    RaisePropertyChanged(() => LastPicture);
    RaisePropertyChanged(() => ShouldShowAutoCapture);
}
public void StartGeoLocationWatcher()
{
    if (_geoLocationWatcher.Started)
    {
        return;
    }
    if (MvvmCross.Mvx.IoCProvider.CanResolve<Obnevio.Mobile.Core.Util.INLogUtil>())
    {
        MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.INLogUtil>().Trace("Start geo location watcher", "");
    }
    // Coarse accuracy with no movement or time threshold asks for every update; SavePicture reads
    // the latest fix from the watcher.
    _geoLocationWatcher.Start(new MvvmCross.Plugin.Location.MvxLocationOptions
    {
        Accuracy = MvvmCross.Plugin.Location.MvxLocationAccuracy.Coarse,
        MovementThresholdInM = 0,
        TimeBetweenUpdates = System.TimeSpan.Zero
    }, null, null);
}
public void StopGeoLocationWatcher()
{
    if (!_geoLocationWatcher.Started)
    {
        return;
    }
    if (MvvmCross.Mvx.IoCProvider.CanResolve<Obnevio.Mobile.Core.Util.INLogUtil>())
    {
        MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.INLogUtil>().Trace("Stop geo location watcher", "");
    }
    _geoLocationWatcher.Stop();
}
public void EnsureAuthenticated()
{
    // A check is run only when a passcode is set and the camera was opened from a widget.
    if (MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IUserSettingsManager>().LocalRepo.UsePasscode && _request != null && _request.FromWidget)
    {
        // Passes a success action that marks offline access as authenticated,
        // RunPasscodeAuthentication, an error handler that shows any non-null error before going
        // back, and Back.
        MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Util.ISecurityUtil>().DeviceAuthentication(
            Obnevio.Mobile.Core.Resources.Strings.UI_ACCESS_OFFLINE_DOCUMENTS,
            () =>
            {
                MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IOfflineManager>().Authenticated = true;
            },
            RunPasscodeAuthentication,
            (Obnevio.Mobile.Core.Model.Error error) =>
            {
                if (error != null)
                {
                    ShowError(error, (Obnevio.Mobile.Core.ViewModel.Dialog.MessageDialogResult ignore) => Back());
                    return;
                }
                Back();
            },
            Back);
    }
}
 private void RunPasscodeAuthentication()
 {
     DialogViewPresenter.ShowDialog<Obnevio.Mobile.Core.ViewModel.Dialog.PasscodeDialogResult>(new Obnevio.Mobile.Core.ViewModel.Dialog.PasscodeDialogViewModel(Obnevio.Mobile.Core.ViewModel.Dialog.PasscodeDialogStyle.Authentication), (Obnevio.Mobile.Core.ViewModel.Dialog.PasscodeDialogResult result) =>
     {
         // Cancelling the passcode dialog leaves the camera through Back.
         if (!result.IsCanceled)
         {
             MvvmCross.Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IOfflineManager>().Authenticated = true;
             return;
         }
         Back();
     });
 }
    }
}
