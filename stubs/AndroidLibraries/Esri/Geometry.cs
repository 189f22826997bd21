// Stands in for Esri.ArcGISRuntime.Geometry (ArcGIS Runtime SDK for .NET): geometries, spatial
// references, linear units and the geometry engine. Points are plain values; the engine projects
// between WGS 84 and Web Mercator and buffers a point into a geodesic circle (a 64-sided polygon) on
// a spherical earth.
using System;
using System.Collections.Generic;

namespace Esri.ArcGISRuntime.Geometry
{
    /// <summary>A spatial reference, named by its well-known id.</summary>
    public class SpatialReference
    {
        /// <summary>
        /// Any id is accepted here, whereas ArcGIS Runtime rejects a well-known id it does not
        /// know.
        /// </summary>
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }

        internal bool IsWebMercator => Wkid == 3857 || Wkid == 102100 || Wkid == 900913;

        internal bool IsWgs84 => Wkid == 4326;
    }

    /// <summary>Common spatial references.</summary>
    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);

        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    /// <summary>A unit of length.</summary>
    public class LinearUnit
    {
        internal LinearUnit(string name, double metersPerUnit)
        {
            Name = name;
            MetersPerUnit = metersPerUnit;
        }

        public string Name { get; }

        internal double MetersPerUnit { get; }
    }

    /// <summary>Common units of length.</summary>
    public static class LinearUnits
    {
        public static LinearUnit Meters { get; } = new LinearUnit("Meters", 1.0);

        public static LinearUnit Kilometers { get; } = new LinearUnit("Kilometers", 1000.0);
    }

    /// <summary>Any geometry.</summary>
    public abstract class Geometry
    {
        protected Geometry(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }
    }

    /// <summary>A point: in WGS 84, X is the longitude and Y the latitude.</summary>
    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>A polygon, as its rings of points.</summary>
    public class Polygon : Geometry
    {
        public Polygon(IEnumerable<MapPoint> points, SpatialReference spatialReference) : base(spatialReference)
        {
            Parts = new[] { new List<MapPoint>(points).AsReadOnly() };
        }

        public IReadOnlyList<IReadOnlyList<MapPoint>> Parts { get; }
    }

    /// <summary>Geometry operations.</summary>
    public static class GeometryEngine
    {
        private const double EarthRadius = 6378137.0;

        /// <summary>Projects points and polygons between WGS 84 and Web Mercator; other pairs are not supported.</summary>
        public static Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException(nameof(geometry));
            }
            if (outputSpatialReference == null)
            {
                throw new ArgumentNullException(nameof(outputSpatialReference));
            }
            switch (geometry)
            {
                case MapPoint point:
                    return ProjectPoint(point, outputSpatialReference);
                case Polygon polygon:
                    var points = new List<MapPoint>();
                    foreach (var part in polygon.Parts)
                    {
                        foreach (var point in part)
                        {
                            points.Add(ProjectPoint(point, outputSpatialReference));
                        }
                    }
                    return new Polygon(points, outputSpatialReference);
                default:
                    throw new ArgumentException("Geometry type not supported.", nameof(geometry));
            }
        }

        /// <summary>The circle of the given radius around the point, along the earth's surface.</summary>
        public static Polygon BufferGeodetic(Geometry geometry, double distance, LinearUnit distanceUnit)
        {
            if (!(geometry is MapPoint point))
            {
                throw new ArgumentException("Only points can be buffered here.", nameof(geometry));
            }
            var center = (MapPoint)Project(point, SpatialReferences.Wgs84);
            double angular = distance * (distanceUnit ?? LinearUnits.Meters).MetersPerUnit / EarthRadius;
            double lat1 = center.Y * Math.PI / 180.0;
            double lon1 = center.X * Math.PI / 180.0;
            var ring = new List<MapPoint>();
            const int sides = 64;
            for (int i = 0; i <= sides; i++)
            {
                double bearing = 2 * Math.PI * i / sides;
                double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angular) + Math.Cos(lat1) * Math.Sin(angular) * Math.Cos(bearing));
                double lon2 = lon1 + Math.Atan2(Math.Sin(bearing) * Math.Sin(angular) * Math.Cos(lat1), Math.Cos(angular) - Math.Sin(lat1) * Math.Sin(lat2));
                ring.Add(new MapPoint(lon2 * 180.0 / Math.PI, lat2 * 180.0 / Math.PI, SpatialReferences.Wgs84));
            }
            var polygon = new Polygon(ring, SpatialReferences.Wgs84);
            return point.SpatialReference == null || point.SpatialReference.IsWgs84 ? polygon : (Polygon)Project(polygon, point.SpatialReference);
        }

        private static MapPoint ProjectPoint(MapPoint point, SpatialReference to)
        {
            var from = point.SpatialReference;
            if (from == null || from.Wkid == to.Wkid || (from.IsWebMercator && to.IsWebMercator))
            {
                return new MapPoint(point.X, point.Y, to);
            }
            if (from.IsWgs84 && to.IsWebMercator)
            {
                double lat = Math.Max(-85.05112878, Math.Min(85.05112878, point.Y));
                double x = EarthRadius * point.X * Math.PI / 180.0;
                double y = EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360.0));
                return new MapPoint(x, y, to);
            }
            if (from.IsWebMercator && to.IsWgs84)
            {
                double lon = point.X / EarthRadius * 180.0 / Math.PI;
                double lat = (2 * Math.Atan(Math.Exp(point.Y / EarthRadius)) - Math.PI / 2) * 180.0 / Math.PI;
                return new MapPoint(lon, lat, to);
            }
            throw new ArgumentException($"Projection from {from.Wkid} to {to.Wkid} is not supported.");
        }
    }
}
