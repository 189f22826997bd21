// Stands in for Mono.Android's Android.Graphics.ColorFilter, PorterDuffColorFilter and PorterDuff (colour filters).
using Android.Runtime;

namespace Android.Graphics
{
    [Register ("android/graphics/ColorFilter", DoNotGenerateAcw = true)]
    public class ColorFilter : Java.Lang.Object
    {
    }

    [Register ("android/graphics/PorterDuffColorFilter", DoNotGenerateAcw = true)]
    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter (Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }

        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    [Register ("android/graphics/PorterDuff", DoNotGenerateAcw = true)]
    public class PorterDuff : Java.Lang.Object
    {
        /// <summary>
        /// This is a C# enum here; Mono.Android binds Mode as a Java enum class.
        /// </summary>
        public enum Mode
        {
            Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Darken, Lighten, Multiply, Screen, Add, Overlay,
        }
    }
}
