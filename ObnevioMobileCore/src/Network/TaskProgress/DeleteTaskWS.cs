using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    /// <summary>
    /// Web Service to delete a task
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Task.ashx/DeleteProgresses")]
    public class DeleteTaskWS : JsonWebService<TaskListingRequest, string>
    {

    }
}
