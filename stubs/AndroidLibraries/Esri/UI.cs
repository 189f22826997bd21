// Stands in for Esri.ArcGISRuntime.UI and Esri.ArcGISRuntime.UI.Controls (ArcGIS Runtime SDK for .NET,
// Android): graphics, graphics overlays, images and the MapView. Plain stand-in: no map is drawn (no
// basemap can be loaded here), so the MapView is an empty frame that only keeps its map, overlays
// and viewpoint; it raises no touch or navigation events, identifies no graphics, and places every
// location at the centre of the view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;

namespace Esri.ArcGISRuntime.UI
{
    /// <summary>An image (PNG or other encoded bytes).</summary>
    public class RuntimeImage
    {
        public RuntimeImage(byte[] imageData)
        {
            ImageData = imageData ?? throw new ArgumentNullException(nameof(imageData));
        }

        internal byte[] ImageData { get; }
    }

    /// <summary>A geometry drawn with a symbol.</summary>
    public class Graphic
    {
        public Graphic(Esri.ArcGISRuntime.Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public Esri.ArcGISRuntime.Geometry.Geometry Geometry { get; set; }

        public Symbol Symbol { get; set; }

        public bool IsVisible { get; set; } = true;
    }

    /// <summary>The graphics of an overlay.</summary>
    public class GraphicCollection : Collection<Graphic>
    {
    }

    /// <summary>A layer of graphics over a map.</summary>
    public class GraphicsOverlay
    {
        public GraphicCollection Graphics { get; } = new GraphicCollection();

        public bool IsVisible { get; set; } = true;
    }

    /// <summary>The graphics overlays of a view.</summary>
    public class GraphicsOverlayCollection : Collection<GraphicsOverlay>
    {
    }

    /// <summary>The graphics found at a screen point.</summary>
    public class IdentifyGraphicsOverlayResult
    {
        internal IdentifyGraphicsOverlayResult(GraphicsOverlay overlay, IReadOnlyList<Graphic> graphics)
        {
            GraphicsOverlay = overlay;
            Graphics = graphics;
        }

        public GraphicsOverlay GraphicsOverlay { get; }

        public IReadOnlyList<Graphic> Graphics { get; }
    }
}

namespace Esri.ArcGISRuntime.UI.Controls
{
    /// <summary>A touch on a map view: the screen point and the map location under it.</summary>
    public class GeoViewInputEventArgs : EventArgs
    {
        public GeoViewInputEventArgs(global::Android.Graphics.PointF position, MapPoint location)
        {
            Position = position;
            Location = location;
        }

        public global::Android.Graphics.PointF Position { get; }

        public MapPoint Location { get; }

        public bool Handled { get; set; }
    }

    /// <summary>A view showing a map; here an empty frame keeping the map, overlays and viewpoint.</summary>
    public class MapView : global::Android.Widget.FrameLayout
    {
        private Viewpoint _viewpoint;

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<GeoViewInputEventArgs> GeoViewTapped;

        public event EventHandler<GeoViewInputEventArgs> GeoViewHolding;

        public event EventHandler NavigationCompleted;

        public Map Map { get; set; }

        public GraphicsOverlayCollection GraphicsOverlays { get; } = new GraphicsOverlayCollection();

        public bool IsNavigating => false;

        public bool IsPaused { get; private set; }

        /// <summary>The viewpoint last set; null before any is set.</summary>
        public Viewpoint GetCurrentViewpoint(ViewpointType viewpointType)
        {
            return _viewpoint;
        }

        public Task<bool> SetViewpointAsync(Viewpoint viewpoint)
        {
            _viewpoint = viewpoint ?? throw new ArgumentNullException(nameof(viewpoint));
            return Task.FromResult(true);
        }

        /// <summary>Centres on the point, keeping the scale (a world-wide scale before any is set).</summary>
        public Task<bool> SetViewpointCenterAsync(MapPoint center)
        {
            double scale = _viewpoint?.TargetScale ?? 591657527.591555;
            return SetViewpointAsync(new Viewpoint(center, scale));
        }

        /// <summary>With no map drawn, every location lies at the centre of the view.</summary>
        public global::Android.Graphics.PointF LocationToScreen(MapPoint location)
        {
            return new global::Android.Graphics.PointF(Width / 2f, Height / 2f);
        }

        /// <summary>Nothing is drawn, so no graphic is found.</summary>
        public Task<IdentifyGraphicsOverlayResult> IdentifyGraphicsOverlayAsync(GraphicsOverlay graphicsOverlay, global::Android.Graphics.PointF screenPoint, double tolerance, bool returnPopupsOnly)
        {
            return Task.FromResult(new IdentifyGraphicsOverlayResult(graphicsOverlay, Array.Empty<Graphic>()));
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }
    }
}
