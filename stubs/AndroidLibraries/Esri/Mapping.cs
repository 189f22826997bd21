// Stands in for Esri.ArcGISRuntime.Mapping (ArcGIS Runtime SDK for .NET): maps, basemaps and
// viewpoints, as plain values. Plain stand-in: a basemap only names its style; no tiles are loaded.
using System;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.Mapping
{
    /// <summary>The base layer of a map, named by its style.</summary>
    public class Basemap
    {
        private Basemap(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Basemap CreateStreetsVector() => new Basemap("Streets");

        public static Basemap CreateStreetsNightVector() => new Basemap("StreetsNight");

        public static Basemap CreateImageryWithLabelsVector() => new Basemap("ImageryWithLabels");
    }

    /// <summary>A map shown by a map view.</summary>
    public class Map
    {
        public Map(Basemap basemap)
        {
            Basemap = basemap;
        }

        public Basemap Basemap { get; set; }
    }

    /// <summary>How a viewpoint is described.</summary>
    public enum ViewpointType
    {
        CenterAndScale = 0,
        BoundingGeometry = 1,
    }

    /// <summary>What a map view shows: a centre and a scale.</summary>
    public class Viewpoint
    {
        public Viewpoint(MapPoint center, double targetScale)
        {
            TargetGeometry = center ?? throw new ArgumentNullException(nameof(center));
            TargetScale = targetScale;
        }

        public Esri.ArcGISRuntime.Geometry.Geometry TargetGeometry { get; }

        public double TargetScale { get; }
    }
}
