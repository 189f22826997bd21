// Stands in for Mono.Android's Android.Widget.PopupWindow (a floating window over the screen).
// Plain: showing and dismissing only change its state and run its dismiss listener.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/PopupWindow", DoNotGenerateAcw = true)]
    public class PopupWindow : Java.Lang.Object
    {
        IOnDismissListener dismissListener;

        public PopupWindow () { }
        public PopupWindow (Context context) { }
        public PopupWindow (Context context, IAttributeSet attrs) { }
        public PopupWindow (View contentView) { ContentView = contentView; }
        public PopupWindow (int width, int height) { Width = width; Height = height; }
        public PopupWindow (View contentView, int width, int height) : this (contentView, width, height, false) { }

        public PopupWindow (View contentView, int width, int height, bool focusable)
        {
            ContentView = contentView;
            Width = width;
            Height = height;
            Focusable = focusable;
        }

        protected PopupWindow (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Focusable { get; set; }
        public bool Touchable { get; set; } = true;
        public bool OutsideTouchable { get; set; }
        public bool IsShowing { get; private set; }
        public SoftInput SoftInputMode { get; set; }
        public int AnimationStyle { get; set; }
        public Drawable Background { get; private set; }
        public float Elevation { get; set; }
        public bool ClippingEnabled { get; set; } = true;
        public View AnchorView { get; private set; }
        public event EventHandler DismissEvent;

        public void SetBackgroundDrawable (Drawable background) => Background = background;
        public void SetOnDismissListener (IOnDismissListener onDismissListener) => dismissListener = onDismissListener;
        /// <summary>
        /// Ignored here; Android passes the popup's touch events to this listener first.
        /// </summary>
        public void SetTouchInterceptor (View.IOnTouchListener l) { }

        public void ShowAsDropDown (View anchor) => Show (anchor);
        /// <summary>
        /// The offsets and gravity are dropped here, unlike Android, which shifts the popup by xoff
        /// and yoff from the anchor's corner.
        /// </summary>
        public void ShowAsDropDown (View anchor, int xoff, int yoff) => Show (anchor);
        public void ShowAsDropDown (View anchor, int xoff, int yoff, GravityFlags gravity) => Show (anchor);
        /// <summary>
        /// Gravity, x and y are dropped here and the parent is kept as AnchorView; Android places
        /// the window at those coordinates in the parent's window.
        /// </summary>
        public void ShowAtLocation (View parent, GravityFlags gravity, int x, int y) => Show (parent);
        public void Update () { }
        public void Update (int width, int height) { Width = width; Height = height; }
        public void Update (View anchor, int width, int height) { AnchorView = anchor; Width = width; Height = height; }
        public void Update (int x, int y, int width, int height) { Width = width; Height = height; }

        void Show (View anchor)
        {
            AnchorView = anchor;
            IsShowing = true;
        }

        public void Dismiss ()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            dismissListener?.OnDismiss ();
            DismissEvent?.Invoke (this, EventArgs.Empty);
        }

        [Register ("android/widget/PopupWindow$OnDismissListener", "", "Android.Widget.PopupWindow/IOnDismissListenerInvoker")]
        public interface IOnDismissListener : IJavaObject
        {
            void OnDismiss ();
        }
    }
}
