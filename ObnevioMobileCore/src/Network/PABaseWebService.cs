/*
 * Base of the PA container calls: GET requests that accept JSON. Each carries the URL-decoded
 * cloud session key and a mock-or-real switch, both as headers and as query parameters. Being a PA
 * container call, its base address is ServerContext.PAContainerUrl and its JSON reply is read
 * bare, without "d".
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    public class PABaseWebService<T> : BaseWebService<T>
    {
        protected override RestRequest CreateRequestObject(Uri url)
        {
            // The switch is sent as a header whose name is the ToString of the chosen
            // MockPA_Switch value, with an empty value.
            return new RestRequest(url, "GET", "application/json", (string)null)
            {
                Headers =
                {
                    { "X-sessionkey",  Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey)},
                    { (Mvx.IoCProvider.Resolve<IUserSettingsManager>().UsePAMockData ? MockPA_Switch.USE_MOCK : MockPA_Switch.USE_PA).ToString(), "" },
                }
            };
        }


        /// <summary>
        /// Returns a new dictionary and ignores the base parameters, so a subclass adding its own
        /// must merge them. Example output: "X-sessionkey=…&amp;USE_PA=".
        /// </summary>
        public override Dictionary<string, object> GetQueryParameters()
        {
            return new Dictionary<string, object>()
            { 
                { "X-sessionkey", Mvx.IoCProvider.Resolve<IStringUtil>().UrlDecode(Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.CloudSessionKey) },
                {(Mvx.IoCProvider.Resolve<IUserSettingsManager>().UsePAMockData ? MockPA_Switch.USE_MOCK : MockPA_Switch.USE_PA).ToString() ,"" },
            };
        }


        public override bool IsPAContainerApiCall => true;
    }
}
