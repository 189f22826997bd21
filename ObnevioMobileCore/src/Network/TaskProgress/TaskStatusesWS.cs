/*
 * Sends a TaskListingRequest to the Task.ashx GetProgresses endpoint and returns the reply as a
 * list of AsyncOpStatusForClient entries; the class adds no behavior of its own.
 */
using System.Collections.Generic;
using BaseWebService = Obnevio.Mobile.Core.Network.BaseWebService;
using TaskListingRequest = Obnevio.Mobile.Core.Network.TaskProgress.TaskListingRequest;
using AsyncOpStatusForClient = Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager.AsyncOpStatusForClient;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Task.ashx/GetProgresses")]
    [BaseWebService.RwsHandlerId(3801091)]
    public class TaskStatusesWS : JsonWebService<TaskListingRequest, List<AsyncOpStatusForClient>>
    {
    }
}
