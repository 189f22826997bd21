namespace Obnevio.Mobile.Droid.View.Upload
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.Hardware.Camera2;
    using Android.Hardware.Camera2.Params;
    using Android.Media;
    using Android.OS;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Java.Lang;
    using Java.Util.Concurrent;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Gallery;
    using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
    using Obnevio.Mobile.Core.Util;
    using Obnevio.Mobile.Core.ViewModel.Upload;
    using MvvmCross;
    using Exception = System.Exception;
    using Math = System.Math;

    /// <summary>
    /// The camera of CameraView through the Camera2 API: a full-screen preview, still pictures
    /// (focus lock, precapture, capture, unlock), flash modes, switching between back and front
    /// camera, and in document mode a document outline detected on the preview every few frames.
    /// The capture state machine runs in CameraCaptureListener on mState:
    /// 0 preview, 1 waiting for focus lock, 2 waiting for precapture, 3 waiting for exposure,
    /// 4 picture taken.
    /// </summary>
    public class Camera2Fragment : Fragment, TextureView.ISurfaceTextureListener
    {
        private const int StatePreview = 0;
        private const int StateWaitingLock = 1;
        private const int StateWaitingPrecapture = 2;
        private const int StatePictureTaken = 4;

        /// <summary>
        /// Preview frames used for document detection are scaled so that the long side is about
        /// this many pixels.
        /// </summary>
        private const int DetectionLongSide = 640;

        private string _cameraId;
        private ImageReader _imageReader;
        private ImageAvailableListener _imageAvailableListener;
        private HandlerThread _backgroundThread;
        private bool _flashSupported;
        private bool _isDetecting;
        private bool _shouldEnableCropPreview;
        private int _flashLightMode = 2;
        private DocumentQuadsUtility _subscribedQuadsUtility;

        /// <summary>
        /// Guards opening and closing the camera device; CameraStateListener releases it once the
        /// device has opened.
        /// </summary>
        public Semaphore mCameraOpenCloseLock = new Semaphore(1);

        public Handler mBackgroundHandler;
        public CameraDevice mCameraDevice;
        public CameraCaptureSession mCaptureSession;
        public CaptureRequest.Builder mPreviewRequestBuilder;
        public CaptureRequest mPreviewRequest;
        public CameraCaptureListener mCaptureCallback;

        /// <summary>
        /// The capture state; see the class summary.
        /// </summary>
        public int mState = StatePreview;

        /// <summary>
        /// How far the sensor is turned against the device's natural orientation, in degrees.
        /// </summary>
        public int mSensorOrientation;

        public Camera2Fragment()
        {
            mCaptureCallback = new CameraCaptureListener(this);
            _imageAvailableListener = new ImageAvailableListener(this);
            _imageAvailableListener.OnPictureDataReady += (sender, data) => OnPictureDataReady?.Invoke(this, data);
        }

        /// <summary>
        /// The JPEG bytes of each still picture, raised on the camera background thread.
        /// </summary>
        public event EventHandler<byte[]> OnPictureDataReady;

        public CameraViewModel CameraViewModel { get; set; }

        public Camera2Preview Camera2Preview { get; private set; }

        /// <summary>
        /// Called when the preview starts, so the owner can set ShouldEnableCropPreview for the
        /// current mode.
        /// </summary>
        public Action SetShouldPreviewCrop { get; set; }

        /// <summary>
        /// Called on the UI thread just before a still picture is captured.
        /// </summary>
        public Action OnShutter { get; set; }

        /// <summary>
        /// Called when auto capture decides to take a picture; the owner then calls TakePicture.
        /// </summary>
        public Action PictureTakenAction { get; set; }

        /// <summary>
        /// Called when auto capture starts waiting for the document to hold still, and when it
        /// stops waiting or takes the picture.
        /// </summary>
        public Action StartSpinnerAction { get; set; }

        public Action StopSpinnerAction { get; set; }

        /// <summary>
        /// Receives the quality of every detected document outline.
        /// </summary>
        public Action<AddQuadsResult> ProcessQuadsResultAction { get; set; }

        /// <summary>
        /// While false TakePicture does nothing; it turns false when a picture is taken and the
        /// owner sets it back once the picture data is handled.
        /// </summary>
        public bool CanTakeNext { get; set; } = true;

        public bool UseBackCamera { get; private set; } = true;

        /// <summary>
        /// Detects the document outline on the preview while true; turning it off removes the
        /// drawn outline.
        /// </summary>
        public bool ShouldEnableCropPreview
        {
            get { return _shouldEnableCropPreview; }
            set
            {
                _shouldEnableCropPreview = value;
                if (!value)
                {
                    Camera2Preview?.DocumentQuadsView.UpdateQuads(null, 0);
                }
            }
        }

        /// <summary>
        /// 0 automatic flash, 1 flash on, 2 flash off. A change applies to the running preview.
        /// </summary>
        public int FlashLightMode
        {
            get { return _flashLightMode; }
            set
            {
                _flashLightMode = value;
                if (mPreviewRequestBuilder == null || mCaptureSession == null)
                {
                    return;
                }

                try
                {
                    SetAutoFlash(mPreviewRequestBuilder);
                    mPreviewRequest = mPreviewRequestBuilder.Build();
                    mCaptureSession.SetRepeatingRequest(mPreviewRequest, mCaptureCallback, mBackgroundHandler);
                }
                catch (CameraAccessException e)
                {
                    e.PrintStackTrace();
                }
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Camera2Preview = new Camera2Preview(Activity);
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return Camera2Preview;
        }

        public override void OnResume()
        {
            base.OnResume();
            StartBackgroundThread();
            SubscribeAutoSnap();

            // The camera opens once the preview surface exists; when it already does the
            // listener is not called again, so the camera is opened here.
            Camera2Preview.SurfaceView.SurfaceTextureListener = this;
            if (Camera2Preview.SurfaceView.IsAvailable)
            {
                OpenCamera(Camera2Preview.SurfaceView.Width, Camera2Preview.SurfaceView.Height);
            }
        }

        public override void OnPause()
        {
            UnsubscribeAutoSnap();
            CloseCamera();
            StopBackgroundThreadNow();
            base.OnPause();
        }

        /// <summary>
        /// Opens the camera once the camera permission has been granted.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                if (permissions[i] == Android.Manifest.Permission.Camera && grantResults[i] == Permission.Granted
                    && mCameraDevice == null && Camera2Preview != null && Camera2Preview.SurfaceView.IsAvailable)
                {
                    StartBackgroundThread();
                    OpenCamera(Camera2Preview.SurfaceView.Width, Camera2Preview.SurfaceView.Height);
                }
            }
        }

        #region Surface texture listener

        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
            OpenCamera(width, height);
        }

        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {
        }

        #endregion

        /// <summary>
        /// True when the device has a camera facing away from the user.
        /// </summary>
        public bool HasBackCamera()
        {
            var manager = CameraManager;
            if (manager == null)
            {
                return false;
            }

            foreach (var id in manager.GetCameraIdList())
            {
                var facing = (Integer)manager.GetCameraCharacteristics(id).Get(CameraCharacteristics.LensFacing);
                if (facing != null && facing.IntValue() == (int)LensFacing.Back)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes the camera in use and opens the one facing the other way.
        /// </summary>
        public void SwitchCamera()
        {
            UseBackCamera = !UseBackCamera;
            CloseCamera();
            StartBackgroundThread();
            if (Camera2Preview != null && Camera2Preview.SurfaceView.IsAvailable)
            {
                OpenCamera(Camera2Preview.SurfaceView.Width, Camera2Preview.SurfaceView.Height);
            }
        }

        /// <summary>
        /// Takes a still picture: focus is locked first, and CameraCaptureListener goes on from
        /// there. The JPEG bytes arrive through OnPictureDataReady.
        /// </summary>
        public void TakePicture()
        {
            if (!CanTakeNext || mCaptureSession == null || mPreviewRequestBuilder == null)
            {
                return;
            }
            CanTakeNext = false;
            LockFocus();
        }

        private void LockFocus()
        {
            try
            {
                mPreviewRequestBuilder.Set(CaptureRequest.ControlAfTrigger, (Java.Lang.Object)(int)ControlAFTrigger.Start);
                mState = StateWaitingLock;
                mCaptureSession.Capture(mPreviewRequestBuilder.Build(), mCaptureCallback, mBackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
                CanTakeNext = true;
            }
        }

        /// <summary>
        /// Asks the camera to meter exposure before the still picture; called while waiting for
        /// the focus lock when exposure has not settled.
        /// </summary>
        public void RunPrecaptureSequence()
        {
            try
            {
                mPreviewRequestBuilder.Set(CaptureRequest.ControlAePrecaptureTrigger, (Java.Lang.Object)(int)ControlAEPrecaptureTrigger.Start);
                mState = StateWaitingPrecapture;
                mCaptureSession.Capture(mPreviewRequestBuilder.Build(), mCaptureCallback, mBackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Captures the still picture into the JPEG image reader. The preview stops meanwhile and
        /// starts again in UnlockFocus.
        /// </summary>
        public void CaptureStillPicture()
        {
            try
            {
                if (Activity == null || mCameraDevice == null || _imageReader == null)
                {
                    return;
                }

                var stillCaptureBuilder = mCameraDevice.CreateCaptureRequest(CameraTemplate.StillCapture);
                stillCaptureBuilder.AddTarget(_imageReader.Surface);
                stillCaptureBuilder.Set(CaptureRequest.ControlAfMode, (Java.Lang.Object)(int)ControlAFMode.ContinuousPicture);
                SetAutoFlash(stillCaptureBuilder);

                Activity.RunOnUiThread(() => OnShutter?.Invoke());

                mCaptureSession.StopRepeating();
                mCaptureSession.AbortCaptures();
                mCaptureSession.Capture(stillCaptureBuilder.Build(), new CameraCaptureStillPictureSessionCallback(this), null);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Releases the focus lock and returns to the preview.
        /// </summary>
        public void UnlockFocus()
        {
            try
            {
                mPreviewRequestBuilder.Set(CaptureRequest.ControlAfTrigger, (Java.Lang.Object)(int)ControlAFTrigger.Cancel);
                SetAutoFlash(mPreviewRequestBuilder);
                mCaptureSession.Capture(mPreviewRequestBuilder.Build(), mCaptureCallback, mBackgroundHandler);
                mState = StatePreview;
                mCaptureSession.SetRepeatingRequest(mPreviewRequest, mCaptureCallback, mBackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
            }
            catch (Java.Lang.IllegalStateException)
            {
                // The session was closed while the picture was taken.
            }
        }

        /// <summary>
        /// Sets the exposure and flash fields of a request for FlashLightMode. A camera without
        /// flash only gets automatic exposure.
        /// </summary>
        public void SetAutoFlash(CaptureRequest.Builder requestBuilder)
        {
            if (!_flashSupported)
            {
                requestBuilder.Set(CaptureRequest.ControlAeMode, (Java.Lang.Object)(int)ControlAEMode.On);
                return;
            }

            switch (FlashLightMode)
            {
                case 0:
                    requestBuilder.Set(CaptureRequest.ControlAeMode, (Java.Lang.Object)(int)ControlAEMode.OnAutoFlash);
                    break;
                case 1:
                    requestBuilder.Set(CaptureRequest.ControlAeMode, (Java.Lang.Object)(int)ControlAEMode.OnAlwaysFlash);
                    break;
                default:
                    requestBuilder.Set(CaptureRequest.ControlAeMode, (Java.Lang.Object)(int)ControlAEMode.On);
                    requestBuilder.Set(CaptureRequest.FlashMode, (Java.Lang.Object)(int)FlashMode.Off);
                    break;
            }
        }

        /// <summary>
        /// Starts the preview session on the opened camera; called by CameraStateListener.
        /// </summary>
        public void CreateCameraPreviewSession()
        {
            try
            {
                var texture = Camera2Preview.SurfaceView.SurfaceTexture;
                if (texture == null || mCameraDevice == null)
                {
                    return;
                }

                texture.SetDefaultBufferSize(Camera2Preview.GetPreviewWidth(), Camera2Preview.GetPreviewHeight());
                var surface = new Surface(texture);

                mPreviewRequestBuilder = mCameraDevice.CreateCaptureRequest(CameraTemplate.Preview);
                mPreviewRequestBuilder.AddTarget(surface);

                var sessionCallback = new CameraCaptureSessionCallback(this) { CloseCamera = CloseCamera };
                mCameraDevice.CreateCaptureSession(new List<Surface> { surface, _imageReader.Surface }, sessionCallback, null);

                mState = StatePreview;
                SetShouldPreviewCrop?.Invoke();
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Runs a document detection on the current preview frame unless one is still running;
        /// CameraCaptureListener calls it on every eighth preview result.
        /// </summary>
        public void ReadyToCrop(int droppedFrames)
        {
            if (!ShouldEnableCropPreview || _isDetecting || mState != StatePreview || Activity == null || Camera2Preview == null)
            {
                return;
            }

            _isDetecting = true;
            Activity.RunOnUiThread(async () =>
            {
                try
                {
                    await DetectDocumentAsync();
                }
                catch (Exception)
                {
                    // A failed detection only skips this frame.
                }
                finally
                {
                    _isDetecting = false;
                }
            });
        }

        private async Task DetectDocumentAsync()
        {
            var textureView = Camera2Preview.SurfaceView;
            if (!textureView.IsAvailable || textureView.Width == 0 || textureView.Height == 0)
            {
                return;
            }

            var scale = Math.Min(1f, (float)DetectionLongSide / Math.Max(textureView.Width, textureView.Height));
            var frameWidth = (int)(textureView.Width * scale);
            var frameHeight = (int)(textureView.Height * scale);

            byte[] jpeg;
            using (var frame = textureView.GetBitmap(frameWidth, frameHeight))
            {
                if (frame == null)
                {
                    return;
                }

                using (var stream = new MemoryStream())
                {
                    frame.Compress(Bitmap.CompressFormat.Jpeg, 70, stream);
                    jpeg = stream.ToArray();
                }
            }

            var request = new ImageProcessingRequest
            {
                FileLocation = "temp",
                ProcessingOption = ImageProcessingOption.ShowCropping,
                Data = jpeg
            };
            var quads = await Mvx.IoCProvider.Resolve<IImageProcessingManager>().DetectCropQuad(request);
            if (!ShouldEnableCropPreview)
            {
                return;
            }

            var quadsUtility = Mvx.IoCProvider.Resolve<IDocumentQuadsUtility>();
            quadsUtility.PreviewWidth = frameWidth;
            quadsUtility.PreviewHeight = frameHeight;
            var result = quadsUtility.AddOne(quads, frameWidth * frameHeight);
            ProcessQuadsResultAction?.Invoke(result);

            // The frame is the view scaled down, so the outline is scaled back up to the view.
            var matrix = new Matrix();
            matrix.SetScale((float)textureView.Width / frameWidth, (float)textureView.Height / frameHeight);
            Camera2Preview.DocumentQuadsView.TransformMatrix = matrix;
            Camera2Preview.DocumentQuadsView.UpdateQuads(result == AddQuadsResult.Good ? quadsUtility.GetCurrentEstimate() : quads,
                quadsUtility.IsPreparingForAutoSnap);
        }

        /// <summary>
        /// Auto capture: the quads utility says when the document holds still (spinner) and when
        /// to take the picture.
        /// </summary>
        private void SubscribeAutoSnap()
        {
            _subscribedQuadsUtility = Mvx.IoCProvider.Resolve<IDocumentQuadsUtility>() as DocumentQuadsUtility;
            if (_subscribedQuadsUtility == null)
            {
                return;
            }
            _subscribedQuadsUtility.OnStartPrepareAutoSnap += OnStartPrepareAutoSnap;
            _subscribedQuadsUtility.OnStopPrepareAutoSnap += OnStopPrepareAutoSnap;
            _subscribedQuadsUtility.OnRequestAutoSnap += OnRequestAutoSnap;
        }

        private void UnsubscribeAutoSnap()
        {
            if (_subscribedQuadsUtility == null)
            {
                return;
            }
            _subscribedQuadsUtility.OnStartPrepareAutoSnap -= OnStartPrepareAutoSnap;
            _subscribedQuadsUtility.OnStopPrepareAutoSnap -= OnStopPrepareAutoSnap;
            _subscribedQuadsUtility.OnRequestAutoSnap -= OnRequestAutoSnap;
            _subscribedQuadsUtility = null;
        }

        private void OnStartPrepareAutoSnap(object sender, EventArgs e)
        {
            StartSpinnerAction?.Invoke();
        }

        private void OnStopPrepareAutoSnap(object sender, EventArgs e)
        {
            StopSpinnerAction?.Invoke();
        }

        private void OnRequestAutoSnap(object sender, EventArgs e)
        {
            if (CameraViewModel != null && !CameraViewModel.ShouldUseAutoCapture)
            {
                return;
            }
            Activity?.RunOnUiThread(() => PictureTakenAction?.Invoke());
        }

        private CameraManager CameraManager => Activity?.GetSystemService(Context.CameraService) as CameraManager;

        /// <summary>
        /// Picks the camera facing the wanted way, sizes the preview and the JPEG reader, and
        /// opens the camera. Without the camera permission nothing happens; CameraView asks for
        /// it and forwards the answer.
        /// </summary>
        private void OpenCamera(int width, int height)
        {
            if (Activity == null || Activity.CheckSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
            {
                return;
            }

            var manager = CameraManager;
            if (manager == null || !SetUpCameraOutputs(manager))
            {
                return;
            }

            try
            {
                if (!mCameraOpenCloseLock.TryAcquire(2500, TimeUnit.Milliseconds))
                {
                    throw new RuntimeException("Time out waiting to lock camera opening.");
                }
                manager.OpenCamera(_cameraId, new CameraStateListener(this), mBackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
                mCameraOpenCloseLock.Release();
            }
            catch (InterruptedException e)
            {
                throw new RuntimeException("Interrupted while trying to lock camera opening.", e);
            }
        }

        /// <summary>
        /// Chooses the camera id for UseBackCamera and reads its sensor orientation, flash and
        /// sizes: the largest JPEG size for pictures and the supported preview sizes, from which
        /// Camera2Preview picks the one fitting its shape.
        /// </summary>
        private bool SetUpCameraOutputs(CameraManager manager)
        {
            var wantedFacing = UseBackCamera ? (int)LensFacing.Back : (int)LensFacing.Front;
            foreach (var id in manager.GetCameraIdList())
            {
                var characteristics = manager.GetCameraCharacteristics(id);
                var facing = (Integer)characteristics.Get(CameraCharacteristics.LensFacing);
                if (facing == null || facing.IntValue() != wantedFacing)
                {
                    continue;
                }

                var map = (StreamConfigurationMap)characteristics.Get(CameraCharacteristics.ScalerStreamConfigurationMap);
                if (map == null)
                {
                    continue;
                }

                Size largest = null;
                foreach (var size in map.GetOutputSizes((int)ImageFormatType.Jpeg))
                {
                    if (largest == null || (long)size.Width * size.Height > (long)largest.Width * largest.Height)
                    {
                        largest = size;
                    }
                }
                if (largest == null)
                {
                    continue;
                }

                _imageReader?.Close();
                _imageReader = ImageReader.NewInstance(largest.Width, largest.Height, ImageFormatType.Jpeg, 2);
                _imageReader.SetOnImageAvailableListener(_imageAvailableListener, mBackgroundHandler);

                var sensorOrientation = (Integer)characteristics.Get(CameraCharacteristics.SensorOrientation);
                mSensorOrientation = sensorOrientation?.IntValue() ?? 0;

                var flashAvailable = (Java.Lang.Boolean)characteristics.Get(CameraCharacteristics.FlashInfoAvailable);
                _flashSupported = flashAvailable != null && flashAvailable.BooleanValue();

                Camera2Preview.SupportedPreviewSizes = map.GetOutputSizes(Class.FromType(typeof(SurfaceTexture)));
                Camera2Preview.RequestLayout();

                _cameraId = id;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the session, the camera and the JPEG reader.
        /// </summary>
        private void CloseCamera()
        {
            try
            {
                mCameraOpenCloseLock.Acquire();
                mCaptureSession?.Close();
                mCaptureSession = null;
                mCameraDevice?.Close();
                mCameraDevice = null;
                _imageReader?.Close();
                _imageReader = null;
            }
            catch (InterruptedException e)
            {
                throw new RuntimeException("Interrupted while trying to lock camera closing.", e);
            }
            finally
            {
                mCameraOpenCloseLock.Release();
            }
        }

        private void StartBackgroundThread()
        {
            if (_backgroundThread != null)
            {
                return;
            }
            _backgroundThread = new HandlerThread("CameraBackground");
            _backgroundThread.Start();
            mBackgroundHandler = new Handler(_backgroundThread.Looper);
        }

        /// <summary>
        /// Called when a capture session has closed. The camera thread is stopped only when no
        /// camera is open or being opened, so closing the old session while switching cameras
        /// does not stop the thread the new camera reports on.
        /// </summary>
        public void StopBackgroundThread()
        {
            if (mCameraDevice != null || mCameraOpenCloseLock.AvailablePermits() == 0)
            {
                return;
            }
            StopBackgroundThreadNow();
        }

        /// <summary>
        /// Stops the camera thread after the work queued on it; a stopped thread is left alone.
        /// </summary>
        private void StopBackgroundThreadNow()
        {
            var thread = _backgroundThread;
            if (thread == null)
            {
                return;
            }

            _backgroundThread = null;
            thread.QuitSafely();
            try
            {
                thread.Join();
                mBackgroundHandler = null;
            }
            catch (InterruptedException e)
            {
                e.PrintStackTrace();
            }
        }
    }
}
