using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Google
{
    /// <summary>
    /// Geocode response in Json, for example:
    ///  {
    ///    "results" : [
    ///       {
    ///          "address_components" : [
    ///             {
    ///                "long_name" : "1600",
    ///                "short_name" : "1600",
    ///                "types" : [ "street_number" ]
    ///             },
    ///             {
    ///                "long_name" : "Amphitheatre Pkwy",
    ///                "short_name" : "Amphitheatre Pkwy",
    ///                "types" : [ "route" ]
    ///             },
    ///             {
    ///                "long_name" : "Mountain View",
    ///                "short_name" : "Mountain View",
    ///                "types" : [ "locality", "political" ]
    ///             },
    ///             {
    ///                "long_name" : "Santa Clara County",
    ///                "short_name" : "Santa Clara County",
    ///                "types" : [ "administrative_area_level_2", "political" ]
    ///             },
    ///             {
    ///                "long_name" : "California",
    ///                "short_name" : "CA",
    ///                "types" : [ "administrative_area_level_1", "political" ]
    ///             },
    ///             {
    ///                "long_name" : "United States",
    ///                "short_name" : "US",
    ///                "types" : [ "country", "political" ]
    ///             },
    ///             {
    ///                "long_name" : "94043",
    ///                "short_name" : "94043",
    ///                "types" : [ "postal_code" ]
    ///             }
    ///          ],
    ///          "formatted_address" : "1600 Amphitheatre Pkwy, Mountain View, CA 94043, USA",
    ///          "geometry" : {
    ///             "location" : {
    ///                "lat" : 37.4217550,
    ///                "lng" : -122.0846330
    ///             },
    ///             "location_type" : "GEOMETRIC_CENTER",
    ///             "viewport" : {
    ///                "northeast" : {
    ///                   "lat" : 37.4231040,
    ///                   "lng" : -122.0832840
    ///                },
    ///                "southwest" : {
    ///                   "lat" : 37.4204060,
    ///                   "lng" : -122.0859820
    ///                }
    ///             },
    ///             "bounds" : {
    ///                "northeast" : {
    ///                   "lat" : 37.4249790,
    ///                   "lng" : -122.0794760
    ///                },
    ///                "southwest" : {
    ///                   "lat" : 37.4185170,
    ///                   "lng" : -122.0892090
    ///                }
    ///             }
    ///          },
    ///          "types" : [ "street_address" ]
    ///       }
    ///    ],
    ///    "status" : "OK"
    ///  }
    /// </summary>
    [RelativePath("geocode/json")]
    public class GeoCodeWS : BaseGoogleWebService<GoogleAddress[]> 
    {
        public string Address { get; set; }  
        /// <summary>
        /// Formatted as "lat,lng", for example "37.42,-122.08".
        /// </summary>
        public string GeoLocation { get; set; } // "latlng" for URL: latitude, longitude
        /// <summary>
        /// Formatted as "south,west|north,east", for example "37.41,-122.09|37.43,-122.07".
        /// </summary>
        public string Bounds { get; set; } // "bounds" for URL: south latitude, west longitude | north latitude, east longitude. Ref: http://developer.android.com/reference/com/google/android/gms/maps/model/LatLngBounds.html
        public override Dictionary<string, object> GetQueryParameters()
        {
            var dictionary = base.GetQueryParameters();
            // Address and latlng are each added only when set; setting both sends both.
            if (!string.IsNullOrWhiteSpace(Address))
            {
                dictionary["address"] = Address;
            }
            if (!string.IsNullOrWhiteSpace(GeoLocation))
            {
                dictionary["latlng"] = GeoLocation;
            }
            if (!string.IsNullOrWhiteSpace(Bounds))
            {
                dictionary["bounds"] = Bounds;
            }
            return dictionary;
        }
    }

    /// <summary>
    /// Places API for example Search at https://developers.google.com/places/documentation/search
    /// First time is to call raw search for a location. Following that with PlaceID call to get the more detailed infomation
    /// In Json format, typically
    /// {
    ///    "html_attributions" : [],
    ///    "next_page_token" : "CvQC4QAAAC2FapW0xAmg4Dt_IW7SKvs833-mrY7GARI6WfBVRczx1P_N4dC2vcqIKmbDeFbXJcoGzfrddCE-ZUuKrmEPIxb_36xzQF-sqbg2VfWveXsjh8N_QlIxWqaau7ZaTrrSULMHAdILzKk6gFptnXsVOyulg-Fg8RIs4MuOhAXCEg34d0IluR40lRH1XBoUJJJrbr9TrVXCyqbPyFn0XehBst4SEEfiG_fXp_TaPJjtiwk-2qkaFJsfRNh6mdCrY55HwCHoY3yeZ6UN",
    ///    "results" : [
    ///       {
    ///          "geometry" : {
    ///             "location" : {
    ///                "lat" : 33.8823050,
    ///                "lng" : -84.4682730
    ///             },
    ///             "viewport" : {
    ///                "northeast" : {
    ///                   "lat" : 33.8833651,
    ///                   "lng" : -84.4665336
    ///                },
    ///                "southwest" : {
    ///                   "lat" : 33.8806652,
    ///                   "lng" : -84.4715583
    ///                }
    ///             }
    ///          },
    ///          "icon" : "http://maps.gstatic.com/mapfiles/place_api/icons/generic_business-71.png",
    ///          "id" : "27f72454989b3fa10c31275eddb6b4d06d6364b4",
    ///          "name" : "OPEN DOOR",
    ///          "opening_hours" : {
    ///             "open_now" : true
    ///          },
    ///          "photos" : [
    ///             {
    ///                "height" : 3024,
    ///                "html_attributions" : [],
    ///                "photo_reference" : "CnRnAAAAPQx9MFBNLP3RTA1YpUmOizBj-1BRdR4KUzkpITdNcFN4WR-iWDTfxM9i-IkI6Odp_k0QNJJU7nKtlUXZ9HuY3WYFlrD-3rd-XettWLE5qn6VFZScovEIL0UBBU71cQTXLsqhOqWS6nUzEVWd7-a0lhIQKJ2-QxcyzpV8PxUu0njcoxoUGKfBhYzqTkllJ41zY-5Yl5UQ8WA",
    ///                "width" : 4032
    ///             }
    ///          ],
    ///          "place_id" : "ChIJf7lAqPSx9YgRYKw8AQqGlcg",
    ///          "rating" : 3.9,
    ///          "reference" : "CmRbAAAAlJ2NDNFCJFwb70U_FNq6qss6WlE_qu6eq695n3tNKAjlT_OkCA6kzdSFM3-xyGRN1vaq__1UYlQ1kfe8uj8u410UqbeKWdrxvcveec77A7nBFXMxUqsZyUc-M03fwI6JEhAOoFWxDLfpqhg-L7FjeMnBGhQXNSp8ISBwlNY0-uaY7o2yjvdTYg",
    ///          "scope" : "GOOGLE",
    ///          "types" : [ "cafe", "food", "bakery", "restaurant", "meal_takeaway", "point_of_interest", "establishment" ],
    ///          "vicinity" : "Atlanta"
    ///       }
    ///       {
    ///          "next_page_token": "bSWxrz52tKbWKtb35bqK8qwcXq7wP_kyZq6v6aL789km1N8juvc4s-f70_56R6LrKi23t0OXOlhLcKe_WK6bXpe-NH8t8pmLIZ3p-Q4OwXMg1A8HaaCIILsMY8na1KKFFm78qLml4pdBS1ci2ssWK1Sb8ykB4iLzkM4kpgYSPnI1pycNzspRXRidC2JCDn5pBUZ4cN-lszwuFLgyLU3gidtDxDO3_1Tsez686NivfelwtYyALKy8IIHeh9etIHx7_VCaD0YDMlI6QBFm_Yi2xB8XQwmGrhkF",
    ///       }
    ///    ],
    ///    "status" : "OK"
    ///  }
    ///  the user need to copy the whole place info including the link to web page
    /// 
    /// </summary>

    [RelativePath("place/details/json")]
    public class PlacesWS : BaseGoogleWebService<GooglePlace>  
    {
        public string PlaceID { get; set; }

        public override Dictionary<string, object> GetQueryParameters()
        {
            var dictionary = base.GetQueryParameters();
            // With no PlaceID the request is sent with only the key.
            if (!string.IsNullOrWhiteSpace(PlaceID))
            {
                dictionary["placeid"] = PlaceID;
            }

            return dictionary;
        }
    }
}
