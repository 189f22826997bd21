/*
 * Finds out how a forms server signs users in. The request is sent without following redirects,
 * and HandleStream reads the Location header of the reply to set LFDSSTSFound. When that header
 * equals the first selected form server's URL, a nested instance with TryAgain set requests it
 * again before the header itself is checked.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class GetFormsAuthenticationTypeWS : BaseWebService<RestResponse>
    {
        public bool TryAgain { get; set; }

        public bool LFDSSTSFound { get; set; }

        public override bool IsFormsApiCall
        {
            get
            {
                return true;
            }
        }

        public override bool ExpectTextResponse
        {
            get
            {
                return true;
            }
        }

        public override RestRequest BuildRequest()
        {
            // Only the first attempt lowercases both URLs and trims their slashes. The nested
            // retry keeps the redirect target exactly as it was received.
            if (!TryAgain)
            {
                AbsoluteUrl = AbsoluteUrl.ToLower().Trim('/');
                RealServerUri = new Uri(RealServerUri.AbsoluteUri.ToLower().Trim('/'));
            }
            RestRequest request = base.BuildRequest();
            // Redirects are not followed and their error is ignored, so the redirect reply and its
            // Location header reach HandleStream.
            request.AllowClientToRedirect = false;
            request.ShouldIgnoreRedirectError = true;
            return request;
        }

        protected override void HandleStream(RestResponse restResponse)
        {
            if(restResponse.ResponseHeaders.Location != null)
            {
                var formServer = Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SelectedFormServers[0];
                if(restResponse.ResponseHeaders.Location.ToString().Equals(formServer.Url, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Blocks until the nested request finishes, so its result is in place before
                    // the header check below. That check still overrides the result when it
                    // matches.
                    Task.Run(async () =>
                    {
                        await TryRequestAgain(restResponse.ResponseHeaders.Location);
                    }).Wait();
                }

                // An absolute target is cut down to its path and uppercased, so a path of
                // /Forms/Account/Login sets the flag to false. A target that matches neither text
                // leaves the flag unchanged.
                string responseHeaderValue = restResponse.ResponseHeaders.Location.IsAbsoluteUri ? (restResponse.ResponseHeaders.Location.LocalPath.ToString().ToUpper()) : (restResponse.ResponseHeaders.Location.ToString().ToUpper());
                if (responseHeaderValue.Contains("LFDSSTS"))
                {
                    LFDSSTSFound = true;
                }
                else if (responseHeaderValue.Contains("/FORMS/ACCOUNT/LOGIN"))
                {
                    LFDSSTSFound = false;
                }

            }
            base.HandleStream(restResponse);
        }

        private async Task TryRequestAgain(Uri server)
        {
            GetFormsAuthenticationTypeWS wsObj = new GetFormsAuthenticationTypeWS()
            {
                TryAgain = true,
                AbsoluteUrl = server.ToString(),
                RealServerUri = new Uri(server.ToString())
            };
            bool isResponseSaved = await wsObj.SendAsync();
            if (!isResponseSaved)
            {
                LFDSSTSFound = wsObj.LFDSSTSFound;
            }
        }
    }
}
