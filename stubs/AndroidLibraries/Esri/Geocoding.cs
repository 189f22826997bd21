// Stands in for Esri.ArcGISRuntime.Tasks.Geocoding (ArcGIS Runtime SDK for .NET): the locator task
// and its parameters and results. Plain stand-in: no geocoding service is reached, so every search,
// reverse search and suggestion comes back empty.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Security;

namespace Esri.ArcGISRuntime.Tasks.Geocoding
{
    public class GeocodeParameters
    {
        public int MaxResults { get; set; }

        public MapPoint PreferredSearchLocation { get; set; }

        public SpatialReference OutputSpatialReference { get; set; }
    }

    public class ReverseGeocodeParameters
    {
        public int MaxResults { get; set; }

        public SpatialReference OutputSpatialReference { get; set; }
    }

    public class GeocodeResult
    {
        public GeocodeResult(string label, MapPoint displayLocation, IReadOnlyDictionary<string, object> attributes)
        {
            Label = label;
            DisplayLocation = displayLocation;
            Attributes = attributes ?? new Dictionary<string, object>();
        }

        public string Label { get; }

        public MapPoint DisplayLocation { get; }

        public IReadOnlyDictionary<string, object> Attributes { get; }
    }

    public class SuggestResult
    {
        public SuggestResult(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }

    /// <summary>A geocoding service; here it finds nothing.</summary>
    public class LocatorTask
    {
        private LocatorTask(Uri uri, Credential credential)
        {
            Uri = uri;
            Credential = credential;
        }

        public Uri Uri { get; }

        public Credential Credential { get; }

        /// <summary>
        /// Only the URI is checked; the real CreateAsync loads the service's metadata and fails
        /// when the service cannot be reached.
        /// </summary>
        public static Task<LocatorTask> CreateAsync(Uri uri, Credential credential)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            return Task.FromResult(new LocatorTask(uri, credential));
        }

        public Task<IReadOnlyList<GeocodeResult>> GeocodeAsync(string searchText, GeocodeParameters parameters)
        {
            return Task.FromResult<IReadOnlyList<GeocodeResult>>(Array.Empty<GeocodeResult>());
        }

        public Task<IReadOnlyList<GeocodeResult>> ReverseGeocodeAsync(MapPoint location, ReverseGeocodeParameters parameters)
        {
            return Task.FromResult<IReadOnlyList<GeocodeResult>>(Array.Empty<GeocodeResult>());
        }

        public Task<IReadOnlyList<SuggestResult>> SuggestAsync(string searchText)
        {
            return Task.FromResult<IReadOnlyList<SuggestResult>>(Array.Empty<SuggestResult>());
        }
    }
}
