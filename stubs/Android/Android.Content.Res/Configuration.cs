// Stands in for Mono.Android's Android.Content.Res.Configuration, Orientation and TypedArray (device
// configuration and styled attribute values). The device is a portrait phone in the current culture.
using System;
using Android.Runtime;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }

    public enum KeyboardHidden
    {
        Undefined = 0,
        No = 1,
        Yes = 2,
    }

    public enum HardKeyboardHidden
    {
        Undefined = 0,
        No = 1,
        Yes = 2,
    }

    [Flags]
    public enum UiMode
    {
        NightUndefined = 0,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    [Register ("android/content/res/Configuration", DoNotGenerateAcw = true)]
    public class Configuration : Java.Lang.Object
    {
        public Configuration ()
        {
            Locale = Java.Util.Locale.Default;
        }

        public Configuration (Configuration o)
        {
            Orientation = o.Orientation;
            Locale = o.Locale;
            ScreenLayout = o.ScreenLayout;
            UiMode = o.UiMode;
            FontScale = o.FontScale;
            ScreenWidthDp = o.ScreenWidthDp;
            ScreenHeightDp = o.ScreenHeightDp;
            SmallestScreenWidthDp = o.SmallestScreenWidthDp;
            DensityDpi = o.DensityDpi;
        }

        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public Java.Util.Locale Locale { get; set; }
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
        public float FontScale { get; set; } = 1f;
        public KeyboardHidden KeyboardHidden { get; set; } = KeyboardHidden.Yes;
        public HardKeyboardHidden HardKeyboardHidden { get; set; } = HardKeyboardHidden.Yes;
        public int ScreenWidthDp { get; set; } = 360;
        public int ScreenHeightDp { get; set; } = 640;
        public int SmallestScreenWidthDp { get; set; } = 360;
        public int DensityDpi { get; set; } = 480;

        public void SetLocale (Java.Util.Locale loc) => Locale = loc;
        public bool IsLayoutSizeAtLeast (ScreenLayout size) => (ScreenLayout & ScreenLayout.SizeMask) >= size;
    }

    [Register ("android/content/res/TypedArray", DoNotGenerateAcw = true)]
    public class TypedArray : Java.Lang.Object
    {
        readonly int length;

        internal TypedArray (int length)
        {
            this.length = length;
        }

        public int Length () => length;
        public int IndexCount => 0;
        public int GetIndex (int at) => at;
        public bool HasValue (int index) => false;
        public string GetString (int index) => null;
        public Java.Lang.ICharSequence GetText (int index) => null;
        public bool GetBoolean (int index, bool defValue) => defValue;
        public int GetInt (int index, int defValue) => defValue;
        public int GetInteger (int index, int defValue) => defValue;
        public float GetFloat (int index, float defValue) => defValue;
        public float GetDimension (int index, float defValue) => defValue;
        public int GetDimensionPixelSize (int index, int defValue) => defValue;
        public int GetDimensionPixelOffset (int index, int defValue) => defValue;
        public int GetResourceId (int index, int defValue) => defValue;
        public Android.Graphics.Color GetColor (int index, int defValue) => new Android.Graphics.Color (defValue);
        public Android.Content.Res.ColorStateList GetColorStateList (int index) => null;
        public Android.Graphics.Drawables.Drawable GetDrawable (int index) => null;
        public void Recycle () { }
    }
}
