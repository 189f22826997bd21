/*
 * Actions a listing's context menu can offer for entries, covering file operations, several
 * sharing variants, check-in and check-out, starring, tags, and recycle bin purge, restore and
 * properties.
 */
namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    public enum ContextMenuAction
    {
        Move,
        Copy,
        MoveOrCopy,
        Delete,
        AddToLibrary,
        RemoveFromLibrary,
        Rename,
        Email,
        Print,
        Business,
        Metadata,
        Properties,
        Offline,
        RemoveFromOffline,
        ShareEdoc,
        ShareImage,
        ShareImagePdf,
        ShareImageTiff,
        ShareText,
        Share,
        UploadLocal,
        Star,
        Unstar,
        CopyPath,
        Sign,
        Verify,
        Export,
        CheckIn,
        CheckOut,
        CheckOutDetail,
        UndoCheckOut,
        Tags,
        StartNewVersion,
        Address,
        DocumentMetadata,
        Purge,
        Restore,
        RecycledItemProperties,
        SecureShare
    }
}
