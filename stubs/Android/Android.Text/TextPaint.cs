// Stands in for Mono.Android's Android.Text.TextPaint and TextUtils (text measuring and helpers).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Text
{
    [Register ("android/text/TextPaint", DoNotGenerateAcw = true)]
    public class TextPaint : Android.Graphics.Paint
    {
    }

    [Register ("android/text/TextUtils", DoNotGenerateAcw = true)]
    public class TextUtils : Java.Lang.Object
    {
        public static bool IsEmpty (string str) => string.IsNullOrEmpty (str);
        public static bool IsEmpty (Java.Lang.ICharSequence str) => str == null || str.Length () == 0;
        public static string Join (string delimiter, IEnumerable<Java.Lang.Object> tokens) => string.Join (delimiter, tokens);
        public static string HtmlEncode (string s) => System.Net.WebUtility.HtmlEncode (s);
        /// <summary>
        /// A null string gives true here, as if it were all digits, while Android's
        /// TextUtils.isDigitsOnly throws a NullPointerException on null.
        /// </summary>
        public static bool IsDigitsOnly (string str) { foreach (char c in str ?? "") if (!char.IsDigit (c)) return false; return true; }
        public static bool Equals (string a, string b) => a == b;

        [Register ("android/text/TextUtils$TruncateAt", DoNotGenerateAcw = true)]
        public sealed class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt Start = new TruncateAt ();
            public static readonly TruncateAt Middle = new TruncateAt ();
            public static readonly TruncateAt End = new TruncateAt ();
            public static readonly TruncateAt Marquee = new TruncateAt ();
        }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }
}
