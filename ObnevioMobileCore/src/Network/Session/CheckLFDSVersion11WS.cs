/*
 * Probes a login server address to learn whether it is version 11. It fetches the server's
 * "embedded?" page as text and looks for two markers in it.
 */
using System;
using System.Net.Http;
using MvvmCross;
using Obnevio.Mobile.Core.Network.Rest;

namespace Obnevio.Mobile.Core.Network.Session
{
    public class CheckLFDSVersion11WS : BaseWebService
    {
        private string _LFDSServer;
        public bool IsLFDSVersion11;

        public CheckLFDSVersion11WS(string LFDSServer) : base()
        {
            // Replace turns every "Login?" into "embedded?"; an address without it is requested
            // unchanged.
            this._LFDSServer = LFDSServer.Replace("Login?", "embedded?");
            this.RealServerUri = new Uri(_LFDSServer);
        }

        public override bool ExpectTextResponse
        {
            get 
            {
                return true;
            }
        }

        protected override void HandleStream(RestResponse restResponse)
        {
            base.HandleStream(restResponse);
            // Both markers must appear, otherwise IsLFDSVersion11 keeps its default of false.
            if(this.ResponseData.Contains("LFDSSTS") && this.ResponseData.Contains("loginForm"))
            {
                this.IsLFDSVersion11 = true;
            }
        }
    }
}
