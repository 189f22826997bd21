/*
 * Requests a new user key for a trustee from the ACS service. The session key travels in a request
 * header, and the reply is read as text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WebServiceHelpers = MvvmCross.Mvx;
using IContextManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IContextManager;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.Session
{
    internal class GenerateUserKeyWS : BaseUserKeyWS
    {
        string _relativePath;
        string _sessionKey;

        public GenerateUserKeyWS(string globalId, string sessionKey) : base()
        {
            _relativePath = globalId;
            _sessionKey = sessionKey;
            // The base address ends in "/acs/", so the relative path is appended: global ID "g1"
            // gives "/acs/trusteegenerateuserkey/g1".
            this.RealServerUri = new Uri(this.RealServerUri, "trusteegenerateuserkey/" + _relativePath);
        }

        override public RestRequest BuildRequest()
        {
            var defaultRequest = base.BuildRequest();
            // The session key goes in this header; the request is then switched to POST and its
            // UserAgent cleared.
            defaultRequest.Headers["X-Lf-Acs-SessionKey"] = _sessionKey;
            defaultRequest.Verb = "POST";
            defaultRequest.UserAgent = null;
            return defaultRequest;
        }

        public override bool ExpectTextResponse
        {
            get
            {
                return true;
            }
        }

        override protected Task HandleErrorAsync(Exception e)
        {
            // Only an error whose message is exactly "Internal Server Error" is absorbed here, by
            // returning a completed task that skips the base handler; every other error goes to
            // the base handler.
            if(e.Message == "Internal Server Error")
            {
                return Task.FromResult(0);
            }
            else
            {
                return base.HandleErrorAsync(e);
            }
        }
    }
}
