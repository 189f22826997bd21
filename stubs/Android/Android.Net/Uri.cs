// Stands in for Mono.Android's Android.Net.Uri (a parsed URI reference), over System.Uri.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Net
{
    [Register ("android/net/Uri", DoNotGenerateAcw = true)]
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static readonly Uri Empty = new StringUri (string.Empty);

        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Host { get; }
        public abstract int Port { get; }
        public abstract string Query { get; }
        public abstract string Fragment { get; }
        public abstract string Authority { get; }
        public abstract IList<string> PathSegments { get; }
        public string LastPathSegment => PathSegments.Count == 0 ? null : PathSegments [PathSegments.Count - 1];
        /// <summary>
        /// These Encoded properties return the same decoded values as their plain counterparts
        /// (Path, Query, Authority). Android returns the still-encoded form, so "a%20b" comes back
        /// as "a b" here.
        /// </summary>
        public string EncodedPath => Path;
        public string EncodedSchemeSpecificPart => SchemeSpecificPart;
        public string EncodedQuery => Query;
        public string EncodedAuthority => Authority;
        public string SchemeSpecificPart => Scheme == null ? ToString () : ToString ().Substring (Scheme.Length + 1);
        public bool IsAbsolute => Scheme != null;
        public bool IsRelative => Scheme == null;

        public abstract string GetQueryParameter (string key);

        /// <summary>
        /// A null string throws ArgumentNullException here, where Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse (string uriString) => new StringUri (uriString ?? throw new ArgumentNullException (nameof (uriString)));

        public static Uri FromFile (Java.IO.File file) => new StringUri (new System.Uri (file.AbsolutePath).AbsoluteUri);

        public static Uri WithAppendedPath (Uri baseUri, string pathSegment) => new StringUri (baseUri.ToString ().TrimEnd ('/') + "/" + System.Uri.EscapeDataString (pathSegment));

        public static string Encode (string s) => s == null ? null : System.Uri.EscapeDataString (s);
        public static string Decode (string s) => s == null ? null : System.Uri.UnescapeDataString (s);

        public override bool Equals (object obj) => obj is Uri other && other.ToString () == ToString ();
        public override int GetHashCode () => ToString ().GetHashCode ();

        sealed class StringUri : Uri
        {
            readonly string text;
            readonly System.Uri parsed;

            public StringUri (string text)
            {
                this.text = text;
                System.Uri.TryCreate (text, UriKind.Absolute, out parsed);
            }

            public override string Scheme => parsed?.Scheme ?? SchemeOf (text);
            public override string Path => parsed != null ? System.Uri.UnescapeDataString (parsed.AbsolutePath) : text.Split ('?', '#') [0];
            public override string Host => parsed?.Host;
            public override int Port => parsed == null || parsed.IsDefaultPort ? -1 : parsed.Port;
            public override string Query => parsed == null || parsed.Query.Length == 0 ? null : System.Uri.UnescapeDataString (parsed.Query.Substring (1));
            public override string Fragment => parsed == null || parsed.Fragment.Length == 0 ? null : parsed.Fragment.Substring (1);
            public override string Authority => parsed?.Authority;
            public override IList<string> PathSegments {
                get {
                    // Split where the encoded path has a '/', then decode each segment (an encoded '/' stays in its segment).
                    var segments = new List<string> ();
                    foreach (var part in (parsed != null ? parsed.AbsolutePath : Path ?? string.Empty).Split ('/'))
                        if (part.Length > 0)
                            segments.Add (parsed != null ? System.Uri.UnescapeDataString (part) : part);
                    return segments;
                }
            }

            public override string GetQueryParameter (string key)
            {
                if (parsed == null || parsed.Query.Length < 2)
                    return null;
                foreach (var pair in parsed.Query.Substring (1).Split ('&')) {
                    int eq = pair.IndexOf ('=');
                    string name = System.Uri.UnescapeDataString (eq < 0 ? pair : pair.Substring (0, eq));
                    if (name == key)
                        return eq < 0 ? string.Empty : System.Uri.UnescapeDataString (pair.Substring (eq + 1).Replace ('+', ' '));
                }
                return null;
            }

            public override string ToString () => text;

            static string SchemeOf (string value)
            {
                int colon = value.IndexOf (':');
                return colon > 0 && value.IndexOf ('/') > colon ? value.Substring (0, colon) : null;
            }
        }
    }
}
