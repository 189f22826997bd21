// Stands in for Mono.Android's Java.Math.BigInteger (an integer of any size), over System.Numerics.BigInteger.
using System.Globalization;
using Android.Runtime;

namespace Java.Math
{
    /// <summary>
    /// Wraps System.Numerics.BigInteger.
    /// </summary>
    [Register ("java/math/BigInteger", DoNotGenerateAcw = true)]
    public class BigInteger : Java.Lang.Number
    {
        public static readonly BigInteger Zero = new BigInteger ("0");
        public static readonly BigInteger One = new BigInteger ("1");
        public static readonly BigInteger Ten = new BigInteger ("10");

        readonly System.Numerics.BigInteger value;

        public BigInteger (string val)
            : this (val, 10)
        {
        }

        /// <summary>
        /// Any radix but 16 is parsed as decimal, where Java honours radixes 2 to 36.
        /// </summary>
        public BigInteger (string val, int radix)
        {
            value = radix == 16
                ? System.Numerics.BigInteger.Parse ("0" + val, NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : System.Numerics.BigInteger.Parse (val, CultureInfo.InvariantCulture);
        }

        BigInteger (System.Numerics.BigInteger value)
        {
            this.value = value;
        }

        public static BigInteger ValueOf (long val) => new BigInteger (new System.Numerics.BigInteger (val));
        public BigInteger Add (BigInteger val) => new BigInteger (value + val.value);
        public BigInteger Subtract (BigInteger val) => new BigInteger (value - val.value);
        public BigInteger Multiply (BigInteger val) => new BigInteger (value * val.value);
        public int CompareTo (BigInteger val) => value.CompareTo (val.value);
        public byte[] ToByteArray () => value.ToByteArray (false, true);
        public override int IntValue () => (int) value;
        public override long LongValue () => (long) value;
        public override float FloatValue () => (float) value;
        public override double DoubleValue () => (double) value;
        /// <summary>
        /// For hex, zero gives an empty string and negatives give two's-complement digits, where
        /// Java gives "0" and a minus sign.
        /// </summary>
        public string ToString (int radix) => radix == 16 ? value.ToString ("x", CultureInfo.InvariantCulture).TrimStart ('0') : value.ToString (CultureInfo.InvariantCulture);
        public override string ToString () => value.ToString (CultureInfo.InvariantCulture);
        public override bool Equals (object obj) => obj is BigInteger other && other.value == value;
        public override int GetHashCode () => value.GetHashCode ();
    }
}
