/*
 * Implements the map provider interface on an Esri MapView by keeping two graphics overlays: one
 * holds a pin symbol for each cluster view model, the other holds the search circle and centre
 * pin. Positions cross the interface as (latitude, longitude) tuples in WGS84 and are turned into
 * MapPoints, or projected back, at each boundary. Zoom levels are converted to and from map scales
 * through ScaleAtZoomZero, so that a ZoomLevel read after a SetMapViewRegionAsync call gives back
 * the requested level. Taps and holds are turned into commands. Each completed navigation ends
 * tracking, marks the position as moved by the user, and raises the zoom and centre events. The
 * Clusters, search and basemap setters each rebuild their graphics or basemap from scratch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;

using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Droid.Control
{
    /// <summary>
    /// The map of the listing and pickers drawn with Esri's MapView: the cluster pins, the search
    /// circle and its centre pin each live in a graphics overlay. Zoom levels are the web map
    /// levels the Google provider uses, turned into Esri map scales (level 0 is the whole world,
    /// each level halves the scale).
    /// </summary>
    public class EsriMapsProvider : IDroidMapProvider
    {
        /// <summary>
        /// Map scale at zoom level 0 in the web Mercator tiling scheme.
        /// </summary>
        private const double ScaleAtZoomZero = 591657527.591555;

        private readonly Context _context;
        private readonly MapView _mapView;
        private readonly GraphicsOverlay _clusterOverlay = new GraphicsOverlay();
        private readonly GraphicsOverlay _searchOverlay = new GraphicsOverlay();
        /// <summary>
        /// Maps each cluster pin graphic back to its view model, which serves to resolve taps, to
        /// find the pin to redraw when Highlighted changes, and to unsubscribe in Clear.
        /// </summary>
        private readonly Dictionary<Graphic, IClusterViewModel> _graphicCache = new Dictionary<Graphic, IClusterViewModel>();

        private Graphic _searchCircle;
        private Graphic _searchCenterPin;
        private IList<IClusterViewModel> _clusters;
        private Tuple<double, double> _currentLocation;
        private Tuple<double, double> _searchCenter;
        private double _searchRadius;
        private bool _showSatellite;
        private bool _showNightView;
        private bool _showSearchCenter;
        private bool _isTracking;
        private bool _positionMovedByUser;

        public EsriMapsProvider(Context context)
        {
            _context = context;
            _mapView = new MapView(context)
            {
                Map = new Map(CreateBasemap())
            };
            // The search overlay is added first, so cluster pins are drawn above the search circle
            // and its pin.
            _mapView.GraphicsOverlays.Add(_searchOverlay);
            _mapView.GraphicsOverlays.Add(_clusterOverlay);

            _mapView.GeoViewTapped += OnGeoViewTapped;
            _mapView.GeoViewHolding += OnGeoViewHolding;
            _mapView.NavigationCompleted += OnNavigationCompleted;
        }

        public Android.Views.View NativeControl => _mapView;

        public MapProviderType ProviderType => MapProviderType.Esri;

        public IList<IClusterViewModel> Clusters
        {
            get { return _clusters; }
            set
            {
                _clusters = value;
                // Every assignment rebuilds all pins, even when the same list is assigned again.
                ReloadData();
            }
        }

        public ICommand ClusterClickedCommand { get; set; }
        public ICommand MapClickedCommand { get; set; }
        public ICommand MapLongClickedCommand { get; set; }
        public bool ShowCurrentLocation { get; set; }

        /// <summary>
        /// While tracking, a new location recentres the map at the current scale.
        /// </summary>
        public Tuple<double, double> CurrentLocation
        {
            get { return _currentLocation; }
            set
            {
                _currentLocation = value;
                if (IsTracking && _currentLocation != null)
                {
                    // The move is not awaited, so the setter returns before the map finishes
                    // recentring.
                    _ = _mapView.SetViewpointCenterAsync(ToMapPoint(_currentLocation));
                }
            }
        }

        public bool ShowSatellite
        {
            get { return _showSatellite; }
            set
            {
                _showSatellite = value;
                // The whole basemap is replaced, and CreateBasemap decides from both flags which
                // one to use.
                _mapView.Map.Basemap = CreateBasemap();
            }
        }

        public bool SupportSwitchMapStyle => true;

        public bool ShowNightView
        {
            get { return _showNightView; }
            set
            {
                _showNightView = value;
                _mapView.Map.Basemap = CreateBasemap();
            }
        }

        public bool IsTracking
        {
            get { return _isTracking; }
            set
            {
                // Reassigning the current value neither recentres nor changes anything else.
                if (_isTracking == value)
                {
                    return;
                }

                _isTracking = value;
                // Switching tracking on recentres at once when a location is already known;
                // switching it off leaves the map where it is.
                if (_isTracking && CurrentLocation != null)
                {
                    _ = _mapView.SetViewpointCenterAsync(ToMapPoint(CurrentLocation));
                }
            }
        }

        public event EventHandler IsTrackingChanged;

        public bool PositionMovedByUser
        {
            get { return _positionMovedByUser; }
            set
            {
                _positionMovedByUser = value;
                // The event is raised on every assignment, even when the value does not change.
                PositionMovedByUserChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler PositionMovedByUserChanged;

        public double ZoomLevel
        {
            get
            {
                var viewpoint = _mapView.GetCurrentViewpoint(ViewpointType.CenterAndScale);
                // Before the map has a viewpoint, level 1 is reported.
                if (viewpoint == null || viewpoint.TargetScale <= 0)
                {
                    return 1;
                }
                // For example, a scale of ScaleAtZoomZero / 1024 gives log2(1024) = 10, and scales
                // between levels give fractional levels.
                return Math.Log(ScaleAtZoomZero / viewpoint.TargetScale, 2);
            }
        }

        public event EventHandler ZoomLevelChanged;

        public Tuple<double, double> MapCenter
        {
            get
            {
                var viewpoint = _mapView.GetCurrentViewpoint(ViewpointType.CenterAndScale);
                var center = viewpoint?.TargetGeometry as MapPoint;
                if (center == null)
                {
                    return new Tuple<double, double>(0, 0);
                }

                // The viewpoint centre is in the map's own spatial reference and is projected to
                // WGS84, with Y returned as latitude and X as longitude.
                var wgs84 = (MapPoint)GeometryEngine.Project(center, SpatialReferences.Wgs84);
                return new Tuple<double, double>(wgs84.Y, wgs84.X);
            }
        }

        public event EventHandler MapCenterChanged;

        /// <summary>
        /// MapView sizes are in pixels, while the interface reports dp.
        /// </summary>
        public double Width => Setup.ConvertPixelsToDp(_mapView.Width);

        public double Height => Setup.ConvertPixelsToDp(_mapView.Height);

        public Tuple<double, double> SearchCenter
        {
            get { return _searchCenter; }
            set
            {
                _searchCenter = value;
                UpdateSearchGraphics();
            }
        }

        /// <summary>
        /// Radius of the search circle in metres; 0 hides the circle.
        /// </summary>
        public double SearchRadius
        {
            get { return _searchRadius; }
            set
            {
                _searchRadius = value;
                UpdateSearchGraphics();
            }
        }

        public bool ShowSearchCenter
        {
            get { return _showSearchCenter; }
            set
            {
                _showSearchCenter = value;
                UpdateSearchGraphics();
            }
        }

        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnResume()
        {
            _mapView.Resume();
        }

        public void OnPause()
        {
            _mapView.Pause();
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnDestroy()
        {
            // Clear runs first so that every cluster view model's PropertyChanged handler is
            // removed before the view goes away.
            Clear();
            _mapView.GeoViewTapped -= OnGeoViewTapped;
            _mapView.GeoViewHolding -= OnGeoViewHolding;
            _mapView.NavigationCompleted -= OnNavigationCompleted;
            _mapView.Dispose();
        }

        public void Dispose()
        {
            OnDestroy();
        }

        public Task<Tuple<double, double>> ConvertGeoLocationToViewUnit(Tuple<double, double> tuple)
        {
            // The result is already complete, since LocationToScreen is synchronous.
            var screenPoint = _mapView.LocationToScreen(ToMapPoint(tuple));
            return Task.FromResult(new Tuple<double, double>(screenPoint.X, screenPoint.Y));
        }

        /// <summary>
        /// Moves the map at once; a null centre keeps the current location, else the map centre.
        /// </summary>
        public async Task SetMapViewRegionAsync(Tuple<double, double> center, double zoom)
        {
            PositionMovedByUser = false;
            center = center ?? CurrentLocation ?? MapCenter;
            // The inverse of ZoomLevel: for zoom 10 the target scale is ScaleAtZoomZero / 2^10.
            await _mapView.SetViewpointAsync(new Viewpoint(ToMapPoint(center), ScaleAtZoomZero / Math.Pow(2, zoom)));
        }

        public void ReloadData()
        {
            // Clearing first unsubscribes the old view models, so each model holds at most one
            // handler from this provider.
            Clear();
            if (Clusters == null)
            {
                return;
            }

            foreach (var viewModel in Clusters)
            {
                AddGraphic(viewModel);
            }
        }

        public void Clear()
        {
            foreach (var viewModel in _graphicCache.Values)
            {
                viewModel.PropertyChanged -= OnClusterViewModelPropertyChanged;
            }
            _graphicCache.Clear();
            _clusterOverlay.Graphics.Clear();
        }

        private void AddGraphic(IClusterViewModel clusterViewModel)
        {
            var graphic = new Graphic(ToMapPoint(new Tuple<double, double>(clusterViewModel.Latitude, clusterViewModel.Longitude)), CreatePinSymbol(clusterViewModel));
            _clusterOverlay.Graphics.Add(graphic);
            // Graphics are keyed by reference, so every pin added gets its own entry even when two
            // models share a position.
            _graphicCache[graphic] = clusterViewModel;
            clusterViewModel.PropertyChanged += OnClusterViewModelPropertyChanged;
        }

        private void OnClusterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Highlighted change redraws the pin; changes to title or position show only
            // after ReloadData.
            if (e.PropertyName != nameof(IClusterViewModel.Highlighted))
            {
                return;
            }

            // This is a linear search comparing values by reference; when nothing matches, the
            // default pair has a null Key and nothing is redrawn.
            var keyValue = _graphicCache.FirstOrDefault(kvp => kvp.Value == sender);
            if (keyValue.Key != null)
            {
                keyValue.Key.Symbol = CreatePinSymbol(keyValue.Value);
            }
        }

        /// <summary>
        /// A tap on a pin runs ClusterClickedCommand with its view model; a tap elsewhere runs
        /// MapClickedCommand.
        /// </summary>
        private async void OnGeoViewTapped(object sender, GeoViewInputEventArgs e)
        {
            // 12 is the tolerance around the tap point, and false asks for graphics rather than
            // popups.
            var result = await _mapView.IdentifyGraphicsOverlayAsync(_clusterOverlay, e.Position, 12, false);
            // When pins overlap, the first graphic identified wins.
            var graphic = result?.Graphics?.FirstOrDefault();
            if (graphic != null && _graphicCache.TryGetValue(graphic, out var viewModel))
            {
                ClusterClickedCommand?.Execute(viewModel);
                return;
            }

            MapClickedCommand?.Execute(null);
        }

        private void OnGeoViewHolding(object sender, GeoViewInputEventArgs e)
        {
            // A hold with no command, or with no map location, is ignored.
            if (MapLongClickedCommand == null || e.Location == null)
            {
                return;
            }

            // The held point is projected to WGS84 and passed on as (latitude, longitude).
            var wgs84 = (MapPoint)GeometryEngine.Project(e.Location, SpatialReferences.Wgs84);
            MapLongClickedCommand.Execute(new Tuple<double, double>(wgs84.Y, wgs84.X));
        }

        /// <summary>
        /// A pan or zoom by the user ends tracking and marks the position as moved by the user.
        /// </summary>
        private void OnNavigationCompleted(object sender, EventArgs e)
        {
            // Work is done only once navigation has settled, not on intermediate events.
            if (_mapView.IsNavigating)
            {
                return;
            }

            if (IsTracking)
            {
                // The field is written directly so that the setter's recentring is skipped; the
                // change is announced through IsTrackingChanged by hand.
                _isTracking = false;
                IsTrackingChanged?.Invoke(this, EventArgs.Empty);
            }
            // The flag and its event are raised only on the first move after SetMapViewRegionAsync
            // or some other setter cleared them.
            if (!PositionMovedByUser)
            {
                PositionMovedByUser = true;
            }

            // These events are raised after every settled navigation, including ones that are not
            // the user's.
            ZoomLevelChanged?.Invoke(this, EventArgs.Empty);
            MapCenterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateSearchGraphics()
        {
            // Any change to centre, radius or ShowSearchCenter throws away both graphics and draws
            // them again from the current values.
            _searchOverlay.Graphics.Clear();
            _searchCircle = null;
            _searchCenterPin = null;
            if (SearchCenter == null)
            {
                // With no centre neither the circle nor the pin is drawn, whatever the radius or
                // flag.
                return;
            }

            var center = ToMapPoint(SearchCenter);
            if (SearchRadius > 0)
            {
                // The circle is a geodetic buffer, its radius measured as ground distance in
                // metres around the centre.
                var circle = GeometryEngine.BufferGeodetic(center, SearchRadius, LinearUnits.Meters);
                // Fill of the Google provider's circle: rgb(51, 181, 229) at alpha 38.
                _searchCircle = new Graphic(circle, new SimpleFillSymbol(SimpleFillSymbolStyle.Solid, System.Drawing.Color.FromArgb(38, 51, 181, 229), null));
                _searchOverlay.Graphics.Add(_searchCircle);
            }

            if (ShowSearchCenter)
            {
                var icon = BitmapFactory.DecodeResource(_context.Resources, Resource.Drawable.map_pin);
                _searchCenterPin = new Graphic(center, CreatePictureSymbol(icon));
                _searchOverlay.Graphics.Add(_searchCenterPin);
            }
        }

        private Basemap CreateBasemap()
        {
            if (ShowSatellite)
            {
                // Satellite takes precedence, so ShowNightView affects only the street basemap.
                return Basemap.CreateImageryWithLabelsVector();
            }
            return ShowNightView ? Basemap.CreateStreetsNightVector() : Basemap.CreateStreetsVector();
        }

        private static MapPoint ToMapPoint(Tuple<double, double> latitudeLongitude)
        {
            // MapPoint takes x then y, so the tuple's longitude comes second and latitude first.
            return new MapPoint(latitudeLongitude.Item2, latitudeLongitude.Item1, SpatialReferences.Wgs84);
        }

        /// <summary>
        /// The pin stands on its location: the symbol is lifted by half its height.
        /// </summary>
        private static PictureMarkerSymbol CreatePictureSymbol(Bitmap bitmap)
        {
            // The bitmap is encoded as PNG bytes because RuntimeImage is built here from encoded
            // image data; PNG is lossless, so the quality value makes no difference.
            byte[] png;
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                png = stream.ToArray();
            }

            return new PictureMarkerSymbol(new RuntimeImage(png))
            {
                Width = Setup.ConvertPixelsToDp(bitmap.Width),
                Height = Setup.ConvertPixelsToDp(bitmap.Height),
                OffsetY = Setup.ConvertPixelsToDp(bitmap.Height) / 2.0
            };
        }

        /// <summary>
        /// The pin with the cluster's count written on it, larger when the count has two digits
        /// or more, as the Google provider draws it.
        /// </summary>
        private PictureMarkerSymbol CreatePinSymbol(IClusterViewModel clusterViewModel)
        {
            var icon = BitmapFactory.DecodeResource(_context.Resources, clusterViewModel.Highlighted ? Resource.Drawable.map_pin_selected : Resource.Drawable.map_pin);
            double height = icon.Height;
            double width = icon.Width;

            // A title of two or more characters enlarges the pin by 1.5: a 40×60 px icon with
            // title "12" becomes 60×90, while "7" keeps 40×60.
            if (clusterViewModel.Title != null && clusterViewModel.Title.Length >= 2)
            {
                height *= 1.5;
                width *= 1.5;
            }

            var imageView = new ImageView(_context);
            imageView.SetImageBitmap(icon);
            // FitXy stretches the icon to fill the enlarged size exactly.
            imageView.SetScaleType(ImageView.ScaleType.FitXy);

            var titleTextView = new TextView(_context, null, Resource.Style.AppCompatText_PinCluster) { Text = clusterViewModel.Title };

            var pinView = new RelativeLayout(_context);
            pinView.AddView(imageView, new ViewGroup.LayoutParams((int)width, (int)height));

            var centerInParent = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            centerInParent.AddRule(LayoutRules.CenterHorizontal);
            // The count sits 3 dp below the top of the larger pin and 2 dp below the top of the
            // normal one.
            centerInParent.TopMargin = Setup.ConvertDpToPixel(clusterViewModel.Title != null && clusterViewModel.Title.Length >= 2 ? 3 : 2);
            pinView.AddView(titleTextView, centerInParent);

            // Zero specs are UNSPECIFIED, letting the detached layout measure at its wanted size,
            // which it must have before Layout.
            pinView.Measure(0, 0);

            // The bitmap has the pin's size, so anything the layout draws beyond it is cut off.
            var bitmap = Bitmap.CreateBitmap(_context.Resources.DisplayMetrics, (int)width, (int)height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            // Layout gives the children their positions; without it Draw would render nothing
            // useful.
            pinView.Layout(0, 0, pinView.MeasuredWidth, pinView.MeasuredHeight);
            pinView.Draw(canvas);

            return CreatePictureSymbol(bitmap);
        }
    }
}
