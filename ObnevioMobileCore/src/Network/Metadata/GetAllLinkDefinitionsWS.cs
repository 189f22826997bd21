/*
 * Lists link definitions as an array of id, source name, target name and description, with
 * lower-case member names. The service class is internal, so only code in the same assembly can
 * use it.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    public class GetAllLinkDefinitionsResponseItem
    {
        public int id { get; set; }

        public string sourceName { get; set; }

        public string targetName { get; set; }

        public string description { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetAllLinkDefinitions")]
    [RwsHandlerId(2424847)]
    internal class GetAllLinkDefinitionsWS : JsonWebService<EmptyRequest, GetAllLinkDefinitionsResponseItem[]>
    {
    }
}
