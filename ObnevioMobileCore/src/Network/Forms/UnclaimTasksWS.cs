/*
 * Releases claimed tasks by sending a SimpleDC to webapi/v1/task/ReleaseTasks and reading a
 * TaskResponseDC.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("webapi/v1/task/ReleaseTasks")]
    public class UnclaimTasksWS : JsonWebService<SimpleDC, TaskResponseDC>
    {
        public override bool IsFormsApiCall => true;
    }
}
