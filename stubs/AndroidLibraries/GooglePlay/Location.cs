// Stands in for Google Play services' Android.Gms.Location (Xamarin.GooglePlayServices.Location): the
// fused location provider, location requests and the location listener. Plain stand-in: a client
// never connects here (see GoogleApiClient), so asking the fused provider for updates fails as on a
// device whose client is not connected, and there is no last location.
using System;
using Android.Gms.Common.Apis;
using Android.Runtime;

namespace Android.Gms.Location
{
    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged (Android.Locations.Location location);
    }

    /// <summary>How often and how precisely locations are wanted.</summary>
    public sealed class LocationRequest : Java.Lang.Object
    {
        private LocationRequest ()
        {
        }

        public long Interval { get; private set; }

        public long FastestInterval { get; private set; }

        public float SmallestDisplacement { get; private set; }

        public static LocationRequest Create ()
        {
            return new LocationRequest ();
        }

        public LocationRequest SetInterval (long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval (long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetSmallestDisplacement (float meters)
        {
            SmallestDisplacement = meters;
            return this;
        }
    }

    /// <summary>The fused location provider.</summary>
    public interface IFusedLocationProviderApi : IJavaObject
    {
        Android.Locations.Location GetLastLocation (GoogleApiClient client);

        void RequestLocationUpdates (GoogleApiClient client, LocationRequest request, ILocationListener listener);

        void RemoveLocationUpdates (GoogleApiClient client, ILocationListener listener);
    }

    public static class LocationServices
    {
        public static Api API { get; } = new Api ("LocationServices.API");

        public static IFusedLocationProviderApi FusedLocationApi { get; } = new UnavailableFusedLocationProvider ();

        private sealed class UnavailableFusedLocationProvider : Java.Lang.Object, IFusedLocationProviderApi
        {
            public Android.Locations.Location GetLastLocation (GoogleApiClient client)
            {
                return null;
            }

            public void RequestLocationUpdates (GoogleApiClient client, LocationRequest request, ILocationListener listener)
            {
                if (client == null || !client.IsConnected)
                    throw new Java.Lang.IllegalStateException ("GoogleApiClient is not connected yet.");
            }

            public void RemoveLocationUpdates (GoogleApiClient client, ILocationListener listener)
            {
                if (client == null || !client.IsConnected)
                    throw new Java.Lang.IllegalStateException ("GoogleApiClient is not connected yet.");
            }
        }
    }
}
