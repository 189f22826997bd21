/*
 * Shared plumbing for Google Maps web API calls: a response wrapper, a base service and the data
 * classes replies deserialize into. The base service targets the Maps API root, picks a
 * platform-specific API key on construction, sends it as the key query parameter and adds a
 * Referer header. Subclasses extend the base query dictionary and set the payload type T.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Google
{
    /// <typeparam name="T">The type of the results</typeparam>
    [DataContract]
    public class GoogleResponseWrapper<T>
    {
        [DataMember(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Results, Result and Predictions share T; which one is filled depends on the endpoint's
        /// JSON, and the others stay at their defaults.
        /// </summary>
        [DataMember(Name = "results")]
        public T Results { get; set; }

        [DataMember(Name = "result")]
        public T Result { get; set; }

        [DataMember(Name = "predictions")]
        public T Predictions { get; set; }

        /// <summary>
        /// Exact, case-sensitive match on the status text; any other value, null included, reads as
        /// not OK.
        /// </summary>
        public bool IsOk => Status == "OK";
    }

    /// <summary>
    /// T is the payload type while ResponseData holds the whole wrapper, so the status arrives
    /// alongside the payload.
    /// </summary>
    public class BaseGoogleWebService<T> : BaseWebService<GoogleResponseWrapper<T>>
    {
        public override bool IsGoolgeApiCall => true;
        /// <summary>
        /// Resolved from user settings as each instance is created: the Android key on Android, the
        /// iOS key on iOS, the JavaScript key on any other platform, so IUserSettingsManager must
        /// already be registered in the IoC container.
        /// </summary>
        public string Key { get; set; } = BaseApp.Platform == PlatformType.Android ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey : BaseApp.Platform == PlatformType.iOS ? Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKeyiOS : Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKeyJavascript;

        /// <summary>
        /// The Key initializer above has already run when this body sets the Maps API root.
        /// </summary>
        public BaseGoogleWebService()
        {
            RealServerUri = new Uri("https://maps.googleapis.com/maps/api/");
        }

        public override RestRequest BuildRequest()
        {
            // The base request is kept and only gains a Referer header holding the server URI
            // text, skipped when that text is blank.
            RestRequest request = base.BuildRequest();
            if (!string.IsNullOrWhiteSpace(ServerUri.ToString()))
            {
                request.Headers["Referer"] = ServerUri.ToString();
            }
            return request;
        }

        protected override void ParseResponseJsonData(string jsonString)
        {
            // The whole body goes into the wrapper, so a reply with an error status still yields
            // ResponseData whose IsOk is false.
            ResponseData = JsonConverter.DeserializeObject<GoogleResponseWrapper<T>>(jsonString);
        }

        /// <summary>
        /// Build the query parameters to pass. 
        /// Can also override any predefined parameters
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> GetQueryParameters()
        {
            // Starts empty rather than from a base dictionary, so only the key and what subclasses
            // add are sent.
            var dictionary = new Dictionary<string, object>();
            if (!string.IsNullOrWhiteSpace(Key))
            {
                // Escaped with EscapeUriString, so a space becomes %20; with a blank key no key
                // parameter is sent.
                dictionary["key"] = System.Uri.EscapeUriString(Key);
            }
            return dictionary;
        }
    }

    // address component
    // see: http://developer.android.com/reference/com/google/android/gms/location/places/AddressComponent.html
    [DataContract]
    public class GoogleAddressComponent
    {
        [DataMember(Name = "long_name")]
        public string LongName { get; set; }

        [DataMember(Name = "short_name")]
        public string ShortName { get; set; }

        /// <summary>
        /// A component can carry several type tags, such as locality and political.
        /// </summary>
        [DataMember(Name = "types")]
        public string[] Types { get; set; }
    }

    [DataContract]
    public class GoogleLocation
    {
        [DataMember(Name = "lat")]
        public double Latitude { get; set; }

        [DataMember(Name = "lng")]
        public double Longitude { get; set; }
    }

    [DataContract]
    public class GoogleRectangle
    {
        [DataMember(Name = "northeast")]
        public GoogleLocation NorthEast { get; set; }

        [DataMember(Name = "southwest")]
        public GoogleLocation SouthWest { get; set; }
    }

    [DataContract]
    public class GoogleGeometry
    {
        [DataMember(Name = "location")]
        public GoogleLocation Location { get; set; }

        /// <summary>
        /// The type of location: "ROOFTOP", "RANGE_INTERPOLATED", "GEOMETRIC_CENTER", and "APPROXIMATE"
        /// </summary>
        [DataMember(Name = "location_type")]
        public string LocationType { get; set; }

        [DataMember(Name = "bounds")]
        public GoogleRectangle Bounds { get; set; }

        /// <summary>
        /// This is the preferred area to show the location on a map.
        /// </summary>
        [DataMember(Name = "viewport")]
        public GoogleRectangle ViewPort { get; set; }
    }

    /// <summary>
    /// Google API for Geocode
    /// see https://developers.google.com/maps/faq#geocoder
    /// format=json only
    /// </summary>
    [DataContract]
    public class GoogleAddress
    {
        [DataMember(Name = "address_components")]
        public GoogleAddressComponent[] AddressComponents { get; set; }

        [DataMember(Name = "formatted_address")]
        public string FormattedAddress { get; set; }

        [DataMember(Name = "geometry")]
        public GoogleGeometry Geometry { get; set; }

        /// <summary>
        /// PlacesWS takes this ID to fetch the full details of the place.
        /// </summary>
        [DataMember(Name = "place_id")]
        public string PlaceId { get; set; }

        [DataMember(Name = "types")]
        public string[] Types { get; set; }
    }

    /// <summary>
    /// https://developers.google.com/places/root#PlaceDetails
    /// </summary>
    [DataContract]
    public class GooglePlace
    {
        [DataMember(Name = "address_components")]
        public GoogleAddressComponent[] AddressComponents { get; set; }

        [DataMember(Name = "formatted_address")]
        public string FormattedAddress { get; set; }

        [DataMember(Name = "geometry")]
        public GoogleGeometry Geometry { get; set; }

        [DataMember(Name = "place_id")]
        public string PlaceId { get; set; }

        [DataMember(Name = "types")]
        public string[] Types { get; set; }

        /// <summary>
        /// Name is the only member GooglePlace has beyond those of GoogleAddress.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Google API for Autocomplete
    /// </summary>
    [DataContract]
    public class GoogleAutocomplete
    {
        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "place_id")]
        public string PlaceId { get; set; }

        [DataMember(Name = "types")]
        public string[] Types { get; set; }

        /// <summary>
        /// Parts of Description, each with its position in that text.
        /// </summary>
        [DataMember(Name = "terms")]
        public GoogleTerm[] Terms { get; set; }
    }

    /// <summary>
    /// Google term for autocomplete
    /// </summary>
    public class GoogleTerm
    {
        [DataMember(Name = "offset")]
        public int Offset { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
