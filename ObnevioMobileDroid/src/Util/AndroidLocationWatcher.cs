using System;
using System.Threading;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Exceptions;
using MvvmCross.Logging;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Location.Platforms.Android;
using Android.Locations;
using Android.OS;
using Android.Gms.Location;
using Android.Util;
using Android.Gms.Common.Apis;
using Android.Gms.Common;
using Android.Content.PM;
using Obnevio.Mobile.Core.Util;
using Android.App;
using Android.Content;
using Obnevio.Mobile.Core;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Util
{
    // Based on MvvmCross MvxAndroidLocationWatcher:
    // https://github.com/MvvmCross/MvvmCross/blob/develop/MvvmCross.Plugin.Location/MvvmCross.Plugin.Location.Platforms.Android/MvxAndroidLocationWatcher.cs
    // Now uses Google Fused Loction Provider if possible if available
    // Also bug fixed: location watcher needs to restart with new options.
    public class AndroidLocationWatcher : Java.Lang.Object, IMvxLocationWatcher, Android.Gms.Location.ILocationListener, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        /// <summary>
        /// Cached lazily by the Context property; stays null until the first access that needs it.
        /// </summary>
        private Context _context;
       

        /// <summary>
        /// Resolved from the MvvmCross IoC container on first use, so the first access must come
        /// after Android globals are registered.
        /// </summary>
        private Context Context
        {
            get
            {
                // HACK: This is nasty - but location :/
                if (_context == null)
                    _context = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;

                return _context;
            }
        }

        private GoogleApiClient _locationClient;

        private Action<MvxGeoLocation> _locationCallback;
        private Action<MvxLocationError> _errorCallback;
        /// <summary>
        /// Backing field for Permission; set only through the property so that changes raise
        /// OnPermissionChanged.
        /// </summary>
        private MvxLocationPermission _permission;
        /// <summary>
        /// Only filled by SendLocation, which runs for fused-provider updates; the built-in watcher
        /// keeps its own copy.
        /// </summary>
        private MvxGeoLocation _lastSeenLocation;
        // bug fix: need to handle restart of wather with new options
        private MvxLocationOptions _pendingOptions;

        protected MvxLocationPermission Permission
        {
            get { return _permission; }
            set
            {
                // Setting the same value again raises no event, so listeners hear only real
                // changes.
                if (_permission == value)
                    return;
                _permission = value;
                OnPermissionChanged?.Invoke(this, new MvxValueEventArgs<MvxLocationPermission>(value));
            }
        }



        // ============================================================================================
        // rev 52150 added due to incorrectly implemented algorithm (the fused location Google Play Service
        // code was not taking over)
        // ============================================================================================
        private readonly MvxAndroidLocationWatcher _locationWatcher = new MvxAndroidLocationWatcher();

        /// <summary>
        /// Stores the callbacks before starting, because PlatformSpecificStart may hand them
        /// straight to the built-in watcher.
        /// </summary>
        public void Start(MvxLocationOptions options, System.Action<MvxGeoLocation> success, System.Action<MvxLocationError> error)
        {

            // The same lock as Stop, so a start and a stop never interleave their callback swaps.
            lock (this)
            {
                _locationCallback = success;
                _errorCallback = error;
                // Started is set to true even when the fused provider is still connecting and no
                // updates are flowing yet.
                PlatformSpecificStart(options);
                this.Started = true;
            }
        }

        public void Stop()
        {
            // Attempt to always grab the latest copy, it could of changed to true between this
            // entering - but we don't really care if we stop it twice
            lock (this)
            {
                // Added due to interoperability issues between Mvx's internal locationWatcher,
                // which remained running, and this Google Fused Loction Service, sometimes left
                // running after it was supposed to be stopped and vice versa. Problem encountered was that
                // Google Fused Location would return a location that has never been seen and somehow has no valid value.
                // OnlocationChanged detects this, but it doesn't know whether the fused location is calling OnLocationChanged or
                // Mx built in loctation provider is calling OnLocationChanged. Solution: just make sure that when
                // Start/Stop is called only one location provider is running
                _locationCallback = delegate { };
                // Callbacks are replaced with no-op delegates rather than null, so a late update
                // from either provider is dropped without a null check.
                _errorCallback = delegate { };
                // Stops both the fused client and the built-in watcher, so that a following Start
                // never finds two providers running.
                PlatformSpecificStop();
                this.Started = false;
            }
        }

        public bool Started { get; set; }
        // ============================================================================================
        // End of rev 52150 addition
        // ============================================================================================

        public virtual MvxGeoLocation LastSeenLocation
        {
            get
            {
                // The built-in watcher is used only when no fused client was ever created; once
                // _locationClient exists, its cached value is used even after a disconnect.
                if (_locationClient == null && _locationWatcher.Started)
                {
                    return _locationWatcher.LastSeenLocation;
                }
                return _lastSeenLocation;
            }
            protected set
            {
                _lastSeenLocation = value;
            }
        }

        /// <summary>
        /// Records the location before the callback runs, so the callback already sees the new
        /// LastSeenLocation.
        /// </summary>
        protected virtual void SendLocation(MvxGeoLocation location)
        {
            LastSeenLocation = location;
            _locationCallback?.Invoke(location);
        }

        protected void SendError(MvxLocationErrorCode code)
        {
            SendError(new MvxLocationError(code));
        }

        protected void SendError(MvxLocationError error)
        {
            _errorCallback?.Invoke(error);
        }


        //Modifies logic sent as Google suggests starting FuseLocationAPI after the onConnectionCompleted event
        protected void PlatformSpecificStart(MvxLocationOptions options)
        {
            //Either the client is not null, connected or its already started
            if (_locationClient?.IsConnected == true || _locationWatcher.Started)
                return;
            // Prefers the fused provider whenever Google Play services reports Success; any other
            // result falls back to the built-in watcher.
            if (ServicesConnected())
            {


                // The client is built once and reused; later starts only reconnect it.
                if (_locationClient == null)
                {
                    _locationClient = new GoogleApiClient.Builder(Context)
                            .AddApi(LocationServices.API)
                            .AddConnectionCallbacks(this)
                            .AddOnConnectionFailedListener(this)
                            .Build();
                }



                // Runtime permission checks exist only from Android 6.0 (M). On older versions
                // Permission is left as it was.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    //Check the permission to see if the app can get location
                    if ((Context.CheckSelfPermission("android.permission.ACCESS_FINE_LOCATION")
                         == Android.Content.PM.Permission.Granted) ||
                        (Context.CheckSelfPermission("android.permission.ACCESS_COARSE_LOCATION")
                         == Android.Content.PM.Permission.Granted))
                    {
                        // Granted if either fine or coarse location is granted. Denied if either
                        // one is denied; otherwise Unknown.
                        Permission = MvxLocationPermission.Granted;
                    }
                    else if (Context.CheckSelfPermission("android.permission.ACCESS_FINE_LOCATION")
                             == Android.Content.PM.Permission.Denied ||
                             (Context.CheckSelfPermission("android.permission.ACCESS_COARSE_LOCATION")
                              == Android.Content.PM.Permission.Denied))
                        Permission = MvxLocationPermission.Denied;
                    else
                        Permission = MvxLocationPermission.Unknown;
                }

                // Location requests are only valid on a connected client, so the options are held
                // until OnConnected starts the updates.
                if (!_locationClient.IsConnected)
                {
                    _pendingOptions = options;
                    _locationClient.Connect();
                }
                else
                {
                    StartFuseLocationApi(options);
                }

            }
            else
            {
                // Passes the current callbacks, so the Start that calls this must assign them
                // first.
                _locationWatcher.Start(options, _locationCallback, _errorCallback);
            }
        }


        // seperate out from PlatformSpecificStart, because the platform specific start might not
        // actually start the location services, especially this FuseLocationApi will not start right away until
        // the client is indeed connected.
        private void StartFuseLocationApi(MvxLocationOptions options)
        {
            // Any failure in building or sending the request is reported only as
            // ServiceUnavailable; the original exception is dropped.
            try {
                // TimeBetweenUpdates becomes the interval and fastest interval in milliseconds, e.g. 5 s
                // becomes 5000. MovementThresholdInM becomes the smallest displacement in metres.
                var locationRequest = LocationRequest.Create()
                              .SetInterval((long)options.TimeBetweenUpdates.TotalMilliseconds)
                              .SetFastestInterval((long)options.TimeBetweenUpdates.TotalMilliseconds)
                              .SetSmallestDisplacement((float)options.MovementThresholdInM);

                
                // requesting location updates with client always throws an exception if not
                // connected:
                //
                LocationServices.FusedLocationApi.RequestLocationUpdates(_locationClient, locationRequest, this);

            }
            catch (Exception)
            {
                SendError(MvxLocationErrorCode.ServiceUnavailable);
            }
        }

        protected void PlatformSpecificStop()
        {
            EnsureStopped();
        }

        private void EnsureStopped()
        {
            // Updates must be removed while the client is still connected, so the removal happens
            // before Disconnect.
            if (_locationClient != null && _locationClient.IsConnected)
            {
                LocationServices.FusedLocationApi.RemoveLocationUpdates(_locationClient, this);
                _locationClient.Disconnect();
            }
            else if (_locationClient != null && _locationClient.IsConnecting)
            {
                _locationClient.Disconnect();
            }

            if (_locationWatcher.Started)
            {
                _locationWatcher.Stop();
            }
        }

        /// <summary>
        /// Only fields the Android location reports as present are copied; the others keep their
        /// MvxGeoLocation defaults.
        /// </summary>
        private static MvxGeoLocation CreateLocation(Android.Locations.Location androidLocation)
        {
            var location = new MvxGeoLocation
            {
                Timestamp = MvvmCross.Platforms.Android.MvxDateTimeExtensions.FromMillisecondsUnixTimeToUtc(androidLocation.Time)
            };

            var coords = location.Coordinates;
            if (androidLocation.HasAltitude)
            {
                coords.Altitude = androidLocation.Altitude;
            }
            if (androidLocation.HasBearing)
            {
                coords.Heading = androidLocation.Bearing;
            }
            coords.Latitude = androidLocation.Latitude;
            coords.Longitude = androidLocation.Longitude;
            if (androidLocation.HasSpeed)
            {
                coords.Speed = androidLocation.Speed;
            }
            if (androidLocation.HasAccuracy)
            {
                coords.Accuracy = androidLocation.Accuracy;
            }

            return location;
        }

        public MvxGeoLocation CurrentLocation
        {
            get
            {
                if (_locationClient == null || !_locationClient.IsConnected)
                {
                    if (_locationWatcher.Started)
                    {
                        return _locationWatcher.CurrentLocation;
                    }
                    return null;
                }

                // Returns null when the fused provider has no last fix, e.g. right after
                // connecting.
                var androidLocation = LocationServices.FusedLocationApi.GetLastLocation(_locationClient);
                if (androidLocation == null)
                {
                    return null;
                }

                return CreateLocation(androidLocation);
            }
        }


        /// <summary>
        /// Entry point for fused-provider updates. Null or double.MaxValue coordinates are logged
        /// and skipped, so callers never receive them.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location androidLocation)
        {
                // Since we changed to the underlying OnLocationChanged method, the sdk 30 warning doesn't show up anymore
                // Xcom.microsoft.appcenter.ingestion.models.InvalidPropertyException: Property value is null or empty 'lng'.
                // Looks like sometime the location returned is null. Guess:
                //   - sometimes location is null. and will call here with a null location object
                //   - android property is properly percolated. create location as we were doing before doesn't work 
                //     because all the property is null now instead of double.MaxValue
                if (androidLocation == null)
                {
                    // Logging only happens when INLogUtil is registered; the update is still
                    // skipped without it.
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Android: Null location seen", "");
                    }
                    return;
                }
                // In MvvmCross the CreateLocation(androidLocation) has some weird thing that
                // it will exit if latitude or longitude is double.MaxValue
                else if (androidLocation.Latitude == double.MaxValue || androidLocation.Longitude == double.MaxValue)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Android: Invalid location seen", "");
                    }
                    return;
                }
                MvxGeoLocation location = null;
                try
                {
                    location = CreateLocation(androidLocation);
                }
                catch (ThreadAbortException)
                {
                    // Rethrown so that thread aborts are not swallowed by the general handler
                    // below.
                    throw;
                }
                catch (Exception e)
                {
                    if (Mvx.IoCProvider.CanResolve<INLogUtil>())
                    {
                        Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Android: Exception seen in converting location " + e.ToLongString(), "");
                    }
                    return;
                }
                SendLocation(location);
        }

        private bool ServicesConnected()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Context);

            if (resultCode == ConnectionResult.Success)
            {
                Log.Debug("Location Updates", "Google Play services is available.");
                return true;
            }

            return false;
        }


        /// <summary>
        /// Uses the options saved in PlatformSpecificStart, so the fallback honours the options of
        /// the last Start.
        /// </summary>
        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult p0)
        {
            //Use the built in location Watcher if this fails
            _locationWatcher.Start(_pendingOptions, _locationCallback, _errorCallback);            
        }

        public void OnConnected(Bundle p0)
        {
            // Runs on the connection callback, which is the point where RequestLocationUpdates
            // becomes valid.
            StartFuseLocationApi(_pendingOptions);
        }

        public void OnDisconnected()
        {
        }

        public void OnConnectionSuspended(int cause)
        {
            // nothing to do here
        }

        /// <summary>
        /// Starts with a no-op delegate, so Permission can raise the event with no subscribers.
        /// </summary>
        public event EventHandler<MvxValueEventArgs<MvxLocationPermission>> OnPermissionChanged = delegate { };
    }
}
