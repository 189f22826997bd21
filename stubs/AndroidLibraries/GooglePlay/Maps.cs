// Stands in for Google Play services' Android.Gms.Maps (Xamarin.GooglePlayServices.Maps): the map view,
// the map and its listeners, camera updates and projection. Plain stand-in: no tiles are drawn. A
// MapView makes its map in OnCreate and, as a device once the map has loaded, hands it to the
// GetMapAsync callbacks on the main thread when it is laid out (the host's next frame), then reports
// the camera idle at its first position (lat/lng 0,0, the world). GoogleMap keeps its camera,
// markers, circles and listeners in memory; its projection is the Web Mercator one of the view's
// size. A finger on the map (Tap, LongPress) goes to the listeners the app set.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady (GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate (CameraPosition position)
        {
            Position = position;
        }

        internal CameraPosition Position { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition (CameraPosition cameraPosition)
        {
            return new CameraUpdate (cameraPosition ?? throw new ArgumentNullException (nameof (cameraPosition)));
        }
    }

    /// <summary>
    /// Turns map coordinates into the map view's pixels for a camera (Web Mercator: the world is 256 dp
    /// wide at zoom 0 and twice as wide at each level; the camera's target at the view's centre).
    /// </summary>
    public sealed class Projection : Java.Lang.Object
    {
        private readonly CameraPosition _camera;
        private readonly int _width;
        private readonly int _height;
        private readonly double _worldSize;

        internal Projection (CameraPosition camera, int width, int height, float density)
        {
            _camera = camera;
            _width = width;
            _height = height;
            _worldSize = 256 * density * Math.Pow (2, camera.Zoom);
        }

        public Android.Graphics.Point ToScreenLocation (LatLng location)
        {
            var x = (location.Longitude - _camera.Target.Longitude) / 360 * _worldSize;
            x -= Math.Round (x / _worldSize) * _worldSize;
            var y = (MercatorY (location.Latitude) - MercatorY (_camera.Target.Latitude)) * _worldSize;
            return new Android.Graphics.Point ((int) Math.Round (_width / 2.0 + x), (int) Math.Round (_height / 2.0 + y));
        }

        /// <summary>Whether the point lies within the view.</summary>
        internal bool Covers (LatLng location)
        {
            var point = ToScreenLocation (location);
            return point.X >= 0 && point.X <= _width && point.Y >= 0 && point.Y <= _height;
        }

        /// <summary>The latitude's distance from the world's top, as a part of its height.</summary>
        private static double MercatorY (double latitude)
        {
            var sin = Math.Sin (Math.Max (-85.05112878, Math.Min (85.05112878, latitude)) * Math.PI / 180);
            return 0.5 - Math.Log ((1 + sin) / (1 - sin)) / (4 * Math.PI);
        }
    }

    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        public interface IOnMarkerClickListener : IJavaObject
        {
            bool OnMarkerClick (Marker marker);
        }

        public interface IOnCameraIdleListener : IJavaObject
        {
            void OnCameraIdle ();
        }

        public interface IOnMapClickListener : IJavaObject
        {
            void OnMapClick (LatLng point);
        }

        public interface IOnMapLongClickListener : IJavaObject
        {
            void OnMapLongClick (LatLng point);
        }

        public interface IOnCameraMoveStartedListener : IJavaObject
        {
            void OnCameraMoveStarted (int reason);
        }

        private readonly List<Marker> _markers = new List<Marker> ();
        private readonly List<Circle> _circles = new List<Circle> ();
        private readonly Android.Views.View _view;
        private int _nextMarkerId;
        private IOnCameraIdleListener _cameraIdleListener;
        private IOnMarkerClickListener _markerClickListener;
        private IOnMapClickListener _mapClickListener;
        private IOnMapLongClickListener _mapLongClickListener;

        internal GoogleMap (Android.Views.View view)
        {
            _view = view;
        }

        public int MapType { get; set; } = MapTypeNormal;

        public bool MyLocationEnabled { get; set; }

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition (new LatLng (0, 0), 2f, 0f, 0f);

        public Projection Projection => new Projection (CameraPosition, _view.Width, _view.Height, _view.Resources.DisplayMetrics.Density);

        public MapStyleOptions MapStyle { get; private set; }

        public bool SetMapStyle (MapStyleOptions style)
        {
            MapStyle = style;
            return true;
        }

        public void MoveCamera (CameraUpdate update)
        {
            CameraPosition = update.Position;
            ReportCameraIdle ();
        }

        internal void ReportCameraIdle ()
        {
            _cameraIdleListener?.OnCameraIdle ();
        }

        public void AnimateCamera (CameraUpdate update)
        {
            MoveCamera (update);
        }

        public Marker AddMarker (MarkerOptions options)
        {
            var marker = new Marker ("m" + _nextMarkerId++, options, m => _markers.Remove (m));
            _markers.Add (marker);
            return marker;
        }

        public Circle AddCircle (CircleOptions options)
        {
            var circle = new Circle (options);
            _circles.Add (circle);
            return circle;
        }

        public void SetOnMarkerClickListener (IOnMarkerClickListener listener)
        {
            _markerClickListener = listener;
        }

        public void SetOnCameraIdleListener (IOnCameraIdleListener listener)
        {
            _cameraIdleListener = listener;
        }

        public void SetOnMapClickListener (IOnMapClickListener listener)
        {
            _mapClickListener = listener;
        }

        public void SetOnMapLongClickListener (IOnMapLongClickListener listener)
        {
            _mapLongClickListener = listener;
        }

        public void SetOnCameraMoveStartedListener (IOnCameraMoveStartedListener listener)
        {
        }

        /// <summary>Not a Play services member: the markers a user sees (visible, within the view), bottom first.</summary>
        public IList<Marker> ShownMarkers {
            get {
                var projection = Projection;
                return _markers.ToArray ().Where (m => m.Visible && projection.Covers (m.Position)).ToList ();
            }
        }

        /// <summary>Not a Play services member: the visible circles.</summary>
        public IList<Circle> ShownCircles => _circles.ToArray ().Where (c => c.Visible).ToList ();

        /// <summary>
        /// Not a Play services member: a finger's tap at the point. The top shown marker whose icon
        /// covers it (one without an icon only at its point) goes to the marker-click listener; when
        /// none consumes it the map does its default, moving the camera to the marker. Else the
        /// map-click listener gets the point. Gives the marker tapped, or null.
        /// </summary>
        public Marker Tap (LatLng point)
        {
            var projection = Projection;
            var at = projection.ToScreenLocation (point);
            var marker = ShownMarkers.LastOrDefault (m => m.Covers (projection.ToScreenLocation (m.Position), at));
            if (marker == null) {
                _mapClickListener?.OnMapClick (point);
            } else if (_markerClickListener?.OnMarkerClick (marker) != true) {
                MoveCamera (CameraUpdateFactory.NewCameraPosition (new CameraPosition (marker.Position, CameraPosition.Zoom, CameraPosition.Tilt, CameraPosition.Bearing)));
            }
            return marker;
        }

        /// <summary>Not a Play services member: a finger's long press at the point, which the map-long-click listener gets.</summary>
        public void LongPress (LatLng point)
        {
            _mapLongClickListener?.OnMapLongClick (point);
        }
    }

    /// <summary>A view that shows a Google map (no tiles drawn): made in OnCreate, handed out once laid out.</summary>
    public class MapView : FrameLayout
    {
        private readonly List<IOnMapReadyCallback> _callbacks = new List<IOnMapReadyCallback> ();
        private GoogleMap _map;
        private bool _loaded;

        public MapView (Context context) : base (context)
        {
        }

        public MapView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        /// <summary>Not a Play services member: the map once it has loaded (handed out), else null.</summary>
        public GoogleMap Map => _loaded ? _map : null;

        /// <summary>The callback gets the map on the main thread once the map has loaded (see HandOut).</summary>
        public void GetMapAsync (IOnMapReadyCallback callback)
        {
            _callbacks.Add (callback);
        }

        public void OnCreate (Bundle savedInstanceState)
        {
            _map = _map ?? new GoogleMap (this);
        }

        protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout (changed, left, top, right, bottom);
            HandOut ();
        }

        /// <summary>
        /// Laid out at a size after OnCreate, the map has loaded: the callbacks waiting get it, and
        /// on its first load the camera reports idle at its first position.
        /// </summary>
        private void HandOut ()
        {
            if (_map == null || Width == 0 || Height == 0 || _callbacks.Count == 0 && _loaded)
                return;
            var callbacks = _callbacks.ToArray ();
            _callbacks.Clear ();
            var first = !_loaded;
            _loaded = true;
            foreach (var callback in callbacks)
                callback.OnMapReady (_map);
            if (first)
                _map.ReportCameraIdle ();
        }

        public void OnResume ()
        {
        }

        public void OnPause ()
        {
        }

        public void OnSaveInstanceState (Bundle outState)
        {
        }

        public void OnLowMemory ()
        {
        }

        public void OnDestroy ()
        {
        }
    }
}
