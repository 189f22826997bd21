// Stands in for Mono.Android's Android.Util.Log and LogPriority (the system log); writes to the console.
using System;

namespace Android.Util
{
    public enum LogPriority
    {
        Verbose = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Assert = 7,
    }

    public static class Log
    {
        static readonly object gate = new object ();

        public static int Println (LogPriority priority, string tag, string msg)
        {
            string line = LetterOf (priority) + "/" + tag + ": " + msg;
            lock (gate)
                Console.WriteLine (line);
            return line.Length;
        }

        public static int Verbose (string tag, string msg) => Println (LogPriority.Verbose, tag, msg);
        public static int Verbose (string tag, string format, params object[] args) => Println (LogPriority.Verbose, tag, string.Format (format, args));
        public static int Debug (string tag, string msg) => Println (LogPriority.Debug, tag, msg);
        public static int Debug (string tag, string format, params object[] args) => Println (LogPriority.Debug, tag, string.Format (format, args));
        public static int Info (string tag, string msg) => Println (LogPriority.Info, tag, msg);
        public static int Info (string tag, string format, params object[] args) => Println (LogPriority.Info, tag, string.Format (format, args));
        public static int Warn (string tag, string msg) => Println (LogPriority.Warn, tag, msg);
        public static int Warn (string tag, string format, params object[] args) => Println (LogPriority.Warn, tag, string.Format (format, args));
        public static int Error (string tag, string msg) => Println (LogPriority.Error, tag, msg);
        public static int Error (string tag, string format, params object[] args) => Println (LogPriority.Error, tag, string.Format (format, args));
        public static int Error (string tag, Java.Lang.Throwable tr, string msg) => Println (LogPriority.Error, tag, msg + Environment.NewLine + tr);
        public static int Wtf (string tag, string msg) => Println (LogPriority.Assert, tag, msg);

        /// <summary>
        /// True for Debug and above for every tag, where Android checks a per-tag setting whose
        /// default lets only Info and above through.
        /// </summary>
        public static bool IsLoggable (string tag, LogPriority level) => level >= LogPriority.Debug;

        static string LetterOf (LogPriority priority)
        {
            switch (priority) {
            case LogPriority.Verbose: return "V";
            case LogPriority.Debug: return "D";
            case LogPriority.Info: return "I";
            case LogPriority.Warn: return "W";
            case LogPriority.Error: return "E";
            default: return "A";
            }
        }
    }
}
