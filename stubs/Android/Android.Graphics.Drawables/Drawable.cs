// Stands in for Mono.Android's Android.Graphics.Drawables.Drawable, ColorDrawable and BitmapDrawable
// (things that can be drawn). Plain: they keep their settings and draw nothing.
using System;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register ("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable ()
        {
        }

        protected Drawable (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public Rect Bounds { get; set; } = new Rect ();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int Alpha { get; set; } = 255;
        public int Level { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public ColorFilter ColorFilter { get; private set; }
        public Callback CallbackValue { get; set; }

        public void SetBounds (int left, int top, int right, int bottom) => Bounds = new Rect (left, top, right, bottom);
        public virtual void Draw (Canvas canvas) { }
        public virtual void SetAlpha (int alpha) => Alpha = alpha;
        public virtual void SetColorFilter (ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter (Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter (color, mode);
        public void ClearColorFilter () => ColorFilter = null;
        public virtual void SetTint (int tintColor) { }
        public virtual void SetTintList (Android.Content.Res.ColorStateList tint) { }
        /// <summary>
        /// This always returns true here. Android's Drawable returns true only when the level
        /// changed and onLevelChange reports a change, so the base class gives false.
        /// </summary>
        public bool SetLevel (int level) { Level = level; return true; }
        public virtual bool SetVisible (bool visible, bool restart) { bool changed = IsVisible != visible; IsVisible = visible; return changed; }
        public virtual Drawable Mutate () => this;
        public void InvalidateSelf () { }
        public virtual int Opacity => -3;

        public static Drawable CreateFromPath (string pathName) => System.IO.File.Exists (pathName) ? new BitmapDrawable (BitmapFactory.DecodeFile (pathName)) : null;

        public static Drawable CreateFromStream (System.IO.Stream stream, string srcName) => new BitmapDrawable (BitmapFactory.DecodeStream (stream));

        public interface Callback : IJavaObject
        {
        }
    }

    [Register ("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw = true)]
    public class ColorDrawable : Drawable
    {
        public ColorDrawable ()
        {
        }

        public ColorDrawable (Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    [Register ("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable ()
        {
        }

        public BitmapDrawable (Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable (Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable (Android.Content.Res.Resources res, System.IO.Stream @is)
        {
            Bitmap = BitmapFactory.DecodeStream (@is);
        }

        public Bitmap Bitmap { get; }
        /// <summary>
        /// This is the raw bitmap width here, where Android's BitmapDrawable scales it to the
        /// target display density; IntrinsicHeight does the same with the height.
        /// </summary>
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
}
