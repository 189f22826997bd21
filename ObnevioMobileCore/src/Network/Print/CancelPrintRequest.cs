/*
 * Request type for CancelPrintWS, carrying a single integer entry id and none of the audit fields
 * that EndPrintRequest has.
 */
using MvvmCross.Plugin.Network.Rest;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Print
{
    public class CancelPrintRequest
    {

        public int entryId { get; set; }

    }
}
