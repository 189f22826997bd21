// Stands in for Mono.Android's Android.Views surfaces and gestures: SurfaceView, ISurfaceHolder,
// ISurfaceHolderCallback, Surface, TextureView, GestureDetector, ScaleGestureDetector,
// ViewConfiguration, OrientationEventListener and TouchDelegate. Plain: the host has no screen, so
// nothing is drawn into a surface; a TextureView in a view tree has its surface texture at once, and
// an image reader's surface takes the camera's frames; detectors hand the events the code feeds them to their listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    [Register ("android/view/Surface", DoNotGenerateAcw = true)]
    public class Surface : Java.Lang.Object, Android.OS.IParcelable
    {
        public Surface (SurfaceTexture surfaceTexture) { }
        internal Surface (Android.Media.ImageReader reader) { Reader = reader; }

        /// <summary>The image reader whose surface this is, if any.</summary>
        internal Android.Media.ImageReader Reader { get; }
        public bool IsValid => Reader != null;
        public void Release () { }
    }

    public enum SurfaceType
    {
        Normal = 0,
        Hardware = 1,
        Gpu = 2,
        PushBuffers = 3,
    }

    [Register ("android/view/SurfaceHolder", "", "Android.Views.ISurfaceHolderInvoker")]
    public interface ISurfaceHolder : IJavaObject
    {
        Surface Surface { get; }
        bool IsCreating { get; }
        Rect SurfaceFrame { get; }
        void AddCallback (ISurfaceHolderCallback callback);
        void RemoveCallback (ISurfaceHolderCallback callback);
        void SetType ([GeneratedEnum] SurfaceType type);
        void SetFixedSize (int width, int height);
        void SetKeepScreenOn (bool screenOn);
        Canvas LockCanvas ();
        void UnlockCanvasAndPost (Canvas canvas);
    }

    [Register ("android/view/SurfaceHolder$Callback", "", "Android.Views.ISurfaceHolderCallbackInvoker")]
    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceChanged (ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height);
        void SurfaceCreated (ISurfaceHolder holder);
        void SurfaceDestroyed (ISurfaceHolder holder);
    }

    [Register ("android/view/SurfaceView", DoNotGenerateAcw = true)]
    public class SurfaceView : View
    {
        readonly PlainSurfaceHolder holder = new PlainSurfaceHolder ();

        public SurfaceView (Context context) : base (context) { }
        public SurfaceView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public SurfaceView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected SurfaceView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public ISurfaceHolder Holder => holder;
        public void SetZOrderOnTop (bool onTop) { }
        public void SetZOrderMediaOverlay (bool isMediaOverlay) { }

        sealed class PlainSurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback> ();

            public Surface Surface => null;
            public bool IsCreating => false;
            public Rect SurfaceFrame => new Rect ();
            public void AddCallback (ISurfaceHolderCallback callback) { if (callback != null) callbacks.Add (callback); }
            public void RemoveCallback (ISurfaceHolderCallback callback) => callbacks.Remove (callback);
            public void SetType (SurfaceType type) { }
            public void SetFixedSize (int width, int height) { }
            public void SetKeepScreenOn (bool screenOn) { }
            public Canvas LockCanvas () => null;
            public void UnlockCanvasAndPost (Canvas canvas) { }
        }
    }

    [Register ("android/view/TextureView", DoNotGenerateAcw = true)]
    public class TextureView : View
    {
        public TextureView (Context context) : base (context) { }
        public TextureView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        public TextureView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
        protected TextureView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        SurfaceTexture texture;

        public ISurfaceTextureListener SurfaceTextureListener { get; set; }
        public SurfaceTexture SurfaceTexture => Parent == null ? null : texture ??= new SurfaceTexture (0);
        public bool IsAvailable => SurfaceTexture != null;

        protected override void OnAttachedToWindow ()
        {
            base.OnAttachedToWindow ();
            SurfaceTextureListener?.OnSurfaceTextureAvailable (SurfaceTexture, Width, Height);
        }

        protected override void OnDetachedFromWindow ()
        {
            base.OnDetachedFromWindow ();
            if (texture != null)
                SurfaceTextureListener?.OnSurfaceTextureDestroyed (texture);
            texture = null;
        }
        public Bitmap Bitmap => null;
        public Bitmap GetBitmap (int width, int height) => null;
        public void SetTransform (Matrix transform) { }
        public Matrix GetTransform (Matrix transform) => transform ?? new Matrix ();

        [Register ("android/view/TextureView$SurfaceTextureListener", "", "Android.Views.TextureView/ISurfaceTextureListenerInvoker")]
        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable (SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed (SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged (SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated (SurfaceTexture surface);
        }
    }

    [Register ("android/view/GestureDetector", DoNotGenerateAcw = true)]
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener listener;
        IOnDoubleTapListener doubleTapListener;
        MotionEvent down;

        public GestureDetector (IOnGestureListener listener)
            : this (null, listener)
        {
        }

        public GestureDetector (Context context, IOnGestureListener listener)
        {
            this.listener = listener;
            doubleTapListener = listener as IOnDoubleTapListener;
        }

        public GestureDetector (Context context, IOnGestureListener listener, Android.OS.Handler handler)
            : this (context, listener)
        {
        }

        public bool IsLongpressEnabled { get; set; } = true;
        public void SetOnDoubleTapListener (IOnDoubleTapListener onDoubleTapListener) => doubleTapListener = onDoubleTapListener;

        /// <summary>A down is reported as OnDown; an up at the same place as a single tap; an up elsewhere as a fling; a move as a scroll.</summary>
        public bool OnTouchEvent (MotionEvent ev)
        {
            if (listener == null || ev == null)
                return false;
            switch (ev.ActionMasked) {
            case MotionEventActions.Down:
                down = MotionEvent.Obtain (ev);
                return listener.OnDown (ev);
            case MotionEventActions.Move:
                return down != null && listener.OnScroll (down, ev, down.GetX () - ev.GetX (), down.GetY () - ev.GetY ());
            case MotionEventActions.Up:
                if (down == null)
                    return false;
                bool handled;
                if (Math.Abs (ev.GetX () - down.GetX ()) < 8 && Math.Abs (ev.GetY () - down.GetY ()) < 8) {
                    handled = listener.OnSingleTapUp (ev);
                    handled |= doubleTapListener?.OnSingleTapConfirmed (ev) ?? false;
                } else {
                    long dt = Math.Max (1, ev.EventTime - down.EventTime);
                    handled = listener.OnFling (down, ev, (ev.GetX () - down.GetX ()) * 1000f / dt, (ev.GetY () - down.GetY ()) * 1000f / dt);
                }
                down = null;
                return handled;
            default:
                return false;
            }
        }

        [Register ("android/view/GestureDetector$OnGestureListener", "", "Android.Views.GestureDetector/IOnGestureListenerInvoker")]
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown (MotionEvent e);
            bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress (MotionEvent e);
            bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress (MotionEvent e);
            bool OnSingleTapUp (MotionEvent e);
        }

        [Register ("android/view/GestureDetector$OnDoubleTapListener", "", "Android.Views.GestureDetector/IOnDoubleTapListenerInvoker")]
        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap (MotionEvent e);
            bool OnDoubleTapEvent (MotionEvent e);
            bool OnSingleTapConfirmed (MotionEvent e);
        }

        [Register ("android/view/GestureDetector$SimpleOnGestureListener", DoNotGenerateAcw = true)]
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown (MotionEvent e) => false;
            public virtual bool OnFling (MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress (MotionEvent e) { }
            public virtual bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress (MotionEvent e) { }
            public virtual bool OnSingleTapUp (MotionEvent e) => false;
            public virtual bool OnDoubleTap (MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent (MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed (MotionEvent e) => false;
        }
    }

    [Register ("android/view/ScaleGestureDetector", DoNotGenerateAcw = true)]
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;

        public ScaleGestureDetector (Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        public float ScaleFactor => 1f;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public bool IsInProgress => false;
        public float CurrentSpan => 0f;
        public float PreviousSpan => 0f;

        /// <summary>One pointer only reaches the host, so no pinch is ever seen.</summary>
        public bool OnTouchEvent (MotionEvent e)
        {
            if (e != null) {
                FocusX = e.GetX ();
                FocusY = e.GetY ();
            }
            return true;
        }

        [Register ("android/view/ScaleGestureDetector$OnScaleGestureListener", "", "Android.Views.ScaleGestureDetector/IOnScaleGestureListenerInvoker")]
        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale (ScaleGestureDetector detector);
            bool OnScaleBegin (ScaleGestureDetector detector);
            void OnScaleEnd (ScaleGestureDetector detector);
        }

        [Register ("android/view/ScaleGestureDetector$SimpleOnScaleGestureListener", DoNotGenerateAcw = true)]
        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale (ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin (ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd (ScaleGestureDetector detector) { }
        }
    }

    [Register ("android/view/ViewConfiguration", DoNotGenerateAcw = true)]
    public class ViewConfiguration : Java.Lang.Object
    {
        ViewConfiguration ()
        {
        }

        public static ViewConfiguration Get (Context context) => new ViewConfiguration ();
        public static int TapTimeout => 100;
        public static int DoubleTapTimeout => 300;
        public static int LongPressTimeout => 500;
        public static int JumpTapTimeout => 500;
        public int ScaledTouchSlop => 8;
        public int ScaledDoubleTapSlop => 100;
        public int ScaledMinimumFlingVelocity => 50;
        public int ScaledMaximumFlingVelocity => 8000;
        public int ScaledPagingTouchSlop => 16;
        public bool HasPermanentMenuKey => false;
    }

    [Register ("android/view/OrientationEventListener", DoNotGenerateAcw = true)]
    public abstract class OrientationEventListener : Java.Lang.Object
    {
        public const int OrientationUnknown = -1;

        protected OrientationEventListener (Context context) { }
        protected OrientationEventListener (Context context, Android.Hardware.SensorDelay rate) { }

        public bool CanDetectOrientation () => false;
        public void Enable () { }
        public void Disable () { }
        public abstract void OnOrientationChanged (int orientation);
    }

    [Register ("android/view/TouchDelegate", DoNotGenerateAcw = true)]
    public class TouchDelegate : Java.Lang.Object
    {
        readonly Rect bounds;
        readonly View delegateView;

        public TouchDelegate (Rect bounds, View delegateView)
        {
            this.bounds = bounds;
            this.delegateView = delegateView;
        }

        public virtual bool OnTouchEvent (MotionEvent e) => e != null && bounds.Contains ((int) e.GetX (), (int) e.GetY ()) && delegateView.DispatchTouchEvent (e);
    }
}

