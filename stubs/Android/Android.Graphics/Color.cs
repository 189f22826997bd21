// Stands in for Mono.Android's Android.Graphics.Color (an ARGB colour value).
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int argb;

        public Color (int argb)
        {
            this.argb = argb;
        }

        public Color (byte r, byte g, byte b)
            : this (r, g, b, (byte) 255)
        {
        }

        public Color (byte r, byte g, byte b, byte a)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public Color (int r, int g, int b)
            : this ((byte) r, (byte) g, (byte) b)
        {
        }

        public Color (int r, int g, int b, int a)
            : this ((byte) r, (byte) g, (byte) b, (byte) a)
        {
        }

        public byte A { get => (byte) (argb >> 24); }
        public byte R { get => (byte) (argb >> 16); }
        public byte G { get => (byte) (argb >> 8); }
        public byte B { get => (byte) argb; }

        public int ToArgb () => argb;

        public static Color Argb (int alpha, int red, int green, int blue) => new Color (red, green, blue, alpha);
        public static Color Rgb (int red, int green, int blue) => new Color (red, green, blue);
        public static int GetAlphaComponent (int color) => (color >> 24) & 0xff;
        public static int GetRedComponent (int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent (int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent (int color) => color & 0xff;

        /// <summary>Parses "#RRGGBB", "#AARRGGBB" or a colour name.</summary>
        public static Color ParseColor (string colorString)
        {
            // Failures here throw System.ArgumentException, a FormatException or an
            // OverflowException. Under Mono.Android, parseColor's failures arrive as
            // Java.Lang.IllegalArgumentException, so a catch clause written for one does not see
            // the other.
            if (string.IsNullOrEmpty (colorString))
                throw new ArgumentException ("Unknown color");
            if (colorString [0] == '#') {
                // A lone "#" or a bad hex digit makes uint.Parse throw FormatException, and a
                // value too large for uint throws OverflowException, both before the length check.
                // Android's parseColor reports every such case as IllegalArgumentException.
                uint value = uint.Parse (colorString.Substring (1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (colorString.Length == 7)
                    value |= 0xff000000;
                else if (colorString.Length != 9)
                    throw new ArgumentException ("Unknown color");
                return new Color (unchecked ((int) value));
            }
            // Only these names are known, and each gives the System.Drawing value below. So
            // "gray", "darkgray", "lightgray" and "green" differ from what Android's parseColor
            // returns, and names it accepts, such as "grey", "lime", "navy" or "teal", throw here.
            switch (colorString.ToLowerInvariant ()) {
            case "black": return Black;
            case "darkgray": return DarkGray;
            case "gray": return Gray;
            case "lightgray": return LightGray;
            case "white": return White;
            case "red": return Red;
            case "green": return Green;
            case "blue": return Blue;
            case "yellow": return Yellow;
            case "cyan": return Cyan;
            case "magenta": return Magenta;
            case "transparent": return Transparent;
            default: throw new ArgumentException ("Unknown color");
            }
        }

        // The named colours are those of System.Drawing, as in Mono.Android.
        public static Color AliceBlue => new Color (unchecked ((int) 0xfff0f8ff));
        public static Color AntiqueWhite => new Color (unchecked ((int) 0xfffaebd7));
        public static Color Aqua => new Color (unchecked ((int) 0xff00ffff));
        public static Color Aquamarine => new Color (unchecked ((int) 0xff7fffd4));
        public static Color Azure => new Color (unchecked ((int) 0xfff0ffff));
        public static Color Beige => new Color (unchecked ((int) 0xfff5f5dc));
        public static Color Bisque => new Color (unchecked ((int) 0xffffe4c4));
        public static Color Black => new Color (unchecked ((int) 0xff000000));
        public static Color BlanchedAlmond => new Color (unchecked ((int) 0xffffebcd));
        public static Color Blue => new Color (unchecked ((int) 0xff0000ff));
        public static Color BlueViolet => new Color (unchecked ((int) 0xff8a2be2));
        public static Color Brown => new Color (unchecked ((int) 0xffa52a2a));
        public static Color BurlyWood => new Color (unchecked ((int) 0xffdeb887));
        public static Color CadetBlue => new Color (unchecked ((int) 0xff5f9ea0));
        public static Color Chartreuse => new Color (unchecked ((int) 0xff7fff00));
        public static Color Chocolate => new Color (unchecked ((int) 0xffd2691e));
        public static Color Coral => new Color (unchecked ((int) 0xffff7f50));
        public static Color CornflowerBlue => new Color (unchecked ((int) 0xff6495ed));
        public static Color Cornsilk => new Color (unchecked ((int) 0xfffff8dc));
        public static Color Crimson => new Color (unchecked ((int) 0xffdc143c));
        public static Color Cyan => new Color (unchecked ((int) 0xff00ffff));
        public static Color DarkBlue => new Color (unchecked ((int) 0xff00008b));
        public static Color DarkCyan => new Color (unchecked ((int) 0xff008b8b));
        public static Color DarkGoldenrod => new Color (unchecked ((int) 0xffb8860b));
        public static Color DarkGray => new Color (unchecked ((int) 0xffa9a9a9));
        public static Color DarkGreen => new Color (unchecked ((int) 0xff006400));
        public static Color DarkKhaki => new Color (unchecked ((int) 0xffbdb76b));
        public static Color DarkMagenta => new Color (unchecked ((int) 0xff8b008b));
        public static Color DarkOliveGreen => new Color (unchecked ((int) 0xff556b2f));
        public static Color DarkOrange => new Color (unchecked ((int) 0xffff8c00));
        public static Color DarkOrchid => new Color (unchecked ((int) 0xff9932cc));
        public static Color DarkRed => new Color (unchecked ((int) 0xff8b0000));
        public static Color DarkSalmon => new Color (unchecked ((int) 0xffe9967a));
        public static Color DarkSeaGreen => new Color (unchecked ((int) 0xff8fbc8f));
        public static Color DarkSlateBlue => new Color (unchecked ((int) 0xff483d8b));
        public static Color DarkSlateGray => new Color (unchecked ((int) 0xff2f4f4f));
        public static Color DarkTurquoise => new Color (unchecked ((int) 0xff00ced1));
        public static Color DarkViolet => new Color (unchecked ((int) 0xff9400d3));
        public static Color DeepPink => new Color (unchecked ((int) 0xffff1493));
        public static Color DeepSkyBlue => new Color (unchecked ((int) 0xff00bfff));
        public static Color DimGray => new Color (unchecked ((int) 0xff696969));
        public static Color DodgerBlue => new Color (unchecked ((int) 0xff1e90ff));
        public static Color Firebrick => new Color (unchecked ((int) 0xffb22222));
        public static Color FloralWhite => new Color (unchecked ((int) 0xfffffaf0));
        public static Color ForestGreen => new Color (unchecked ((int) 0xff228b22));
        public static Color Fuchsia => new Color (unchecked ((int) 0xffff00ff));
        public static Color Gainsboro => new Color (unchecked ((int) 0xffdcdcdc));
        public static Color GhostWhite => new Color (unchecked ((int) 0xfff8f8ff));
        public static Color Gold => new Color (unchecked ((int) 0xffffd700));
        public static Color Goldenrod => new Color (unchecked ((int) 0xffdaa520));
        public static Color Gray => new Color (unchecked ((int) 0xff808080));
        public static Color Green => new Color (unchecked ((int) 0xff008000));
        public static Color GreenYellow => new Color (unchecked ((int) 0xffadff2f));
        public static Color Honeydew => new Color (unchecked ((int) 0xfff0fff0));
        public static Color HotPink => new Color (unchecked ((int) 0xffff69b4));
        public static Color IndianRed => new Color (unchecked ((int) 0xffcd5c5c));
        public static Color Indigo => new Color (unchecked ((int) 0xff4b0082));
        public static Color Ivory => new Color (unchecked ((int) 0xfffffff0));
        public static Color Khaki => new Color (unchecked ((int) 0xfff0e68c));
        public static Color Lavender => new Color (unchecked ((int) 0xffe6e6fa));
        public static Color LavenderBlush => new Color (unchecked ((int) 0xfffff0f5));
        public static Color LawnGreen => new Color (unchecked ((int) 0xff7cfc00));
        public static Color LemonChiffon => new Color (unchecked ((int) 0xfffffacd));
        public static Color LightBlue => new Color (unchecked ((int) 0xffadd8e6));
        public static Color LightCoral => new Color (unchecked ((int) 0xfff08080));
        public static Color LightCyan => new Color (unchecked ((int) 0xffe0ffff));
        public static Color LightGoldenrodYellow => new Color (unchecked ((int) 0xfffafad2));
        public static Color LightGray => new Color (unchecked ((int) 0xffd3d3d3));
        public static Color LightGreen => new Color (unchecked ((int) 0xff90ee90));
        public static Color LightPink => new Color (unchecked ((int) 0xffffb6c1));
        public static Color LightSalmon => new Color (unchecked ((int) 0xffffa07a));
        public static Color LightSeaGreen => new Color (unchecked ((int) 0xff20b2aa));
        public static Color LightSkyBlue => new Color (unchecked ((int) 0xff87cefa));
        public static Color LightSlateGray => new Color (unchecked ((int) 0xff778899));
        public static Color LightSteelBlue => new Color (unchecked ((int) 0xffb0c4de));
        public static Color LightYellow => new Color (unchecked ((int) 0xffffffe0));
        public static Color Lime => new Color (unchecked ((int) 0xff00ff00));
        public static Color LimeGreen => new Color (unchecked ((int) 0xff32cd32));
        public static Color Linen => new Color (unchecked ((int) 0xfffaf0e6));
        public static Color Magenta => new Color (unchecked ((int) 0xffff00ff));
        public static Color Maroon => new Color (unchecked ((int) 0xff800000));
        public static Color MediumAquamarine => new Color (unchecked ((int) 0xff66cdaa));
        public static Color MediumBlue => new Color (unchecked ((int) 0xff0000cd));
        public static Color MediumOrchid => new Color (unchecked ((int) 0xffba55d3));
        public static Color MediumPurple => new Color (unchecked ((int) 0xff9370db));
        public static Color MediumSeaGreen => new Color (unchecked ((int) 0xff3cb371));
        public static Color MediumSlateBlue => new Color (unchecked ((int) 0xff7b68ee));
        public static Color MediumSpringGreen => new Color (unchecked ((int) 0xff00fa9a));
        public static Color MediumTurquoise => new Color (unchecked ((int) 0xff48d1cc));
        public static Color MediumVioletRed => new Color (unchecked ((int) 0xffc71585));
        public static Color MidnightBlue => new Color (unchecked ((int) 0xff191970));
        public static Color MintCream => new Color (unchecked ((int) 0xfff5fffa));
        public static Color MistyRose => new Color (unchecked ((int) 0xffffe4e1));
        public static Color Moccasin => new Color (unchecked ((int) 0xffffe4b5));
        public static Color NavajoWhite => new Color (unchecked ((int) 0xffffdead));
        public static Color Navy => new Color (unchecked ((int) 0xff000080));
        public static Color OldLace => new Color (unchecked ((int) 0xfffdf5e6));
        public static Color Olive => new Color (unchecked ((int) 0xff808000));
        public static Color OliveDrab => new Color (unchecked ((int) 0xff6b8e23));
        public static Color Orange => new Color (unchecked ((int) 0xffffa500));
        public static Color OrangeRed => new Color (unchecked ((int) 0xffff4500));
        public static Color Orchid => new Color (unchecked ((int) 0xffda70d6));
        public static Color PaleGoldenrod => new Color (unchecked ((int) 0xffeee8aa));
        public static Color PaleGreen => new Color (unchecked ((int) 0xff98fb98));
        public static Color PaleTurquoise => new Color (unchecked ((int) 0xffafeeee));
        public static Color PaleVioletRed => new Color (unchecked ((int) 0xffdb7093));
        public static Color PapayaWhip => new Color (unchecked ((int) 0xffffefd5));
        public static Color PeachPuff => new Color (unchecked ((int) 0xffffdab9));
        public static Color Peru => new Color (unchecked ((int) 0xffcd853f));
        public static Color Pink => new Color (unchecked ((int) 0xffffc0cb));
        public static Color Plum => new Color (unchecked ((int) 0xffdda0dd));
        public static Color PowderBlue => new Color (unchecked ((int) 0xffb0e0e6));
        public static Color Purple => new Color (unchecked ((int) 0xff800080));
        public static Color Red => new Color (unchecked ((int) 0xffff0000));
        public static Color RosyBrown => new Color (unchecked ((int) 0xffbc8f8f));
        public static Color RoyalBlue => new Color (unchecked ((int) 0xff4169e1));
        public static Color SaddleBrown => new Color (unchecked ((int) 0xff8b4513));
        public static Color Salmon => new Color (unchecked ((int) 0xfffa8072));
        public static Color SandyBrown => new Color (unchecked ((int) 0xfff4a460));
        public static Color SeaGreen => new Color (unchecked ((int) 0xff2e8b57));
        public static Color SeaShell => new Color (unchecked ((int) 0xfffff5ee));
        public static Color Sienna => new Color (unchecked ((int) 0xffa0522d));
        public static Color Silver => new Color (unchecked ((int) 0xffc0c0c0));
        public static Color SkyBlue => new Color (unchecked ((int) 0xff87ceeb));
        public static Color SlateBlue => new Color (unchecked ((int) 0xff6a5acd));
        public static Color SlateGray => new Color (unchecked ((int) 0xff708090));
        public static Color Snow => new Color (unchecked ((int) 0xfffffafa));
        public static Color SpringGreen => new Color (unchecked ((int) 0xff00ff7f));
        public static Color SteelBlue => new Color (unchecked ((int) 0xff4682b4));
        public static Color Tan => new Color (unchecked ((int) 0xffd2b48c));
        public static Color Teal => new Color (unchecked ((int) 0xff008080));
        public static Color Thistle => new Color (unchecked ((int) 0xffd8bfd8));
        public static Color Tomato => new Color (unchecked ((int) 0xffff6347));
        public static Color Turquoise => new Color (unchecked ((int) 0xff40e0d0));
        public static Color Violet => new Color (unchecked ((int) 0xffee82ee));
        public static Color Wheat => new Color (unchecked ((int) 0xfff5deb3));
        public static Color White => new Color (unchecked ((int) 0xffffffff));
        public static Color WhiteSmoke => new Color (unchecked ((int) 0xfff5f5f5));
        public static Color Yellow => new Color (unchecked ((int) 0xffffff00));
        public static Color YellowGreen => new Color (unchecked ((int) 0xff9acd32));
        public static Color RebeccaPurple => new Color (unchecked ((int) 0xff663399));
        public static Color Transparent => new Color (0);

        public static implicit operator int (Color color) => color.argb;
        public static bool operator == (Color a, Color b) => a.argb == b.argb;
        public static bool operator != (Color a, Color b) => a.argb != b.argb;

        public bool Equals (Color other) => argb == other.argb;
        public override bool Equals (object obj) => obj is Color other && other.argb == argb;
        public override int GetHashCode () => argb;
        public override string ToString () => "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";
    }
}
