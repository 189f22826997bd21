/*
 * Stores a search definition given as XML under a name and GUID, with an overwrite flag, an owner
 * type and groups, and a separate profile name, type and groups. The server answers with a bool.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Search;
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Search
{
    public class SaveSearchXMLRequest : BaseRepositoryRequest
    {
        public string searchName { get; set; }
        public string searchXml { get; set; }
        public string searchGuidString { get; set; }
        public bool overwrite { get; set; }
        public ObjectOwnerType type { get; set; }
        public string[] groupSids { get; set; }
        public string profileName { get; set; }
        public ObjectOwnerType profileType { get; set; }
        public string[] profileGroupSids { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/CreateSearch.ashx/SaveSearchXML")]
    [RwsHandlerId(1900552)]
    public class SaveSearchXMLWS : JsonWebService<SaveSearchXMLRequest, bool>
    {
    }
}
