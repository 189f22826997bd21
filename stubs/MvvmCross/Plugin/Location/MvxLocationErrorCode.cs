// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Location.MvxLocationErrorCode (namespace MvvmCross.Plugin.Location).
namespace MvvmCross.Plugin.Location
{
    public enum MvxLocationErrorCode
    {
        ServiceUnavailable,
        PermissionDenied,
        PositionUnavailable,
        Timeout
    }
}
