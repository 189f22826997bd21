namespace Obnevio.Mobile.Droid.View.Upload
{
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using Android.Content.PM;
    using Android.Hardware;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using AndroidX.Core.Content;
    using Obnevio.Mobile.Core.Model;
    using Obnevio.Mobile.Core.Util;
    using MvvmCross;
    using MvvmCross.Droid.Support.V4;
    using MvvmCross.IoC;

    /// <summary>
    /// Camera fragment that shows up on clicking on a tab in the options bottom bar.  Displayed as a dialog.
    /// </summary>
    [MvxUnconventional]
    public class CameraFragment : MvxDialogFragment
    {
        /// <summary>
        /// Camera object
        /// </summary>
        private Camera _camera = null;

        /// <summary>
        /// Id of the default camera
        /// </summary>
        private int _defaultCameraId;

        /// <summary>
        /// Gets the camera preview view.
        /// </summary>
        public CameraPreview CameraPreview { get; private set; }

        /// <summary>
        /// Event handler that is triggered when camera was successfully opened.
        /// </summary>
        public event EventHandler<CameraFlashEventArgs> CameraOpen;

        /// <summary>
        /// Gets or sets action used for updating the position of the quad that shows up in the viewfinder.
        /// </summary>
        public Action<int[], int> RealTimeCropAction { get; set; }
        /// <summary>
        /// Gets or sets a method for asking android for camera permission.
        /// </summary>
        public Action RequestCameraPermission { get; set; }
        /// <summary>
        /// Gets the target sdk version
        /// </summary>
        protected BuildVersionCodes TargetSdkVersion;

        /// <summary>
        /// The on create method.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The preview is created in OnCreate, and OnCreateView returns it, so it exists before
            // any flash or picture call on this fragment.
            this.CameraPreview = new CameraPreview(Activity);
            // The crop action is copied once, so RealTimeCropAction must be set before OnCreate;
            // setting it later does not reach the preview.
            this.CameraPreview.RealTimeCropAction = this.RealTimeCropAction;

            // get default camera ID
            Camera.CameraInfo cameraInfo = new Camera.CameraInfo();
            for (int i = 0; i < Camera.NumberOfCameras; i++)
            {
                Camera.GetCameraInfo(i, cameraInfo);
                // There is no break, so when several cameras face back the highest index wins. If
                // none face back, the Id stays 0.
                if (cameraInfo.Facing == CameraFacing.Back)
                {
                    this._defaultCameraId = i;
                }
            }
        }

        /// <summary>
        /// Sets the Target sdk version to this fragment's value. No-op if already set.
        /// </summary>
        protected void SetTargetSdkVersion()
        {
            try
            {
                // 0 means the version has not been read yet; a failed lookup leaves it 0 and it is
                // tried again on the next call.
                if (this.TargetSdkVersion == 0)
                {
                    var info = this.Context.PackageManager.GetPackageInfo(this.Context.PackageName, 0);
                    this.TargetSdkVersion = info.ApplicationInfo.TargetSdkVersion;
                }
            }
            catch (PackageManager.NameNotFoundException)
            {
                // Do nothing, we shouldn't need this.
            }
        }

        /// <summary>
        /// Gets a boolean flag of whether a given permission is granted for camera use.
        /// </summary>
        /// <param name="permission">Camera permission</param>
        /// <returns>Boolean flag</returns>
        public bool SelfPermissionGranted(string permission)
        {
            this.SetTargetSdkVersion();

            var result = true;
            // Below API 23, permissions are granted at install, so the result stays true.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                //Marshmallow+
                if (this.TargetSdkVersion >= BuildVersionCodes.M)
                {
                    // This is the approach when the target api is 23 or above
                    result = Activity.CheckSelfPermission(permission) == Permission.Granted;
                }
                else
                {
                    // For apps targeting below M on newer devices, PermissionChecker also reflects
                    // app-op denials, which the plain check does not report.
                    result = PermissionChecker.CheckSelfPermission(this.Context, permission) == PermissionChecker.PermissionGranted;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a boolean flag of whether this device has back camera.
        /// </summary>
        /// <returns>Boolean flag</returns>
        public bool HasBackCamera()
        {
            for (int i = 0; i < Camera.NumberOfCameras; i++)
            {
                Camera.CameraInfo info = new Camera.CameraInfo();
                Camera.GetCameraInfo(i, info);
                if (info.Facing == CameraFacing.Back) return true;
            }
            return false;
        }

        /// <summary>
        /// On resume
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // Without permission the camera is not opened here; OnRequestPermissionsResult opens
            // it once the user grants access.
            if (this.SelfPermissionGranted(Android.Manifest.Permission.Camera))
            {
                this.InitCamera();
            }
        }

        /// <summary>
        /// Open the camera.
        /// </summary>
        public void InitCamera()
        {
            if (this._camera != null)
            {
                return;
            }

            try
            {
                // Do not check if hardware is available as eventhough in emulator the value is given as false camera works fine
                // get Camera instance
                this._camera = Camera.Open(this._defaultCameraId);

                // set Camera parameters
                this.CameraPreview.SetCamera(this._camera, this._defaultCameraId);

                // notify event
                this.OnCameraOpen();
            }
            catch (Exception e)
            {
                // Any failure to open or configure the camera is reported and swallowed, so
                // _camera may be set even though no preview runs.
                Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(e.Message);
            }
        }

        /// <summary>
        /// Initializes the camera if the camera permission was granted.
        /// </summary>
        /// <param name="requestCode">Request code</param>
        /// <param name="permissions">What permissions to request</param>
        /// <param name="grantResults">Did user grant permission</param>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (grantResults.Length > 0)
            {
                // Permissions and grantResults are parallel arrays, and this loop assumes they are
                // the same length.
                for (var i = 0; i < permissions.Length; i++)
                {
                    if (grantResults[i] == Android.Content.PM.Permission.Granted)
                    {
                        if (permissions[i] == Android.Manifest.Permission.Camera)
                        {
                            this.InitCamera();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the preview and releases the camera.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            if (this._camera != null)
            {
                // The preview is stopped and the views detached before Release, because the camera
                // must not be used after it is released.
                this.StopPreview();
                // Passing null detaches the surface and overlay and unregisters the gravity
                // listener in CameraPreview.
                this.SetCamera(null, this._defaultCameraId);

                // release the camera immediately on pause event
                this._camera.SetPreviewCallback(null);
                this._camera.Release();
                this._camera = null;
            }
        }

        /// <summary>
        /// The on create view method.
        /// </summary>
        /// <param name="inflater">The inflater.</param>
        /// <param name="container">The container.</param>
        /// <param name="savedInstanceState">The saved instance state.</param>
        /// <returns>The camera preview view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return this.CameraPreview;
        }

        /// <summary>
        /// Create and attach the surface view to start camera preview.
        /// </summary>
        /// <param name="camera">Camera</param>
        /// <param name="cameraId">Default camera Id</param>
        public void SetCamera(Camera camera, int cameraId)
        {
            if (this.CameraPreview != null)
            {
                this.CameraPreview.SetCamera(camera, cameraId);
            }
        }

        /// <summary>
        /// Set flash mode on.
        /// </summary>
        public void SetFlashModeOn()
        {
            if (this.CameraPreview != null)
            {
                this.CameraPreview.SetFlashMode(Camera.Parameters.FlashModeOn);
            }
        }

        /// <summary>
        /// Set flash mode off.
        /// </summary>
        public void SetFlashModeOff()
        {
            if (this.CameraPreview != null)
            {
                this.CameraPreview.SetFlashMode(Camera.Parameters.FlashModeOff);
            }
        }

        /// <summary>
        /// Set flash mode auto.
        /// </summary>
        public void SetFlashModeAuto()
        {
            if (this.CameraPreview != null)
            {
                this.CameraPreview.SetFlashMode(Camera.Parameters.FlashModeAuto);
            }
        }

        /// <summary>
        /// Take a picture
        /// </summary>
        /// <param name="shutter">The method to be called as the shutter is closed. May be null.</param>
        /// <param name="raw">The method to be called with raw data. May be null.</param>
        /// <param name="jpeg">The method to be called with JPEG data.</param>
        public void TakePicture(Camera.IShutterCallback shutter, Camera.IPictureCallback raw, Camera.IPictureCallback jpeg)
        {
            if (this.CameraPreview != null)
            {
                this.CameraPreview.TakePicture(shutter, raw, jpeg);
            }
        }

        /// <summary>
        /// Stops the camera preview.
        /// </summary>
        public void StopPreview()
        {
            if (this._camera != null)
            {
                this._camera.StopPreview();
            }
        }

        /// <summary>
        /// Fires the camera open event.
        /// </summary>
        private void OnCameraOpen()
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
            // More than one supported mode counts as having flash, because a camera with no flash
            // may still list the single mode "off".
            bool hasFlash = flashModes != null && flashModes.Count > 1;

            // notify event
            EventHandler<CameraFlashEventArgs> handler = this.CameraOpen;
            if (handler != null)
            {
                handler(this, new CameraFlashEventArgs(hasFlash));
            }
        }
    }
}
