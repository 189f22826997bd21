// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationWatcher (namespace MvvmCross.Plugin.Location).
using System;
using MvvmCross.Base;
using MvvmCross.Exceptions;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// Base of the platform watchers: keeps the callbacks and the last fix; the platform starts and
    /// stops the device's location source and calls SendLocation / SendError.
    /// </summary>
    public abstract class MvxLocationWatcher : IMvxLocationWatcher
    {
        private Action<MvxGeoLocation> _locationCallback;
        private Action<MvxLocationError> _errorCallback;
        private MvxLocationPermission _permission = MvxLocationPermission.Unknown;

        public event EventHandler<MvxValueEventArgs<MvxLocationPermission>> OnPermissionChanged;

        public void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error)
        {
            lock (this)
            {
                if (Started)
                {
                    throw new MvxException("You cannot start the MvxLocation service more than once");
                }
                _locationCallback = success;
                _errorCallback = error;
                PlatformSpecificStart(options ?? new MvxLocationOptions());
                Started = true;
            }
        }

        public void Stop()
        {
            lock (this)
            {
                _locationCallback = null;
                _errorCallback = null;
                PlatformSpecificStop();
                Started = false;
            }
        }

        public bool Started { get; protected set; }

        public abstract MvxGeoLocation CurrentLocation { get; }

        public MvxGeoLocation LastSeenLocation { get; protected set; }

        protected MvxLocationPermission Permission
        {
            get => _permission;
            set
            {
                if (_permission == value)
                {
                    return;
                }
                _permission = value;
                OnPermissionChanged?.Invoke(this, new MvxValueEventArgs<MvxLocationPermission>(value));
            }
        }

        protected abstract void PlatformSpecificStart(MvxLocationOptions options);

        protected abstract void PlatformSpecificStop();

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
    }
}
