/*
 * Gives the user-key web services their ACS root address, built from the cloud sign-in URL held in
 * the shared server context.
 */
using System;
using WebServiceHelpers = MvvmCross;
using IContextManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IContextManager;

namespace Obnevio.Mobile.Core.Network.Session
{
    public class BaseUserKeyWS : BaseWebService 
    {
        public BaseUserKeyWS() : base() 
        {
            string cloudSignInBaseUrl = WebServiceHelpers.Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSigninBaseUrl;
            // Replace changes every "signin" in the string, the host included, and the rooted
            // "/acs/" then drops the old path, keeping only scheme, host and port.
            this.RealServerUri = new Uri(new Uri(cloudSignInBaseUrl.Replace("signin", "acs")), "/acs/");
        }
    }
}
