/*
 * Response type for CancelPrintWS, exposing only a Success flag.
 */
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using Newtonsoft.Json;

namespace Obnevio.Mobile.Core.Network.Print
{
    public class CancelPrintResponse
    {
        public bool Success { get; set; }

    }
}
