/*
 * Runs a landscape-locked capture screen that shows a camera preview fragment, switches between
 * photo and document modes, and hands each captured JPEG to the view model for saving.
 * OnViewModelSet builds the views and wires callbacks into a Camera2Fragment, OnCreate then asks
 * for camera and location permission, and OnRequestPermissionsResult passes granted results to the
 * fragment or the location watcher. A shutter press or a fragment capture callback goes through a
 * capture lock in IsCameraLocked; the fragment's picture data then reaches a JpegPicture, which
 * may crop or convert the image, saves it, copies it to the gallery and clears the lock. Because
 * the activity never rotates, CameraOrientationEventListener snaps sensor angles to 90-degree
 * steps and turns the buttons against the device, and other methods reuse its current angle to
 * align icons they show later.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.App;
using Java.IO;
using Java.Lang;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;
using Obnevio.Mobile.Core.Service;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel.Upload;
using Obnevio.Mobile.Droid.Bindings.Views;
using Obnevio.Mobile.Droid.View.Base;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using Orientation = Android.Content.Res.Orientation;
using Environment = Android.OS.Environment;
using File = Java.IO.File;
using ImageProcessingOption = Obnevio.Mobile.Core.Model.BusinessLayer.Gallery.ImageProcessingOption;
using Android;
using static Android.OS.Build;
using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;

namespace Obnevio.Mobile.Droid.View.Upload
{
    using Animation = Android.Views.Animations.Animation;
    /// <summary>
    /// Pins the activity to landscape and declares orientation and screen-size changes as handled
    /// here, so turning the device does not recreate it; the on-screen controls are turned by
    /// CameraOrientationEventListener instead.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = Android.Content.PM.ConfigChanges.SmallestScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.ScreenLayout)]
    public class CameraView : BaseView<CameraViewModel>
    {
        private int _flashMode = 2; //0:auto; 1:on; 2:off.

        /// <summary>
        /// Upper bound in pixels for the longer side of the copy written by SavePictureToGallery;
        /// the decoder gets a power-of-two sample size that brings the image to this size or below.
        /// </summary>
        private const int SavedImageMaxSize = 2048;

        private readonly IDeviceUtil _deviceUtil = Mvx.IoCProvider.Resolve<IDeviceUtil>();
        /// <summary>
        /// Shared quad-detection state: its AutoSnapEnabled flag is both the starting value and the
        /// stored result of the auto-capture toggle, and UpdateAutoCaptureSetting cools it down or
        /// clears it when the mode changes.
        /// </summary>
        private readonly IDocumentQuadsUtility _documentQuadsUtility = Mvx.IoCProvider.GetSingleton<IDocumentQuadsUtility>();

        private Camera2Fragment _cameraFragment;
        private CameraOrientationEventListener _orientationEventListener;
        private ImageButton _flashButton;
        private RelativeLayout _overlayView;
        private GridOverlayView _gridOverlayView;
        private ImageButton _flipCameraButton;
        private ImageButton _autocaptureButton;
        private PhotoPreviewImageView _previewView;
        private Button _autoCropToggleButton;
        private DocOverlayView _docOverlayView;
        private SensorManager _sensorManager;
        private TextView _quadHintView;
        private TextView _autoCaptureBannerView;

        /// <summary>
        /// Set to true when document mode is applied and to false when photo mode is applied in
        /// UpdateAutoCaptureSetting.
        /// </summary>
        public bool _toastShown { get; set; }
        /// <summary>
        /// Gate for quad hints in ShowHintTextAction; it is cleared whenever the mode toggle is
        /// tapped and set again only when a banner fade animation ends.
        /// </summary>
        private bool _shouldShowVisualCue = false;
        /// <summary>
        /// Set by a manual shutter press while the last quad result is not InValid, which makes
        /// JpegPicture skip the document crop for that shot; JpegPicture resets it after each
        /// picture.
        /// </summary>
        public bool ShouldDisableAutoCropPostProcessing = false;

        /// <summary>
        /// True from the moment a capture is requested until JpegPicture finishes with the picture,
        /// so taps and capture callbacks arriving in between are dropped.
        /// </summary>
        public bool IsCameraLocked { get; set; }

        /// <summary>
        /// Request codes are kept distinct so OnRequestPermissionsResult can tell which request a
        /// result belongs to.
        /// </summary>
        private const int RequestLocationPermissionCode = 101;
        private const int RequestCameraPermissionCode = 102;
        private const int RequestAllPermissionsCode = 103;
        private const int RequestStoragePermissionCode = 100;

        protected override void AppearTransition()
        {
            OverridePendingTransition(Resource.Animation.fade_in_fast, Resource.Animation.fade_out_fast);
        }

        protected override void DisappearTransition()
        {
            OverridePendingTransition(Resource.Animation.fade_out_fast, Resource.Animation.slide_in_update);
        }

        protected override void OnCreate(Bundle bundle)
        {
            // The title feature and full-screen flags are set before base.OnCreate because Android
            // accepts window features only before content is set, and SetContentView runs in
            // OnViewModelSet.
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            base.OnCreate(bundle);
            ViewModel.OnCameraViewCreated();

            DisplayMetrics dm = Resources.DisplayMetrics;
            ConvertPixelsToDp(dm.WidthPixels);
            ConvertPixelsToDp(dm.HeightPixels);
            _sensorManager = GetSystemService(SensorService) as SensorManager;

            // _cameraFragment is assigned only in OnViewModelSet, so these lines need that to have
            // run by now. The fragment's open/close lock is held while the combined camera and
            // location request is issued; the answer arrives later under
            // RequestAllPermissionsCode.
            _cameraFragment.mCameraOpenCloseLock.Acquire();
            ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.Camera, Manifest.Permission.AccessFineLocation }, RequestAllPermissionsCode);
            _cameraFragment.mCameraOpenCloseLock.Release();
        }

        /// <summary>
        /// Divides by the display density and truncates, for example 1080 pixels at density 2.75
        /// gives 392 dp.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            var dp = (int)(pixelValue / Resources.DisplayMetrics.Density);
            return dp;
        }

        /// <summary>
        /// Order matters here: CameraOrientationEventListener looks up its buttons in its
        /// constructor and so must be created after SetContentView, and the fragment callbacks
        /// below use fields such as _quadHintView that are only filled later in this method.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            _shouldShowVisualCue = false;
            SetContentView(Resource.Layout.CameraView);

            _overlayView = FindViewById<RelativeLayout>(Resource.Id.overlayView);
            _previewView = FindViewById<PhotoPreviewImageView>(Resource.Id.picturePreview);

            _orientationEventListener = new CameraOrientationEventListener(this);
            _cameraFragment = new Camera2Fragment();
            _cameraFragment.CameraViewModel = ViewModel;

            _cameraFragment.OnPictureDataReady += _cameraFragment_OnPictureDataReady;
            // Lets the fragment pull the current mode: crop preview and the quad overlay follow
            // the view model's InDocumentMode.
            _cameraFragment.SetShouldPreviewCrop = () =>
            {
                _cameraFragment.ShouldEnableCropPreview = ViewModel.InDocumentMode;
                _cameraFragment.Camera2Preview.DocumentQuadsView.InDocumentMode = ViewModel.InDocumentMode;
            };
            // OnShutter plays the shutter overlay; PictureTakenAction lets the fragment start a
            // capture through TakePic, which respects IsCameraLocked.
            _cameraFragment.OnShutter = () => OnShutter();
            _cameraFragment.PictureTakenAction = () => TakePic();
            // Places the camera fragment into the container view.
            var transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.container, _cameraFragment);
            transaction.Commit();

            _docOverlayView = FindViewById<DocOverlayView>(Resource.Id.docOverlay);
            // Called when the fragment starts its spinner: the hint is shown at 360 minus the
            // current angle, e.g. 360 - 90 = 270, and the hint view's rotation is posted with
            // RunOnUiThread so the view is changed on the UI thread.
            _cameraFragment.StartSpinnerAction = () =>
            {
                _docOverlayView.StartToUpdateSpinner();
                var deg = 360 - _orientationEventListener.GetCameraOrientationDegreesWithOffset();
                ViewModel.ShowHoldStillHint(deg);
                RunOnUiThread(() =>
                {
                    _quadHintView.Rotation = deg;
                    _quadHintView.Invalidate();
                });
            };
            _cameraFragment.StopSpinnerAction = () =>
            {
                _docOverlayView.StopUpdateSpinner();
                ViewModel.HideQuadHint();
            };
            // Every quad-detection result from the fragment goes to ShowHintTextAction.
            _cameraFragment.ProcessQuadsResultAction = ShowHintTextAction;
            _docOverlayView.OrientationListener = _orientationEventListener;
            // SetFlashMode returns without doing anything while _flashButton is still null, as it
            // is at this point; the flash button handler sets the mode once tapped.
            SetFlashMode(_flashMode);

            // Set up event handlers
            IsCameraLocked = false;

            _autoCropToggleButton = FindViewById<Button>(Resource.Id.auto_crop_toggle);
            _autoCropToggleButton.Visibility = ViewStates.Visible;
            // The mode toggle is disabled when the view model enforces auto crop.
            _autoCropToggleButton.Enabled = !ViewModel.EnforceAutoCrop;

            _autoCaptureBannerView = FindViewById<TextView>(Resource.Id.autocapture_banner);
            _autoCaptureBannerView.SetTextColor(Android.Graphics.Color.White);
            _autoCaptureBannerView.Gravity = GravityFlags.Center;

            // Registers the toggle's hit rectangle as a TouchDelegate on its parent, so touches
            // the parent receives inside that rectangle are passed to the toggle.
            var delegateArea = new Rect();
            _autoCropToggleButton.GetHitRect(delegateArea);

            if (delegateArea != null)
            {
                var expandGestureArea = new TouchDelegate(delegateArea, _autoCropToggleButton);
                var par = (Android.Views.View)_autoCropToggleButton.Parent;
                par.TouchDelegate = expandGestureArea;
            }
            if (_autoCropToggleButton != null)
            {
                // Without image processing and without a back camera the screen is forced to photo
                // mode; otherwise the mode flips, the banner is shown only in document mode with
                // the current auto-capture text, and UpdateAutoCaptureSetting applies the new mode
                // to the rest of the UI.
                _autoCropToggleButton.Click += delegate
                {
                    _shouldShowVisualCue = false;
                    if (!Mvx.IoCProvider.Resolve<IImageProcessingManager>().IsImageProcessingEnabled && !_cameraFragment.HasBackCamera())
                    {
                        ViewModel.InDocumentMode = false;
                        _cameraFragment.ShouldEnableCropPreview = false;
                        _cameraFragment.Camera2Preview.DocumentQuadsView.InDocumentMode = false;
                    }
                    else
                    {
                        ViewModel.InDocumentMode = !ViewModel.InDocumentMode;
                        _cameraFragment.ShouldEnableCropPreview = ViewModel.InDocumentMode;
                        _cameraFragment.Camera2Preview.DocumentQuadsView.InDocumentMode = ViewModel.InDocumentMode;
                        _autoCaptureBannerView.Visibility = ViewModel.InDocumentMode ? ViewStates.Visible : ViewStates.Invisible;
                        if (!ViewModel.InDocumentMode)
                        {
                            _autoCaptureBannerView.ClearAnimation();
                        }
                        else
                        {
                            _autoCaptureBannerView.Text = ViewModel.ShouldUseAutoCapture ? ViewModel.AutoCaptureOnString : ViewModel.AutoCaptureOffString;
                            ShowbannerToastWithAnimation(_orientationEventListener.GetCameraOrientationDegreesWithOffset());
                        }
                    }

                    UpdateAutoCaptureSetting();
                };
            }

            if (!ViewModel.InDocumentMode)
            {
                _autoCaptureBannerView.ClearAnimation();
            }

            // Turns the mode toggle to -90 degrees over 100 ms; it keeps that angle because
            // RotateAllIcons never animates it.
            ObjectAnimator animation =
                    ObjectAnimator.OfFloat(_autoCropToggleButton, "Rotation", -90);

            animation.SetDuration(100);
            animation.Start();

            // Create shutter click listener
            FindViewById<ImageButton>(Resource.Id.takePictureButton).Click += delegate (object sender, EventArgs args)
            {
                // A result other than InValid means quads were already detected, so this manual
                // shot skips the crop in JpegPicture. Document mode goes through DocModeCapture;
                // photo mode repeats TakePic's lock check inline.
                if (ViewModel.GetLastResult() != AddQuadsResult.InValid)
                {
                    ShouldDisableAutoCropPostProcessing = true;
                }
                if (ViewModel.InDocumentMode)
                {
                    DocModeCapture(sender, null);
                }
                else
                {
                    if (IsCameraLocked)
                        return;
                    IsCameraLocked = true;
                    _cameraFragment.TakePicture();
                    ViewModel.IsPictureTaken = true;
                }
            };

            // Create flash click listener
            _flashButton = FindViewById<ImageButton>(Resource.Id.flashButton);
            if (_deviceUtil.HasCameraFlash)
            {
                _flashButton.Click += delegate
                {
                    // Cycles the mode as (mode + 5) % 3: off 2 gives 7 % 3 = 1 (on), on 1 gives 6
                    // % 3 = 0 (auto), auto 0 gives 5 % 3 = 2 (off).
                    _flashMode = (_flashMode + 5) % 3;
                    SetFlashMode(_flashMode);
                };
                // The orientation listener turns the flash button only when HasFlash is set.
                _orientationEventListener.HasFlash = true;
            }
            else
            {
                _flashButton.Visibility = ViewStates.Gone;
                _orientationEventListener.HasFlash = false;
            }


            _gridOverlayView = FindViewById<GridOverlayView>(Resource.Id.gridOverlayView);

            _flipCameraButton = FindViewById<ImageButton>(Resource.Id.flipCameraButton);
            _flipCameraButton.SetImageResource(Resource.Drawable.flipCameraButton);
            // Switching lenses clears the flash button's animation, so when it stays visible on
            // the back camera a 1 ms animation with FillAfter puts it back at the listener's
            // current angle at once; on the front camera it is hidden.
            _flipCameraButton.Click += delegate (object sender, EventArgs e)
            {
                _cameraFragment.SwitchCamera();

                _flashButton.ClearAnimation();
                if (_cameraFragment.UseBackCamera && _deviceUtil.HasCameraFlash)
                {
                    var anim = new RotateAnimation((-_orientationEventListener._currentDeg), (-_orientationEventListener._currentDeg), Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                    {
                        Duration = 1,
                        FillAfter = true
                    };
                    _flashButton.StartAnimation(anim);
                }

                _flashButton.Visibility = _cameraFragment.UseBackCamera ? ViewStates.Visible : ViewStates.Gone;
            };
            // Auto capture starts from the stored AutoSnapEnabled flag, and the button below
            // writes every toggle back to it; turning auto capture off also stops the spinner.
            ViewModel.ShouldUseAutoCapture = _documentQuadsUtility.AutoSnapEnabled;

            _autocaptureButton = FindViewById<ImageButton>(Resource.Id.autocapture_button);
            _autocaptureButton.Click += delegate (object sender, EventArgs e)
            {
                ViewModel.ShouldUseAutoCapture = !ViewModel.ShouldUseAutoCapture;
                _documentQuadsUtility.AutoSnapEnabled = ViewModel.ShouldUseAutoCapture;

                if (!ViewModel.ShouldUseAutoCapture)
                {
                    _docOverlayView.StopUpdateSpinner();
                }

                UpdateAutoCaptureButton();

            };
            // Sets the auto-capture icon and banner, then applies the current mode to the toggle,
            // overlay and buttons.
            UpdateAutoCaptureButton();
            UpdateAutoCaptureSetting();
            _quadHintView = FindViewById<TextView>(Resource.Id.quadhintview);
            _quadHintView.SetTextColor(Android.Graphics.Color.White);
            _quadHintView.Gravity = GravityFlags.Center;
            _quadHintView.Visibility = ViewStates.Invisible;
            ViewModel?.EnsureAuthenticated();
        }

        /// <summary>
        /// Acts on a quad-detection result only after a banner fade has enabled visual cues; the
        /// hint is turned to 360 minus the current angle, and any result other than InValid stops
        /// the spinner.
        /// </summary>
        private void ShowHintTextAction(AddQuadsResult result)
        {
            if (!_shouldShowVisualCue)
            {
                return;
            }
            var deg = 360 - _orientationEventListener.GetCameraOrientationDegreesWithOffset();
            ViewModel.UpdateQuadHint(result, deg);
            RunOnUiThread(() =>
            {
                _quadHintView.Rotation = deg;
                _quadHintView.Invalidate();
            });
            if (result != AddQuadsResult.InValid)
            {
                _docOverlayView.StopUpdateSpinner();
            }
        }

        // Camera2 event handlers
        private void _cameraFragment_OnPictureDataReady(object sender, byte[] e)
        {
            // A new JpegPicture handles each frame. OnPictureTaken is async void, so it returns
            // here once it first awaits and CanTakeNext is set true right away; JpegPicture sets
            // it again after saving.
            var jpegPicture = new JpegPicture(this, _orientationEventListener);
            jpegPicture.OnPictureTaken(e);
            _cameraFragment.CanTakeNext = true;
        }

        /// <summary>
        /// Each time the screen becomes visible the UI is refreshed, the location watcher starts
        /// only if fine location is already granted, the orientation listener resumes and the
        /// current mode is applied again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            ViewModel.RefreshUi();

            if (SelfPermissionGranted(Manifest.Permission.AccessFineLocation))
                ViewModel.StartGeoLocationWatcher();

            _orientationEventListener.Enable();

            UpdateAutoCaptureSetting();
        }

        /// <summary>
        /// Stops location updates and orientation callbacks while the screen is not visible;
        /// OnResume starts them again.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.StopGeoLocationWatcher();

            _orientationEventListener.Disable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

        }

        /// <summary>
        /// Works out the device's natural orientation: at rotation 0 or 180 a landscape
        /// configuration, or at rotation 90 or 270 a portrait one, means the natural orientation is
        /// landscape, as on many tablets; every other pair gives Portrait.
        /// </summary>
        public Orientation GetDeviceDefaultOrientation()
        {
            var windowManager = GetSystemService(WindowService).JavaCast<IWindowManager>();

            var config = Resources.Configuration;
            var rotation = windowManager.DefaultDisplay.Rotation;

            if (((rotation == SurfaceOrientation.Rotation0
                    || rotation == SurfaceOrientation.Rotation180) && config.Orientation == Orientation.Landscape)
                ||
                ((rotation == SurfaceOrientation.Rotation90
                        || rotation == SurfaceOrientation.Rotation270)
                    && config.Orientation == Orientation.Portrait))
            {
                return Orientation.Landscape;
            }

            return Orientation.Portrait;
        }

        /// <summary>
        /// Shows the flash button and lets the listener turn it only when the opened camera has a
        /// flash, then reapplies the current flash mode.
        /// </summary>
        private void CameraOpened(object sender, CameraFlashEventArgs e)
        {
            if (_flashButton != null)
            {
                _flashButton.Visibility = (e.HasFlash) ? ViewStates.Visible : ViewStates.Gone;
            }

            if (_orientationEventListener != null)
            {
                _orientationEventListener.HasFlash = e.HasFlash;
            }

            SetFlashMode(_flashMode);
        }

        /// <summary>
        /// Returns at once while a capture is in progress, otherwise takes the lock, asks the
        /// fragment for a picture and marks the view model; JpegPicture releases the lock in its
        /// finally block.
        /// </summary>
        private void TakePic()
        {
            if (IsCameraLocked)
                return;
            IsCameraLocked = true;
            _cameraFragment.TakePicture();
            ViewModel.IsPictureTaken = true;
        }

        // Update the camera mode button UI, toggle the visibility of camera view parts, start/stop
        // camera preview processing, and enable/disable auto capture.
        private async void UpdateAutoCaptureSetting()
        {
            // Being async void, this method hands control back to its caller at the first await,
            // so in document mode the caller carries on while the 4000 ms wait is pending.
            _autoCropToggleButton.SetTextColor(Android.Graphics.Color.White);
            Drawable drawableTop;
            // A 1 ms rotation fixed at the listener's current angle with FillAfter, used to snap
            // buttons that become visible to the same angle as the others without a visible turn.
            var anim = new RotateAnimation((-_orientationEventListener._currentDeg), (-_orientationEventListener._currentDeg), Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
            {
                Duration = 1,
                FillAfter = true
            };
            try
            {
                // Document mode: quad state is cooled down and auto snap switched off, hint and
                // spinner are hidden, and the flip button is hidden. Auto snap is restored from
                // ShouldUseAutoCapture only after a 4000 ms wait, so no automatic capture fires in
                // the first four seconds of document mode.
                if (ViewModel.InDocumentMode)
                {
                    _documentQuadsUtility.StartCoolDown();
                    ViewModel.HideQuadHint();
                    _docOverlayView.StopUpdateSpinner();
                    _documentQuadsUtility.AutoSnapEnabled = false;
                    drawableTop = GetDrawable(Resource.Drawable.document_mode_button_selected);
                    _autoCropToggleButton.Text = ViewModel.DocModeString;
                    _autoCropToggleButton.SetCompoundDrawablesWithIntrinsicBounds(drawableTop, null, null, null);

                    _docOverlayView.Visibility = ViewStates.Visible;
                    _flipCameraButton.ClearAnimation();
                    _flipCameraButton.Visibility = ViewStates.Invisible;
                    _autocaptureButton.Visibility = ViewStates.Visible;
                    // Document mode needs the back camera: if the front one is active the lens is
                    // switched and the flash button shown, snapped to the current angle when a
                    // flash exists.
                    if (!_cameraFragment.UseBackCamera)
                    {
                        _cameraFragment.SwitchCamera();
                        if (_cameraFragment.UseBackCamera && _deviceUtil.HasCameraFlash)
                            _flashButton.StartAnimation(anim);
                        _flashButton.Visibility = ViewStates.Visible;
                    }

                    _autocaptureButton.StartAnimation(anim);
                    _toastShown = true;
                    await Task.Delay(4000);
                    _documentQuadsUtility.AutoSnapEnabled = ViewModel.ShouldUseAutoCapture;
                }
                else
                {
                    // Photo mode clears the detected quads, hides the document overlay and the
                    // auto-capture button, and shows the flip button at the current angle.
                    _documentQuadsUtility.Clear();
                    ViewModel.HideQuadHint();
                    _docOverlayView.StopUpdateSpinner();
                    drawableTop = GetDrawable(Resource.Drawable.photo_mode_button_selected);
                    _autoCropToggleButton.Text = ViewModel.PhotoModeString;
                    _autoCropToggleButton.SetCompoundDrawablesWithIntrinsicBounds(drawableTop, null, null, null);
                    _docOverlayView.Visibility = ViewStates.Invisible;
                    _toastShown = false;
                    _flipCameraButton.Visibility = ViewStates.Visible;
                    _autocaptureButton.ClearAnimation();
                    _autocaptureButton.Visibility = ViewStates.Invisible;
                    _flipCameraButton.StartAnimation(anim);

                }
            }
            catch (Java.Lang.Exception e)
            {
                // On a Java exception the view model falls back to photo mode before the exception
                // is thrown again.
                ViewModel.InDocumentMode = false;
                throw e;
            }
        }

        /// <summary>
        /// Builds an instant rotation to 360 minus currentDeg together with a 5000 ms fade from
        /// opaque to transparent; when such a set ends, visual cues are enabled.
        /// </summary>
        private void ShowToastWithAnimation(int currentDeg)
        {
            RotateAnimation rAnim = new RotateAnimation(0, (360 - currentDeg) + 0, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f) { Duration = 0, FillAfter = true };
            AlphaAnimation aAnim = new AlphaAnimation(1, 0) { Duration = 5000, FillEnabled = true, FillBefore = true, FillAfter = true };
            AnimationSet fadeInfadeOutAnimation = new AnimationSet(true) { FillAfter = true };
            fadeInfadeOutAnimation.AddAnimation(rAnim);
            fadeInfadeOutAnimation.AddAnimation(aAnim);
            fadeInfadeOutAnimation.AnimationEnd += (object obj, Android.Views.Animations.Animation.AnimationEndEventArgs e) =>
            {
                _shouldShowVisualCue = true;
            };
        }
        /// <summary>
        /// Shows the banner at a fixed -90 degrees and fades it from opaque to transparent over
        /// 5000 ms, with FillAfter keeping it transparent afterwards. The end handler sets
        /// _shouldShowVisualCue, so quad hints stay off until the fade is over.
        /// </summary>
        private void ShowbannerToastWithAnimation(int currentDeg)
        {
            RotateAnimation rAnim = new RotateAnimation(-90, -90, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f) { Duration = 0, FillAfter = true };
            AlphaAnimation aAnim = new AlphaAnimation(1, 0) { Duration = 5000, FillEnabled = true, FillBefore = true, FillAfter = true };
            AnimationSet fadeInfadeOutAnimation = new AnimationSet(true) { FillAfter = true };
            fadeInfadeOutAnimation.AddAnimation(rAnim);
            fadeInfadeOutAnimation.AddAnimation(aAnim);
            _autoCaptureBannerView.StartAnimation(fadeInfadeOutAnimation);
            fadeInfadeOutAnimation.AnimationEnd += (object obj, Android.Views.Animations.Animation.AnimationEndEventArgs e) =>
            {
                _shouldShowVisualCue = true;
            };
        }

        private void FixToast()
        {
        }

        /// <summary>
        /// The capture goes through TakePic, so the lock check applies, and the 100 ms delay is
        /// awaited after the request.
        /// </summary>
        private async void DocModeCapture(object sender, Android.Views.View.TouchEventArgs touchEventArgs)
        {
            TakePic();
            await Task.Delay(100);
        }

        /// <summary>
        /// Swaps the icon between auto and manual capture, updates the banner text and replays the
        /// banner fade, which re-enables visual cues when it ends.
        /// </summary>
        private void UpdateAutoCaptureButton()
        {
            if (_autocaptureButton != null)
            {
                _autocaptureButton.SetImageResource(ViewModel.ShouldUseAutoCapture ? Resource.Drawable.auto_capture_button : Resource.Drawable.manual_capture_button);
                _autoCaptureBannerView.Text = ViewModel.ShouldUseAutoCapture ? ViewModel.AutoCaptureOnString : ViewModel.AutoCaptureOffString;
                ShowbannerToastWithAnimation(_orientationEventListener.GetCameraOrientationDegreesWithOffset());
            }
        }
        /// <summary>
        /// Posts the animation to the main looper, so this can be called from a thread other than
        /// the UI thread; the overlay is shown while the fade-out runs and hidden when it ends, and
        /// the preview image plays the same animation.
        /// </summary>
        public void OnShutter()
        {
            using (Handler handler = new Handler(Looper.MainLooper))
            {
                var anim = AnimationUtils.LoadAnimation(this, Resource.Animation.camera_fade_out_anim);
                anim.AnimationStart += (sender, args) =>
                {
                    _overlayView.Visibility = ViewStates.Visible;
                };

                anim.AnimationEnd += (sender, args) =>
                {
                    _overlayView.Visibility = ViewStates.Gone;
                };

                handler.Post(() =>
                {
                    _overlayView.StartAnimation(anim);
                    _previewView.StartAnimation(anim);
                });
            }
        }

        /// <summary>
        /// Copies the newest captured image, the last entry of CurrentSelection, to the public
        /// Pictures folder when the user setting asks for it. Without write permission it requests
        /// it and returns; OnRequestPermissionsResult calls this method again if the request is
        /// granted.
        /// </summary>
        public void SavePictureToGallery()
        {
            var useractivity = Mvx.IoCProvider.Resolve<IUserSettingsManager>();

            // Nothing is saved when the setting is off or there is no captured image.
            if (!useractivity.SaveToGallery || CameraViewModel.CurrentSelection == null || CameraViewModel.CurrentSelection.Count <= 0)
                return;

            if (!SelfPermissionGranted(Manifest.Permission.WriteExternalStorage))
            {
                ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.WriteExternalStorage }, RequestStoragePermissionCode);
                return;
            }

            File dir = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures);
            if (!dir.Exists())
                Directory.CreateDirectory(dir.AbsolutePath);

            var newDocImage = CameraViewModel.CurrentSelection[CameraViewModel.CurrentSelection.Count - 1];
            // This first decode only reads the stored image's size, without loading its pixels.
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(System.IO.Path.Combine(Application.Context.FilesDir.AbsolutePath, newDocImage.FileLocation), options);

            // Sample size is the smallest power of two that brings the longer side to 2048 or
            // less: for 5000 pixels, log(2048/5000)/log(0.5) is about 1.29, ceiling 2, scale 2^2 =
            // 4, giving 1250; for 4096 the quotient is exactly 1, scale 2. Images up to 2048 keep
            // scale 1.
            double scale = 1;
            if (options.OutHeight > SavedImageMaxSize || options.OutWidth > SavedImageMaxSize)
            {
                scale = Java.Lang.Math.Pow(2, (int)Java.Lang.Math.Ceil(Java.Lang.Math.Log((double)SavedImageMaxSize /
                                                               Java.Lang.Math.Max(options.OutHeight, options.OutWidth)) / Java.Lang.Math.Log(0.5)));
            }

            options = new BitmapFactory.Options() { InSampleSize = (int)scale, InPurgeable = true };
            using var scaledBitmap = BitmapFactory.DecodeFile(System.IO.Path.Combine(Application.Context.FilesDir.AbsolutePath, newDocImage.FileLocation), options);
            Matrix matrix = new Matrix();

            // The bitmap is rotated by the angle stored with the image, so the gallery copy has
            // that rotation applied to its pixels.
            matrix.PostRotate((float)newDocImage.Degrees);
            using var rotatedBitmap = Bitmap.CreateBitmap(scaledBitmap, 0, 0, scaledBitmap.Width, scaledBitmap.Height, matrix, true);

            //prevent overwriting a file with the same name
            string filePath = System.IO.Path.Combine(dir.AbsolutePath, newDocImage.FileName);
            // Name clashes get a numbered suffix, e.g. scan.jpg, then scan_1.jpg, scan_2.jpg,
            // until a free name is found; FileMode.CreateNew below throws IOException if the file
            // already exists.
            int num = 1;
            while (System.IO.File.Exists(filePath))
            {
                string filenameWithOutExtension = System.IO.Path.GetFileNameWithoutExtension(newDocImage.FileName);
                string extension = System.IO.Path.GetExtension(newDocImage.FileName);
                filePath = System.IO.Path.Combine(dir.AbsolutePath, filenameWithOutExtension + "_" + num + extension);
                num++;
            }

            using (var outStream = new FileStream(filePath, FileMode.CreateNew))
            {
                // save image quality 85% since these are user saved files - not application files used in processing
                rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 85, outStream);
                outStream.Flush();
                outStream.Close();
            }

            // Asks the media scanner to index the new JPEG so gallery apps can list it.
            MediaScannerConnection.ScanFile(Application.Context, new[] { filePath }, new[] { "image/jpeg" }, null);

        }

        /// <summary>
        /// Dispatches permission answers by request code. Single requests act on the first result
        /// only; the combined request from OnCreate walks the permission and result arrays in
        /// parallel, starting the location watcher and, on API 23 or later, passing a camera grant
        /// to the fragment with the full arrays.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestStoragePermissionCode:
                    {
                        // An empty result array, which Android delivers when a request is
                        // interrupted, leaves everything as it is.
                        if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                            SavePictureToGallery();
                        break;
                    }
                case RequestLocationPermissionCode:
                    {
                        if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                            ViewModel.StartGeoLocationWatcher();
                        break;
                    }
                case RequestCameraPermissionCode:
                    {
                        if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                            _cameraFragment.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                        break;
                    }
                case RequestAllPermissionsCode:
                    {
                        for (int i = 0; i < permissions.Length; i++)
                        {
                            if (permissions[i] == Manifest.Permission.AccessFineLocation)
                            {
                                if (grantResults[i] == Permission.Granted)
                                    ViewModel.StartGeoLocationWatcher();
                            }
                            else if (permissions[i] == Manifest.Permission.Camera)
                            {
                                if (grantResults[i] == Permission.Granted)
                                {
                                    if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
                                        _cameraFragment.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns without effect until both the flash button and fragment exist; otherwise gives
        /// the fragment the mode and picks the icon for 0 auto, 1 on or 2 off. Any other value
        /// reaches the fragment but leaves the icon as it was.
        /// </summary>
        private void SetFlashMode(int mode)
        {
            if (_flashButton == null || _cameraFragment == null)
            {
                return;
            }
            _cameraFragment.FlashLightMode = mode;

            switch (mode)
            {
                case 0:
                    _flashButton.SetImageResource(Resource.Drawable.flash_auto_selector);
                    break;
                case 1:
                    _flashButton.SetImageResource(Resource.Drawable.flash_on_selector);
                    break;
                case 2:
                    _flashButton.SetImageResource(Resource.Drawable.flash_off_selector);
                    break;
            }
        }

        // Orientation Event Listener for the Camera View for Xamarin.Android
        public class CameraOrientationEventListener : OrientationEventListener
        {
            /// <summary>
            /// The listener keeps references to the activity's buttons and layouts, found once in
            /// its constructor, and turns them when the sensor angle moves into a new 90-degree
            /// step.
            /// </summary>
            private readonly CameraView _cameraView;
            private int _degrees;
            private readonly ImageButton _takepicButton;
            private readonly ImageButton _crossButton;
            private readonly ImageButton _flashButton;
            private readonly ImageButton _cameraModeToggleButton;
            private readonly ImageButton _gridButton;
            private readonly ImageButton _autoCaptureButton;
            private readonly RelativeLayout _photoPreviewLayout;
            private readonly RelativeLayout _pictureCountLayout;
            private readonly Button _autoCropToggleButton;
            private int _cameraViewWidth;
            private int _cameraViewHeight;

            /// <summary>
            /// Angle last applied to the icons, read by CameraView to snap buttons shown later to
            /// the same angle; it changes only in the constructor and RotateAllIcons.
            /// </summary>
            public int _currentDeg { get; private set; } = 0;
            /// <summary>
            /// When false, RotateAllIcons leaves the flash button alone.
            /// </summary>
            public bool HasFlash { private get; set; } = true;

            public CameraOrientationEventListener(CameraView cameraView, [GeneratedEnum] SensorDelay rate = SensorDelay.Ui) : base(cameraView, rate)
            {
                _cameraView = cameraView;
                // _degrees is still 0 here, so the starting angle is 0.
                _currentDeg = GetCameraOrientationDegree();

                _takepicButton = _cameraView.FindViewById<ImageButton>(Resource.Id.takePictureButton);
                _flashButton = _cameraView.FindViewById<ImageButton>(Resource.Id.flashButton);
                _pictureCountLayout = _cameraView.FindViewById<RelativeLayout>(Resource.Id.pictureCountLayout);
                _crossButton = _cameraView.FindViewById<ImageButton>(Resource.Id.cancelButton);
                _cameraModeToggleButton = _cameraView.FindViewById<ImageButton>(Resource.Id.orientationToggleButton);
                _gridButton = _cameraView.FindViewById<ImageButton>(Resource.Id.flipCameraButton);
                _autoCaptureButton = _cameraView.FindViewById<ImageButton>(Resource.Id.autocapture_button);
                _photoPreviewLayout = _cameraView.FindViewById<RelativeLayout>(Resource.Id.previewLayout);
                _autoCropToggleButton = _cameraView.FindViewById<Button>(Resource.Id.auto_crop_toggle);
            }

            /// <summary>
            /// Called by the framework with the device angle in degrees; each call stores it and
            /// re-evaluates the icon rotation.
            /// </summary>
            public override void OnOrientationChanged(int orientationdegree)
            {
                _degrees = orientationdegree;

                RotateAllIcons();
            }

            /// <summary>
            /// Looked up on every access and may be null, so callers check before animating it.
            /// </summary>
            private RelativeLayout PreviewButton
            {
                get
                {
                    if (_cameraView == null)
                        return null;
                    return _cameraView.FindViewById<RelativeLayout>(Resource.Id.previewButton);
                }
            }

            /// <summary>
            /// Snaps the raw angle to the nearest multiple of 90 with 45-degree boundaries: 10 and
            /// 330 give 0, 100 gives 90, 200 gives 180, 260 gives 270. A value of -1, which
            /// OrientationEventListener reports when the device lies flat, falls into the first
            /// branch and gives 0.
            /// </summary>
            private int GetCameraOrientationDegree()
            {
                int orientation;
                if (_degrees >= (360 - 45) || _degrees < (0 + 45))
                {
                    orientation = 0;
                }
                else if (_degrees >= (90 - 45) && _degrees < (90 + 45))
                {
                    orientation = 90;
                }
                else if (_degrees >= (180 - 45) && _degrees < (180 + 45))
                {
                    orientation = 180;
                }
                else
                {
                    orientation = 270;
                }
                return orientation;
            }

            /// <summary>
            /// Adds 90 on devices whose natural orientation is portrait, so results range from 0 to
            /// 360; e.g. step 270 on such a phone gives 360.
            /// </summary>
            public int GetCameraOrientationDegreesWithOffset()
            {
                var offset = _cameraView.GetDeviceDefaultOrientation() == Orientation.Portrait ? 90 : 0;
                return GetCameraOrientationDegree() + offset;
            }

            /// <summary>
            /// Does nothing until the fragment and its preview exist.
            /// </summary>
            private void RotateAllIcons()
            {
                if (_cameraView == null || _cameraView._cameraFragment == null || _cameraView._cameraFragment.Camera2Preview == null)
                    return;

                _cameraViewWidth = _cameraView._cameraFragment.Camera2Preview.MeasuredWidth;
                _cameraViewHeight = _cameraView._cameraFragment.Camera2Preview.MeasuredHeight;
                Setup.ConvertDpToPixel(60);

                // Target angle is the step plus 90, wrapped, minus 90 on landscape-natural
                // devices: on a portrait-natural phone step 0 gives 90 and step 270 gives 0; on a
                // landscape-natural device step 90 gives 90 and step 0 gives 0.
                int offset = (_cameraView.GetDeviceDefaultOrientation() == Orientation.Portrait) ? 0 : 90;

                int newDegree = (GetCameraOrientationDegree() + 90) % 360;

                newDegree = newDegree - offset;

                // Animates only when the target changes. A move from 270 to 0 is animated to 360
                // and one from 0 to 270 starts from 360, so icons turn 90 degrees the short way
                // instead of 270 back. Angles are negated so icons turn against the device, and
                // FillAfter holds the end angle.
                if (_currentDeg != newDegree)
                {
                    var to = newDegree;
                    var from = _currentDeg;
                    if (_currentDeg == 270 && newDegree == 0)
                    {
                        to = 360;
                    }
                    else if (_currentDeg == 0 && newDegree == 270)
                    {
                        from = 360;
                    }

                    var anim = new RotateAnimation((-from), (-to), Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                    {
                        Duration = 350,
                        FillAfter = true
                    };
                    var bigButtonAnim = new RotateAnimation((-from), (-to), Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                    {
                        Duration = 350,
                        FillAfter = true
                    };
                    Animation badgeAnim = new RotateAnimation((-from), (-to), Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
                    {
                        Duration = 350,
                        FillAfter = true
                    };
                    _pictureCountLayout.StartAnimation(anim);
                    _crossButton.StartAnimation(anim);

                    if (PreviewButton != null)
                    {
                        PreviewButton.StartAnimation(anim);
                    }

                    if (HasFlash)
                    {
                        _flashButton.StartAnimation(anim);
                    }

                    // Flip and auto-capture buttons are turned only while visible;
                    // UpdateAutoCaptureSetting snaps them to _currentDeg when it shows them.
                    if (_gridButton.Visibility == ViewStates.Visible)
                    {
                        _gridButton.StartAnimation(anim);
                    }
                    if (_autoCaptureButton.Visibility == ViewStates.Visible)
                    {
                        _autoCaptureButton.StartAnimation(anim);
                    }
                    _photoPreviewLayout.StartAnimation(bigButtonAnim);

                    // Stored after the animations start, so the next change animates from this
                    // angle.
                    _currentDeg = newDegree;
                }
            }
        }

        /// <summary>
        /// Processes one captured JPEG for CameraView; a new instance is created for each picture
        /// and works through the view and the orientation listener it is given.
        /// </summary>
        private class JpegPicture : Activity
        {
            private readonly CameraView _cameraView;
            private int ScaledBitmapWidth => RequestStoragePermissionCode;
            private int ScaledBitmapHeight => RequestStoragePermissionCode;
            private readonly IImageProcessingManager _imageProcessingManager = Mvx.IoCProvider.Resolve<IImageProcessingManager>();
            private readonly CameraOrientationEventListener _orientationEventListener;

            public JpegPicture(CameraView cameraView, CameraOrientationEventListener orientationEventListener)
            {
                _cameraView = cameraView;
                _orientationEventListener = orientationEventListener;
            }

            /// <summary>
            /// Returns a new bitmap rotated by angle over the source's full size; the source bitmap
            /// is left as it was.
            /// </summary>
            public Bitmap RotateBitmap(Bitmap source, float angle)
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(angle);
                return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);
            }


            /// <summary>
            /// Reads the angle first, then may process the data: document mode without the
            /// manual-shot flag runs quad-corner convergence, using the PDF-magic variant when
            /// grayscale is enforced; outside that, enforced grayscale runs PdfMagic alone.
            /// </summary>
            public async void OnPictureTaken(byte[] data)
            {
                try
                {
                    int degrees = _orientationEventListener.GetCameraOrientationDegreesWithOffset();

                    // In document mode, unless auto crop post-processing is disabled,
                    // do the crop right now
                    if (_cameraView.ViewModel.InDocumentMode && !_cameraView.ShouldDisableAutoCropPostProcessing)
                    {
                        var request = new ImageProcessingRequest()
                        {
                            FileLocation = "temp",
                            ProcessingOption = _cameraView.ViewModel.EnforceGrayScale ? ImageProcessingOption.ConvergeQuadCornersPDFMagic : ImageProcessingOption.ConvergeQuadCorners,
                            Data = data
                        };
                        // The processed bytes replace the original JPEG data for the rest of the
                        // method.
                        data = await _imageProcessingManager.ProcessImageAsync(request);
                    }
                    else if (_cameraView.ViewModel.EnforceGrayScale)
                    {
                        var request = new ImageProcessingRequest()
                        {
                            FileLocation = "temp",
                            ProcessingOption = ImageProcessingOption.PdfMagic,
                            Data = data
                        };

                        data = await _imageProcessingManager.ProcessImageAsync(request);
                    }

                    // The flag is reset so the next shot starts with crop enabled again.
                    _cameraView.ShouldDisableAutoCropPostProcessing = false;
                    // Saved rotation is (angle + sensor orientation + 270) mod 360; e.g. angle 90
                    // and sensor orientation 90 give (90 + 360) % 360 = 90.
                    int orientationOffset = _cameraView._cameraFragment.mSensorOrientation + 270;
                    await _cameraView.ViewModel.SavePicture(data, (degrees + orientationOffset) % 360, -1);
                    _cameraView._cameraFragment.CanTakeNext = true;
                    // After saving, the fragment may capture again and the newest image is copied
                    // to the gallery.
                    _cameraView.SavePictureToGallery();

                }
                catch (System.Exception)
                {
                    // Any exception from processing or saving is caught here and not thrown
                    // further.
                    var ignored = _imageProcessingManager.IsImageProcessingEnabled;
                }
                finally
                {
                    // The lock is released in every case, so the shutter works again even after a
                    // failed picture.
                    _cameraView.IsCameraLocked = false;
                }
            }
        }
    }
}
