namespace Obnevio.Mobile.Droid.View.Upload
{
    using Android.Content;
    using Android.Graphics;
    using Android.Hardware;
    using Android.Util;
    using Android.Views;
    using Obnevio.Mobile.Core.Util;
    using MvvmCross;
    using Java.IO;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A basic Camera preview class
    /// </summary>
    public class CameraPreview : ViewGroup, ISurfaceHolderCallback, Camera.IAutoFocusCallback, View.IOnTouchListener
    {
        /// <summary>
        /// Surface holder
        /// </summary>
        private ISurfaceHolder _holder;

        /// <summary>
        /// Preview size
        /// </summary>
        private Camera.Size _previewSize;

        /// <summary>
        /// Supported preview sizes
        /// </summary>
        private IList<Camera.Size> _supportedPreviewSizes;

        /// <summary>
        /// Camera view
        /// </summary>
        private SurfaceView _surfaceView;

        /// <summary>
        /// Arbitrary overlay view
        /// </summary>
        private CameraArbitraryOverlay _arbitraryOverlay;

        /// <summary>
        /// Camera
        /// </summary>
        private Camera _camera;

        /// <summary>
        /// Flag for if surface view has been added.
        /// </summary>
        private bool _isSurfaceViewAdded;

        /// <summary>
        /// Flash mode
        /// </summary>
        private string _flashMode;

        /// <summary>
        /// Indicates if it is in the process of taking a picture.
        /// </summary>
        private bool _isTakingPicture;

        private Android.Hardware.Camera.IShutterCallback _shutterCallback;
        private Android.Hardware.Camera.IPictureCallback _rawPictureCallback;
        private Android.Hardware.Camera.IPictureCallback _jpegPictureCallback;

        /// <summary>
        /// Sensor manager
        /// </summary>
        private SensorManager _sensorManager;

        /// <summary>
        /// Gravity sensor, for updating the position of the displayed quad.
        /// </summary>
        private Sensor _gravitySensor;
        /// <summary>
        /// Action for handling realtime updates of the displayed quad.
        /// </summary>
        public Action<int[], int> RealTimeCropAction { get; set; }
        /// <summary>
        /// Action for handling saving byte array data as an image.
        /// </summary>
        public Action<byte[]> SaveDataAsImage { get; set; }

        /// <summary>
        /// Initializes a new instance of the CameraPreview class.
        /// </summary>
        /// <param name="context">The context.</param>
        public CameraPreview(Context context) : base(context)
        {
            // Both constructors share the same setup so inflation from XML and creation in code
            // behave the same.
            CommonInit(context);
        }

        /// <summary>
        /// Initializes a new instance of the CameraPreview class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="attrs">The attribute set.</param>
        public CameraPreview(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            CommonInit(context);
        }

        private void CommonInit(Context context)
        {
            this._surfaceView = new SurfaceView(context);
            this._arbitraryOverlay = new CameraArbitraryOverlay(context);
            this._holder = this._surfaceView.Holder;
            this._holder.AddCallback(this);
            // PushBuffers is required for camera preview surfaces before API 11; on later versions
            // the value is ignored.
            this._holder.SetType(SurfaceType.PushBuffers);
            this.SetOnTouchListener(this);
            this._sensorManager = (SensorManager)context.GetSystemService(Context.SensorService);
            // The gravity sensor may be null on devices without one.
            this._gravitySensor = _sensorManager.GetDefaultSensor(SensorType.Gravity);
        }

        /// <summary>
        /// Measure width and height for the view.
        /// </summary>
        /// <param name="widthMeasureSpec">Width to measure</param>
        /// <param name="heightMeasureSpec">Height to measure</param>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int width = ResolveSize(this.SuggestedMinimumWidth, widthMeasureSpec);
            int height = ResolveSize(this.SuggestedMinimumHeight, heightMeasureSpec);
            this.SetMeasuredDimension(width, height);

            if (this._supportedPreviewSizes != null)
            {
                // The preview size is chosen again on every measure, so it follows the size of the
                // view.
                this._previewSize = GetOptimalPreviewSize(this._supportedPreviewSizes, width, height);
            }
        }