namespace Android.Graphics
{
    [Register ("android/graphics/SurfaceTexture", DoNotGenerateAcw = true)]
    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture (int texName) { }
        public void SetDefaultBufferSize (int width, int height) { }
        public void Release () { }
    }

    public enum Format
    {
        Unknown = 0,
        Translucent = -3,
        Transparent = -2,
        Opaque = -1,
        Rgba8888 = 1,
        Rgbx8888 = 2,
        Rgb888 = 3,
        Rgb565 = 4,
    }

    public enum ImageFormatType
    {
        Unknown = 0,
        Rgb565 = 4,
        Nv16 = 16,
        Yuy2 = 20,
        Nv21 = 17,
        Jpeg = 256,
        Yuv420888 = 35,
        Yv12 = 842094169,
    }

    [Register ("android/graphics/YuvImage", DoNotGenerateAcw = true)]
    public class YuvImage : Java.Lang.Object
    {
        public YuvImage (byte[] yuv, ImageFormatType format, int width, int height, int[] strides)
        {
            YuvData = yuv;
            YuvFormat = format;
            Width = width;
            Height = height;
        }

        public byte[] YuvData { get; }
        public ImageFormatType YuvFormat { get; }
        public int Width { get; }
        public int Height { get; }

        /// <summary>Writes the grey (Y) plane of the image as a picture (PNG here; no JPEG encoder is in the host).</summary>
        public bool CompressToJpeg (Rect rectangle, int quality, System.IO.Stream stream)
        {
            var bitmap = Bitmap.CreateBitmap (Math.Max (1, rectangle.Width ()), Math.Max (1, rectangle.Height ()), Bitmap.Config.Argb8888);
            for (int y = 0; y < rectangle.Height (); y++)
                for (int x = 0; x < rectangle.Width (); x++) {
                    int index = (rectangle.Top + y) * Width + rectangle.Left + x;
                    int g = index < YuvData.Length ? YuvData [index] : 0;
                    bitmap.Pixels [y * rectangle.Width () + x] = unchecked ((int) 0xff000000) | (g << 16) | (g << 8) | g;
                }
            return bitmap.Compress (Bitmap.CompressFormat.Png, quality, stream);
        }
    }

    [Register ("android/graphics/DashPathEffect", DoNotGenerateAcw = true)]
    public class DashPathEffect : PathEffect
    {
        public DashPathEffect (float[] intervals, float phase) { }
    }

    [Register ("android/graphics/PathEffect", DoNotGenerateAcw = true)]
    public class PathEffect : Java.Lang.Object
    {
    }
}
