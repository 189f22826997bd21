// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationPriority (namespace MvvmCross.Plugin.Location),
// named by a using alias in 001; no member of it is used.
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationPriority
    {
        HighAccuracy,
        BalancedPowerAccuracy,
        LowPower,
        NoPower
    }
}
