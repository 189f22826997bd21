/*
 * Kinds of recycle-bin item: a deleted entry, page or edoc.
 */
namespace Obnevio.Mobile.Core.Network.Listing
{
    public enum RecycleBinObjectType
    {
        DeletedEntry,
        DeletedPage,
        DeletedEdoc,
    }
}
