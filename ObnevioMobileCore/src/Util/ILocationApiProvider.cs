using System;
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Util
{
    /// <summary>
    /// Geocoding for one map provider. Points are (latitude, longitude) tuples.
    /// </summary>
    public interface ILocationApiProvider
    {
        MapProviderType ProviderType { get; }

        /// <summary>
        /// Check this before calling the geo search methods.
        /// </summary>
        bool SupportGeoCoding { get; }

        /// <summary>
        /// Returns latitude, longitude and an address, searched near the reference point.
        /// </summary>
        Task<Tuple<double, double, string>> DoGeoSearchAsync(string searchString, Tuple<double, double> referencePoint);

        /// <summary>
        /// Search suggestions near the reference point.
        /// </summary>
        Task<string[]> Autocomplete(string searchString, Tuple<double, double> referencePoint);

        /// <summary>
        /// Perform reverse geo coding to return address given a particular point.
        /// </summary>
        /// <param name="point">A tuple with latitude first then longitude.</param>
        /// <returns>Its corresponding address. A dispalyable string.</returns>
        Task<string> DoAddressSearchAsync(Tuple<double, double> point);
    }
}
