// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.IMvxLocationWatcher (namespace MvvmCross.Plugin.Location).
using System;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// Watches the device position: Start reports fixes (or errors) until Stop.
    /// </summary>
    public interface IMvxLocationWatcher
    {
        void Start(MvxLocationOptions options, Action<MvxGeoLocation> success, Action<MvxLocationError> error);

        void Stop();

        bool Started { get; }

        MvxGeoLocation CurrentLocation { get; }

        MvxGeoLocation LastSeenLocation { get; }

        event EventHandler<MvxValueEventArgs<MvxLocationPermission>> OnPermissionChanged;
    }
}
