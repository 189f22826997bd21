using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Step
    /// <summary>
    /// One node of the process graph. Id is the value that TransitionDC.SourceStepId and
    /// TargetStepId point to.
    /// </summary>
    [DataContract(Name = "step", Namespace = "")]
    public class StepDC
    {
        /// <summary>
        /// Gets the process ID.
        /// </summary>
        [DataMember(Name = "processId")]
        public int ProcessId { get; set; }
        /// <summary>
        /// Gets the unique identifier of this object.
        /// </summary>
        [DataMember(Name = "id")]
        public int Id { get; set; }
        /// <summary>
        /// Gets a value indicating whether this is the first step.
        /// </summary>
        [DataMember(Name = "isFirstStep")]
        public bool IsFirstStep { get; set; }
        /// <summary>
        /// Gets the JSON string of this object.
        /// </summary>
        [DataMember(Name = "definitionJson")]
        public string DefinitionJson { get; set; }
        /// <summary>
        /// Gets the step type.
        /// </summary>
        [DataMember(Name = "stepType")]
        public string StepType { get; set; }
        /// <summary>
        /// Gets the name of the step.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets the value indicating whether the object is inactive.
        /// </summary>
        [DataMember(Name = "isInactive")]
        public bool IsInactive { get; set; }
        /// <summary>
        /// Gets the value indicating whether the object is deleted.
        /// </summary>
        [DataMember(Name = "isDeleted")]
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Gets the style JSON.
        /// </summary>
        [DataMember(Name = "styleJson")]
        public string StyleJson { get; set; }
        /// <summary>
        /// Gets the sub process ID.
        /// </summary>
        [DataMember(Name = "subProcessId")]
        public Nullable<int> SubProcessId { get; set; }
        /// <summary>
        /// Gets the form ID.
        /// </summary>
        [DataMember(Name = "associatedForm")]
        public int AssociatedForm { get; set; }
        /// <summary>
        /// Gets a value indicating whether the reassignment of task workers is enabled.
        /// </summary>
        [DataMember(Name = "isReassignEnabled")]
        public Nullable<bool> IsReassignEnabled { get; set; }
        /// <summary>
        /// Gets a value indicating approvers should be able to directly approve tasks without opening the task or submitting the form.
        /// </summary>
        [DataMember(Name = "directApproval")]
        public Nullable<bool> DirectApproval { get; set; }
        /// <summary>
        /// Gets a value indicating whether offline mode can be triggered any time once it is supported.
        /// </summary>
        [DataMember(Name = "autoOffline")]
        public Nullable<bool> AutoOffline { get; set; }
        /// <summary>
        /// Gets the configured string for the “Submit” button.
        /// </summary>
        [DataMember(Name = "submitBtn")]
        public string SubmitString { get; set; }
        /// <summary>
        /// Gets the configured string for the “Approve” button.
        /// </summary>
        [DataMember(Name = "approveBtn")]
        public string ApprovalString { get; set; }
        /// <summary>
        /// Gets the configured string for the “Reject” button.
        /// </summary>
        [DataMember(Name = "rejectBtn")]
        public string RejectString { get; set; }
        /// <summary>
        /// Gets a value indicating whether the step supports the “Approve” button.
        /// </summary>
        [DataMember(Name = "approvalBool")]
        public Nullable<bool> ApprovalBool { get; set; }
        /// <summary>
        /// Gets a value indicating whether the step supports the “Reject” button.
        /// </summary>
        [DataMember(Name = "rejectBool")]
        public Nullable<bool> RejectBool { get; set; }
        /// <summary>
        /// Gets a value indicating whether the step supports the “Submit” button.
        /// </summary>
        [DataMember(Name = "submitBool")]
        public Nullable<bool> SubmitBool { get; set; }
        /// <summary>
        /// These two have no DataMember attribute, so they are never serialized and stay at their
        /// defaults after deserialization. Null here does not mean the server left them out.
        /// </summary>
        public string CreatedBy { get; set; }
        public Nullable<DateTime> DateCreated { get; set; }
    }
    #endregion
}
