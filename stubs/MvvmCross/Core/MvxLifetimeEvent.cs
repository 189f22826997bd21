// Stands in for MvvmCross 6.4: MvvmCross.Core.MvxLifetimeEvent (namespace MvvmCross.Core).
namespace MvvmCross.Core
{
    public enum MvxLifetimeEvent
    {
        Launching,
        ActivatedFromMemory,
        ActivatedFromDisk,
        Deactivated,
        Closing
    }
}
