/*
 * Generic POST service for bulk task actions. The type argument picks the request contract and is
 * bounded to GeneralTaskOperationDC, so every request carries SelectedIds. Each subclass only
 * fixes the path, and the reply is a list of BulkActionResultDC.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System.Collections.Generic;
    using Forms.DataContract;
    using Rest;

    public class PABulkTaskActionWS<T> : PAFormsJsonWebService<T, List<BulkActionResultDC>> where T : GeneralTaskOperationDC
    {
        protected override string RequestVerb
        {
            get
            {
                // Every action sends its body with POST; the subclasses inherit this verb and set
                // none of their own.
                return "POST";
            }
        }
    }

    [RelativePath("api/task/discarddraft")]
    public class PADiscardDraftWS : PABulkTaskActionWS<GeneralTaskOperationDC>
    {
    }

    [RelativePath("api/task/claimtask")]
    public class PAClaimTaskWS : PABulkTaskActionWS<GeneralTaskOperationDC>
    {
    }

    [RelativePath("api/task/releasetask")]
    public class PAReleaseTaskWS : PABulkTaskActionWS<ReleaseTaskDC>
    {
    }

    [RelativePath("api/task/edittaskduedate")]
    public class PAEditTaskDueDateWS : PABulkTaskActionWS<TaskDueDateDC>
    {
    }

    [RelativePath("api/task/approvetask")]
    public class PADirectApproveTaskWS : PABulkTaskActionWS<DirectApprovalDC>
    {
    }

    [RelativePath("api/task/reassigntask")]
    public class PAReassignTaskWS : PABulkTaskActionWS<ReassignTaskDC>
    {
    }
}
