/*
 * Looks up places through the ArcGIS world geocoding service: an address label for a coordinate,
 * the best match for a search text, and autocomplete suggestions. Each tuple carries Item1 as the
 * Y (latitude) and Item2 as the X (longitude) in WGS84. Every public method first awaits
 * EnsureLoaded, which creates the shared LocatorTask once and retries after a failed load. When
 * there is no locator or no result, each method returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Http;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Tasks.Geocoding;

using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Droid.Util
{
    public class EsriLocationApiProvider : ILocationApiProvider
    {
        private const string GeocodingServiceUrl = "https://geocode.arcgis.com/arcgis/rest/services/World/GeocodeServer";

        private LocatorTask _locatorTask;
        private Task _loadingTask;

        public MapProviderType ProviderType => MapProviderType.Esri;

        /// <summary>
        /// This is true because the service URL is a non-blank constant, so the constructor always
        /// starts loading.
        /// </summary>
        public bool SupportGeoCoding => !String.IsNullOrWhiteSpace(GeocodingServiceUrl);

        public EsriLocationApiProvider()
        {
            if (SupportGeoCoding)
            {
                // Loading starts without being awaited; the stored task lets later callers wait on
                // the same load.
                _loadingTask = EnsureLoaded();
            }
        }

        private async Task EnsureLoaded()
        {
            if (_loadingTask != null)
            {
                try
                {
                    await _loadingTask;
                }
                catch (Exception)
                {
                    // A failed load is dropped so the locator is created again below.
                    _loadingTask = null;
                }
            }

            // Once the locator exists, later calls skip creation and return at once.
            if (_locatorTask == null)
            {
                _locatorTask = await LocatorTask.CreateAsync(new Uri(GeocodingServiceUrl), null);
          
                // Release
                _loadingTask = null;
            }
        }

        public async Task<string> DoAddressSearchAsync(Tuple<double, double> point)
        {
            await EnsureLoaded();
            if (_locatorTask != null)
            {
                try
                {
                    // MaxResults of 1 with FirstOrDefault yields the single nearest address, or
                    // null.
                    GeocodeResult result = (await _locatorTask.ReverseGeocodeAsync(new MapPoint(point.Item2, point.Item1, SpatialReferences.Wgs84), new ReverseGeocodeParameters { MaxResults = 1, OutputSpatialReference = SpatialReferences.Wgs84 })).FirstOrDefault();
                    if (result == null)
                    {
                        return null;
                    }
                    // The result's "LongLabel" attribute is returned as the address text.
                    return result.Attributes["LongLabel"].ToString();
                }
                catch (ArcGISWebException ex)
                {
                    // ArcGIS web errors end in a null return. Other exceptions reach the caller.
                    ex.Details.ToList().ForEach(s => { });
                }
            }
            return null;
        }

        public async Task<Tuple<double, double, string>> DoGeoSearchAsync(string searchString, Tuple<double, double> referencePoint)
        {
            await EnsureLoaded();
            if (_locatorTask != null)
            {
                // PreferredSearchLocation favours matches near the reference point. Errors here
                // are not caught, unlike in the reverse lookup.
                GeocodeResult result = (await _locatorTask.GeocodeAsync(searchString, new GeocodeParameters { MaxResults = 1, PreferredSearchLocation = new MapPoint(referencePoint.Item2, referencePoint.Item1, SpatialReferences.Wgs84), OutputSpatialReference = SpatialReferences.Wgs84 })).FirstOrDefault();
                if (result == null)
                {
                    return null;
                }

                // The result keeps the input order: Y first, then X, then the match's label.
                return new Tuple<double, double, string>(result.DisplayLocation.Y, result.DisplayLocation.X, result.Label);
            }
            return null;
        }

        public async Task<string[]> Autocomplete(string searchString, Tuple<double, double> referencePoint)
        {
            await EnsureLoaded();
            // An empty or null search text returns null without querying the service.
            if (_locatorTask != null && !String.IsNullOrEmpty(searchString))
            {
                List<string> results = new List<string>();

                IReadOnlyList<Esri.ArcGISRuntime.Tasks.Geocoding.SuggestResult> suggestResults = await _locatorTask.SuggestAsync(searchString);
                // An empty suggestion list also yields null rather than an empty array.
                if (suggestResults.Count > 0)
                {
                    for (int i = 0; i < suggestResults.Count; i++)
                    {
                        results.Add(suggestResults[i].Label);
                    }
                    return results.ToArray();
                }
            }
            return null;
        }
    }
}
