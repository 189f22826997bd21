// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationAccuracy (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationAccuracy
    {
        Fine,
        Coarse
    }
}
