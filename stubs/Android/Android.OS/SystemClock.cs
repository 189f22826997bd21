// Stands in for Mono.Android's Android.OS.SystemClock (clocks since boot); boot is the process start.
using System.Diagnostics;
using Android.Runtime;

namespace Android.OS
{
    [Register ("android/os/SystemClock", DoNotGenerateAcw = true)]
    public sealed class SystemClock : Java.Lang.Object
    {
        static readonly Stopwatch sinceStart = Stopwatch.StartNew ();

        public static long UptimeMillis () => sinceStart.ElapsedMilliseconds;
        public static long ElapsedRealtime () => sinceStart.ElapsedMilliseconds;
        public static long CurrentThreadTimeMillis () => sinceStart.ElapsedMilliseconds;
        public static void Sleep (long ms) => System.Threading.Thread.Sleep ((int) ms);
    }
}
