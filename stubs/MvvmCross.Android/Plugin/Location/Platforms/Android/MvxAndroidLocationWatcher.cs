// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.Platforms.Android.MvxAndroidLocationWatcher (namespace MvvmCross.Plugin.Location.Platforms.Android).
namespace MvvmCross.Plugin.Location.Platforms.Android
{
    /// <summary>
    /// The device's built-in location source. The headless host has no location provider, so a
    /// started watcher reports no position: CurrentLocation is the last one seen (none).
    /// </summary>
    public class MvxAndroidLocationWatcher : MvxLocationWatcher
    {
        public override MvxGeoLocation CurrentLocation => LastSeenLocation;

        protected override void PlatformSpecificStart(MvxLocationOptions options)
        {
        }

        protected override void PlatformSpecificStop()
        {
        }
    }
}
