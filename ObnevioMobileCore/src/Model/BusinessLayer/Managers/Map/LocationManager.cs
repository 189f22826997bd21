/*
 * Wraps the MvvmCross location watcher behind a lazily created shared instance: it starts and
 * stops the watcher and reads its current fix as a latitude/longitude pair rounded to six
 * decimals. A separately settable Location property holds a last known position that reads as (0,
 * 0) until set. An async watcher is picked up only when one is registered.
 */
using System;
using MvvmCross;
using Obnevio.Mobile.Core.Util;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using MvvmCross.Plugin.Location;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Map
{
    public class LocationManager : ILocationManager
    {
        #region Singleton Members

        private static LocationManager _instance;
        public static LocationManager Instance
        {
            get
            {
                // The instance is created on first access, and this check-and-assign takes no
                // lock.
                return _instance ?? (_instance = new LocationManager());
            }
        }

        #endregion

        #region Instance Members

        private readonly IMvxLocationWatcher _geoLocationWatcher = Mvx.IoCProvider.Resolve<IMvxLocationWatcher>();
        private IAsyncLocationWatcher _asyncLocationWatcher;
        private MvxGeoLocation _location;
        private Tuple<double, double> _convertedLocation;

        public LocationManager()
        {
            // CanResolve lets construction succeed without an async watcher registered, leaving
            // the field null.
            if (Mvx.IoCProvider.CanResolve<IAsyncLocationWatcher>())
            {
                _asyncLocationWatcher = Mvx.IoCProvider.Resolve<IAsyncLocationWatcher>();
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the last known location
        /// Documents should call this location before adding a new annotation to handle
        /// cases where documents are opened offline but have location annotatins
        /// </summary>
        /// <value>The location.</value>
        public Tuple<double, double> Location
        {
            get
            {
                // Reads return (0, 0) rather than null, so setting null also reads back as (0, 0).
                if (_convertedLocation == null)
                    _convertedLocation = new Tuple<double, double>(0, 0);
                return _convertedLocation;
            }
            set
            {
                _convertedLocation = value;
            }
        }

        public string _error;

        public Tuple<double, double> GetCurrentLocation()
        {
            try
            {
                // Errors here are swallowed and _location keeps its previous value, so an earlier
                // fix can be returned again.
                _location = _geoLocationWatcher.CurrentLocation;
            }
            catch (Exception)
            {
            }
            double lat = 0;
            double lon = 0;
            // With no fix yet, the result is (0, 0); otherwise, for example, 51.50735089 rounds to
            // 51.507351.
            if (_location != null)
            {
                lat = Math.Round(_location.Coordinates.Latitude, 6);
                lon = Math.Round(_location.Coordinates.Longitude, 6);
            }
            return new Tuple<double, double>(lat, lon);
        }

        public void StartGeoLocationWatcher()
        {
            // Returning early when already started lets callers invoke this repeatedly.
            if (_geoLocationWatcher.Started)
            {
                return;
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Start geo location watcher");
            }
            // Zero movement threshold and zero interval ask for updates as often as the platform
            // gives them, and the empty handler ignores errors.
            _geoLocationWatcher.Start(new MvxLocationOptions { Accuracy = MvxLocationAccuracy.Fine, MovementThresholdInM = 0, TimeBetweenUpdates = TimeSpan.Zero }, null, error => { });
        }

        public void StopGeoLocationWatcher()
        {
            if (!_geoLocationWatcher.Started)
            {
                return;
            }

            if (Mvx.IoCProvider.CanResolve<INLogUtil>())
            {
                Mvx.IoCProvider.Resolve<INLogUtil>().Trace("Stop geo location watcher");
            }
            _geoLocationWatcher.Stop();
        }
    }
}
