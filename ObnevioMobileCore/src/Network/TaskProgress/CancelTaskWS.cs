using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;
using Obnevio.Mobile.Core.Network.Upload;
using Obnevio.Mobile.Core.Util;

namespace Obnevio.Mobile.Core.Network.TaskProgress
{
    /// <summary>
    /// Web Service to cancel a task
    /// </summary>
    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Task.ashx/CancelTask")]
    public class CancelTaskWS : JsonWebService<ImportContextRequest, AsyncOpStatusForClient>
    {

    }
}
