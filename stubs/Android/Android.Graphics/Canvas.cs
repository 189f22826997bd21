// Stands in for Mono.Android's Android.Graphics.Canvas, Paint and Matrix (2D drawing). Plain: a
// canvas over a bitmap fills it for DrawColor and keeps its transform state; other drawing does nothing.
using System;
using Android.Runtime;

namespace Android.Graphics
{
    [Register ("android/graphics/Canvas", DoNotGenerateAcw = true)]
    public class Canvas : Java.Lang.Object
    {
        int saveCount = 1;

        public Canvas ()
        {
        }

        public Canvas (Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        protected Canvas (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        internal Bitmap Bitmap { get; private set; }
        public int Width => Bitmap?.Width ?? 0;
        public int Height => Bitmap?.Height ?? 0;
        public int SaveCount => saveCount;
        /// <summary>
        /// Translate, Scale, Rotate and Concat leave this matrix untouched here, while on Android
        /// those calls change the canvas matrix.
        /// </summary>
        public Matrix Matrix { get; set; } = new Matrix ();

        public void SetBitmap (Bitmap bitmap) => Bitmap = bitmap;
        public int Save () => saveCount++;
        public void Restore () { if (saveCount > 1) saveCount--; }
        /// <summary>
        /// A count above the current one raises SaveCount here; Android only restores downward and
        /// leaves the count as it is.
        /// </summary>
        public void RestoreToCount (int count) => saveCount = Math.Max (1, count);
        public void Translate (float dx, float dy) { }
        public void Scale (float sx, float sy) { }
        public void Scale (float sx, float sy, float px, float py) { }
        public void Rotate (float degrees) { }
        public void Rotate (float degrees, float px, float py) { }
        public void Concat (Matrix matrix) { }
        /// <summary>
        /// The clip calls always return true here; Android returns false once the clip becomes
        /// empty.
        /// </summary>
        public bool ClipRect (Rect rect) => true;
        public bool ClipRect (RectF rect) => true;
        public bool ClipRect (float left, float top, float right, float bottom) => true;
        public bool ClipRect (int left, int top, int right, int bottom) => true;
        public bool ClipPath (Path path) => true;

        public void DrawColor (Color color)
        {
            // Every pixel is replaced by the color here, where Android blends it over the existing
            // pixels with SrcOver, so a translucent color gives different pixels.
            Bitmap?.EraseColor (color);
        }

        public void DrawColor (Color color, PorterDuff.Mode mode) => DrawColor (color);
        public void DrawRGB (int r, int g, int b) => DrawColor (Color.Rgb (r, g, b));
        public void DrawARGB (int a, int r, int g, int b) => DrawColor (Color.Argb (a, r, g, b));
        public void DrawBitmap (Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawBitmap (Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
        public void DrawBitmap (Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
        public void DrawBitmap (Bitmap bitmap, Matrix matrix, Paint paint) { }
        public void DrawRect (Rect r, Paint paint) { }
        public void DrawRect (RectF rect, Paint paint) { }
        public void DrawRect (float left, float top, float right, float bottom, Paint paint) { }
        public void DrawRoundRect (RectF rect, float rx, float ry, Paint paint) { }
        public void DrawCircle (float cx, float cy, float radius, Paint paint) { }
        public void DrawOval (RectF oval, Paint paint) { }
        public void DrawArc (RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
        public void DrawLine (float startX, float startY, float stopX, float stopY, Paint paint) { }
        public void DrawLines (float[] pts, Paint paint) { }
        public void DrawPoint (float x, float y, Paint paint) { }
        public void DrawPath (Path path, Paint paint) { }
        public void DrawText (string text, float x, float y, Paint paint) { }
        public void DrawText (char[] text, int index, int count, float x, float y, Paint paint) { }
        public void DrawPaint (Paint paint) { }
    }

    [Register ("android/graphics/Matrix", DoNotGenerateAcw = true)]
    public class Matrix : Java.Lang.Object
    {
        public const int MscaleX = 0;
        public const int MskewX = 1;
        public const int MtransX = 2;
        public const int MskewY = 3;
        public const int MscaleY = 4;
        public const int MtransY = 5;
        public const int Mpersp0 = 6;
        public const int Mpersp1 = 7;
        public const int Mpersp2 = 8;

        readonly float[] values = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        /// <summary>Sets inverse to the inverse of this affine matrix; false when it has none.</summary>
        public bool Invert (Matrix inverse)
        {
            // Only the affine part is inverted here; Android inverts the full 3x3 matrix,
            // perspective entries included.
            float a = values [0], b = values [1], c = values [2], d = values [3], e = values [4], f = values [5];
            float det = a * e - b * d;
            if (det == 0)
                return false;
            inverse.SetValues (new [] { e / det, -b / det, (b * f - c * e) / det, -d / det, a / det, (c * d - a * f) / det, 0, 0, 1 });
            return true;
        }

        public Matrix () { }
        public Matrix (Matrix src) { if (src != null) Array.Copy (src.values, values, 9); }

        public bool IsIdentity => values [0] == 1 && values [1] == 0 && values [2] == 0 && values [3] == 0 && values [4] == 1 && values [5] == 0;
        public void Reset () { Array.Clear (values, 0, 9); values [0] = values [4] = values [8] = 1; }
        public void Set (Matrix src) { if (src == null) Reset (); else Array.Copy (src.values, values, 9); }
        public void GetValues (float[] values) => Array.Copy (this.values, values, 9);
        public void SetValues (float[] values) => Array.Copy (values, this.values, 9);
        public void SetScale (float sx, float sy) { Reset (); values [0] = sx; values [4] = sy; }
        public void SetScale (float sx, float sy, float px, float py) { Reset (); PostScale (sx, sy, px, py); }
        public void SetTranslate (float dx, float dy) { Reset (); values [2] = dx; values [5] = dy; }
        public void SetRotate (float degrees) { Reset (); PostRotate (degrees); }
        public void SetRotate (float degrees, float px, float py) { Reset (); PostRotate (degrees, px, py); }
        public bool PostScale (float sx, float sy) => Post (sx, 0, 0, 0, sy, 0);
        public bool PostScale (float sx, float sy, float px, float py) => Post (sx, 0, px - sx * px, 0, sy, py - sy * py);
        public bool PostTranslate (float dx, float dy) => Post (1, 0, dx, 0, 1, dy);
        public bool PostRotate (float degrees) => PostRotate (degrees, 0, 0);
        public bool PostRotate (float degrees, float px, float py)
        {
            double r = degrees * Math.PI / 180;
            float c = (float) Math.Cos (r), s = (float) Math.Sin (r);
            return Post (c, -s, px - c * px + s * py, s, c, py - s * px - c * py);
        }
        public bool PreScale (float sx, float sy) => Pre (sx, 0, 0, 0, sy, 0);
        public bool PreTranslate (float dx, float dy) => Pre (1, 0, dx, 0, 1, dy);
        public bool PreRotate (float degrees)
        {
            double r = degrees * Math.PI / 180;
            float c = (float) Math.Cos (r), s = (float) Math.Sin (r);
            return Pre (c, -s, 0, s, c, 0);
        }

        /// <summary>
        /// Points are mapped with no perspective divide here, unlike Android's mapPoints.
        /// </summary>
        public void MapPoints (float[] pts)
        {
            for (int i = 0; i + 1 < pts.Length; i += 2) {
                float x = pts [i], y = pts [i + 1];
                pts [i] = values [0] * x + values [1] * y + values [2];
                pts [i + 1] = values [3] * x + values [4] * y + values [5];
            }
        }

        /// <summary>
        /// Only two corners are mapped and true is always returned here. Android maps all four
        /// corners and returns false for a matrix that does not keep rectangles, so rotating
        /// (0,0,2,2) by 45° about the origin gives (0,0,0,2.83) here but (-1.41,0,1.41,2.83) on
        /// Android.
        /// </summary>
        public bool MapRect (RectF rect)
        {
            var pts = new [] { rect.Left, rect.Top, rect.Right, rect.Bottom };
            MapPoints (pts);
            rect.Set (Math.Min (pts [0], pts [2]), Math.Min (pts [1], pts [3]), Math.Max (pts [0], pts [2]), Math.Max (pts [1], pts [3]));
            return true;
        }

        bool Post (float a, float b, float c, float d, float e, float f)
        {
            Multiply (new [] { a, b, c, d, e, f, 0, 0, 1 }, (float[]) values.Clone ());
            return true;
        }

        bool Pre (float a, float b, float c, float d, float e, float f)
        {
            Multiply ((float[]) values.Clone (), new [] { a, b, c, d, e, f, 0, 0, 1 });
            return true;
        }

        void Multiply (float[] left, float[] right)
        {
            for (int row = 0; row < 3; row++)
                for (int col = 0; col < 3; col++)
                    values [row * 3 + col] = left [row * 3] * right [col] + left [row * 3 + 1] * right [3 + col] + left [row * 3 + 2] * right [6 + col];
        }
    }

    [Register ("android/graphics/Path", DoNotGenerateAcw = true)]
    public class Path : Java.Lang.Object
    {
        public bool IsEmpty { get; private set; } = true;
        public void Reset () => IsEmpty = true;
        public void MoveTo (float x, float y) => IsEmpty = false;
        public void LineTo (float x, float y) => IsEmpty = false;
        public void QuadTo (float x1, float y1, float x2, float y2) => IsEmpty = false;
        public void CubicTo (float x1, float y1, float x2, float y2, float x3, float y3) => IsEmpty = false;
        public void Close () { }
        public void RMoveTo (float dx, float dy) => IsEmpty = false;
        public void RLineTo (float dx, float dy) => IsEmpty = false;
        public void ArcTo (RectF oval, float startAngle, float sweepAngle) => IsEmpty = false;
        public void ArcTo (RectF oval, float startAngle, float sweepAngle, bool forceMoveTo) => IsEmpty = false;
        public void AddCircle (float x, float y, float radius, Direction dir) => IsEmpty = false;
        public void AddRect (RectF rect, Direction dir) => IsEmpty = false;
        public void AddRoundRect (RectF rect, float rx, float ry, Direction dir) => IsEmpty = false;

        [Register ("android/graphics/Path$Direction", DoNotGenerateAcw = true)]
        public sealed class Direction : Java.Lang.Object
        {
            public static readonly Direction Cw = new Direction ();
            public static readonly Direction Ccw = new Direction ();
        }
    }

    [Register ("android/graphics/Paint", DoNotGenerateAcw = true)]
    public class Paint : Java.Lang.Object
    {
        public Paint () { }
        public Paint (PaintFlags flags) { Flags = flags; }
        /// <summary>
        /// Only these four values are copied here; Android's Paint(Paint) copies every attribute,
        /// including style, typeface and shader.
        /// </summary>
        public Paint (Paint paint) { if (paint != null) { Color = paint.Color; StrokeWidth = paint.StrokeWidth; TextSize = paint.TextSize; Flags = paint.Flags; } }

        public Color Color { get; set; } = Color.Black;
        public int Alpha { get => Color.A; set => Color = Color.Argb (value, Color.R, Color.G, Color.B); }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;
        /// <summary>The recommended line spacing for the text size.</summary>
        public float FontSpacing => TextSize * 1.17f;
        public PaintFlags Flags { get; set; }
        public bool AntiAlias { get => (Flags & PaintFlags.AntiAlias) != 0; set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        /// <summary>
        /// PaintStyle, StrokeJoin, StrokeCap and TextAlign start as null here, while a new Android
        /// Paint has Fill, Miter, Butt and Left.
        /// </summary>
        public Style PaintStyle { get; private set; }
        public ColorFilter ColorFilter { get; set; }
        public Typeface Typeface { get; private set; }

        /// <summary>
        /// Dither, FilterBitmap, UnderlineText and FakeBoldText are kept apart from Flags here; on
        /// Android they set the matching PaintFlags bits.
        /// </summary>
        public bool Dither { get; set; }
        public bool FilterBitmap { get; set; }
        public Join StrokeJoin { get; set; }
        public Cap StrokeCap { get; set; }
        public PathEffect PathEffect { get; private set; }
        public Shader Shader { get; private set; }
        public Align TextAlign { get; set; }
        public bool UnderlineText { get; set; }
        public bool FakeBoldText { get; set; }
        public PathEffect SetPathEffect (PathEffect effect) => PathEffect = effect;
        public Shader SetShader (Shader shader) => Shader = shader;
        public void SetShadowLayer (float radius, float dx, float dy, Color shadowColor) { }
        public void ClearShadowLayer () { }
        public void SetStyle (Style style) => PaintStyle = style;
        public Typeface SetTypeface (Typeface typeface) => Typeface = typeface;
        public void SetARGB (int a, int r, int g, int b) => Color = Color.Argb (a, r, g, b);
        /// <summary>
        /// Each char counts as half the text size here, so five chars at size 12 measure 30;
        /// Android sums the glyph advances instead.
        /// </summary>
        public float MeasureText (string text) => (text?.Length ?? 0) * TextSize * 0.5f;
        public void GetTextBounds (string text, int start, int end, Rect bounds) => bounds.Set (0, (int) -TextSize, (int) ((end - start) * TextSize * 0.5f), 0);

        [Register ("android/graphics/Paint$Join", DoNotGenerateAcw = true)]
        public sealed class Join : Java.Lang.Object
        {
            public static readonly Join Miter = new Join ();
            public static readonly Join Round = new Join ();
            public static readonly Join Bevel = new Join ();
        }

        [Register ("android/graphics/Paint$Cap", DoNotGenerateAcw = true)]
        public sealed class Cap : Java.Lang.Object
        {
            public static readonly Cap Butt = new Cap ();
            public static readonly Cap Round = new Cap ();
            public static readonly Cap Square = new Cap ();
        }

        [Register ("android/graphics/Paint$Align", DoNotGenerateAcw = true)]
        public sealed class Align : Java.Lang.Object
        {
            public static readonly Align Left = new Align ();
            public static readonly Align Center = new Align ();
            public static readonly Align Right = new Align ();
        }

        [Register ("android/graphics/Paint$Style", DoNotGenerateAcw = true)]
        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style ();
            public static readonly Style Stroke = new Style ();
            public static readonly Style FillAndStroke = new Style ();
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32,
        LinearText = 64,
        SubpixelText = 128,
    }

    [Register ("android/graphics/Shader", DoNotGenerateAcw = true)]
    public class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp, Repeat, Mirror,
        }
    }

    [Register ("android/graphics/LinearGradient", DoNotGenerateAcw = true)]
    public class LinearGradient : Shader
    {
        public LinearGradient (float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile) { }
        public LinearGradient (float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile) { }
    }

    [Register ("android/graphics/Typeface", DoNotGenerateAcw = true)]
    public class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface (TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface (TypefaceStyle.Bold);
        public static readonly Typeface SansSerif = new Typeface (TypefaceStyle.Normal);
        public static readonly Typeface Serif = new Typeface (TypefaceStyle.Normal);
        public static readonly Typeface Monospace = new Typeface (TypefaceStyle.Normal);

        Typeface (TypefaceStyle style) { Style = style; }

        public TypefaceStyle Style { get; }
        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
        public bool IsItalic => (Style & TypefaceStyle.Italic) != 0;

        /// <summary>
        /// The family, file and asset are ignored here, so typefaces differ only in style; Android
        /// loads the named font.
        /// </summary>
        public static Typeface Create (Typeface family, TypefaceStyle style) => new Typeface (style);
        public static Typeface Create (string familyName, TypefaceStyle style) => new Typeface (style);
        public static Typeface CreateFromAsset (Android.Content.Res.AssetManager mgr, string path) => new Typeface (TypefaceStyle.Normal);
        public static Typeface CreateFromFile (string path) => new Typeface (TypefaceStyle.Normal);
        public static Typeface DefaultFromStyle (TypefaceStyle style) => new Typeface (style);
    }

    [Flags]
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }
}
