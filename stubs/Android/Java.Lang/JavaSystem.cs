// Stands in for Mono.Android's Java.Lang.JavaSystem (java.lang.System): time, properties, native library loading.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
    [Register ("java/lang/System", DoNotGenerateAcw = true)]
    public sealed class JavaSystem : Object
    {
        static readonly HashSet<string> loaded = new HashSet<string> ();

        public static long CurrentTimeMillis () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
        public static long NanoTime () => System.Diagnostics.Stopwatch.GetTimestamp () * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency);
        public static string GetProperty (string key) => key == "line.separator" ? Environment.NewLine : key == "http.agent" ? "Dalvik/2.1.0 (Linux; U; Android 10; Headless)" : null;
        public static string LineSeparator () => Environment.NewLine;
        public static void Gc () => GC.Collect ();

        /// <summary>No Java native libraries are loaded here; the name is only recorded.</summary>
        public static void LoadLibrary (string libname)
        {
            lock (loaded)
                loaded.Add (libname);
        }
    }
}
