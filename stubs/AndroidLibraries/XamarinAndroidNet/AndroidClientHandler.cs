// Stands in for Xamarin.Android.Net.AndroidClientHandler (the HTTP handler of Xamarin.Android that
// goes through Java's HttpsURLConnection). Here requests go out through .NET's HttpClientHandler, and
// the Java-side checks of a TLS connection are kept in force: the server's chain must be trusted by
// the system or hold one of TrustedCerts, and the host name is then checked by the verifier that
// GetSSLHostnameVerifier hands back (by .NET's name check when it hands back none). A failed check
// ends the request with the exception Java would throw: an SSLException caused by a
// CertificateException caused by a CertPathValidatorException with the server's chain, or an
// IOException "Hostname ... not verified". ConnectTimeout and ReadTimeout are kept as set. With no
// connection (ANDROID_NETWORK=none) a request fails with UnknownHostException, as Java's does. A
// request goes to the address the device's network gives its host (ANDROID_HOSTS,
// Android.Net.DeviceHosts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Java.Security.Cert;
using Javax.Net.Ssl;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        readonly ConditionalWeakTable<HttpRequestMessage, Exception> failures = new ConditionalWeakTable<HttpRequestMessage, Exception> ();

        public AndroidClientHandler ()
        {
            ServerCertificateCustomValidationCallback = CheckServerCertificate;
            base.AllowAutoRedirect = false;
        }

        /// <summary>
        /// Whether redirects are followed; read for each request (as Java's connection does), so it
        /// may change between requests.
        /// </summary>
        public new bool AllowAutoRedirect { get; set; } = true;

        /// <summary>How long to wait for a connection (Java's connect timeout).</summary>
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromHours (24);

        /// <summary>How long to wait for data (Java's read timeout).</summary>
        public TimeSpan ReadTimeout { get; set; } = TimeSpan.FromHours (24);

        /// <summary>Certificates trusted beyond the system's; null when none are added.</summary>
        public IList<Java.Security.Cert.Certificate> TrustedCerts { get; set; }

        /// <summary>The hostname verifier for an HTTPS connection; null keeps the default check.</summary>
        protected virtual IHostnameVerifier GetSSLHostnameVerifier (HttpsURLConnection connection)
        {
            return null;
        }

        protected override async Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (Environment.GetEnvironmentVariable ("ANDROID_NETWORK")?.Trim ().ToLowerInvariant () == "none")
                throw new Java.Net.UnknownHostException ("Unable to resolve host \"" + request.RequestUri?.Host + "\": No address associated with hostname");
            try {
                var response = await SendMappedAsync (request, cancellationToken).ConfigureAwait (false);
                for (int hops = 0; AllowAutoRedirect && hops < 20 && IsRedirect (response) && response.Headers.Location != null; hops++) {
                    var next = new HttpRequestMessage ((int)response.StatusCode == 307 || (int)response.StatusCode == 308 ? request.Method : HttpMethod.Get, new Uri (request.RequestUri, response.Headers.Location));
                    foreach (var header in request.Headers)
                        next.Headers.TryAddWithoutValidation (header.Key, header.Value);
                    if (next.Method == request.Method)
                        next.Content = request.Content;
                    response.Dispose ();
                    request = next;
                    response = await SendMappedAsync (request, cancellationToken).ConfigureAwait (false);
                }
                return response;
            } catch (HttpRequestException e) when (failures.TryGetValue (request, out var failure)) {
                failures.Remove (request);
                throw failure is Java.Lang.Throwable ? failure : new HttpRequestException (failure.Message, e);
            }
        }

        Task<HttpResponseMessage> SendMappedAsync (HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = global::Android.Net.DeviceHosts.Map (request.RequestUri);
            return base.SendAsync (request, cancellationToken);
        }

        static bool IsRedirect (HttpResponseMessage response)
        {
            int status = (int)response.StatusCode;
            return status == 301 || status == 302 || status == 303 || status == 307 || status == 308;
        }

        bool CheckServerCertificate (HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            string host = request.RequestUri?.Host ?? "";
            if (certificate == null || (errors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0) {
                Fail (request, new SSLPeerUnverifiedException ("No peer certificate"));
                return false;
            }

            var raw = new List<byte[]> ();
            if (chain != null)
                foreach (X509ChainElement element in chain.ChainElements)
                    raw.Add (element.Certificate.RawData);
            if (raw.Count == 0 || !raw [0].AsSpan ().SequenceEqual (certificate.RawData))
                raw.Insert (0, certificate.RawData);
            var factory = CertificateFactory.GetInstance ("X.509");
            var javaChain = raw.Select (bytes => factory.GenerateCertificate (new MemoryStream (bytes))).ToList ();

            bool trusted = (errors & SslPolicyErrors.RemoteCertificateChainErrors) == 0;
            var extra = TrustedCerts;
            if (!trusted && extra != null)
                trusted = raw.Any (bytes => extra.Any (t => t != null && t.GetEncoded ().AsSpan ().SequenceEqual (bytes)));
            if (!trusted) {
                var path = factory.GenerateCertPath (javaChain);
                const string reason = "Trust anchor for certification path not found.";
                Fail (request, new SSLException ("java.security.cert.CertPathValidatorException: " + reason,
                    new CertificateException ("java.security.cert.CertPathValidatorException: " + reason, new CertPathValidatorException (reason, path))));
                return false;
            }

            var connection = new Connection (request.RequestUri, javaChain.ToArray ());
            var verifier = GetSSLHostnameVerifier (connection);
            bool verified = verifier != null
                ? verifier.Verify (host, new Session (host, request.RequestUri?.Port ?? 443, javaChain.ToArray ()))
                : (errors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0;
            if (!verified) {
                Fail (request, new Java.IO.IOException ("Hostname " + host + " not verified"));
                return false;
            }
            return true;
        }

        void Fail (HttpRequestMessage request, Exception failure)
        {
            failures.AddOrUpdate (request, failure);
        }

        /// <summary>The HTTPS connection a verifier is asked about: its URL and the server's chain.</summary>
        sealed class Connection : HttpsURLConnection
        {
            readonly Java.Security.Cert.Certificate[] serverCertificates;

            public Connection (Uri uri, Java.Security.Cert.Certificate[] serverCertificates)
                : base (new Java.Net.URL (uri.AbsoluteUri))
            {
                this.serverCertificates = serverCertificates;
            }

            public override string CipherSuite => "";

            public override int ResponseCode => -1;

            public override void Disconnect ()
            {
            }

            public override Java.Security.Cert.Certificate[] GetServerCertificates () => serverCertificates;

            public override Java.Security.Cert.Certificate[] GetLocalCertificates () => null;
        }

        /// <summary>The TLS session a verifier is asked about.</summary>
        sealed class Session : Java.Lang.Object, ISSLSession
        {
            readonly Java.Security.Cert.Certificate[] peerCertificates;

            public Session (string host, int port, Java.Security.Cert.Certificate[] peerCertificates)
            {
                PeerHost = host;
                PeerPort = port;
                this.peerCertificates = peerCertificates;
            }

            public string PeerHost { get; }

            public int PeerPort { get; }

            public string Protocol => "TLS";

            public string CipherSuite => "";

            public Java.Security.Cert.Certificate[] GetPeerCertificates () => peerCertificates;

            public Java.Security.Cert.Certificate[] GetLocalCertificates () => null;
        }
    }
}
