namespace Obnevio.Mobile.Core.ViewModel
{
    /// <summary>
    /// The applications that send push notifications; a notification names its sender by the
    /// member's name.
    /// </summary>
    public enum RegisteredApplication
    {
        LFForms
    }
}
