// Stands in for MvvmCross 6.4: MvvmCross.Plugin.Messenger.MvxReference (namespace MvvmCross.Plugin.Messenger).
namespace MvvmCross.Plugin.Messenger
{
    /// <summary>
    /// Weak: the messenger holds the handler weakly, so it lives only while the caller keeps the
    /// subscription token. Strong: the messenger keeps the handler alive.
    /// </summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }
}
