using Javax.Net.Ssl;

namespace Obnevio.Mobile.Droid.Util
{
    /// <summary>
    /// The platform's standard hostname check for HTTPS connections: the name must match the
    /// server certificate. Subclasses add their own rules and fall back to this one.
    /// </summary>
    public class DefaultHostNameVerifier : Java.Lang.Object, IHostnameVerifier
    {
        public virtual bool Verify(string hostname, ISSLSession session)
        {
            return HttpsURLConnection.DefaultHostnameVerifier.Verify(hostname, session);
        }
    }
}
