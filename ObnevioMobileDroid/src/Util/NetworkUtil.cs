using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obnevio.Mobile.Droid.Util
{
    public class NetworkUtil : INetworkUtil
    {
        public NetworkUtil()
        {
            Initialize();
        }

        /// <summary>
        /// This adds to a process-wide static callback, so each instance appends another handler.
        /// </summary>
        public void Initialize()
        {
            //HACK: This is so that DotNet HttpWebRequest respect our specification on Trust against SSL error (We don't want to trust server by default.
            //i.e default behavior without this code should always be not to trust based on SSL error)
            //However, in Xamarin HttpWebRequest by default trust a server with SSL error .e.g. No trust relationship
            ServicePointManager.ServerCertificateValidationCallback += (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) =>
            {
                // Certificates without policy errors are accepted. Any other error is accepted
                // only for a host the user has marked as trusted.
                if (errors == SslPolicyErrors.None)
                {
                    //success
                    return true;
                }
                else
                {
                    // This assumes the sender is an HttpWebRequest. Any other sender throws an
                    // InvalidCastException here.
                    string hostName = ((HttpWebRequest)sender).RequestUri.Host;
                    return Mvx.IoCProvider.Resolve<IUserSettingsManager>().IsServerHostTrusted(hostName);
                }
            };
        }
    }
}
