/*
 * Sort keys for shared files: recipient name, share date, or expiration.
 */
namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public enum SharedFilesSortType
    {
        RecipientName,
        DateShared,
        Expiration
    }
}
