// Stands in for Mono.Android's Android.Gestures.GestureOverlayView (a view recording drawn gestures);
// 002 only imports the namespace. Plain: it keeps its settings.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Gestures
{
    [Register ("android/gesture/GestureOverlayView", DoNotGenerateAcw = true)]
    public class GestureOverlayView : Android.Widget.FrameLayout
    {
        public GestureOverlayView (Context context) : base (context) { }
        public GestureOverlayView (Context context, IAttributeSet attrs) : base (context, attrs) { }
        protected GestureOverlayView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public bool GestureVisible { get; set; } = true;
        public float GestureStrokeWidth { get; set; } = 12f;
    }
}
