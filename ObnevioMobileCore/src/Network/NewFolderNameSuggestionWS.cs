/*
 * Asks the server to suggest a name for a new folder under a parent, and whether that parent is
 * under version control. In cloud mode the call can go to an available RWS handler.
 */
namespace Obnevio.Mobile.Core.Network
{
    #region Request
    public class NewFolderNameSuggestionRequest
    {
        public int parentFolderID {  get; set; }

        public string newFolderName { get; set; }



        public bool autoRename { get; set; }

    }
    #endregion

    #region Response
    public class NewFolderNameSuggestionResponse
    {
        public string NewFolderNameSuggestion { get; set; }
        public bool IsUnderVersionControl { get; set; }

    }
    #endregion

    [RelativePath("WebAccessMobile/WebAccessMobileService/Entry.ashx/GetNewFolderNameSuggestion")]
	[RwsHandlerId(3342351)]
    public class NewFolderNameSuggestionWS : JsonWebService<NewFolderNameSuggestionRequest, NewFolderNameSuggestionResponse>
    {

    }
}
