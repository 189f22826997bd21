/*
 * Request bodies for bulk task actions. GeneralTaskOperationDC carries the selected task ids, and
 * each derived contract inherits SelectedIds and adds the values its action needs.
 * PABulkTaskActionWS requires its request type to be GeneralTaskOperationDC or a type derived from
 * it. PADiscardDraftWS and PAClaimTaskWS send the base contract alone.
 */
namespace Obnevio.Mobile.Core.Network.PAForms
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "taskoperation", Namespace = "")]
    public class GeneralTaskOperationDC
    {
        [DataMember(Name = "SelectedIds")]
        public List<Guid> SelectedIds { get; set; }
    }

    [DataContract(Name = "releaseTask", Namespace = "")]
    public class ReleaseTaskDC : GeneralTaskOperationDC
    {
        [DataMember(Name = "keepDraft")]
        public bool KeepDraft { get; set; }
    }

    [DataContract(Name = "taskduedate", Namespace = "")]
    public class TaskDueDateDC : GeneralTaskOperationDC
    {
        /// <summary>
        /// The due date is carried as a string, not as a DateTime.
        /// </summary>
        [DataMember(Name = "dueDate")]
        public string DueDate { get; set; }
    }

    [DataContract(Name = "directApproval")]
    public class DirectApprovalDC : GeneralTaskOperationDC
    {
        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "signalRConnectionId")]
        public string SignalRConnectionId { get; set; }
    }

    [DataContract(Name = "reassigntask", Namespace = "")]
    public class ReassignTaskDC : GeneralTaskOperationDC
    {
        /// <summary>
        /// Nullable, so a request can leave the team unset.
        /// </summary>
        [DataMember(Name = "teamId")]
        public Guid? TeamId { get; set; }

        [DataMember(Name = "assignees")]
        public List<Guid> Assignees { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "keepDraft")]
        public bool KeepDraft { get; set; }
    }
}
