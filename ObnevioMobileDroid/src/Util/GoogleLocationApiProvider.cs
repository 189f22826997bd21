/*
 * Turns a search string into coordinates plus an address, and coordinates into an address, for the
 * map screens. Each search first checks the server context: when connecting to the cloud it uses
 * the device's Android Geocoder, otherwise it calls Google's geocoding web service, which needs a
 * Google API key from user settings. Without a key, both searches return null. A geocoding hit can
 * be followed by a Places lookup that adds the place name. Tuple Item1 is latitude and Item2 is
 * longitude throughout. The resolved managers are fetched on every call, so a setting change takes
 * effect on the next search.
 */
using Android.Locations;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Google;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Droid.Util
{
    public class GoogleLocationApiProvider : ILocationApiProvider
    {
        /// <summary>
        /// Mirrors the branch order of the two search methods: the cloud path needs no key, and the
        /// web-service path needs a non-blank key.
        /// </summary>
        public bool SupportGeoCoding => Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud ||
                            !string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey);

        public MapProviderType ProviderType => MapProviderType.Google;

        public async Task<Tuple<double, double, string>> DoGeoSearchAsync(string searchString, Tuple<double, double> referencePoint)
        {
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                // Devices without a geocoder backend get null instead of an exception from the
                // Geocoder calls.
                if (!Geocoder.IsPresent)
                    return null;

                var geoCoder = new Geocoder(Android.App.Application.Context);
                var addresses = await geoCoder.GetFromLocationNameAsync(searchString, 1);
                if (addresses.Count == 0)
                    return null;

                string placeName = "";
                // The value is the highest line index, not a count, so the loop below is
                // inclusive; a single-line address has index 0 and runs once.
                int supportedLaneCount = addresses[0].MaxAddressLineIndex;
                string fullAddress = "";
                for (int i = 0; i <= supportedLaneCount; i++)
                {
                    if (i > 0)
                        fullAddress += " ";
                    fullAddress += addresses[0].GetAddressLine(i);
                }
                // The result follows the same "address-placeName" shape as the web path. Here
                // placeName stays empty, so the string ends in "-".
                fullAddress = fullAddress + "-" + placeName;

                return new Tuple<double, double, string>(addresses[0].Latitude, addresses[0].Longitude, fullAddress);
            }
            else if (string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey))
            {
                return null;
            }
            // The margin is in degrees. For a reference point of (48.1, 11.5), the box runs from
            // about "48.05, 11.45" to about "48.15, 11.55", joined by "|". This biases Google's
            // results toward the area around the reference point.
            float boundMargin = .05f;
            // InvariantCulture keeps the decimal point a dot on devices whose locale uses a comma,
            // which the query string needs.
            string leftBound = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", referencePoint.Item1 - boundMargin, referencePoint.Item2 - boundMargin);
            string rightBound = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", referencePoint.Item1 + boundMargin, referencePoint.Item2 + boundMargin);

            var geoCodeWs = new GeoCodeWS()
            {
                Address = searchString,
                Bounds = leftBound + "|" + rightBound
            };
            // A true result from SendAsync is handled as a failed request, and the search yields
            // null.
            if (await geoCodeWs.SendAsync())
            {
                return null;
            }

            if (geoCodeWs.ResponseData != null && geoCodeWs.ResponseData.IsOk && geoCodeWs.ResponseData.Results.Length > 0)
            {
                var googleAddress = geoCodeWs.ResponseData.Results[0];

                string placeName = "";
                var placeId = googleAddress.PlaceId;
                // The Places lookup only adds a name. If it fails or returns a non-OK status,
                // placeName stays empty and the geocoding hit is still returned.
                if (placeId != null)
                {
                    var placesWs = new PlacesWS()
                    {
                        PlaceID = placeId
                    };

                    if (!await placesWs.SendAsync() && placesWs.ResponseData != null && placesWs.ResponseData.IsOk)
                    {
                        var place = placesWs.ResponseData.Result;
                        placeName = place.Name;
                    }
                }
                return new Tuple<double, double, string>(googleAddress.Geometry.Location.Latitude, googleAddress.Geometry.Location.Longitude, googleAddress.FormattedAddress + "-" + placeName);
            }
            return null;
        }

        /// <summary>
        /// Reverse geocoding follows the same cloud/key/web order as DoGeoSearchAsync. It returns
        /// only the first match's address text, or null on no match or failure.
        /// </summary>
        public async Task<string> DoAddressSearchAsync(Tuple<double, double> point)
        {
            if (Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsConnectingToCloud)
            {
                if (!Geocoder.IsPresent)
                {
                    return null;
                }

                var geoCoder = new Geocoder(Android.App.Application.Context);
                var addresses = await geoCoder.GetFromLocationAsync(point.Item1, point.Item2, 1);

                if (addresses.Count == 0)
                {
                    return null;
                }

                int supportedLaneCount = addresses[0].MaxAddressLineIndex;
                string fullAddress = "";
                for (int i = 0; i <= supportedLaneCount; i++)
                {
                    if (i > 0)
                        fullAddress += ",";
                    // The device path joins address lines with a comma and no space. The web path
                    // instead returns Google's formatted address unchanged.
                    fullAddress += addresses[0].GetAddressLine(i);
                }

                return fullAddress;
            }
            else if (string.IsNullOrWhiteSpace(Mvx.IoCProvider.Resolve<IUserSettingsManager>().GoogleAPIKey))
            {
                return null;
            }
            var geoCodeWs = new GeoCodeWS()
            {
                GeoLocation = string.Format(CultureInfo.InvariantCulture, "{0},{1}", point.Item1, point.Item2)
            };

            if (await geoCodeWs.SendAsync())
            {
                return null;
            }

            if (geoCodeWs.ResponseData != null && geoCodeWs.ResponseData.IsOk && geoCodeWs.ResponseData.Results.Length > 0)
            {
                var googleAddress = geoCodeWs.ResponseData.Results[0];
                return googleAddress.FormattedAddress;
            }
            return null;
        }

        /// <summary>
        /// No suggestions are produced on this platform, so the result is always null.
        /// </summary>
        public async Task<string[]> Autocomplete(string searchString, Tuple<double, double> referencePoint)
        {
            return await Task.FromResult((string[])null);
        }
    }
}
