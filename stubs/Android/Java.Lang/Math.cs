// Stands in for Mono.Android's Java.Lang.Math (numeric functions), over System.Math.
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Forwards each function to System.Math. Abs(int) and Abs(long) differ from Java on the
    /// minimum value: System.Math.Abs throws OverflowException there, where Java returns that value
    /// unchanged.
    /// </summary>
    [Register ("java/lang/Math", DoNotGenerateAcw = true)]
    public sealed class Math : Object
    {
        public const double E = System.Math.E;
        public const double Pi = System.Math.PI;

        public static double Abs (double a) => System.Math.Abs (a);
        public static float Abs (float a) => System.Math.Abs (a);
        public static int Abs (int a) => System.Math.Abs (a);
        public static long Abs (long a) => System.Math.Abs (a);
        public static double Ceil (double a) => System.Math.Ceiling (a);
        public static double Floor (double a) => System.Math.Floor (a);
        public static long Round (double a) => (long) System.Math.Floor (a + 0.5);
        public static int Round (float a) => (int) System.Math.Floor (a + 0.5f);
        public static double Log (double a) => System.Math.Log (a);
        public static double Log10 (double a) => System.Math.Log10 (a);
        public static double Pow (double a, double b) => System.Math.Pow (a, b);
        public static double Sqrt (double a) => System.Math.Sqrt (a);
        public static double Max (double a, double b) => System.Math.Max (a, b);
        public static float Max (float a, float b) => System.Math.Max (a, b);
        public static int Max (int a, int b) => System.Math.Max (a, b);
        public static long Max (long a, long b) => System.Math.Max (a, b);
        public static double Min (double a, double b) => System.Math.Min (a, b);
        public static float Min (float a, float b) => System.Math.Min (a, b);
        public static int Min (int a, int b) => System.Math.Min (a, b);
        public static long Min (long a, long b) => System.Math.Min (a, b);
        public static double Sin (double a) => System.Math.Sin (a);
        public static double Cos (double a) => System.Math.Cos (a);
        public static double Atan2 (double y, double x) => System.Math.Atan2 (y, x);
        public static double ToRadians (double angdeg) => angdeg * System.Math.PI / 180;
        public static double ToDegrees (double angrad) => angrad * 180 / System.Math.PI;
        public static double Random () => System.Random.Shared.NextDouble ();
    }
}
