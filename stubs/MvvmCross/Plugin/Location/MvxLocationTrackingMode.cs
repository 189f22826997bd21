// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationTrackingMode (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationTrackingMode
    {
        Foreground,
        Background
    }
}
