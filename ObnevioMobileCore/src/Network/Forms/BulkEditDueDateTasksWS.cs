/*
 * Changes the due date of several tasks in one bulk task call; the resume IDs and the due date
 * both travel as strings.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class BulkEditDueDateTasksRequest
    {
        public string resumeIds { get; set; }
        public string dueDate { get; set; }
    }


    [RelativePath("webapi/v1/task/EditTaskDueDate")]
    public class BulkEditDueDateTasksWS : BulkTaskActionsWS<BulkEditDueDateTasksRequest>
    {
    }
}
