/*
 * Demo API service, marked DemoApiService and IgnoreSessionTimeout, that reads a list of countries
 * as code and name pairs after the BaseDemoWS dispatch check.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    public class CountryEntry
    {
        public string Code
        {
            get;
            set;
        }
        /// <summary>
        /// Name of the country
        /// </summary>
        public string Name
        {
            get;
            set;
        }
    }
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/GetCountries")]
    public class GetCountriesWS : BaseDemoWS<List<CountryEntry>>
    {
    }
}
