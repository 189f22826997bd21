// Stands in for Mono.Android's Android.Hardware.Camera (the old camera API) with its nested
// Parameters, Size, CameraInfo and callbacks. The device's camera is reached through Camera2 only
// (Camera2.cs): through this API NumberOfCameras is 0 and Open fails as Android does when no camera
// can be reached.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1,
    }

    [Register ("android/hardware/Camera", DoNotGenerateAcw = true)]
    public class Camera : Java.Lang.Object
    {
        Parameters parameters = new Parameters ();

        protected Camera (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public static int NumberOfCameras => 0;

        public static Camera Open () => Open (0);

        public static Camera Open (int cameraId)
        {
            throw new Java.Lang.RuntimeException ("Fail to connect to camera service");
        }

        public static void GetCameraInfo (int cameraId, CameraInfo cameraInfo)
        {
            throw new Java.Lang.RuntimeException ("Unknown camera ID");
        }

        /// <summary>
        /// GetParameters hands back the same Parameters object on every call, so edits to it take
        /// effect without SetParameters; Android returns a new copy each time, and changes apply
        /// only through SetParameters.
        /// </summary>
        public Parameters GetParameters () => parameters;
        public void SetParameters (Parameters @params) => parameters = @params;
        public void SetPreviewDisplay (ISurfaceHolder holder) { }
        public void SetPreviewTexture (Android.Graphics.SurfaceTexture surfaceTexture) { }
        public void SetPreviewCallback (IPreviewCallback cb) { }
        public void SetDisplayOrientation (int degrees) { }
        public void StartPreview () { }
        public void StopPreview () { }
        public void AutoFocus (IAutoFocusCallback cb) { }
        public void CancelAutoFocus () { }
        public void TakePicture (IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg) { }
        public void Lock () { }
        public void Unlock () { }
        public void Reconnect () { }
        public void Release () { }

        [Register ("android/hardware/Camera$Size", DoNotGenerateAcw = true)]
        public class Size : Java.Lang.Object
        {
            public Size (Camera camera, int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        [Register ("android/hardware/Camera$CameraInfo", DoNotGenerateAcw = true)]
        public class CameraInfo : Java.Lang.Object
        {
            public const int CameraFacingBack = 0;
            public const int CameraFacingFront = 1;
            public CameraFacing Facing { get; set; }
            public int Orientation { get; set; }
            public bool CanDisableShutterSound { get; set; }
        }

        [Register ("android/hardware/Camera$Parameters", DoNotGenerateAcw = true)]
        public class Parameters : Java.Lang.Object
        {
            public const string FlashModeOff = "off";
            public const string FlashModeAuto = "auto";
            public const string FlashModeOn = "on";
            public const string FlashModeTorch = "torch";
            public const string FocusModeAuto = "auto";
            public const string FocusModeContinuousPicture = "continuous-picture";

            internal Parameters ()
            {
            }

            /// <summary>
            /// The supported size lists and SupportedFocusModes are always empty here, while
            /// Android always lists at least one entry in each.
            /// </summary>
            public IList<Size> SupportedPreviewSizes => new List<Size> ();
            public IList<Size> SupportedPictureSizes => new List<Size> ();
            public IList<string> SupportedFlashModes => null;
            public IList<string> SupportedFocusModes => new List<string> ();
            /// <summary>
            /// PreviewSize, PictureSize and FocusMode stay null until set; Android always reports
            /// the camera's current values.
            /// </summary>
            public Size PreviewSize { get; private set; }
            public Size PictureSize { get; private set; }
            public string FlashMode { get; set; }
            public string FocusMode { get; set; }
            public int JpegQuality { get; set; } = 90;
            public Android.Graphics.ImageFormatType PictureFormat { get; set; } = Android.Graphics.ImageFormatType.Jpeg;
            public Android.Graphics.ImageFormatType PreviewFormat { get; set; } = Android.Graphics.ImageFormatType.Nv21;
            public int Rotation { get; set; }
            public void SetPreviewSize (int width, int height) => PreviewSize = new Size (null, width, height);
            public void SetPictureSize (int width, int height) => PictureSize = new Size (null, width, height);
            public void SetRotation (int rotation) => Rotation = rotation;
        }

        [Register ("android/hardware/Camera$AutoFocusCallback", "", "Android.Hardware.Camera/IAutoFocusCallbackInvoker")]
        public interface IAutoFocusCallback : IJavaObject
        {
            void OnAutoFocus (bool success, Camera camera);
        }

        [Register ("android/hardware/Camera$PictureCallback", "", "Android.Hardware.Camera/IPictureCallbackInvoker")]
        public interface IPictureCallback : IJavaObject
        {
            void OnPictureTaken (byte[] data, Camera camera);
        }

        [Register ("android/hardware/Camera$ShutterCallback", "", "Android.Hardware.Camera/IShutterCallbackInvoker")]
        public interface IShutterCallback : IJavaObject
        {
            void OnShutter ();
        }

        [Register ("android/hardware/Camera$PreviewCallback", "", "Android.Hardware.Camera/IPreviewCallbackInvoker")]
        public interface IPreviewCallback : IJavaObject
        {
            void OnPreviewFrame (byte[] data, Camera camera);
        }
    }
}
