// Stands in for Mono.Android's Javax.Net.Ssl: IHostnameVerifier, ISSLSession, HttpsURLConnection,
// SSLException and its kinds, ITrustManager, IX509TrustManager, TrustManagerFactory (TLS on Java's side).
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Security.Cert;

namespace Javax.Net.Ssl
{
    [Register ("javax/net/ssl/HostnameVerifier", "", "Javax.Net.Ssl.IHostnameVerifierInvoker")]
    public interface IHostnameVerifier : IJavaObject
    {
        bool Verify (string hostname, ISSLSession session);
    }

    [Register ("javax/net/ssl/SSLSession", "", "Javax.Net.Ssl.ISSLSessionInvoker")]
    public interface ISSLSession : IJavaObject
    {
        string PeerHost { get; }
        int PeerPort { get; }
        string Protocol { get; }
        string CipherSuite { get; }
        Certificate[] GetPeerCertificates ();
        Certificate[] GetLocalCertificates ();
    }

    [Register ("javax/net/ssl/TrustManager", "", "Javax.Net.Ssl.ITrustManagerInvoker")]
    public interface ITrustManager : IJavaObject
    {
    }

    [Register ("javax/net/ssl/X509TrustManager", "", "Javax.Net.Ssl.IX509TrustManagerInvoker")]
    public interface IX509TrustManager : ITrustManager
    {
        void CheckClientTrusted (X509Certificate[] chain, string authType);
        void CheckServerTrusted (X509Certificate[] chain, string authType);
        X509Certificate[] GetAcceptedIssuers ();
    }

    [Register ("javax/net/ssl/HttpsURLConnection", DoNotGenerateAcw = true)]
    public abstract class HttpsURLConnection : Java.Net.HttpURLConnection
    {
        static IHostnameVerifier defaultHostnameVerifier = new StandardHostnameVerifier ();

        protected HttpsURLConnection (Java.Net.URL url)
            : base (url)
        {
        }

        public static IHostnameVerifier DefaultHostnameVerifier {
            get => defaultHostnameVerifier;
            set => defaultHostnameVerifier = value ?? throw new Java.Lang.IllegalArgumentException ("no default HostnameVerifier specified");
        }

        /// <summary>
        /// The setter accepts null here; Java's setHostnameVerifier throws IllegalArgumentException
        /// for it.
        /// </summary>
        public IHostnameVerifier HostnameVerifier { get; set; } = defaultHostnameVerifier;
        public abstract string CipherSuite { get; }
        public abstract Certificate[] GetServerCertificates ();
        public abstract Certificate[] GetLocalCertificates ();
    }

    [Register ("javax/net/ssl/SSLException", DoNotGenerateAcw = true)]
    public class SSLException : Java.IO.IOException
    {
        public SSLException (string reason) : base (reason) { }
        public SSLException (string message, Java.Lang.Throwable cause) : base (message, cause) { }
        public SSLException (Java.Lang.Throwable cause) : base (cause) { }
    }

    [Register ("javax/net/ssl/SSLHandshakeException", DoNotGenerateAcw = true)]
    public class SSLHandshakeException : SSLException
    {
        public SSLHandshakeException (string reason) : base (reason) { }
    }

    [Register ("javax/net/ssl/SSLPeerUnverifiedException", DoNotGenerateAcw = true)]
    public class SSLPeerUnverifiedException : SSLException
    {
        public SSLPeerUnverifiedException (string reason) : base (reason) { }
    }

    [Register ("javax/net/ssl/TrustManagerFactory", DoNotGenerateAcw = true)]
    public class TrustManagerFactory : Java.Lang.Object
    {
        ITrustManager[] managers = new ITrustManager [0];

        protected TrustManagerFactory (string algorithm)
        {
            Algorithm = algorithm;
        }

        public string Algorithm { get; }
        public static string DefaultAlgorithm => "PKIX";
        /// <summary>
        /// Any algorithm name is accepted here; Java throws NoSuchAlgorithmException for an unknown
        /// one.
        /// </summary>
        public static TrustManagerFactory GetInstance (string algorithm) => new TrustManagerFactory (algorithm);
        public void Init (Java.Security.KeyStore ks) { }
        /// <summary>
        /// Always an empty array here and Init ignores the key store; Java returns one
        /// X509TrustManager after Init.
        /// </summary>
        public ITrustManager[] GetTrustManagers () => managers;
    }

    /// <summary>
    /// The verifier Android uses by default: the host name must match a DNS name of the peer's
    /// certificate (a leading "*." matches one label), or its common name when it has none.
    /// </summary>
    internal sealed class StandardHostnameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public bool Verify (string hostname, ISSLSession session)
        {
            if (string.IsNullOrEmpty (hostname) || session == null)
                return false;
            var certificates = session.GetPeerCertificates ();
            if (certificates == null || certificates.Length == 0 || !(certificates [0] is X509Certificate leaf))
                return false;
            var names = new List<string> ();
            var alternatives = leaf.SubjectAlternativeNames;
            if (alternatives != null)
                foreach (var entry in alternatives)
                    if (entry.Count >= 2 && entry [0] is Java.Lang.Integer type && type.IntValue () == 2 && entry [1] is string dns)
                        names.Add (dns);
            if (names.Count == 0) {
                string cn = leaf.Certificate2.GetNameInfo (System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false);
                if (!string.IsNullOrEmpty (cn))
                    names.Add (cn);
            }
            foreach (var name in names)
                if (Matches (hostname.ToLowerInvariant (), name.ToLowerInvariant ()))
                    return true;
            return false;
        }

        static bool Matches (string host, string pattern)
        {
            if (!pattern.StartsWith ("*.", StringComparison.Ordinal))
                return host == pattern;
            string suffix = pattern.Substring (1);
            return host.EndsWith (suffix, StringComparison.Ordinal) && host.IndexOf ('.') == host.Length - suffix.Length;
        }
    }
}
