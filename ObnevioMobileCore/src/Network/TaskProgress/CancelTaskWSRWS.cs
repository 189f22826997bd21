/*
 * Pairs a token-only request with a handler-id service whose JSON reply is a boolean.
 */
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    public class CancelRequest
    {
        public string token { get; set; }
    }
    [BaseWebService.RwsHandlerId(3342356)]
    public class CancelTaskRWS : JsonWebService<CancelRequest, bool>
    {
    }
}
