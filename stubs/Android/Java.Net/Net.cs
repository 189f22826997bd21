// Stands in for Mono.Android's Java.Net: URI, URL, URLEncoder, URLDecoder, HttpURLConnection and the
// network exceptions (over System.Uri and System.Net).
using System;
using System.Text;
using Android.Runtime;

namespace Java.Net
{
    /// <summary>
    /// Builds URI and URL on System.Uri, and the encoder and decoder on plain byte escaping.
    /// </summary>
    [Register ("java/net/URI", DoNotGenerateAcw = true)]
    public sealed class URI : Java.Lang.Object
    {
        readonly string text;
        readonly System.Uri uri;

        public URI (string str)
        {
            text = str ?? throw new Java.Lang.NullPointerException ();
            if (!System.Uri.TryCreate (str, UriKind.RelativeOrAbsolute, out uri))
                throw new URISyntaxException (str, "Illegal character");
        }

        public string Scheme => uri.IsAbsoluteUri ? uri.Scheme : null;
        public string Host => uri.IsAbsoluteUri ? uri.Host : null;
        /// <summary>
        /// A port equal to the scheme's default gives -1 even when written out, such as an explicit
        /// :80 on an http URI, where Java returns 80.
        /// </summary>
        public int Port => uri.IsAbsoluteUri && !uri.IsDefaultPort ? uri.Port : -1;
        /// <summary>
        /// For a relative URI this is the whole text, query and fragment included, where Java gives
        /// only the path part.
        /// </summary>
        public string Path => uri.IsAbsoluteUri ? System.Uri.UnescapeDataString (uri.AbsolutePath) : text;
        public string RawPath => uri.IsAbsoluteUri ? uri.AbsolutePath : text;
        public string Query => uri.IsAbsoluteUri && uri.Query.Length > 0 ? System.Uri.UnescapeDataString (uri.Query.Substring (1)) : null;
        public string RawQuery => uri.IsAbsoluteUri && uri.Query.Length > 0 ? uri.Query.Substring (1) : null;
        public string Fragment => uri.IsAbsoluteUri && uri.Fragment.Length > 0 ? uri.Fragment.Substring (1) : null;
        public string Authority => uri.IsAbsoluteUri ? uri.Authority : null;
        public bool IsAbsolute => uri.IsAbsoluteUri;
        public static URI Create (string str) => new URI (str);
        public URL ToURL () => new URL (text);
        public override string ToString () => text;
    }

    [Register ("java/net/URL", DoNotGenerateAcw = true)]
    public sealed class URL : Java.Lang.Object
    {
        readonly System.Uri uri;

        public URL (string spec)
        {
            if (!System.Uri.TryCreate (spec, UriKind.Absolute, out uri))
                throw new MalformedURLException ("no protocol: " + spec);
        }

        public string Protocol => uri.Scheme;
        public string Host => uri.Host;
        public int Port => uri.IsDefaultPort ? -1 : uri.Port;
        /// <summary>
        /// Gives the port actually used, an explicit one included, where Java gives the protocol's
        /// default port.
        /// </summary>
        public int DefaultPort => uri.Port;
        public string Path => uri.AbsolutePath;
        public string Query => uri.Query.Length > 0 ? uri.Query.Substring (1) : null;
        public string File => uri.PathAndQuery;
        public string Authority => uri.Authority;
        public string Ref => uri.Fragment.Length > 0 ? uri.Fragment.Substring (1) : null;
        public URI ToURI () => new URI (uri.OriginalString);
        public override string ToString () => uri.OriginalString;
    }

    [Register ("java/net/HttpURLConnection", DoNotGenerateAcw = true)]
    public abstract class HttpURLConnection : Java.Lang.Object
    {
        public const int HttpOk = 200;
        public const int HttpUnauthorized = 401;
        public const int HttpNotFound = 404;

        protected HttpURLConnection (URL url)
        {
            Url = url;
        }

        public URL Url { get; }
        public string RequestMethod { get; set; } = "GET";
        public int ConnectTimeout { get; set; }
        public int ReadTimeout { get; set; }
        public bool InstanceFollowRedirects { get; set; } = true;
        public abstract int ResponseCode { get; }
        public abstract void Disconnect ();
    }

    [Register ("java/net/URLEncoder", DoNotGenerateAcw = true)]
    public class URLEncoder : Java.Lang.Object
    {
        /// <summary>application/x-www-form-urlencoded: spaces become '+', other unsafe characters %XX in the given charset.</summary>
        public static string Encode (string s, string enc)
        {
            Encoding encoding;
            try {
                encoding = Encoding.GetEncoding ((enc ?? "UTF-8").Replace ('_', '-'));
            } catch (ArgumentException) {
                throw new Java.IO.UnsupportedEncodingException (enc);
            }
            var result = new StringBuilder ();
            foreach (byte b in encoding.GetBytes (s ?? ""))
                if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '.' || b == '-' || b == '*' || b == '_')
                    result.Append ((char) b);
                else if (b == ' ')
                    result.Append ('+');
                else
                    result.Append ('%').Append (b.ToString ("X2"));
            return result.ToString ();
        }

        public static string Encode (string s) => Encode (s, "UTF-8");
    }

    [Register ("java/net/URLDecoder", DoNotGenerateAcw = true)]
    public class URLDecoder : Java.Lang.Object
    {
        /// <summary>
        /// The charset is ignored and text is always decoded as UTF-8; a bad %-escape is left as it
        /// is, where Java throws IllegalArgumentException.
        /// </summary>
        public static string Decode (string s, string enc) => System.Uri.UnescapeDataString ((s ?? "").Replace ('+', ' '));
        public static string Decode (string s) => Decode (s, "UTF-8");
    }

    [Register ("java/net/URISyntaxException", DoNotGenerateAcw = true)]
    public class URISyntaxException : Java.Lang.Exception
    {
        public URISyntaxException (string input, string reason) : base (reason + ": " + input) { }
    }

    [Register ("java/net/MalformedURLException", DoNotGenerateAcw = true)]
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException (string message) : base (message) { }
    }

    [Register ("java/net/UnknownHostException", DoNotGenerateAcw = true)]
    public class UnknownHostException : Java.IO.IOException
    {
        public UnknownHostException (string message) : base (message) { }
    }

    [Register ("java/net/SocketTimeoutException", DoNotGenerateAcw = true)]
    public class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException (string message) : base (message) { }
    }

    [Register ("java/net/ConnectException", DoNotGenerateAcw = true)]
    public class ConnectException : Java.IO.IOException
    {
        public ConnectException (string message) : base (message) { }
    }
}
