/*
 * Fetches the template list with an EmptyRequest, each item holding an id, a name and a color
 * stored as an int; the service class has an empty body.
 */
namespace Obnevio.Mobile.Core.Network.Metadata
{
    using System.Collections.Generic;

    public class GetAllTEmplatesListResponseItem
    {
        public int ID { get; set; }

        public int Color { get; set; }

        public string Name { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Metadata.ashx/GetAllTemplatesList")]
    [RwsHandlerId(2424875)]
    public class GetAllTemplatesListWS : JsonWebService<EmptyRequest, List<GetAllTEmplatesListResponseItem>>
    {
    }
}
