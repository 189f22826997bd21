/*
 * Logs a trustee in to the ACS service with a user key. It posts to a path built from the
 * trustee's global ID and reads the reply as text.
 */
using System;
using System.Threading.Tasks;
using WebServiceHelpers = MvvmCross.Mvx;
using IContextManager = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces.IContextManager;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;

namespace Obnevio.Mobile.Core.Network.Session
{
	public class LoginWithUserKeyWS : BaseUserKeyWS
	{
		string _trusteeGlobalID;
		string _userkey;

		public LoginWithUserKeyWS(string trusteeGlobalID, string userkey) : base()
		{
			_trusteeGlobalID = trusteeGlobalID;
			_userkey = userkey;
            // The path is appended under the "/acs/" base, so ID "t1" gives
            // "/acs/loginwithuserkey/t1".
            this.RealServerUri = new Uri(this.RealServerUri, "loginwithuserkey/" + _trusteeGlobalID);
        }

        public override bool ExpectTextResponse
        {
            get
            {
                return true;
            }
        }

        override public RestRequest BuildRequest()
		{
			var defaultRequest = base.BuildRequest();
            // The user key goes in this header; the request is then switched to POST and its
            // UserAgent cleared.
            defaultRequest.Headers["X-Lf-User-Key"] = _userkey;
            defaultRequest.Verb = "POST";
            defaultRequest.UserAgent = null;
            return defaultRequest;
		}

        override protected Task HandleErrorAsync(Exception e)
        {
            // An error whose message is exactly "Internal Server Error" is dropped by returning a
            // completed task; any other error reaches the base handler.
            if (e.Message == "Internal Server Error")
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
