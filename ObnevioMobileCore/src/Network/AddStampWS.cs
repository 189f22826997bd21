using Obnevio.Mobile.Core.Model;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network
{
    /* RWS URL: http://[host]/WebAccessMobile/WebAccessMobileService/Annotation.ashx/AddStamp
     * RWS Method Name: WebAccessMobileService.Handlers.Handler_AddStamp
     * RWS ID: 1048598 (0x100016)
     */

    /// <summary>
    /// Request data model for AddStampWS
    /// </summary>
    public class AddStampRequest
    {
        /// <summary>
        /// Stamp identifier sent to the server, kept as a string.
        /// </summary>
        public string id { get; set; }
    }

    /// <summary>
    /// Response data model for AddStampWS
    /// </summary>
    public class AddStampResponse
    {
        /// <summary>
        /// Raw return code from the server; this wrapper does not interpret it.
        /// </summary>
        public int ret { get; set; }
    }

    /// <summary>
    /// Adds a stamp; all request and response handling comes from JsonWebService with no overrides.
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/AddStamp")]
    [BaseWebService.RwsHandlerId(0x100016)]
    public class AddStampWS : JsonWebService<AddStampRequest, AddStampResponse>
    {
    }
}
