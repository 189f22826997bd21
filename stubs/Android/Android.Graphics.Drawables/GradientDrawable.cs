// Stands in for Mono.Android's Android.Graphics.Drawables.GradientDrawable and ShapeDrawable, and
// Android.Graphics.Drawables.Shapes (shape drawables); they keep their settings and draw nothing.
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    [Register ("android/graphics/drawable/GradientDrawable", DoNotGenerateAcw = true)]
    public class GradientDrawable : Drawable
    {
        public GradientDrawable () { }

        public GradientDrawable (Orientation orientation, int[] colors)
        {
            GradientOrientation = orientation;
            Colors = colors;
        }

        public Orientation GradientOrientation { get; set; }
        public int[] Colors { get; private set; }
        public ColorStateList ColorList { get; private set; }
        public int StrokeWidth { get; private set; }
        public ColorStateList StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }
        public float[] CornerRadii { get; private set; }
        public ShapeType Shape { get; private set; }

        public void SetColor (int argb) => ColorList = ColorStateList.ValueOf (new Color (argb));
        public void SetColor (ColorStateList colorStateList) => ColorList = colorStateList;
        public void SetColors (int[] colors) => Colors = colors;
        public void SetStroke (int width, int color) { StrokeWidth = width; StrokeColor = ColorStateList.ValueOf (new Color (color)); }
        public void SetStroke (int width, ColorStateList colorStateList) { StrokeWidth = width; StrokeColor = colorStateList; }
        /// <summary>
        /// The dash width and gap are ignored here, where Android strokes with dashes.
        /// </summary>
        public void SetStroke (int width, int color, float dashWidth, float dashGap) => SetStroke (width, color);
        public void SetCornerRadius (float radius) => CornerRadius = radius;
        public void SetCornerRadii (float[] radii) => CornerRadii = radii;
        public void SetShape (ShapeType shape) => Shape = shape;
        /// <summary>
        /// The size is dropped here, so IntrinsicWidth and IntrinsicHeight stay -1; Android reports
        /// the set size as the intrinsic size.
        /// </summary>
        public void SetSize (int width, int height) { }

        public enum Orientation
        {
            TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr,
        }
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    [Register ("android/graphics/drawable/ShapeDrawable", DoNotGenerateAcw = true)]
    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable () { }
        public ShapeDrawable (Shapes.Shape s) { Shape = s; }
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint ();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    [Register ("android/graphics/drawable/shapes/Shape", DoNotGenerateAcw = true)]
    public abstract class Shape : Java.Lang.Object
    {
        public float Width { get; private set; }
        public float Height { get; private set; }
        public void Resize (float width, float height) { Width = width; Height = height; }
        public abstract void Draw (Canvas canvas, Paint paint);
    }

    [Register ("android/graphics/drawable/shapes/RectShape", DoNotGenerateAcw = true)]
    public class RectShape : Shape
    {
        public override void Draw (Canvas canvas, Paint paint) { }
    }

    [Register ("android/graphics/drawable/shapes/OvalShape", DoNotGenerateAcw = true)]
    public class OvalShape : RectShape
    {
    }

    [Register ("android/graphics/drawable/shapes/RoundRectShape", DoNotGenerateAcw = true)]
    public class RoundRectShape : RectShape
    {
        /// <summary>
        /// The radii and inset are discarded here, where Android keeps them to shape the outline.
        /// </summary>
        public RoundRectShape (float[] outerRadii, RectF inset, float[] innerRadii) { }
    }
}