        /// <summary>
        /// Resize the camera display.
        /// </summary>
        /// <param name="changed">Indicates if size changes</param>
        /// <param name="l">Left of the view</param>
        /// <param name="t">The top of the view</param>
        /// <param name="r">Right of the view</param>
        /// <param name="b">The bottom of the view</param>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Until a camera is attached there are no children to lay out.
            if (!this._isSurfaceViewAdded)
            {
                return;
            }

            var width = r - l;
            var height = b - t;

            var previewWidth = this._previewSize != null ? this._previewSize.Width : width;
            var previewHeight = this._previewSize != null ? this._previewSize.Height : height;

            // stretch to fill all available space by scaling preview to fit
            if (width * previewHeight > height * previewWidth)
            {
                // full screen width, calculate picture height
                int scaledChildWidth = previewWidth * height / previewHeight;
                this._surfaceView.Layout((width - scaledChildWidth) / 2, 0, (width + scaledChildWidth) / 2, height);
                // The overlay gets the same frame as the surface so the quad points line up with
                // the preview pixels.
                this._arbitraryOverlay.Layout((width - scaledChildWidth) / 2, 0, (width + scaledChildWidth) / 2, height);
            }
            else
            {
                // full screen height, calculate picture width
                int scaledChildHeight = previewHeight * width / previewWidth;
                this._surfaceView.Layout(0, (height - scaledChildHeight) / 2, width, (height + scaledChildHeight) / 2);
                this._arbitraryOverlay.Layout(0, (height - scaledChildHeight) / 2, width, (height + scaledChildHeight) / 2);
            }
        }

        /// <summary>
        /// Gets the Width of the PreviewSize.
        /// </summary>
        /// <returns>The width of the preview size</returns>
        public int GetPreviewWidth()
        {
            // This is null until OnMeasure has run with supported sizes known.
            return this._previewSize.Width;
        }

        /// <summary>
        /// Gets the height of the PreviewSize.
        /// </summary>
        /// <returns>The height of the preview size</returns>
        public int GetPreviewHeight()
        {
            return this._previewSize.Height;
        }

        /// <summary>
        /// Set the camera
        /// </summary>
        /// <param name="camera">Camera object</param>
        /// <param name="cameraId">Id of the camera</param>
        public void SetCamera(Camera camera, int cameraId)
        {
            this._camera = camera;

            if (camera == null)
            {
                if (!this._isSurfaceViewAdded)
                {
                    return;
                }

                // Listener, views and flag are undone together, so repeated detach calls are
                // harmless.
                this._sensorManager.UnregisterListener(this._arbitraryOverlay, this._gravitySensor);
                this.RemoveView(this._arbitraryOverlay);
                this.RemoveView(this._surfaceView);
                this._isSurfaceViewAdded = false;
                return;
            }

            if (!this._isSurfaceViewAdded)
            {
                this.AddView(this._surfaceView);
                this.AddView(this._arbitraryOverlay);
                // The overlay receives gravity updates only while it is attached, and the listener
                // is removed when the camera is detached.
                this._sensorManager.RegisterListener(this._arbitraryOverlay, this._gravitySensor, SensorDelay.Ui);
                this._isSurfaceViewAdded = true;
            }

            Camera.Parameters parameters = camera.GetParameters();
            // The picture size is set and committed first, and the parameters are then read again
            // so later changes build on what the camera accepted.
            Camera.Size pictureSize = GetOptimalPictureSize(parameters.SupportedPictureSizes);
            if (pictureSize != null)
            {
                parameters.SetPictureSize(pictureSize.Width, pictureSize.Height);
                camera.SetParameters(parameters);
            }

            // get Camera parameters
            parameters = camera.GetParameters();
            this._supportedPreviewSizes = parameters.SupportedPreviewSizes;
            // On the first attach _previewSize is usually still null; SurfaceChanged applies it
            // after the RequestLayout below has measured the view.
            if (this._previewSize != null)
            {
                this._previewSize = GetOptimalPreviewSize(this._supportedPreviewSizes, this.MeasuredWidth, this.MeasuredHeight);
                parameters.SetPreviewSize(this._previewSize.Width, this._previewSize.Height);
                camera.SetParameters(parameters);
            }

            this.RequestLayout();
        }

        /// <summary>
        /// Switch the camera
        /// </summary>
        /// <param name="camera">Camera to switch to</param>
        /// <param name="cameraId">ID of the camera to switch to</param>
        public void SwitchCamera(Camera camera, int cameraId)
        {
            // set the camera
            this.SetCamera(camera, cameraId);
            try
            {
                camera.SetPreviewDisplay(this._holder);
            }
            catch (IOException exception)
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"Preview IOException caused by setPreviewDisplay() {exception}");
                }
            }

            var parameters = camera.GetParameters();
            // This throws if no preview size has been measured yet.
            parameters.SetPreviewSize(this._previewSize.Width, this._previewSize.Height);
            this.RequestLayout();

            camera.SetParameters(parameters);
        }

        /// <summary>
        /// Set flash mode on, off or auto.
        /// </summary>
        /// <param name="mode">Flash mode</param>
        public void SetFlashMode(string mode)
        {
            if (this._camera == null)
            {
                return;
            }

            Camera.Parameters cameraParameters = this._camera.GetParameters();
            if (cameraParameters == null)
            {
                return;
            }

            IList<string> flashModes = cameraParameters.SupportedFlashModes;
            if (flashModes == null || !flashModes.Contains(mode))
            {
                return;
            }

            string flashMode = cameraParameters.FlashMode;
            // Re-applying the current mode is skipped to avoid a SetParameters round trip.
            if (flashMode != null && flashMode.Equals(mode))
            {
                return;
            }

            // The mode is remembered so TakePicture can apply it again, because the camera's
            // parameters may have changed since it was set.
            this._flashMode = mode;
            cameraParameters.FlashMode = mode;
            this._camera.SetParameters(cameraParameters);
        }

        /// <summary>
        /// Take a picture
        /// </summary>
        /// <param name="shutter">The method to be called as the shutter is closed. May be null.</param>
        /// <param name="raw">The method to be called with raw data. May be null.</param>
        /// <param name="jpeg">The method to be called with JPEG data.</param>
        public void TakePicture(Android.Hardware.Camera.IShutterCallback shutter, Android.Hardware.Camera.IPictureCallback raw, Android.Hardware.Camera.IPictureCallback jpeg)
        {
            if (this._camera == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(this._flashMode))
            {
                this.SetFlashMode(this._flashMode);
            }

            // take a picture after the camera is focused
            this._shutterCallback = shutter;
            this._rawPictureCallback = raw;
            this._jpegPictureCallback = jpeg;
            // The picture is taken in OnAutoFocus, so the callbacks are stored until focus
            // completes, whether or not it succeeded.
            this._isTakingPicture = true;
            this._camera.AutoFocus(this);
        }

        /// <summary>
        /// The camera auto focus method.
        /// </summary>
        /// <param name="success">The flag showing if that succeeded</param>
        /// <param name="camera">The camera to auto focus</param>
        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
            // A tap-to-focus clears this flag, so focusing alone never takes a picture.
            if (this._isTakingPicture)
            {
                try
                {
                    // took a picture after the camera is focused
                    camera.TakePicture(this._shutterCallback, this._rawPictureCallback, this._jpegPictureCallback);
                }
                catch (Exception)
                {
                    // This sometimes throws an exception but we don't need to do anything about it.
                }
            }
        }

        /// <summary>
        /// Create the surface view
        /// </summary>
        /// <param name="holder">Holder in which to create the surface view</param>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            try
            {
                if (this._camera != null)
                {
                    this._camera.SetPreviewDisplay(holder);
                }
            }
            catch (IOException exception)
            {
                if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                {
                    Mvx.IoCProvider.Resolve<INLogUtil>().Error($"Preview IOException caused by setPreviewDisplay() {exception}");
                }
            }
        }

        /// <summary>
        /// Destroy the surface view
        /// </summary>
        /// <param name="holder">The holder in which the surface view was created</param>
        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            if (this._camera != null)
            {
                this._camera.StopPreview();
                this._camera.SetPreviewCallback(null);
            }
        }

        /// <summary>
        /// Change the preview surface size
        /// </summary>
        /// <param name="holder">Holder in which the surface view was created</param>
        /// <param name="format">The new format of the surface</param>
        /// <param name="w">The width</param>
        /// <param name="h">The height</param>
        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int w, int h)
        {
            // This assumes both the camera and _previewSize are set once the surface exists; if
            // either is null, it throws.
            var parameters = this._camera.GetParameters();
            parameters.SetPreviewSize(this._previewSize.Width, this._previewSize.Height);
            this.RequestLayout();

            this._camera.StopPreview();
            this._camera.SetParameters(parameters);
            // A new callback is created on each surface change, so the frame counter restarts and
            // the preview size it captures matches the size just set.
            this._camera.SetPreviewCallback(new CroppingPreviewCallback(this._camera, this.RealTimeCropAction));
            this._camera.StartPreview();
        }

        /// <summary>
        /// On touch to the camera preview, auto focus the camera.
        /// </summary>
        /// <param name="v">Smart camera view</param>
        /// <param name="e">On touch event args</param>
        /// <returns>Boolean flag of whether on touch succeeded.</returns>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (this._camera != null)
            {
                // A touch cancels a pending picture, so a tap during capture focus can suppress
                // the shot.
                this._isTakingPicture = false;
                this._camera.AutoFocus(this);
            }

            // Returning false leaves the touch unconsumed for other handlers.
            return false;
        }

        /// <summary>
        /// Calculate the optimize preview size to fit the current display
        /// </summary>
        /// <param name="sizes">All supported preview size</param>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <returns>The optimized preview view</returns>
        private static Camera.Size GetOptimalPreviewSize(IList<Camera.Size> sizes, int w, int h)
        {
            // Sizes whose width/height ratio is within about 0.28 of the view's ratio count as
            // matching. Among those, the height closest to the view's height wins.
            const double Tolerance = 0.2777777777777777;
            // The view is usually portrait while camera sizes are landscape, so the ratios often
            // differ by more than the tolerance, and the fallback below is then used.
            double targetRatio = (double)w / h;
            if (sizes == null)
            {
                return null;
            }

            Camera.Size optimalSize = null;
            double minDiff = double.MaxValue;

            int targetHeight = h;
            foreach (Camera.Size size in sizes)
            {
                double ratio = (double)size.Width / size.Height;

                if (Math.Abs(ratio - targetRatio) > Tolerance)
                {
                    continue;
                }

                if (Math.Abs(size.Height - targetHeight) < minDiff)
                {
                    optimalSize = size;
                    minDiff = Math.Abs(size.Height - targetHeight);
                }
            }

            // When no size matches the ratio, the ratio is ignored and the closest height is
            // chosen.
            if (optimalSize == null)
            {
                minDiff = double.MaxValue;
                foreach (Camera.Size size in sizes)
                {
                    if (Math.Abs(size.Height - targetHeight) < minDiff)
                    {
                        optimalSize = size;
                        minDiff = Math.Abs(size.Height - targetHeight);
                    }
                }
            }

            return optimalSize;
        }
        private static Camera.Size GetOptimalPictureSize(
            IList<Camera.Size> sizes)
        {
            if (sizes == null || sizes.Count == 0)
            {
                return null;
            }

            var sizesOrderedByDescendingMaxDimension = sizes.OrderByDescending(s => Math.Max(s.Width, s.Height));

            // The largest size whose longer side is at most 1920 is picked, which limits the
            // captured image size.
            var firstSizeBelowMaxDimensionThreshold = sizesOrderedByDescendingMaxDimension.FirstOrDefault(s => Math.Max(s.Width, s.Height) <= 1920);

            if (firstSizeBelowMaxDimensionThreshold == null)
            {
                // When every size is over 1920, the one with the smallest longer side is picked.
                return sizesOrderedByDescendingMaxDimension.Last();
            }
            else
            {
                return firstSizeBelowMaxDimensionThreshold;
            }
        }
    }
}
