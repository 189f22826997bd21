using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Submission
    /// <summary>
    /// One submission of a resume at a step. Most ids are nullable, because a draft may have no
    /// process or step yet.
    /// </summary>
    [DataContract(Name = "submission", Namespace = "")]
    public class SubmissionDC
    {
        /// <summary>
        /// Gets the unique identifier of this object.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }
        /// <summary>
        /// Gets the Process ID.
        /// </summary>
        [DataMember(Name = "processId")]
        public int? ProcessId { get; set; }
        /// <summary>
        /// Gets the step ID.
        /// </summary>
        [DataMember(Name = "stepId")]
        public int? StepId { get; set; }
        /// <summary>
        /// Gets the form ID.
        /// </summary>
        [DataMember(Name = "formId")]
        public int? FormId { get; set; }
        /// <summary>
        /// Gets the date this object was created.
        /// </summary>
        [DataMember(Name = "dateCreated")]
        public DateTime? DateCreated { get; set; }
        /// <summary>
        /// Gets the user who created this object.
        /// </summary>
        [DataMember(Name = "createdBy")]
        public UserDC CreatedBy { get; set; }
        /// <summary>
        /// Gets the priority of this resume.
        /// The lower the value, the higher the priority.
        /// </summary>
        [DataMember(Name = "priority")]
        public Byte? Priority { get; set; }
        /// <summary>
        /// Gets the status of the resume.
        /// </summary>
        [DataMember(Name = "status")]
        public SubmissionStatus Status { get; set; }
        /// <summary>
        /// Gets the form name if the resume is a draft.
        /// </summary>
        [DataMember(Name = "draftName")]
        public string DraftName { get; set; }
        /// <summary>
        /// Gets the form email if the resume is a draft.
        /// </summary>
        [DataMember(Name = "draftEmail")]
        public String DraftEmail { get; set; }
        /// <summary>
        /// Gets a value indicating whether the resume is a draft.
        /// </summary>
        [DataMember(Name = "isDraft")]
        public Nullable<bool> IsDraft { get; set; }
        /// <summary>
        /// Gets the action.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; }
        /// <summary>
        /// Gets the comment.
        /// </summary>
        [DataMember(Name = "comment")]
        public string Comment { get; set; }
        /// <summary>
        /// Gets the start time of the step that was completed with this submission.
        /// </summary>
        [DataMember(Name = "stepStartTime")]
        public DateTime? StepStartTime { get; set; }
        /// <summary>
        /// Gets the amount of time that elapsed from the time the step started to the time the submission was created.
        /// </summary>
        [DataMember(Name = "elapsedTime")]
        public TimeSpan? ElapsedTime { get; set; }
        /// <summary>
        /// Gets the step of this resume.
        /// </summary>
        [DataMember(Name = "step")]
        public StepDC Step { get; set; }
        /// <summary>
        /// Gets the reassigned resume owner for this submission.
        /// </summary>
        [DataMember(Name = "reassignedTo")]
        public UserDC ReassignedTo { get; set; }
        /// <summary>
        /// Gets the main instance associated with the submission.
        /// </summary>
        [DataMember(Name = "instance")]
        public MainInstanceDC MainInstance { get; set; }
        /// <summary>
        /// Gets the worker instance history associated with the submission.
        /// </summary>
        [DataMember(Name = "history")]
        public WorkerInstanceHistoryDC WorkerInstanceHistory { get; set; }
        /// <summary>
        /// Gets the worker resume archive of this submission.
        /// </summary>
        [DataMember(Name = "workerResumeArchive")]
        public WorkerInstanceHistoryResumeDC WorkerResumeArchive { get; set; }
        /// <summary>
        /// Gets the worker instance ID.
        /// </summary>
        [DataMember(Name = "workerInstanceId")]
        public int WorkerInstanceId { get; set; }
        /// <summary>
        /// Gets a value indicating whether this is a reassignment history.
        /// </summary>
        [DataMember(Name = "isReassignHistory")]
        public Nullable<bool> IsReassignHistory { get; set; }
        /// <summary>
        /// Gets the IP address of this submission.
        /// </summary>
        [DataMember(Name = "ipAddress")]
        public string IpAddress { get; set; }
        /// <summary>
        /// Gets the Payment History object for this submission.
        /// </summary>
        [DataMember(Name = "paymentHistory")]
        public PaymentHistoryDC PaymentHistory { get; set; }
    }
    #endregion Submission
}
