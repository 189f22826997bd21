// Stands in for Xamarin.Android.Net.AndroidClientHandler (the HTTP handler of Xamarin.Android that
// goes through Java's HttpURLConnection). Here it is the .NET HttpClientHandler: requests go out
// through .NET's own stack. The Java-side settings (timeouts, trusted certificates, hostname
// verifier) are kept, but no Java connection is made, so GetSSLHostnameVerifier is never called and
// server certificates are checked by .NET's default validation.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Javax.Net.Ssl;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        /// <summary>How long to wait for a connection (Java's connect timeout).</summary>
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromHours (24);

        /// <summary>How long to wait for data (Java's read timeout).</summary>
        public TimeSpan ReadTimeout { get; set; } = TimeSpan.FromHours (24);

        /// <summary>Certificates trusted beyond the system's; null when none are added.</summary>
        public IList<Java.Security.Cert.Certificate> TrustedCerts { get; set; }

        /// <summary>The hostname verifier for an HTTPS connection; null keeps Java's default.</summary>
        protected virtual IHostnameVerifier GetSSLHostnameVerifier (HttpsURLConnection connection)
        {
            return null;
        }
    }
}
