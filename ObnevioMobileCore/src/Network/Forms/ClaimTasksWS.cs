using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    /// <summary>
    /// Implements the "claim task" action performed against the FORMS server when a task is claimed to a group.
    /// </summary>
    [BaseWebService.RelativePath("webapi/v1/task/ClaimTasks")]
    public class ClaimTasksWS : JsonWebService<SimpleDC, TaskResponseDC>
    {
        /// <summary>
        /// Routes the claim call to the forms API; request and response types come from the shared
        /// data contracts.
        /// </summary>
        public override bool IsFormsApiCall => true;
    }
}
