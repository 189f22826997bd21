/*
 * Folder creation request adding the new folder name and lsort, posted to CreateNewFolder with the
 * shared entry-manager update.
 */
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class CreateNewFolderRequest : CreateNewEntryRequest
    {
        public string newFolName { get; set; }
        public int lsort { get; set; }
    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CreateNewFolder")]
    public class CreateNewFolderWS : CreateNewEntryWS<CreateNewFolderRequest, CreateNewEntryResponse>
    {
    }
}
