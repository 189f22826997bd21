// Stands in for Mono.Android's Android.Content.Res.Configuration, Orientation and TypedArray (device
// configuration and styled attribute values). The device is a portrait phone in the current culture;
// styled attribute values come from the layout files and the value files.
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

        /// <summary>
        /// KeyboardHidden and HardKeyboardHidden are not copied and stay Yes, unlike Android, whose
        /// copy takes every field of o.
        /// </summary>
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

    /// <summary>
    /// The values of a styleable's attributes (AppResources.Styled): each as the layout element, its
    /// style or the default style give it, read in the format the getter asks for; an attribute
    /// with no value gives the getter's default.
    /// </summary>
    [Register ("android/content/res/TypedArray", DoNotGenerateAcw = true)]
    public class TypedArray : Java.Lang.Object
    {
        readonly string[] values;

        internal TypedArray (int length)
            : this (new string [length])
        {
        }

        internal TypedArray (string[] values)
        {
            this.values = values;
        }

        string Value (int index) => index >= 0 && index < values.Length ? values [index] : null;
        string Resolved (int index) => AppResources.Resolve (Value (index));
        static Android.Util.DisplayMetrics Metrics => Android.App.Application.Context.Resources.DisplayMetrics;

        public int Length () => values.Length;
        public int IndexCount => Array.FindAll (values, v => v != null).Length;
        public int GetIndex (int at)
        {
            for (int i = 0; i < values.Length; i++)
                if (values [i] != null && at-- == 0)
                    return i;
            return -1;
        }
        public bool HasValue (int index) => Value (index) != null;
        public string GetString (int index) => Resolved (index);
        public Java.Lang.ICharSequence GetText (int index) => GetString (index) is string text ? new Java.Lang.String (text) : null;
        public bool GetBoolean (int index, bool defValue) => bool.TryParse (Resolved (index), out var value) ? value : defValue;
        public int GetInt (int index, int defValue) => int.TryParse (Resolved (index), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : defValue;
        public int GetInteger (int index, int defValue) => GetInt (index, defValue);
        public float GetFloat (int index, float defValue) => float.TryParse (Resolved (index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : defValue;
        public float GetDimension (int index, float defValue) => AppResources.Dimension (Value (index), Metrics) ?? defValue;
        /// <summary>
        /// Math.Round rounds halves to even and keeps small sizes at zero, so 2.5 px gives 2 and
        /// 0.3 px gives 0, where Android rounds halves away from zero (3) and turns any non-zero
        /// size into at least 1 px.
        /// </summary>
        public int GetDimensionPixelSize (int index, int defValue) => AppResources.Dimension (Value (index), Metrics) is float size ? (int) Math.Round (size) : defValue;
        public int GetDimensionPixelOffset (int index, int defValue) => AppResources.Dimension (Value (index), Metrics) is float offset ? (int) offset : defValue;
        public int GetResourceId (int index, int defValue) => AppResources.IdOfReference (Value (index)) is int id && id != 0 ? id : defValue;
        public Android.Graphics.Color GetColor (int index, int defValue) => AppResources.Color (Value (index)) ?? new Android.Graphics.Color (defValue);
        public Android.Content.Res.ColorStateList GetColorStateList (int index) => AppResources.Color (Value (index)) is Android.Graphics.Color color ? Android.Content.Res.ColorStateList.ValueOf (color) : null;
        public Android.Graphics.Drawables.Drawable GetDrawable (int index)
        {
            if (AppResources.Color (Value (index)) is Android.Graphics.Color color)
                return new Android.Graphics.Drawables.ColorDrawable (color);
            int id = GetResourceId (index, 0);
            return id == 0 ? null : Android.App.Application.Context.Resources.GetDrawable (id);
        }
        public void Recycle () { }
    }
}
