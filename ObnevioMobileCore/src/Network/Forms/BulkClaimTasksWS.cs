/*
 * Claims tasks in bulk through the shared bulk task call, sending a SimpleDC body.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    [BaseWebService.RelativePath("webapi/v1/task/ClaimTasks")]
    public class BulkClaimTasksWS:BulkTaskActionsWS<SimpleDC>
    {

    }
}
