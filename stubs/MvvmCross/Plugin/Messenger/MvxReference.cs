// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.MvxReference (namespace MvvmCross.Plugin.Messenger).
namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Weak: the messenger holds the handler's object weakly, so the subscription ends when that
    /// object is collected (a kept token also keeps it). Strong: the messenger keeps the handler alive.
    /// </summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }
}
