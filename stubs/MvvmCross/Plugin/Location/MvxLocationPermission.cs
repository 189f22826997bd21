// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationPermission (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationPermission
    {
        Unknown,
        Denied,
        Granted
    }
}
