// Stands in for Esri.ArcGISRuntime.Geometry (ArcGIS Runtime SDK for .NET): points and spatial
// references, as plain values.
namespace Esri.ArcGISRuntime.Geometry
{
    /// <summary>A spatial reference, named by its well-known id.</summary>
    public class SpatialReference
    {
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }
    }

    /// <summary>Common spatial references.</summary>
    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);
    }

    /// <summary>A point: X is the longitude and Y the latitude in WGS 84.</summary>
    public class MapPoint
    {
        public MapPoint(double x, double y, SpatialReference spatialReference)
        {
            X = x;
            Y = y;
            SpatialReference = spatialReference;
        }

        public double X { get; }

        public double Y { get; }

        public SpatialReference SpatialReference { get; }
    }
}
