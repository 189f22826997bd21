/*
 * Reassigns several tasks at once, sending a comment, the new approvers, the resume IDs and an
 * optional keep-draft choice.
 */
using Obnevio.Mobile.Core.Network.Forms.DataContract;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Forms
{
    public class BulkReassignTasksRequest
    {
        public string Comment { get; set; }

        public List<ApproverDC> approvers { get; set; }

        public string resumeIds { get; set; }

        /// <summary>
        /// Nullable, so the choice can be left unset.
        /// </summary>
        public bool? keepDraft { get; set; }
    }

    [RelativePath("webapi/v1/task/ReassignTask")]
    public class BulkReassignTasksWS : BulkTaskActionsWS<BulkReassignTasksRequest>
    {
    }
}
