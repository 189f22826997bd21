/*
 * Reads one country's states from the demo API by appending CountryCode to the service URI, after
 * the BaseDemoWS dispatch check.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    public class StateEntry
    {
        public string Code
        {
            get;
            set;
        }
        /// <summary>
        /// Name of the state
        /// </summary>
        public string Name
        {
            get;
            set;
        }
    }
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/GetStates/")]
    public class GetStatesWS : BaseDemoWS<List<StateEntry>>
    {
        public string CountryCode { get; set; }
        public override Uri BuildServerUri()
        {
            var url = base.BuildServerUri();
            if (url == null)
                return null;
            // Relative resolution keeps a trailing slash, so .../GetStates/ with US gives
            // .../GetStates/US; without the slash the last segment would be replaced.
            return new Uri(url, CountryCode);
        }
    }
}
