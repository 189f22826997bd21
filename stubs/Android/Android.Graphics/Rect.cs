// Stands in for Mono.Android's Android.Graphics.Rect, RectF, Point and PointF (rectangles and points).
using Android.Runtime;

namespace Android.Graphics
{
    [Register ("android/graphics/Rect", DoNotGenerateAcw = true)]
    public sealed class Rect : Java.Lang.Object
    {
        public Rect () { }
        public Rect (int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        /// <summary>
        /// A null r throws NullReferenceException here. Android's Rect(Rect) and RectF(Rect) give
        /// an all-zero rectangle instead.
        /// </summary>
        public Rect (Rect r) : this (r.Left, r.Top, r.Right, r.Bottom) { }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width () => Right - Left;
        public int Height () => Bottom - Top;
        /// <summary>
        /// This divides by 2, which rounds toward zero, where Android's centerX and centerY shift
        /// right and so round down. Left -3 and right 0 give -1 here and -2 on Android.
        /// </summary>
        public int CenterX () => (Left + Right) / 2;
        public int CenterY () => (Top + Bottom) / 2;
        public bool IsEmpty => Left >= Right || Top >= Bottom;
        public void Set (int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public void SetEmpty () => Set (0, 0, 0, 0);
        public bool Contains (int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        public void Offset (int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
        public void Inset (int dx, int dy) { Left += dx; Right -= dx; Top += dy; Bottom -= dy; }
        public override string ToString () => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
    }

    [Register ("android/graphics/RectF", DoNotGenerateAcw = true)]
    public class RectF : Java.Lang.Object
    {
        public RectF () { }
        public RectF (float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public RectF (Rect r) : this (r.Left, r.Top, r.Right, r.Bottom) { }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }

        public float Width () => Right - Left;
        public float Height () => Bottom - Top;
        public float CenterX () => (Left + Right) / 2;
        public float CenterY () => (Top + Bottom) / 2;
        public bool Contains (float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
        public void Set (float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public void Set (RectF src) => Set (src.Left, src.Top, src.Right, src.Bottom);
        public void Inset (float dx, float dy) { Left += dx; Top += dy; Right -= dx; Bottom -= dy; }
        public void Offset (float dx, float dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
        public void OffsetTo (float newLeft, float newTop) { Right += newLeft - Left; Bottom += newTop - Top; Left = newLeft; Top = newTop; }
        public bool Intersects (float left, float top, float right, float bottom) => Left < right && left < Right && Top < bottom && top < Bottom;
        public bool IsEmpty => Left >= Right || Top >= Bottom;
        public void Union (float x, float y) { Left = System.Math.Min (Left, x); Top = System.Math.Min (Top, y); Right = System.Math.Max (Right, x); Bottom = System.Math.Max (Bottom, y); }
        public override string ToString () => "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
    }

    [Register ("android/graphics/Point", DoNotGenerateAcw = true)]
    public class Point : Java.Lang.Object
    {
        public Point () { }
        public Point (int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        public void Set (int x, int y) { X = x; Y = y; }
    }

    [Register ("android/graphics/PointF", DoNotGenerateAcw = true)]
    public class PointF : Java.Lang.Object
    {
        public PointF () { }
        public PointF (float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Length () => (float) System.Math.Sqrt (X * X + Y * Y);
        public void Set (float x, float y) { X = x; Y = y; }
    }
}
