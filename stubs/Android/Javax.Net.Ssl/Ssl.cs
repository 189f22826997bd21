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
        static IHostnameVerifier defaultHostnameVerifier;

        protected HttpsURLConnection (Java.Net.URL url)
            : base (url)
        {
        }

        public static IHostnameVerifier DefaultHostnameVerifier {
            get => defaultHostnameVerifier;
            set => defaultHostnameVerifier = value ?? throw new Java.Lang.IllegalArgumentException ("no default HostnameVerifier specified");
        }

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
        public static TrustManagerFactory GetInstance (string algorithm) => new TrustManagerFactory (algorithm);
        public void Init (Java.Security.KeyStore ks) { }
        public ITrustManager[] GetTrustManagers () => managers;
    }
}
