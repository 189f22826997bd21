/*
 * Offline form folders: Inbox, Draft or Outbox.
 */
namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public enum OfflineFormType
    {
        Inbox,
        Draft,
        Outbox
    }
}
