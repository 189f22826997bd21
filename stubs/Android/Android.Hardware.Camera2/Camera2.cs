// Stands in for Mono.Android's Android.Hardware.Camera2 API: CameraManager, CameraDevice,
// CameraCaptureSession, CaptureRequest, CaptureResult, TotalCaptureResult, CameraCharacteristics,
// CameraAccessException, CameraError and the control enums. Plain: the device has one back camera
// ("0": JPEG sizes 1280x960 and 640x480, preview sizes 1280x720 and 640x480, sensor turned 90
// degrees, no flash). Opening it and configuring a session answer on the given handler; each
// capture reports focus locked and exposure converged, and a capture aimed at an ImageReader's
// surface puts a plain JPEG frame of the reader's size into the reader (a gradient, encoded with
// SkiaSharp). No preview is rendered: a repeating request delivers no frames.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using SkiaSharp;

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

        readonly Dictionary<string, Java.Lang.Object> values;

        internal CameraCharacteristics (Dictionary<string, Java.Lang.Object> values)
        {
            this.values = values;
        }

        public Java.Lang.Object Get (Key key) => values.TryGetValue (key.Name, out var value) ? value : null;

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
        const string BackCameraId = "0";

        internal CameraManager ()
        {
        }

        public string[] GetCameraIdList () => new [] { BackCameraId };

        public CameraCharacteristics GetCameraCharacteristics (string cameraId)
        {
            CheckId (cameraId);
            // Only these four keys are filled. ControlAfAvailableModes and every other key give
            // null from Get, while Android fills in the values each device supports, the AF modes
            // among them.
            return new CameraCharacteristics (new Dictionary<string, Java.Lang.Object> {
                [CameraCharacteristics.LensFacing.Name] = (int) Android.Hardware.Camera2.LensFacing.Back,
                [CameraCharacteristics.SensorOrientation.Name] = 90,
                [CameraCharacteristics.FlashInfoAvailable.Name] = false,
                [CameraCharacteristics.ScalerStreamConfigurationMap.Name] = new Params.StreamConfigurationMap (
                    new [] { new Android.Util.Size (1280, 960), new Android.Util.Size (640, 480) },
                    new [] { new Android.Util.Size (1280, 720), new Android.Util.Size (640, 480) }),
            });
        }

        /// <summary>
        /// No permission or availability check is made, so OnOpened always follows for id "0". On
        /// Android the open can fail instead, with SecurityException, CameraAccessException or an
        /// OnError callback.
        /// </summary>
        public void OpenCamera (string cameraId, CameraDevice.StateCallback callback, Handler handler)
        {
            CheckId (cameraId);
            var device = new PlainCameraDevice (cameraId, callback, handler);
            PlainCameraDevice.Post (handler, () => callback.OnOpened (device));
        }

        public void SetTorchMode (string cameraId, bool enabled)
        {
            CheckId (cameraId);
            throw new IllegalArgumentException ("Camera " + cameraId + " has no flash unit");
        }

        static void CheckId (string cameraId)
        {
            if (cameraId != BackCameraId)
                throw new IllegalArgumentException ("No such camera: " + cameraId);
        }
    }

    /// <summary>The one camera of the device: requests, one session at a time, frames into image readers.</summary>
    sealed class PlainCameraDevice : CameraDevice
    {
        readonly string id;
        readonly StateCallback callback;
        readonly Handler handler;
        PlainCaptureSession session;
        long frameNumber;
        bool closed;

        public PlainCameraDevice (string id, StateCallback callback, Handler handler)
        {
            this.id = id;
            this.callback = callback;
            this.handler = handler;
        }

        public override string Id => id;

        /// <summary>
        /// The template is ignored and the builder starts empty, so Get on any key gives null until
        /// Set. Android fills the builder with the template's defaults.
        /// </summary>
        public override CaptureRequest.Builder CreateCaptureRequest (CameraTemplate templateType)
        {
            CheckOpen ();
            return new CaptureRequest.Builder ();
        }

        /// <summary>
        /// The outputs are never looked at, and OnConfigured always follows. Android checks the
        /// surfaces and can report OnConfigureFailed.
        /// </summary>
        public override void CreateCaptureSession (IList<Surface> outputs, CameraCaptureSession.StateCallback callback, Handler handler)
        {
            CheckOpen ();
            session?.Close ();
            var configured = new PlainCaptureSession (this, callback, handler);
            session = configured;
            Post (handler, () => callback.OnConfigured (configured));
        }

        public override void Close ()
        {
            if (closed)
                return;
            session?.Close ();
            closed = true;
            Post (handler, () => callback.OnClosed (this));
        }

        internal void CheckOpen ()
        {
            if (closed)
                throw new IllegalStateException ("CameraDevice was already closed");
        }

        /// <summary>Takes one frame: its result says focus locked and exposure converged; each image reader among the targets gets a JPEG.</summary>
        internal TotalCaptureResult Shoot (CaptureRequest request)
        {
            long frame;
            lock (this)
                frame = ++frameNumber;
            foreach (var target in request.Targets)
                target.Reader?.Deliver (Frame (target.Reader.Width, target.Reader.Height, frame));
            return new TotalCaptureResult (request, frame, new Dictionary<string, Java.Lang.Object> {
                [CaptureResult.ControlAfState.Name] = (int) ControlAFState.FocusedLocked,
                [CaptureResult.ControlAeState.Name] = (int) ControlAEState.Converged,
            });
        }

        /// <summary>A plain picture: a gradient across the frame whose hue moves with the frame number.</summary>
        static byte[] Frame (int width, int height, long frame)
        {
            var from = SKColor.FromHsl ((frame * 47) % 360, 60, 70);
            var to = SKColor.FromHsl ((frame * 47 + 120) % 360, 60, 30);
            using (var surface = SKSurface.Create (new SKImageInfo (width, height)))
            using (var paint = new SKPaint ()) {
                paint.Shader = SKShader.CreateLinearGradient (new SKPoint (0, 0), new SKPoint (width, height), new [] { from, to }, SKShaderTileMode.Clamp);
                surface.Canvas.DrawRect (0, 0, width, height, paint);
                using (var image = surface.Snapshot ())
                using (var data = image.Encode (SKEncodedImageFormat.Jpeg, 90))
                    return data.ToArray ();
            }
        }

        /// <summary>Runs the callback on the handler, or where it is when none is given.</summary>
        internal static void Post (Handler handler, Action action)
        {
            // With a null handler the action runs at once on the calling thread, before
            // OpenCamera, CreateCaptureSession, Capture or Close returns. Android instead posts to
            // the calling thread's looper and throws if that thread has none.
            if (handler != null)
                handler.Post (action);
            else
                action ();
        }
    }

    sealed class PlainCaptureSession : CameraCaptureSession
    {
        readonly PlainCameraDevice device;
        readonly StateCallback callback;
        readonly Handler handler;
        int sequence;
        bool closed;

        public PlainCaptureSession (PlainCameraDevice device, StateCallback callback, Handler handler)
        {
            this.device = device;
            this.callback = callback;
            this.handler = handler;
        }

        public override CameraDevice Device => device;

        public override int Capture (CaptureRequest request, CaptureCallback listener, Handler handler)
        {
            CheckOpen ();
            // The request is not checked. A request with no targets, or with surfaces outside the
            // session, still succeeds, where Android throws IllegalArgumentException. The JPEG
            // reaches the readers before Capture returns. The start timestamp passed below is
            // always 0, and OnActive and OnReady are never called.
            var result = device.Shoot (request);
            PlainCameraDevice.Post (handler, () => {
                listener?.OnCaptureStarted (this, request, 0, result.FrameNumber);
                listener?.OnCaptureCompleted (this, request, result);
            });
            return ++sequence;
        }

        /// <summary>Kept as the preview request; the plain device renders no preview, so it delivers no frames.</summary>
        public override int SetRepeatingRequest (CaptureRequest request, CaptureCallback listener, Handler handler)
        {
            CheckOpen ();
            return ++sequence;
        }

        public override void StopRepeating () => CheckOpen ();

        public override void AbortCaptures () => CheckOpen ();

        public override void Close ()
        {
            if (closed)
                return;
            closed = true;
            PlainCameraDevice.Post (handler, () => callback.OnClosed (this));
        }

        void CheckOpen ()
        {
            device.CheckOpen ();
            if (closed)
                throw new IllegalStateException ("Session has been closed; further changes are illegal.");
        }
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

        CaptureRequest (Dictionary<string, Java.Lang.Object> values, List<Surface> targets)
        {
            this.values = values;
            Targets = targets;
        }

        internal IList<Surface> Targets { get; }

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
            public CaptureRequest Build () => new CaptureRequest (new Dictionary<string, Java.Lang.Object> (values), new List<Surface> (targets));
        }
    }

    [Register ("android/hardware/camera2/CaptureResult", DoNotGenerateAcw = true)]
    public class CaptureResult : CameraMetadata
    {
        public static readonly Key ControlAfState = new Key ("android.control.afState");
        public static readonly Key ControlAeState = new Key ("android.control.aeState");

        readonly Dictionary<string, Java.Lang.Object> values;

        internal CaptureResult (CaptureRequest request, long frameNumber, Dictionary<string, Java.Lang.Object> values)
        {
            Request = request;
            FrameNumber = frameNumber;
            this.values = values;
        }

        public Java.Lang.Object Get (Key key) => values.TryGetValue (key.Name, out var value) ? value : null;
        public CaptureRequest Request { get; }
        public long FrameNumber { get; }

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
        internal TotalCaptureResult (CaptureRequest request, long frameNumber, Dictionary<string, Java.Lang.Object> values)
            : base (request, frameNumber, values)
        {
        }
    }
}

namespace Android.Hardware.Camera2.Params
{
    [Register ("android/hardware/camera2/params/StreamConfigurationMap", DoNotGenerateAcw = true)]
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        readonly Android.Util.Size[] jpegSizes;
        readonly Android.Util.Size[] previewSizes;

        internal StreamConfigurationMap (Android.Util.Size[] jpegSizes, Android.Util.Size[] previewSizes)
        {
            this.jpegSizes = jpegSizes;
            this.previewSizes = previewSizes;
        }

        /// <summary>The sizes of JPEG frames; other formats have none.</summary>
        public Android.Util.Size[] GetOutputSizes (int format) => format == (int) Android.Graphics.ImageFormatType.Jpeg ? (Android.Util.Size[]) jpegSizes.Clone () : new Android.Util.Size [0];

        /// <summary>The preview sizes, for a SurfaceTexture; other classes have none.</summary>
        public Android.Util.Size[] GetOutputSizes (Java.Lang.Class klass) => klass?.Name == typeof (Android.Graphics.SurfaceTexture).FullName ? (Android.Util.Size[]) previewSizes.Clone () : new Android.Util.Size [0];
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
