// Stands in for Mono.Android's Java.Lang boxed numbers: Number, Integer, Long, Boolean, Float, Double.
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    [Register ("java/lang/Number", DoNotGenerateAcw = true)]
    public abstract class Number : Object
    {
        public abstract int IntValue ();
        public abstract long LongValue ();
        public abstract float FloatValue ();
        public abstract double DoubleValue ();
    }

    [Register ("java/lang/Integer", DoNotGenerateAcw = true)]
    public sealed class Integer : Number
    {
        public const int MaxValue = int.MaxValue;
        public const int MinValue = int.MinValue;
        readonly int value;

        public Integer (int value) { this.value = value; }

        public override int IntValue () => value;
        public override long LongValue () => value;
        public override float FloatValue () => value;
        public override double DoubleValue () => value;
        public override string ToString () => value.ToString (CultureInfo.InvariantCulture);
        public override bool Equals (object obj) => obj is Integer other && other.value == value;
        public override int GetHashCode () => value;

        /// <summary>
        /// Java's Integer.valueOf hands back a cached instance for values from -128 to 127. This
        /// stub always allocates a new Integer.
        /// </summary>
        public static Integer ValueOf (int value) => new Integer (value);
        /// <summary>
        /// int.Parse accepts surrounding whitespace and throws FormatException. Java's parseInt
        /// rejects whitespace and throws NumberFormatException.
        /// </summary>
        public static int ParseInt (string text) => int.Parse (text, CultureInfo.InvariantCulture);
        public static string ToString (int value) => value.ToString (CultureInfo.InvariantCulture);
        public static string ToHexString (int value) => value.ToString ("x", CultureInfo.InvariantCulture);
        public static explicit operator int (Integer value) => value.value;
    }

    [Register ("java/lang/Long", DoNotGenerateAcw = true)]
    public sealed class Long : Number
    {
        readonly long value;

        public Long (long value) { this.value = value; }

        public override int IntValue () => (int) value;
        public override long LongValue () => value;
        public override float FloatValue () => value;
        public override double DoubleValue () => value;
        public override string ToString () => value.ToString (CultureInfo.InvariantCulture);
        public override bool Equals (object obj) => obj is Long other && other.value == value;
        public override int GetHashCode () => value.GetHashCode ();

        public static Long ValueOf (long value) => new Long (value);
        public static explicit operator long (Long value) => value.value;
    }

    [Register ("java/lang/Float", DoNotGenerateAcw = true)]
    public sealed class Float : Number
    {
        readonly float value;

        public Float (float value) { this.value = value; }

        /// <summary>
        /// Java narrows NaN to 0 and clamps values beyond the int range to MIN_VALUE or MAX_VALUE.
        /// The C# cast here gives no such guarantee.
        /// </summary>
        public override int IntValue () => (int) value;
        public override long LongValue () => (long) value;
        public override float FloatValue () => value;
        public override double DoubleValue () => value;
        public override string ToString () => value.ToString (CultureInfo.InvariantCulture);
        /// <summary>
        /// float.Equals treats 0.0 and -0.0 as equal. Java's Float.equals compares bit patterns, so
        /// it treats them as unequal.
        /// </summary>
        public override bool Equals (object obj) => obj is Float other && other.value.Equals (value);
        public override int GetHashCode () => value.GetHashCode ();
        public static explicit operator float (Float value) => value.value;
    }

    [Register ("java/lang/Double", DoNotGenerateAcw = true)]
    public sealed class Double : Number
    {
        readonly double value;

        public Double (double value) { this.value = value; }

        public override int IntValue () => (int) value;
        public override long LongValue () => (long) value;
        public override float FloatValue () => (float) value;
        public override double DoubleValue () => value;
        public override string ToString () => value.ToString (CultureInfo.InvariantCulture);
        public override bool Equals (object obj) => obj is Double other && other.value.Equals (value);
        public override int GetHashCode () => value.GetHashCode ();
        public static explicit operator double (Double value) => value.value;
    }

    [Register ("java/lang/Boolean", DoNotGenerateAcw = true)]
    public sealed class Boolean : Object
    {
        public static readonly Boolean True = new Boolean (true);
        public static readonly Boolean False = new Boolean (false);
        readonly bool value;

        public Boolean (bool value) { this.value = value; }

        public bool BooleanValue () => value;
        public override string ToString () => value ? "true" : "false";
        public override bool Equals (object obj) => obj is Boolean other && other.value == value;
        public override int GetHashCode () => value ? 1231 : 1237;

        public static Boolean ValueOf (bool value) => value ? True : False;
        public static explicit operator bool (Boolean value) => value.value;
    }
}
