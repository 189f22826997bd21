/*
 * Cancels a task by posting its token and reads back the task's token, progress, operation type,
 * error and extra info. This response has the same shape as EDocContextResponse. The service class
 * is internal to the assembly.
 */
using System.Threading.Tasks;

namespace Obnevio.Mobile.Core.Network.Upload
{
    public class CancelTaskRequest
    {
        public string token { get; set; }
    }

    public class CancelTaskResponse
    {
        public string Token { get; set; }

        public decimal Progress { get; set; }

        public string OperationType { get; set; }

        public string Error { get; set; }

        public string ExtraInfo { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/Task.ashx/CancelTask")]
    class CancelTasktWS : JsonWebService<CancelTaskRequest, CancelTaskResponse>
    {
    }
}
