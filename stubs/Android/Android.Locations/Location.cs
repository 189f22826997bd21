// Stands in for Mono.Android's Android.Locations: Location, LocationManager, ILocationListener,
// Availability and Criteria (the device's position). The device stands where the host setting
// ANDROID_LOCATION ("latitude,longitude" in degrees) puts it and does not move; without the setting
// it has no location fix: the manager knows no last location and never calls its listeners.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    [Register ("android/location/Location", DoNotGenerateAcw = true)]
    public class Location : Java.Lang.Object, IParcelable
    {
        double altitude;
        float accuracy, bearing, speed;

        public Location (string provider)
        {
            Provider = provider;
            // The time starts at the current time in Unix milliseconds; Android's constructor
            // leaves the time at 0.
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
        }

        /// <summary>
        /// The copy leaves out ElapsedRealtimeNanos and Extras, which Android's copy constructor
        /// also copies.
        /// </summary>
        public Location (Location l)
            : this (l.Provider)
        {
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Time = l.Time;
            if (l.HasAltitude) Altitude = l.Altitude;
            if (l.HasAccuracy) Accuracy = l.Accuracy;
            if (l.HasBearing) Bearing = l.Bearing;
            if (l.HasSpeed) Speed = l.Speed;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public long Time { get; set; }
        public long ElapsedRealtimeNanos { get; set; }
        public bool HasAltitude { get; private set; }
        public bool HasAccuracy { get; private set; }
        public bool HasBearing { get; private set; }
        public bool HasSpeed { get; private set; }
        public double Altitude { get => altitude; set { altitude = value; HasAltitude = true; } }
        public float Accuracy { get => accuracy; set { accuracy = value; HasAccuracy = true; } }
        public float Bearing { get => bearing; set { bearing = value; HasBearing = true; } }
        public float Speed { get => speed; set { speed = value; HasSpeed = true; } }
        public Bundle Extras { get; set; }

        /// <summary>Great-circle distance in metres.</summary>
        public float DistanceTo (Location dest)
        {
            var results = new float [1];
            DistanceBetween (Latitude, Longitude, dest.Latitude, dest.Longitude, results);
            return results [0];
        }

        public static void DistanceBetween (double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            // Distance comes from the haversine formula on a sphere of this radius, while Android
            // measures on the WGS84 ellipsoid, so the results differ slightly.
            const double R = 6371008.8;
            double dLat = (endLatitude - startLatitude) * Math.PI / 180;
            double dLon = (endLongitude - startLongitude) * Math.PI / 180;
            double a = Math.Sin (dLat / 2) * Math.Sin (dLat / 2) + Math.Cos (startLatitude * Math.PI / 180) * Math.Cos (endLatitude * Math.PI / 180) * Math.Sin (dLon / 2) * Math.Sin (dLon / 2);
            // Only results[0] is filled; Android also writes the initial and final bearings into
            // results[1] and results[2] when the array is long enough.
            results [0] = (float) (R * 2 * Math.Atan2 (Math.Sqrt (a), Math.Sqrt (1 - a)));
        }
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    [Register ("android/location/LocationListener", "", "Android.Locations.ILocationListenerInvoker")]
    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged (Location location);
        void OnProviderDisabled (string provider);
        void OnProviderEnabled (string provider);
        void OnStatusChanged (string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    [Register ("android/location/Criteria", DoNotGenerateAcw = true)]
    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public bool AltitudeRequired { get; set; }
        public bool BearingRequired { get; set; }
        public bool SpeedRequired { get; set; }
        public bool CostAllowed { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public enum Accuracy
    {
        NoRequirement = 0,
        Fine = 1,
        Coarse = 2,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    public enum Power
    {
        NoRequirement = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    [Register ("android/location/LocationManager", DoNotGenerateAcw = true)]
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        readonly List<ILocationListener> listeners = new List<ILocationListener> ();

        internal LocationManager ()
        {
        }

        /// <summary>The host's position (ANDROID_LOCATION "latitude,longitude"), or null when it gives none.</summary>
        static Location HostLocation (string provider)
        {
            var parts = (System.Environment.GetEnvironmentVariable ("ANDROID_LOCATION") ?? "").Split (',');
            if (parts.Length != 2
                || !double.TryParse (parts [0].Trim (), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse (parts [1].Trim (), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var longitude))
                return null;
            return new Location (provider ?? GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = 5 };
        }

        public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };
        public IList<string> GetProviders (bool enabledOnly) => enabledOnly && HostLocation (null) == null ? new List<string> () : AllProviders;
        public IList<string> GetProviders (Criteria criteria, bool enabledOnly) => GetProviders (enabledOnly);
        public string GetBestProvider (Criteria criteria, bool enabledOnly) => enabledOnly && HostLocation (null) == null ? null : GpsProvider;
        public bool IsProviderEnabled (string provider) => HostLocation (provider) != null;
        public Location GetLastKnownLocation (string provider) => HostLocation (provider);
        /// <summary>The listener hears the host's position at once (it never changes after).</summary>
        public void RequestLocationUpdates (string provider, long minTime, float minDistance, ILocationListener listener)
        {
            // The listener hears the position once, at once, on the calling thread; Android
            // delivers updates later on a looper thread and keeps delivering them until
            // RemoveUpdates.
            lock (listeners) listeners.Add (listener);
            RequestSingleUpdate (provider, listener, null);
        }
        public void RequestLocationUpdates (string provider, long minTime, float minDistance, ILocationListener listener, Looper looper) => RequestLocationUpdates (provider, minTime, minDistance, listener);
        public void RequestSingleUpdate (string provider, ILocationListener listener, Looper looper)
        {
            var location = HostLocation (provider);
            if (location != null)
                listener.OnLocationChanged (location);
        }
        public void RemoveUpdates (ILocationListener listener) { lock (listeners) listeners.Remove (listener); }
    }
}
