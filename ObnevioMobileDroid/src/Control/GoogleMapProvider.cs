/*
 * Hosts a Google Maps MapView as the app's map provider. It draws cluster view models as rendered
 * pin markers, a search-radius circle and a search-center marker, and forwards clicks and camera
 * events to bound commands and events. The GoogleMap arrives asynchronously in OnMapReady, so
 * before that the setters only store values and the getters return fallbacks. OnMapReady then
 * applies the stored map type, style, pending region, markers, circle and center marker.
 * _markerCache pairs each marker with its view model and a PropertyChanged subscription so a
 * highlight change can redraw that one icon. The host must forward its lifecycle calls to the
 * MapView through the On* methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.ViewModel;
using Color = Android.Graphics.Color;
using Android.OS;
using System.Windows.Input;

namespace Obnevio.Mobile.Droid.Control
{
    /// <summary>
    /// Derives from Java.Lang.Object so the instance can be registered as the Java map-ready and
    /// listener callbacks.
    /// </summary>
    public class GoogleMapProvider: Java.Lang.Object, IDroidMapProvider, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnCameraIdleListener, GoogleMap.IOnMapClickListener, GoogleMap.IOnMapLongClickListener, GoogleMap.IOnCameraMoveStartedListener
    {
        private MapView _mapView;
		private GoogleMap _googleMap;
		private Circle _circleView;
		private Marker _searchCenterMarker;
	    private Context _context;

		/// <summary>
		/// A region requested before the map is ready; a zoom of 0 means nothing is pending,
		/// because OnMapReady replays it only when _pendingZoom &gt; 0.
		/// </summary>
		private Tuple<double, double> _pendingCenter;
		private double _pendingZoom;

		private IList<IClusterViewModel> _clusters;
		private Tuple<double, double> _currentLocation;
		private bool _showSatellite;
		private bool _showNightView;
		private bool _isTracking;
		private bool _positionMovedByUser;
		private Tuple<double, double> _searchCenter;
		private bool _showSearchCenter;
		private double _searchRadius;

	    /// <summary>
	    /// Each key is a marker on the map and each value is its subscribed view model; Clear
	    /// removes both together.
	    /// </summary>
	    private Dictionary<Marker, IClusterViewModel> _markerCache = new Dictionary<Marker, IClusterViewModel>();

        public GoogleMapProvider(Context context)
        {
			_context = context;
			_mapView = new MapView(context);
			// _googleMap stays null until OnMapReady runs, which is why every map-dependent member
			// checks it.
			_mapView.GetMapAsync(this);
		}

		public Android.Views.View NativeControl
		{
			get
			{
				return _mapView;
			}
		}

		public MapProviderType ProviderType
		{
			get
			{
				return MapProviderType.Google;
			}
		}

		public IList<IClusterViewModel> Clusters
		{
			get
			{
				return _clusters;
			}
			set
			{
				_clusters = value;
				// Only assignment rebuilds the markers; this class does not observe edits made
				// inside the same list.
				ReloadData();
			}
		}

		public ICommand ClusterClickedCommand { get; set; }
		public ICommand MapClickedCommand { get; set; }
		public ICommand MapLongClickedCommand { get; set; }
		public bool ShowCurrentLocation { get; set; }

		public Tuple<double, double> CurrentLocation
		{
			get
			{
				return _currentLocation;
			}
			set
			{
				_currentLocation = value;

				// Tracking keeps the current zoom and only recentres on the new fix; a null
				// location skips the recentre.
				if (IsTracking && (_googleMap != null) && (CurrentLocation != null))
				{
					var position = new CameraPosition.Builder()
						.Target(new LatLng(CurrentLocation.Item1, CurrentLocation.Item2))
						.Zoom(_googleMap.CameraPosition.Zoom)
						.Build();

					_googleMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(position));
				}
			}
		}

		public bool ShowSatellite
		{
			get
			{
				return _showSatellite;
			}
			set
			{
				_showSatellite = value;

				if (_googleMap != null)
				{
					// Hybrid shows satellite imagery with road and label overlays.
					_googleMap.MapType = ShowSatellite ? GoogleMap.MapTypeHybrid : GoogleMap.MapTypeNormal;
				}
			}
		}

		public bool SupportSwitchMapStyle
		{
			get
			{
				return true;
			}
		}

		public bool ShowNightView
		{
			get
			{
				return _showNightView;
			}
			set
			{
				_showNightView = value;

                if (_googleMap != null)
                {
                    if (ShowNightView)
                    {
                        _googleMap.SetMapStyle(MapStyleOptions.LoadRawResourceStyle(_context, Resource.Raw.nightstyle));
                    }
                    else
                    {
                        // An empty style array resets the map to its default styling.
                        _googleMap.SetMapStyle(new MapStyleOptions("[]"));
                    }
                }
			}
		}

		public bool IsTracking
		{
			get
			{
				return _isTracking;
			}
			set
			{
				// The early return avoids re-animating for an unchanged value. This setter never
				// raises IsTrackingChanged; only OnCameraMoveStarted does.
				if (_isTracking == value)
					return;

				_isTracking = value;

				// Turning tracking on recentres right away on the last known location and keeps
				// the current zoom.
				if (IsTracking && (_googleMap != null) && (CurrentLocation != null))
				{
					var position = new CameraPosition.Builder()
						.Target(new LatLng(CurrentLocation.Item1, CurrentLocation.Item2))
						.Zoom(_googleMap.CameraPosition.Zoom)
						.Build();

					_googleMap.AnimateCamera(CameraUpdateFactory.NewCameraPosition(position));
				}
			}
		}

		public event EventHandler IsTrackingChanged;

		public bool PositionMovedByUser
		{
			get
			{
				return _positionMovedByUser;
			}
			set
			{
				_positionMovedByUser = value;
				// Raised on every set, even when the value does not change.
				PositionMovedByUserChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler PositionMovedByUserChanged;

		public double ZoomLevel
		{
			get
			{
				// Falls back to 1 while the map is not ready.
				if (_googleMap == null)
				{
					return 1;
				}

				return _googleMap.CameraPosition.Zoom;
			}
		}

		public Tuple<double, double> MapCenter
		{
			get
			{
				if (_googleMap == null)
				{
					return new Tuple<double, double>(0, 0);
				}

				return new Tuple<double, double>(_googleMap.CameraPosition.Target.Latitude, _googleMap.CameraPosition.Target.Longitude);
			}
		}

		public double Width
		{
			get
			{
				// Returns 0 until the view has been laid out, since the pixel width is 0 before
				// layout.
				return Setup.ConvertPixelsToDp(_mapView.Width);
			}
		}

		public double Height
		{
			get
			{
				return Setup.ConvertPixelsToDp(_mapView.Height);
			}
		}

		public event EventHandler ZoomLevelChanged;
		public event EventHandler MapCenterChanged;

		/// <summary>
		/// MapView needs these host lifecycle calls forwarded to work.
		/// </summary>
		public void OnCreate(Bundle savedInstanceState)
		{
			_mapView.OnCreate(savedInstanceState);
		}

		public void OnResume()
		{
			_mapView.OnResume();
		}

		public void OnPause()
		{
			_mapView.OnPause();
		}

		public void OnSaveInstanceState(Bundle outState)
		{
			_mapView.OnSaveInstanceState(outState);
		}

		public void OnLowMemory()
		{
			_mapView.OnLowMemory();
		}

		public void OnDestroy()
		{
            _mapView.OnDestroy();
		}

		public async Task<Tuple<double, double>> ConvertGeoLocationToViewUnit(Tuple<double, double> tuple)
		{
            // Before the map is ready this returns (0,0), which looks the same as a real point at
            // the view's top-left corner.
            if (_googleMap == null)
            {
                return new Tuple<double, double>(0, 0);
            }

            // Projection gives the pixel position inside the map view; it is computed
            // synchronously and only wrapped in a task.
            var point = _googleMap.Projection.ToScreenLocation(new LatLng(tuple.Item1, tuple.Item2));
            return await Task.FromResult(new Tuple<double, double>(point.X, point.Y));
        }

		public async Task SetMapViewRegionAsync(Tuple<double, double> center, double zoom)
		{
			// Only the most recent early request is kept and replayed by OnMapReady, and only if
			// its zoom is above 0.
			if (_googleMap == null)
			{
				_pendingCenter = center;
				_pendingZoom = zoom;
				return;
			}

			// A programmatic move clears the user-moved flag and raises its event.
			PositionMovedByUser = false;

			// A null center falls back first to CurrentLocation, then to the current camera
			// target. For example, a null center with CurrentLocation (52.1, 4.3) and zoom 14
			// moves to (52.1, 4.3) at zoom 14.
			center = center ?? CurrentLocation ?? MapCenter;

			var position = new CameraPosition.Builder()
				.Target(new LatLng(center.Item1, center.Item2))
				.Zoom((float)(zoom))
				.Build();

			// MoveCamera jumps at once, unlike the animated recentre used while tracking.
			_googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(position));

			await Task.FromResult<object>(null);
		}

		public async void OnMapReady(GoogleMap googleMap)
		{
			// Assigned first so the setters and ReloadData called below see a ready map.
			_googleMap = googleMap;

			_googleMap.MapType = ShowSatellite ? GoogleMap.MapTypeHybrid : GoogleMap.MapTypeNormal;
			_googleMap.MyLocationEnabled = false;

			_googleMap.SetOnMarkerClickListener(this);
			_googleMap.SetOnCameraIdleListener(this);
			_googleMap.SetOnMapClickListener(this);
			_googleMap.SetOnMapLongClickListener(this);
			_googleMap.SetOnCameraMoveStartedListener(this);

			// Self-assignment reruns the setter so a night style chosen before the map existed now
			// takes effect.
			ShowNightView = ShowNightView;

			if (_pendingZoom > 0)
			{
				await SetMapViewRegionAsync(_pendingCenter, _pendingZoom);
			}

			ReloadData();

			// With no search center yet, the circle and marker start at (0,0); the SearchCenter
			// setter moves them later.
			var circleCenterLocation = SearchCenter != null ? new LatLng(SearchCenter.Item1, SearchCenter.Item2) : new LatLng(0, 0);

			//Create circle
			var circleOptions = new CircleOptions()
			  .InvokeCenter(circleCenterLocation)
			  .InvokeRadius(SearchRadius)
			  .InvokeStrokeWidth(0)
			  .InvokeFillColor(Color.Argb(38, 51, 181, 229));

			// No stroke, and a fill alpha of 38/255 (about 15% opaque). Kept in _circleView so the
			// SearchCenter and SearchRadius setters can update it.
			_circleView = _googleMap.AddCircle(circleOptions);

			//hide unless a radius is set
			_circleView.Visible = SearchRadius > 0;

			//Create searchCenter
			var searchCenterMarkerOptions = new MarkerOptions();
			searchCenterMarkerOptions.SetPosition(circleCenterLocation);
			// Anchor (0.5, 1) puts the icon's bottom-center on the coordinate, so a pin's tip
			// marks the spot.
			searchCenterMarkerOptions.Anchor(.5f, 1f);
			
			_searchCenterMarker = _googleMap.AddMarker(searchCenterMarkerOptions);

			//hide unless requested
			_searchCenterMarker.Visible = ShowSearchCenter;
		}

		#region IOnCameraMoveStartedListener

		public void OnCameraMoveStarted(int reason)
		{
			// 1 is the map API's gesture reason, so only user gestures stop tracking; programmatic
			// moves do not.
			if (reason == 1)
			{
				if (IsTracking)
				{
					// Writes the field directly to skip the setter's recentre, then tells bindings
					// that tracking stopped.
					_isTracking = false;
					IsTrackingChanged?.Invoke(this, EventArgs.Empty);
				}
				
                // The event fires only on the first gesture after each reset by
                // SetMapViewRegionAsync.
                if (!PositionMovedByUser)
                {
                    PositionMovedByUser = true;
                }
			}
		}

		#endregion

		#region IOnCameraIdleListener

		public void OnCameraIdle()
		{
			// Fires after every camera stop, whether the user or code moved it; listeners read
			// ZoomLevel and MapCenter.
			ZoomLevelChanged?.Invoke(this, EventArgs.Empty);
			MapCenterChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region IOnMapClickListener

		public void OnMapClick(LatLng point)
		{
			if (MapClickedCommand != null)
			{
				// The tapped point is dropped; only a long click passes its latitude and
				// longitude.
				MapClickedCommand.Execute(null);
			}
		}

		#endregion

		#region IOnMapLongClickListener

		public void OnMapLongClick(LatLng point)
		{
			if (MapLongClickedCommand != null)
			{
				MapLongClickedCommand.Execute(new Tuple<double, double>(point.Latitude, point.Longitude));
			}
		}

		#endregion

		public Tuple<double, double> SearchCenter
		{
			get
			{
				return _searchCenter;
			}
			set
			{
				_searchCenter = value;

				// A null center is stored but leaves the circle and marker where they are.
				if (_circleView != null && _searchCenter != null)
				{
					_circleView.Center = new LatLng(_searchCenter.Item1, _searchCenter.Item2);
				}
				
				if (_searchCenterMarker != null && _searchCenter != null)
				{
					_searchCenterMarker.Position = new LatLng(_searchCenter.Item1, _searchCenter.Item2);
				}
			}
		}

		public double SearchRadius 
		{
			get
			{
				// Before the map is ready this reads the stored radius, applied once the circle
				// exists.
				return _circleView?.Radius ?? _searchRadius;
			}
			set
			{
				_searchRadius = value;

				// A radius of 0 or less hides the circle. Before the map is ready the value is
				// only stored, and OnMapReady reads it back.
				if (_circleView != null)
				{
					_circleView.Visible = value > 0;
					_circleView.Radius = value;
				}
			}
		}

		public bool ShowSearchCenter
		{
			get
			{
				return _showSearchCenter;
			}
			set
			{
				_showSearchCenter = value;

				if (_searchCenterMarker != null)
				{
					_searchCenterMarker.Visible = value;
				}
			}
		}

		public void ReloadData()
		{
			// No-op before the map is ready; OnMapReady calls it again.
			if (_googleMap == null)
			{
				return;
			}

			// Clearing first keeps repeated reloads from stacking markers and handlers.
			Clear();

			if (Clusters == null)
			{
				return;
			}
			
			foreach (var viewModel in Clusters)
			{
				AddMarker(viewModel);
			}
		}

		public void Clear()
		{
			if (_googleMap == null)
			{
				return;
			}

            // Removes the markers from the map and unhooks the handlers; otherwise the view models
            // would keep referencing this provider and redrawing removed markers.
            foreach (var marker in _markerCache.Keys)
            {
                marker.Remove();
            }

            foreach (var clusterViewModel in _markerCache.Values)
            {
                clusterViewModel.PropertyChanged -= OnClusterViewModelPropertyChanged;
            }

            _markerCache.Clear();
		}

		/// <summary>
		/// Expects _googleMap to be set; ReloadData checks that before calling.
		/// </summary>
		private void AddMarker(IClusterViewModel clusterViewModel)
		{
			var markerOptions = new MarkerOptions();
			markerOptions.SetPosition(new LatLng(clusterViewModel.Latitude, clusterViewModel.Longitude));
			markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(GenerateBitmapFromViewModel(clusterViewModel)));
			markerOptions.Anchor(.5f, 1f);
			var marker = _googleMap.AddMarker(markerOptions);
            _markerCache[marker] = clusterViewModel;
            clusterViewModel.PropertyChanged += OnClusterViewModelPropertyChanged;
		}

		private void OnClusterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Highlighted changes redraw; a new title or position shows after the next
			// ReloadData.
			if (e.PropertyName == nameof(IClusterViewModel.Highlighted))
			{
				var keyValue = _markerCache.FirstOrDefault(kvp => kvp.Value == sender);

				// FirstOrDefault on pairs yields a default pair with a null Key when nothing
				// matches.
				if (keyValue.Key != null)
				{
					keyValue.Key.SetIcon(BitmapDescriptorFactory.FromBitmap(GenerateBitmapFromViewModel(keyValue.Value)));
				}
			}
		}

		#region IOnMarkerClickListener implmentation

		public bool OnMarkerClick(Marker marker)
		{
            // Matching on Id finds the entry even if the callback's Marker object is not the
            // stored key instance.
            var keyValue = _markerCache.FirstOrDefault(kvp => marker.Id == kvp.Key.Id);

            if (keyValue.Key != null)
            {
                if (ClusterClickedCommand != null)
                {
                    ClusterClickedCommand.Execute(keyValue.Value);
                }
                // Returning true consumes the click so the map's default marker behavior does not
                // run. The search-center marker returns false and keeps that default.
                return true;
            }
            return false;
		}

		#endregion

		private Bitmap GenerateBitmapFromViewModel(IClusterViewModel clusterViewModel)
		{
			var icon = BitmapFactory.DecodeResource(_context.Resources, clusterViewModel.Highlighted ? Resource.Drawable.map_pin_selected : Resource.Drawable.map_pin);
			double height = icon.GetBitmapInfo().Height;
			double width = icon.GetBitmapInfo().Width;

			// Titles of two or more characters enlarge the pin by 1.5, for example 40x50 to 60x75,
			// and get a 3dp rather than 2dp text margin.
			if (clusterViewModel.Title != null && clusterViewModel.Title.Length >= 2)
			{
				//Android will use compatible density on high density for some devices. 
				//Force it using original pixel size here.
				height *= 1.5;
				width *= 1.5;
			}

			var imageView = new ImageView(_context);
			imageView.SetImageBitmap(icon);
			// FitXy stretches the drawable to the possibly enlarged size.
			imageView.SetScaleType(ImageView.ScaleType.FitXy);

			var titleTextView = new TextView(_context, null, Resource.Style.AppCompatText_PinCluster) { Text = clusterViewModel.Title };

			var pinView = new RelativeLayout(_context);
			pinView.AddView(imageView, new ViewGroup.LayoutParams((int)width, (int)height));

			var centerInParent = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			centerInParent.AddRule(LayoutRules.CenterHorizontal);
			centerInParent.TopMargin = Setup.ConvertDpToPixel(clusterViewModel.Title != null && clusterViewModel.Title.Length >= 2 ? 3 : 2);
			pinView.AddView(titleTextView, centerInParent);

			// Measure(0,0) uses unspecified specs, so the children report their natural size.
			pinView.Measure(0, 0);
	
			// The bitmap takes the pin's size; anything laid out beyond it is clipped. Laying out
			// and drawing the detached view renders it straight into the bitmap.
			var bm = Bitmap.CreateBitmap(_context.Resources.DisplayMetrics, (int)width, (int)height, Bitmap.Config.Argb8888);
			var canvas = new Canvas(bm);
			pinView.Layout(0, 0, pinView.MeasuredWidth, pinView.MeasuredHeight);
			pinView.Draw(canvas);

			return bm;
		}
    }
}
