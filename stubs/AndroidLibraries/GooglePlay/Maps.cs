// Stands in for Google Play services' Android.Gms.Maps (Xamarin.GooglePlayServices.Maps): the map view,
// the map and its listeners, camera updates and projection. Plain stand-in: Google Play services are
// not available here, so a MapView shows an empty frame and never hands out a map (GetMapAsync does
// not call back). GoogleMap keeps its state in memory for code that has one.
using System;
using System.Collections.Generic;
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

    /// <summary>Turns map coordinates into screen points; with no map tiles drawn, everything lies at the origin.</summary>
    public sealed class Projection : Java.Lang.Object
    {
        internal Projection ()
        {
        }

        public Android.Graphics.Point ToScreenLocation (LatLng location)
        {
            return new Android.Graphics.Point (0, 0);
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
        private int _nextMarkerId;
        private IOnCameraIdleListener _cameraIdleListener;

        internal GoogleMap ()
        {
        }

        public int MapType { get; set; } = MapTypeNormal;

        public bool MyLocationEnabled { get; set; }

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition (new LatLng (0, 0), 2f, 0f, 0f);

        public Projection Projection { get; } = new Projection ();

        public MapStyleOptions MapStyle { get; private set; }

        public bool SetMapStyle (MapStyleOptions style)
        {
            MapStyle = style;
            return true;
        }

        public void MoveCamera (CameraUpdate update)
        {
            CameraPosition = update.Position;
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
        }

        public void SetOnCameraIdleListener (IOnCameraIdleListener listener)
        {
            _cameraIdleListener = listener;
        }

        public void SetOnMapClickListener (IOnMapClickListener listener)
        {
        }

        public void SetOnMapLongClickListener (IOnMapLongClickListener listener)
        {
        }

        public void SetOnCameraMoveStartedListener (IOnCameraMoveStartedListener listener)
        {
        }
    }

    /// <summary>A view that would show a Google map; here an empty frame that never gets a map.</summary>
    public class MapView : FrameLayout
    {
        public MapView (Context context) : base (context)
        {
        }

        public MapView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        /// <summary>Google Play services are not available: the callback is never called.</summary>
        public void GetMapAsync (IOnMapReadyCallback callback)
        {
        }

        public void OnCreate (Bundle savedInstanceState)
        {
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
