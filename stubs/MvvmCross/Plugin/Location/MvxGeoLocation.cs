// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxGeoLocation (namespace MvvmCross.Plugin.Location).
using System;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// A position fix: coordinates and the time they were taken.
    /// </summary>
    public class MvxGeoLocation
    {
        public MvxGeoLocation()
        {
            Coordinates = new MvxCoordinates();
        }

        public MvxCoordinates Coordinates { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }
}
