/*
 * Starts printing one entry with a chosen set of watermarks and gets back a single success flag.
 */
namespace Obnevio.Mobile.Core.Network.Print
{
    public class StartPrintRequest
    {
        public int entryId { get; set; }

        /// <summary>
        /// An array here, while GetPrintInfoResponse returns its watermarks as a list.
        /// </summary>
        public string[] watermarks { get; set; }
    }

    public class StartPrintResponse
    {
        public bool Success { get; set; }

        public StartPrintResponse()
        {
        }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Print.ashx/StartPrint")]
    public class StartPrintWS : JsonWebService<StartPrintRequest, StartPrintResponse>
    {
        public StartPrintWS()
        {
        }
    }
}
