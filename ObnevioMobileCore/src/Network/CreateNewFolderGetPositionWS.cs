/*
 * Creates a folder and returns its row position; in cloud mode the call goes to the RWS handler
 * when that handler is available.
 */
namespace Obnevio.Mobile.Core.Network
{
    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/CreateNewFolderGetPosition")]
	[RwsHandlerId(3342338)]
    public class CreateNewFolderGetPositionWS : CreateNewEntryGetPositionWS<CreateNewFolderRequest, CreateNewEntryGetPostionResponse>
    {
    }
}
