/*
 * Fetches task statuses as a list of AsyncOpStatusForClient, sending tokens both as a map to their
 * RWS task type and as a plain collection, with IsRwsApiCall overridden to true.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    [BaseWebService.RelativePath("ActionsWeb/GetTaskStatuses")]
    public class RwsTaskStatusesWS : JsonWebService<RWSTaskListingRequest, List<AsyncOpStatusForClient>>
    {
        public override bool IsRwsApiCall => true;
    }

    public class RWSTaskListingRequest
    {
        public Dictionary<string, MobileEndStatus.RwsTaskType> tokenDict { get; set; }
        public ICollection<string> tokenList { get; set; }
    }
}
