// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationOptions (namespace MvvmCross.Plugin.Location).
using System;

namespace MvvmCross.Plugin.Location
{
    /// <summary>
    /// How a watcher reports: accuracy, the least time and distance between two reports.
    /// </summary>
    public class MvxLocationOptions
    {
        public MvxLocationOptions()
        {
            Accuracy = MvxLocationAccuracy.Fine;
            TrackingMode = MvxLocationTrackingMode.Foreground;
            TimeBetweenUpdates = TimeSpan.Zero;
            MovementThresholdInM = 0;
        }

        public MvxLocationAccuracy Accuracy { get; set; }

        public TimeSpan TimeBetweenUpdates { get; set; }

        public int MovementThresholdInM { get; set; }

        public MvxLocationTrackingMode TrackingMode { get; set; }
    }
}
