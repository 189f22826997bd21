using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A task of the process automation service as its task list returns it (TaskResults.Tasks):
    /// the step, its process and instance, the people on it, its dates and what the user may do
    /// with it.
    /// </summary>
    [DataContract(Name = "taskview")]
    public class TaskView
    {
        /// <summary>
        /// A person on a task (initiator, owner or approver).
        /// </summary>
        [DataContract(Name = "user")]
        public class TaskUser
        {
            [DataMember(Name = "displayName")]
            public string DisplayName { get; set; }

            [DataMember(Name = "fullName")]
            public string FullName { get; set; }
        }

        /// <summary>
        /// Button texts and options of the task's user step; a null text means the action is not
        /// offered.
        /// </summary>
        [DataContract(Name = "userTaskStepProps")]
        public class UserTaskStepProperties
        {
            [DataMember(Name = "approveText")]
            public string ApproveText { get; set; }

            [DataMember(Name = "rejectText")]
            public string RejectText { get; set; }

            [DataMember(Name = "submitText")]
            public string SubmitText { get; set; }

            [DataMember(Name = "allowSaveDraftBtnForTaskReview")]
            public bool AllowSaveDraftBtnForTaskReview { get; set; }
        }

        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "stepName")]
        public string StepName { get; set; }

        [DataMember(Name = "runtimeStepId")]
        public Guid? RuntimeStepId { get; set; }

        [DataMember(Name = "processId")]
        public Guid? ProcessId { get; set; }

        [DataMember(Name = "processName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// Text shown under the step name.
        /// </summary>
        [DataMember(Name = "detailText")]
        public string DetailText { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        /// <summary>
        /// "Completed" for a finished task.
        /// </summary>
        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "instanceStatus")]
        public string InstanceStatus { get; set; }

        /// <summary>
        /// "Empty", "Medium", "High" or "Urgent".
        /// </summary>
        [DataMember(Name = "priority")]
        public string Priority { get; set; }

        /// <summary>
        /// Set while the user keeps a draft of the task.
        /// </summary>
        [DataMember(Name = "draftId")]
        public Guid? DraftId { get; set; }

        [DataMember(Name = "teamId")]
        public Guid? TeamID { get; set; }

        [DataMember(Name = "teamName")]
        public string TeamName { get; set; }

        [DataMember(Name = "initiator")]
        public TaskUser Initiator { get; set; }

        [DataMember(Name = "owner")]
        public TaskUser Owner { get; set; }

        [DataMember(Name = "approvers")]
        public IList<TaskUser> Approvers { get; set; } = new List<TaskUser>();

        [DataMember(Name = "createDate")]
        public DateTime CreateDate { get; set; }

        [DataMember(Name = "assignDate")]
        public DateTime? AssignDate { get; set; }

        [DataMember(Name = "lastUpdateDate")]
        public DateTime LastUpdateDate { get; set; }

        [DataMember(Name = "dueDate")]
        public DateTime? DueDate { get; set; }

        [DataMember(Name = "userTaskStepProps")]
        public UserTaskStepProperties userTaskStepProps { get; set; }

        public bool ClaimRight { get; set; }

        public bool UnclaimRight { get; set; }

        public bool ReassignRight { get; set; }

        public bool TeamOnlyReassignRight { get; set; }

        public bool EditDueDateRight { get; set; }

        public bool DirectApproveRight { get; set; }

        public bool DiscardDraftRight { get; set; }

        public bool SaveDraftRight { get; set; }

        /// <summary>
        /// Works out what the user may do with the task. An owner (or the holder of a draft) may
        /// release it back to its team or approvers, reassign it (within the team when it has
        /// one), change its due date, approve it directly from the list when its step offers
        /// that, and discard or save a draft; anybody else may only claim it.
        /// </summary>
        public void CalculateRights(bool isOwner)
        {
            ClaimRight = !isOwner;
            UnclaimRight = isOwner && (TeamID != null || (Approvers != null && Approvers.Count > 1));
            ReassignRight = isOwner;
            TeamOnlyReassignRight = isOwner && TeamID != null;
            EditDueDateRight = isOwner;
            DirectApproveRight = isOwner && userTaskStepProps != null;
            DiscardDraftRight = isOwner && DraftId != null;
            SaveDraftRight = isOwner && (userTaskStepProps?.AllowSaveDraftBtnForTaskReview ?? false);
        }
    }
}
