// Part of the repository server stand-in: the geo points of entries, which location searches
// (Search.cs) measure and the map list shows.
using System;

namespace RepositoryServer
{
    /// <summary>A point on the earth in degrees (WGS 84).</summary>
    public class GeoPoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>The great-circle distance to the other point in metres.</summary>
        public double MetresTo(double latitude, double longitude)
        {
            const double radius = 6371000;
            double ToRadians(double degrees) => degrees * Math.PI / 180;
            var dLat = ToRadians(latitude - Latitude);
            var dLon = ToRadians(longitude - Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(ToRadians(Latitude)) * Math.Cos(ToRadians(latitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * radius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }
    }

    /// <summary>Rows of entries with a geo point carry Latitude and Longitude.</summary>
    public class MapArea : IArea
    {
        public void Register(Server server)
        {
            lock (Entry.RowParts)
            {
                if (!Entry.RowParts.Contains(AddPoint))
                    Entry.RowParts.Add(AddPoint);
            }
        }

        private static void AddPoint(Entry entry, System.Collections.Generic.Dictionary<string, object> row)
        {
            if (entry.GeoPoint == null)
                return;
            row["Latitude"] = entry.GeoPoint.Latitude;
            row["Longitude"] = entry.GeoPoint.Longitude;
        }
    }

    public partial class Entry
    {
        /// <summary>Where the entry was made (the geotag); null for none.</summary>
        public GeoPoint GeoPoint { get; set; }
    }
}
