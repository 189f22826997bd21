/*
 * Gives IFormServerDC and IRepositoryDC a shared, settable LoggedIn flag.
 */
namespace Obnevio.Mobile.Core.Network
{
    public interface IHasLoggedInDC
    {
        bool LoggedIn { get; set; }
    }
}
