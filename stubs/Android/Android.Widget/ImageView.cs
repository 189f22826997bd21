// Stands in for Mono.Android's Android.Widget.ImageView and ImageButton (views showing an image).
// Plain: they keep the image they are given and measure to its size.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    [Register ("android/widget/ImageView", DoNotGenerateAcw = true)]
    public class ImageView : View
    {
        public ImageView (Context context) : base (context) { }
        public ImageView (Context context, IAttributeSet attrs) : base (context, attrs) { ReadAttributes (attrs as LayoutAttributeSet); }
        public ImageView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { ReadAttributes (attrs as LayoutAttributeSet); }
        protected ImageView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

        /// <summary>A layout file's android:src, read as a device's ImageView constructor reads it.</summary>
        void ReadAttributes (LayoutAttributeSet attrs)
        {
            int src = attrs?.Reference ("src") ?? 0;
            if (src != 0) {
                Drawable = Resources.GetDrawable (src);
                ImageResourceId = src;
            }
        }

        public Drawable Drawable { get; private set; }
        public int ImageResourceId { get; private set; }
        public Android.Net.Uri ImageUri { get; private set; }
        public Bitmap ImageBitmap => (Drawable as BitmapDrawable)?.Bitmap;
        public ScaleType GetScaleType () => scaleType;
        /// <summary>
        /// Null is stored here, whereas Android's ImageView throws NullPointerException for a null
        /// scale type.
        /// </summary>
        public void SetScaleType (ScaleType scaleType) => this.scaleType = scaleType;
        ScaleType scaleType = ScaleType.FitCenter;
        public bool AdjustViewBounds { get; set; }
        public int ImageAlpha { get; set; } = 255;
        public Matrix ImageMatrix { get; set; } = new Matrix ();
        public ColorFilter ColorFilter { get; private set; }
        public Android.Content.Res.ColorStateList ImageTintList { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public bool CropToPadding { get; set; }

        /// <summary>As large as its picture (and padding), within what its parent gives.</summary>
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            // AdjustViewBounds, MaxWidth and MaxHeight are ignored here, though Android's
            // ImageView uses them when sizing itself.
            int width = PaddingLeft + PaddingRight + Math.Max (0, Drawable?.IntrinsicWidth ?? 0);
            int height = PaddingTop + PaddingBottom + Math.Max (0, Drawable?.IntrinsicHeight ?? 0);
            SetMeasuredDimension (ResolveSize (Math.Max (width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize (Math.Max (height, SuggestedMinimumHeight), heightMeasureSpec));
        }

        /// <summary>As on a device, the picture is a bitmap drawable, with no bitmap when it is cleared.</summary>
        public virtual void SetImageBitmap (Bitmap bm) { Drawable = new BitmapDrawable (bm); ImageResourceId = 0; }
        /// <summary>
        /// These setters leave ImageUri as it was, and SetImageURI leaves ImageResourceId as it
        /// was, whereas Android's ImageView clears the URI and the resource whenever another image
        /// source is set.
        /// </summary>
        public virtual void SetImageDrawable (Drawable drawable) { Drawable = drawable; ImageResourceId = 0; }
        public virtual void SetImageResource (int resId) { Drawable = resId == 0 ? null : Resources.GetDrawable (resId); ImageResourceId = resId; }
        public virtual void SetImageURI (Android.Net.Uri uri) { ImageUri = uri; Drawable = uri == null ? null : Drawable.CreateFromPath (uri.Path); }
        public void SetColorFilter (ColorFilter cf) => ColorFilter = cf;
        public void SetColorFilter (Color color) => ColorFilter = new PorterDuffColorFilter (color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter (Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter (color, mode);
        public void ClearColorFilter () => ColorFilter = null;
        /// <summary>
        /// The value is stored unmasked, while Android keeps only its low eight bits.
        /// </summary>
        public void SetImageAlpha (int alpha) => ImageAlpha = alpha;

        [Register ("android/widget/ImageView$ScaleType", DoNotGenerateAcw = true)]
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Center = new ScaleType ("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType ("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType ("CENTER_INSIDE");
            public static readonly ScaleType FitCenter = new ScaleType ("FIT_CENTER");
            public static readonly ScaleType FitEnd = new ScaleType ("FIT_END");
            public static readonly ScaleType FitStart = new ScaleType ("FIT_START");
            public static readonly ScaleType FitXy = new ScaleType ("FIT_XY");
            public static readonly ScaleType Matrix = new ScaleType ("MATRIX");

            readonly string name;
            ScaleType (string name) { this.name = name; }
            public override string ToString () => name;
        }
    }

    [Register ("android/widget/ImageButton", DoNotGenerateAcw = true)]
    public class ImageButton : ImageView
    {
        public ImageButton (Context context) : base (context) { Clickable = true; Focusable = true; }
        public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs) { Clickable = true; Focusable = true; }
        public ImageButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }
        protected ImageButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }
}
