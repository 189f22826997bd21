// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.Platforms.Android.MvxAndroidLocationWatcher (namespace MvvmCross.Plugin.Location.Platforms.Android).
using System;
using Android.Content;
using Android.Locations;
using Android.OS;

namespace MvvmCross.Plugin.Location.Platforms.Android
{
    /// <summary>
    /// The device's built-in location source: the host's LocationManager (the Android stand-in's
    /// location service). A started watcher asks its best enabled provider for updates; with none
    /// enabled it reports no position. CurrentLocation is the last one seen, else the last known.
    /// </summary>
    public class MvxAndroidLocationWatcher : MvxLocationWatcher
    {
        private LocationManager _manager;
        private Listener _listener;

        private LocationManager Manager => _manager ?? (_manager = global::Android.App.Application.Context.GetSystemService(Context.LocationService) as LocationManager);

        public override MvxGeoLocation CurrentLocation
        {
            get
            {
                if (LastSeenLocation != null)
                    return LastSeenLocation;
                var provider = Manager?.GetBestProvider(new Criteria(), true);
                var location = provider == null ? null : Manager.GetLastKnownLocation(provider);
                return location == null ? null : ToGeoLocation(location);
            }
        }

        protected override void PlatformSpecificStart(MvxLocationOptions options)
        {
            // The Criteria is left empty, so options.Accuracy is ignored, and with no enabled
            // provider the stub just returns. MvvmCross builds the criteria as fine or coarse from
            // the options and reports ServiceUnavailable through SendError when no provider is
            // found.
            var provider = Manager?.GetBestProvider(new Criteria(), true);
            if (provider == null)
                return;
            _listener = new Listener(this);
            Manager.RequestLocationUpdates(provider, (long)options.TimeBetweenUpdates.TotalMilliseconds, options.MovementThresholdInM, _listener);
        }

        protected override void PlatformSpecificStop()
        {
            if (_listener != null)
                Manager?.RemoveUpdates(_listener);
            _listener = null;
        }

        private static MvxGeoLocation ToGeoLocation(global::Android.Locations.Location location)
        {
            var geoLocation = new MvxGeoLocation { Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(location.Time) };
            geoLocation.Coordinates.Latitude = location.Latitude;
            geoLocation.Coordinates.Longitude = location.Longitude;
            if (location.HasAltitude)
                geoLocation.Coordinates.Altitude = location.Altitude;
            if (location.HasAccuracy)
                geoLocation.Coordinates.Accuracy = location.Accuracy;
            if (location.HasBearing)
                geoLocation.Coordinates.Heading = location.Bearing;
            if (location.HasSpeed)
                geoLocation.Coordinates.Speed = location.Speed;
            return geoLocation;
        }

        private class Listener : Java.Lang.Object, ILocationListener
        {
            private readonly MvxAndroidLocationWatcher _watcher;

            public Listener(MvxAndroidLocationWatcher watcher)
            {
                _watcher = watcher;
            }

            public void OnLocationChanged(global::Android.Locations.Location location)
            {
                _watcher.SendLocation(ToGeoLocation(location));
            }

            public void OnProviderDisabled(string provider)
            {
            }

            public void OnProviderEnabled(string provider)
            {
            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {
            }
        }
    }
}
