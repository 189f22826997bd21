/*
 * Parses URL query strings into an HttpValueCollection and escapes text for use inside JavaScript
 * string literals. HttpValue is a plain mutable key/value pair. The encoder copies runs of
 * ordinary characters in bulk and allocates a builder only once a character needs escaping, so
 * input with nothing to escape comes back as the same instance.
 */
using System;
using System.Runtime;
using System.Text;
using System.Globalization;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// ported from System.Web.dll
    /// focus on a portion public interface: query string parsing and JavaScript string encoding
    /// </summary>
    public sealed class HttpUtility
    {
        public static HttpValueCollection ParseQueryString(string query)
        {
            // A null query throws, and a single leading "?" is stripped before parsing.
            if (query == null)
                throw new ArgumentNullException("query");
            if ((query.Length > 0) && (query[0] == '?'))
            {
                query = query.Substring(1);
            }
            return new HttpValueCollection(query, true);
        }

        public static string JavaScriptStringEncode(string value)
        {
            return JavaScriptStringEncode(value, false);
        }

        /// <summary>
        /// Null or empty input encodes to "", which becomes "\"\"" when quotes are requested.
        /// </summary>
        public static string JavaScriptStringEncode(string value, bool addDoubleQuotes)
        {
            string result = InternalJavaScriptStringEncode(value);
            if (!addDoubleQuotes) {
                return result;
            }
            return ("\"" + result + "\"");
        }

        static string InternalJavaScriptStringEncode(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            StringBuilder b = null;
            int startIndex = 0;
            int count = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                // Append special characters as encoded bytes:
                //---------------------------------------------------------
                // < (60): would result in </script>
                // > (62): would result in </script>
                // ' (39): would break strings written as '...'
                // " (34): would break strings written as "..."
                // & (38): not needed if HtmlEncode or AntiXsrf anti-XSS library is used to encode
                // \ (92): would introduce invalid characters and strings
                // CR (13) and LF (10): would break strings
                // LINE SEPARATOR (8232, U+2028) and PARAGRAPH SEPARATOR (8233, U+2029): would break strings        
                if ((c == '\r') || (c == '\t') || (c == '\"') || (c == '\'') ||
                    (c == '<') || (c == '>') ||
                    (c == '\\') || (c == '\n') || (c == '\b') || (c == '\f') ||
                    (c < ' '))
                {
                    if (b == null)
                    {
                        // Allocated lazily with 5 spare characters of capacity.
                        b = new StringBuilder(value.Length + 5);
                    }

                    if (count > 0)
                    {
                        b.Append(value, startIndex, count);
                    }

                    // The next plain run starts just after the escaped character.
                    startIndex = i + 1;
                    count = 0;
                }

                switch (c) {
                    case '\r':
                        b.Append("\\r");
                        break;
                    case '\t':
                        b.Append("\\t");
                        break;
                    case '\"':
                        b.Append("\\\"");
                        break;
                    case '\\':
                        b.Append("\\\\");
                        break;
                    case '\n':
                        b.Append("\\n");
                        break;
                    case '\b':
                        b.Append("\\b");
                        break;
                    case '\f':
                        b.Append("\\f");
                        break;
                    case '\'':
                    case '<':
                    case '>':
                        // Append unicode character for single quotes and brackets
                        AppendCharAsUnicodeJavaScript(b, c);
                        break;
                    default:
                        if (c < ' ') {
                            AppendCharAsUnicodeJavaScript(b, c);
                        } else {
                            // Ordinary characters only lengthen the pending run and are not copied
                            // one by one.
                            count++;
                        }
                        break;
                    }
            }

            if (b == null)
            {
                // Nothing needed escaping, so the original string is returned.
                return value;
            }
            if (count > 0)
            {
                // Flushes the final run after the last escaped character.
                b.Append(value, startIndex, count);
            }
            return b.ToString();
        }

        static void AppendCharAsUnicodeJavaScript(StringBuilder builder, char c)
        {
            builder.Append(@"\u");
            builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// The parameterless constructor leaves Key and Value null.
    /// </summary>
    public sealed class HttpValue
    {
        public HttpValue()
        {
        }

        public HttpValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
