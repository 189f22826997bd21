/*
 * Request type for EndPrintWS: the entry id plus an audit reason id, a free-text audit comment,
 * and a flag marking the reason as an export reason.
 */
using MvvmCross.Plugin.Network.Rest;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Model;
using Newtonsoft.Json;
using Obnevio.Mobile.Core.Model.DataLayer;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.Print
{
    public class EndPrintRequest
    {
        public int entryId { get; set; }
        public int auditReasonId { get; set; }
        public string auditComment { get; set; }
		public bool isExportReason { get; set; }
    }
}
