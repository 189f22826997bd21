// Stands in for Google Play services' Android.Gms.Maps.Model (Xamarin.GooglePlayServices.Maps): map
// coordinates, camera positions, markers, circles, bitmap descriptors and map styles, as plain values.
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// The values are stored as given; Google's LatLng clamps latitude to -90..90 and wraps
        /// longitude into -180..180.
        /// </summary>
        public LatLng (double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is checked here; Google's constructor rejects a null target and a tilt outside 0
        /// to 90.
        /// </summary>
        public CameraPosition (LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private LatLng _target = new LatLng (0, 0);
            private float _zoom;
            private float _tilt;
            private float _bearing;

            public Builder Target (LatLng target)
            {
                _target = target;
                return this;
            }

            public Builder Zoom (float zoom)
            {
                _zoom = zoom;
                return this;
            }

            public CameraPosition Build ()
            {
                return new CameraPosition (_target, _zoom, _tilt, _bearing);
            }
        }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor (Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap (Bitmap image)
        {
            // Works at any time here; Google's factory throws unless the maps library has been
            // initialised first.
            return new BitmapDescriptor (image);
        }
    }

    /// <summary>A map style, as its JSON.</summary>
    public sealed class MapStyleOptions : Java.Lang.Object
    {
        public MapStyleOptions (string json)
        {
            Json = json;
        }

        public string Json { get; }

        /// <summary>Reads the style JSON from a raw resource.</summary>
        public static MapStyleOptions LoadRawResourceStyle (Context context, int resourceId)
        {
            using (var stream = context.Resources.OpenRawResource (resourceId))
            using (var reader = new System.IO.StreamReader (stream))
                return new MapStyleOptions (reader.ReadToEnd ());
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public float AnchorU { get; private set; } = 0.5f;

        public float AnchorV { get; private set; } = 1f;

        public MarkerOptions SetPosition (LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetIcon (BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions Anchor (float u, float v)
        {
            AnchorU = u;
            AnchorV = v;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        private readonly Action<Marker> _remove;

        internal Marker (string id, MarkerOptions options, Action<Marker> remove)
        {
            Id = id;
            Position = options.Position;
            Icon = options.Icon;
            _anchorU = options.AnchorU;
            _anchorV = options.AnchorV;
            _remove = remove;
        }

        private readonly float _anchorU;
        private readonly float _anchorV;

        public string Id { get; }

        public LatLng Position { get; set; }

        public bool Visible { get; set; } = true;

        internal BitmapDescriptor Icon { get; private set; }

        public void SetIcon (BitmapDescriptor icon)
        {
            Icon = icon;
        }

        public void Remove ()
        {
            _remove?.Invoke (this);
        }

        /// <summary>Whether the icon, its anchor at the marker's point on the screen, covers the other point (no icon: that point only).</summary>
        internal bool Covers (Point position, Point at)
        {
            int width = Icon?.Bitmap.Width ?? 0, height = Icon?.Bitmap.Height ?? 0;
            var left = position.X - width * _anchorU;
            var top = position.Y - height * _anchorV;
            return at.X >= left && at.X <= left + width && at.Y >= top && at.Y <= top + height;
        }
    }

    public sealed class CircleOptions : Java.Lang.Object
    {
        public LatLng Center { get; private set; }

        public double Radius { get; private set; }

        public float StrokeWidth { get; private set; } = 10f;

        public int FillColor { get; private set; }

        public CircleOptions InvokeCenter (LatLng center)
        {
            Center = center;
            return this;
        }

        public CircleOptions InvokeRadius (double radius)
        {
            Radius = radius;
            return this;
        }

        public CircleOptions InvokeStrokeWidth (float width)
        {
            StrokeWidth = width;
            return this;
        }

        public CircleOptions InvokeFillColor (int color)
        {
            FillColor = color;
            return this;
        }
    }

    public sealed class Circle : Java.Lang.Object
    {
        internal Circle (CircleOptions options)
        {
            Center = options.Center;
            Radius = options.Radius;
        }

        public LatLng Center { get; set; }

        public double Radius { get; set; }

        public bool Visible { get; set; } = true;
    }
}
