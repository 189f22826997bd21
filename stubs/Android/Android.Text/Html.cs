// Stands in for Mono.Android's Android.Text.Html and FromHtmlOptions (HTML to styled text). Plain:
// tags are dropped, line breaks and paragraphs become new lines, entities are decoded.
using System.Net;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Android.Text
{
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    [Register ("android/text/Html", DoNotGenerateAcw = true)]
    public class Html : Java.Lang.Object
    {
        public static ISpanned FromHtml (string source) => FromHtml (source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml (string source, FromHtmlOptions flags)
        {
            string text = source ?? "";
            text = Regex.Replace (text, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace (text, @"</\s*(p|div|h[1-6]|li)\s*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace (text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode (text);
            return new SpannableString (text.Trim ('\n'));
        }

        public static string ToHtml (ISpanned text) => "<p>" + WebUtility.HtmlEncode (text?.ToString () ?? "").Replace ("\n", "<br>") + "</p>";

        public static string EscapeHtml (Java.Lang.ICharSequence text) => WebUtility.HtmlEncode (text?.ToString () ?? "");
    }
}
