/*
 * Queries Google Places autocomplete, adding optional input, location and type filters to the key
 * parameter from the base class.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Google
{
    [RelativePath("place/autocomplete/json")]
    public class AutocompleteWS : BaseGoogleWebService<GoogleAutocomplete[]> 
    {
        public string Input { get; set; }
        public string Geolocation { get; set; }
        public string Types { get; set; } //types=(cities) http://developers.google.com/places/documentation/autocomplete

        /// <summary>
        /// Build the query parameters to pass. 
        /// Can also override any predefined parameters
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> GetQueryParameters()
        {
            // Each filter is added only when non-blank, so Input of "  " sends no input parameter;
            // a value here replaces any same-named base entry.
            var dictionary = base.GetQueryParameters();
            if (!string.IsNullOrWhiteSpace(Input))
            {
                dictionary["input"] = Input;
            }
            if (!string.IsNullOrWhiteSpace(Geolocation))
            {
                dictionary["location"] = Geolocation;
            }
            if (!string.IsNullOrWhiteSpace(Types)) 
            {
                dictionary["types"] = Types;
            }
            return dictionary;
        }
    }
}
