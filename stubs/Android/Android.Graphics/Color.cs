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
            if (string.IsNullOrEmpty (colorString))
                throw new ArgumentException ("Unknown color");
            if (colorString [0] == '#') {
                uint value = uint.Parse (colorString.Substring (1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (colorString.Length == 7)
                    value |= 0xff000000;
                else if (colorString.Length != 9)
                    throw new ArgumentException ("Unknown color");
                return new Color (unchecked ((int) value));
            }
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

        public static Color Black => new Color (unchecked ((int) 0xff000000));
        public static Color DarkGray => new Color (unchecked ((int) 0xff444444));
        public static Color Gray => new Color (unchecked ((int) 0xff888888));
        public static Color LightGray => new Color (unchecked ((int) 0xffcccccc));
        public static Color White => new Color (unchecked ((int) 0xffffffff));
        public static Color Red => new Color (unchecked ((int) 0xffff0000));
        public static Color Green => new Color (unchecked ((int) 0xff00ff00));
        public static Color Blue => new Color (unchecked ((int) 0xff0000ff));
        public static Color Yellow => new Color (unchecked ((int) 0xffffff00));
        public static Color Cyan => new Color (unchecked ((int) 0xff00ffff));
        public static Color Magenta => new Color (unchecked ((int) 0xffff00ff));
        public static Color Transparent => new Color (0);
        public static Color Orange => new Color (unchecked ((int) 0xffffa500));

        public static implicit operator int (Color color) => color.argb;
        public static bool operator == (Color a, Color b) => a.argb == b.argb;
        public static bool operator != (Color a, Color b) => a.argb != b.argb;

        public bool Equals (Color other) => argb == other.argb;
        public override bool Equals (object obj) => obj is Color other && other.argb == argb;
        public override int GetHashCode () => argb;
        public override string ToString () => "Color [A=" + A + ", R=" + R + ", G=" + G + ", B=" + B + "]";
    }
}
