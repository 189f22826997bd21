/*
 * Asks for print details for one entry and print type. The reply lists pages, watermarks, a
 * maximum page size and two maps from reason names to ints.
 */
namespace Obnevio.Mobile.Core.Network.Print
{
    using System.Collections.Generic;

    public class GetPrintInfoRequest
    {
        public int entryId { get; set; }
        public int type { get; set; }

        public GetPrintInfoRequest()
        {
        }
    }

    public class GetPrintInfoResponse
    {
        /// <summary>
        /// Pages are kept as plain objects with no fixed shape in this class.
        /// </summary>
        public List<object> Pages { get; set; }
        public List<string> Watermarks { get; set; }
        public uint MaxPageSize { get; set; }
        public Dictionary<string, int> Reasons { get; set; }
        public Dictionary<string, int> ExportAuditReasons { get; set; }

        public GetPrintInfoResponse()
        {
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Print.ashx/GetPrintInfo")]
    [RwsHandlerId(2293771)]
    public class GetPrintInfoWS : JsonWebService<GetPrintInfoRequest, GetPrintInfoResponse>
    {
        public GetPrintInfoWS()
        {
        }
    }
}
