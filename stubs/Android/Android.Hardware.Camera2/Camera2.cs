// Stands in for Mono.Android's Android.Hardware.Camera2 API: CameraManager, CameraDevice,
// CameraCaptureSession, CaptureRequest, CaptureResult, TotalCaptureResult, CameraCharacteristics,
// CameraAccessException, CameraError and the control enums. The device has no camera: the camera
// list is empty and opening a camera fails with CameraAccessException.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware.Camera2
{
    public enum CameraError
    {
        CameraInUse = 1,
        MaxCamerasInUse = 2,
        CameraDisabled = 3,
        CameraDevice = 4,
        CameraService = 5,
    }

    public enum CameraTemplate
    {
        Preview = 1,
        StillCapture = 2,
        Record = 3,
        VideoSnapshot = 4,
        ZeroShutterLag = 5,
        Manual = 6,
    }

    public enum ControlAFMode { Off = 0, Auto = 1, Macro = 2, ContinuousVideo = 3, ContinuousPicture = 4, Edof = 5 }
    public enum ControlAFState { Inactive = 0, PassiveScan = 1, PassiveFocused = 2, ActiveScan = 3, FocusedLocked = 4, NotFocusedLocked = 5, PassiveUnfocused = 6 }
    public enum ControlAEState { Inactive = 0, Searching = 1, Converged = 2, Locked = 3, FlashRequired = 4, Precapture = 5 }
    public enum ControlAEMode { Off = 0, On = 1, OnAutoFlash = 2, OnAlwaysFlash = 3, OnAutoFlashRedeye = 4 }
    public enum ControlAFTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum ControlAEPrecaptureTrigger { Idle = 0, Start = 1, Cancel = 2 }
    public enum FlashMode { Off = 0, Single = 1, Torch = 2 }
    public enum LensFacing { Front = 0, Back = 1, External = 2 }

    [Register ("android/hardware/camera2/CameraAccessException", DoNotGenerateAcw = true)]
    public class CameraAccessException : Android.Util.AndroidException
    {
        public CameraAccessException (CameraAccessErrorType problem) : base ("CAMERA_ERROR (" + (int) problem + ")") { Reason = problem; }
        public CameraAccessException (CameraAccessErrorType problem, string message) : base (message) { Reason = problem; }
        public CameraAccessErrorType Reason { get; }
    }

    public enum CameraAccessErrorType
    {
        Disabled = 1,
        Disconnected = 2,
        Error = 3,
        InUse = 4,
        MaxCamerasInUse = 5,
    }

    [Register ("android/hardware/camera2/CameraMetadata", DoNotGenerateAcw = true)]
    public abstract class CameraMetadata : Java.Lang.Object
    {
    }

    [Register ("android/hardware/camera2/CameraCharacteristics", DoNotGenerateAcw = true)]
    public sealed class CameraCharacteristics : CameraMetadata
    {
        public static readonly Key LensFacing = new Key ("android.lens.facing");
        public static readonly Key ScalerStreamConfigurationMap = new Key ("android.scaler.streamConfigurationMap");
        public static readonly Key SensorOrientation = new Key ("android.sensor.orientation");
        public static readonly Key FlashInfoAvailable = new Key ("android.flash.info.available");
        public static readonly Key ControlAfAvailableModes = new Key ("android.control.afAvailableModes");

        internal CameraCharacteristics ()
        {
        }

        public Java.Lang.Object Get (Key key) => null;

        [Register ("android/hardware/camera2/CameraCharacteristics$Key", DoNotGenerateAcw = true)]
        public sealed class Key : Java.Lang.Object
        {
            internal Key (string name) { Name = name; }
            public string Name { get; }
        }
    }

    [Register ("android/hardware/camera2/CameraManager", DoNotGenerateAcw = true)]
    public sealed class CameraManager : Java.Lang.Object
    {
        internal CameraManager ()
        {
        }

        public string[] GetCameraIdList () => new string [0];

        public CameraCharacteristics GetCameraCharacteristics (string cameraId) => throw new Java.Lang.IllegalArgumentException ("No such camera: " + cameraId);

        public void OpenCamera (string cameraId, CameraDevice.StateCallback callback, Handler handler) => throw new CameraAccessException (CameraAccessErrorType.Disconnected, "No camera on this device");

        public void SetTorchMode (string cameraId, bool enabled) => throw new CameraAccessException (CameraAccessErrorType.Disconnected, "No camera on this device");
    }

    [Register ("android/hardware/camera2/CameraDevice", DoNotGenerateAcw = true)]
    public abstract class CameraDevice : Java.Lang.Object
    {
        protected CameraDevice ()
        {
        }

        public abstract string Id { get; }
        public abstract CaptureRequest.Builder CreateCaptureRequest (CameraTemplate templateType);
        public abstract void CreateCaptureSession (IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler);
        public abstract void Close ();

        [Register ("android/hardware/camera2/CameraDevice$StateCallback", DoNotGenerateAcw = true)]
        public abstract class StateCallback : Java.Lang.Object
        {
            protected StateCallback () { }
            protected StateCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

            public abstract void OnOpened (CameraDevice camera);
            public abstract void OnDisconnected (CameraDevice camera);
            public abstract void OnError (CameraDevice camera, [GeneratedEnum] CameraError error);
            public virtual void OnClosed (CameraDevice camera) { }
        }
    }

    [Register ("android/hardware/camera2/CameraCaptureSession", DoNotGenerateAcw = true)]
    public abstract class CameraCaptureSession : Java.Lang.Object
    {
        protected CameraCaptureSession ()
        {
        }

        public abstract CameraDevice Device { get; }
        public abstract int Capture (CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract int SetRepeatingRequest (CaptureRequest request, CaptureCallback listener, Handler handler);
        public abstract void StopRepeating ();
        public abstract void AbortCaptures ();
        public abstract void Close ();

        [Register ("android/hardware/camera2/CameraCaptureSession$StateCallback", DoNotGenerateAcw = true)]
        public abstract class StateCallback : Java.Lang.Object
        {
            protected StateCallback () { }
            protected StateCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

            public abstract void OnConfigured (CameraCaptureSession session);
            public abstract void OnConfigureFailed (CameraCaptureSession session);
            public virtual void OnClosed (CameraCaptureSession session) { }
            public virtual void OnActive (CameraCaptureSession session) { }
            public virtual void OnReady (CameraCaptureSession session) { }
        }

        [Register ("android/hardware/camera2/CameraCaptureSession$CaptureCallback", DoNotGenerateAcw = true)]
        public abstract class CaptureCallback : Java.Lang.Object
        {
            protected CaptureCallback () { }
            protected CaptureCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

            public virtual void OnCaptureStarted (CameraCaptureSession session, CaptureRequest request, long timestamp, long frameNumber) { }
            public virtual void OnCaptureProgressed (CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult) { }
            public virtual void OnCaptureCompleted (CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result) { }
            public virtual void OnCaptureFailed (CameraCaptureSession session, CaptureRequest request, CaptureFailure failure) { }
        }
    }

    [Register ("android/hardware/camera2/CaptureFailure", DoNotGenerateAcw = true)]
    public class CaptureFailure : Java.Lang.Object
    {
        public int Reason { get; }
    }

    [Register ("android/hardware/camera2/CaptureRequest", DoNotGenerateAcw = true)]
    public sealed class CaptureRequest : CameraMetadata
    {
        public static readonly Key ControlAfMode = new Key ("android.control.afMode");
        public static readonly Key ControlAfTrigger = new Key ("android.control.afTrigger");
        public static readonly Key ControlAeMode = new Key ("android.control.aeMode");
        public static readonly Key ControlAePrecaptureTrigger = new Key ("android.control.aePrecaptureTrigger");
        public static readonly Key FlashMode = new Key ("android.flash.mode");
        public static readonly Key JpegOrientation = new Key ("android.jpeg.orientation");

        readonly Dictionary<string, Java.Lang.Object> values;

        CaptureRequest (Dictionary<string, Java.Lang.Object> values)
        {
            this.values = values;
        }

        public Java.Lang.Object Get (Key key) => values.TryGetValue (key.Name, out var value) ? value : null;

        [Register ("android/hardware/camera2/CaptureRequest$Key", DoNotGenerateAcw = true)]
        public sealed class Key : Java.Lang.Object
        {
            internal Key (string name) { Name = name; }
            public string Name { get; }
        }

        [Register ("android/hardware/camera2/CaptureRequest$Builder", DoNotGenerateAcw = true)]
        public sealed class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, Java.Lang.Object> values = new Dictionary<string, Java.Lang.Object> ();
            readonly List<Surface> targets = new List<Surface> ();

            internal Builder ()
            {
            }

            public void Set (Key key, Java.Lang.Object value) => values [key.Name] = value;
            public Java.Lang.Object Get (Key key) => values.TryGetValue (key.Name, out var value) ? value : null;
            public void AddTarget (Surface outputTarget) => targets.Add (outputTarget);
            public void RemoveTarget (Surface outputTarget) => targets.Remove (outputTarget);
            public CaptureRequest Build () => new CaptureRequest (new Dictionary<string, Java.Lang.Object> (values));
        }
    }

    [Register ("android/hardware/camera2/CaptureResult", DoNotGenerateAcw = true)]
    public class CaptureResult : CameraMetadata
    {
        public static readonly Key ControlAfState = new Key ("android.control.afState");
        public static readonly Key ControlAeState = new Key ("android.control.aeState");

        internal CaptureResult ()
        {
        }

        public Java.Lang.Object Get (Key key) => null;
        public CaptureRequest Request => null;
        public long FrameNumber => 0;

        [Register ("android/hardware/camera2/CaptureResult$Key", DoNotGenerateAcw = true)]
        public sealed class Key : Java.Lang.Object
        {
            internal Key (string name) { Name = name; }
            public string Name { get; }
        }
    }

    [Register ("android/hardware/camera2/TotalCaptureResult", DoNotGenerateAcw = true)]
    public sealed class TotalCaptureResult : CaptureResult
    {
        internal TotalCaptureResult ()
        {
        }
    }
}

namespace Android.Hardware.Camera2.Params
{
    [Register ("android/hardware/camera2/params/StreamConfigurationMap", DoNotGenerateAcw = true)]
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        internal StreamConfigurationMap ()
        {
        }

        public Android.Util.Size[] GetOutputSizes (int format) => new Android.Util.Size [0];
        public Android.Util.Size[] GetOutputSizes (Java.Lang.Class klass) => new Android.Util.Size [0];
    }
}

namespace Android.Util
{
    [Register ("android/util/Size", DoNotGenerateAcw = true)]
    public sealed class Size : Java.Lang.Object
    {
        public Size (int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
        public override string ToString () => Width + "x" + Height;
        public override bool Equals (object obj) => obj is Size other && other.Width == Width && other.Height == Height;
        public override int GetHashCode () => Width * 31 + Height;
    }
}
