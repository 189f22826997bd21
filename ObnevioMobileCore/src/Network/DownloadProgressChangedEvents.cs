/*
 * The delegate takes only the event args, with no sender parameter.
 */
namespace Obnevio.Mobile.Core.Network
{
    public delegate void DownloadProgressChangedEventHandler(DownloadProgressChangedEventArgs e);
}
