// Stands in for Mono.Android's Android.Util.DisplayMetrics, DisplayMetricsDensity, TypedValue and
// ComplexUnitType (screen size and unit conversion). The screen is a 5-inch 1080x1920 phone at 480 dpi.
using Android.Runtime;

namespace Android.Util
{
    public enum DisplayMetricsDensity
    {
        Low = 120,
        Default = 160,
        Medium = 160,
        Tv = 213,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
        Xxxhigh = 640,
    }

    [Register ("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
    public class DisplayMetrics : Java.Lang.Object
    {
        public const int DensityDefault = 160;

        public DisplayMetrics ()
        {
            SetToDefaults ();
        }

        public float Density { get; set; }
        public DisplayMetricsDensity DensityDpi { get; set; }
        public float ScaledDensity { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }

        /// <summary>A 5-inch phone: 1080 x 1920 pixels at 480 dpi (360 x 640 dp).</summary>
        public void SetToDefaults ()
        {
            // These values are fixed, whatever the device; Android's setToDefaults instead takes
            // the device density for Density, DensityDpi, ScaledDensity, Xdpi and Ydpi and sets
            // both pixel sizes to 0.
            Density = 3f;
            DensityDpi = DisplayMetricsDensity.Xxhigh;
            ScaledDensity = 3f;
            WidthPixels = 1080;
            HeightPixels = 1920;
            Xdpi = 440f;
            Ydpi = 440f;
        }

        public void SetTo (DisplayMetrics o)
        {
            Density = o.Density;
            DensityDpi = o.DensityDpi;
            ScaledDensity = o.ScaledDensity;
            WidthPixels = o.WidthPixels;
            HeightPixels = o.HeightPixels;
            Xdpi = o.Xdpi;
            Ydpi = o.Ydpi;
        }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    [Register ("android/util/TypedValue", DoNotGenerateAcw = true)]
    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
        public int ResourceId { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// Gives Data as it stands, where Android decodes the packed unit and value in Data and
        /// converts them to pixels with the metrics; the metrics argument is ignored here.
        /// </summary>
        public float GetDimension (DisplayMetrics metrics) => Data;

        /// <summary>Converts a value in the given unit to pixels.</summary>
        public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit) {
            case ComplexUnitType.Dip: return value * metrics.Density;
            case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
            case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
            case ComplexUnitType.In: return value * metrics.Xdpi;
            case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
            default: return value;
            }
        }
    }
}
