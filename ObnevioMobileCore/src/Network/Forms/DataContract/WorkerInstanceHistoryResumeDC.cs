/*
 * Maps one resume record for a step in a worker instance's history, as the server serializes it.
 * It holds IDs, the step name, an optional form, the resume count, status, archive and owner
 * references, the due date and the team.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This class is from RWS, serialized data of WorkInstanceResume using DataContractSerializer. 
    /// </summary>
    [DataContract(Namespace = "", Name = "stepHistoryExecution")]
    public class WorkerInstanceHistoryResumeDC
    {
        /// <summary>
        /// history step ID
        /// </summary>
        [DataMember(Name = "Id")]
        public int Id { get; set; }
        /// <summary>
        /// ResumeId is a string while the other IDs are ints. The Id property above uses the
        /// capitalised wire key "Id", unlike the camelCase keys here, and member matching is
        /// case-sensitive.
        /// </summary>
        [DataMember(Name = "resumeId")]
        public string ResumeId { get; set; }
        [DataMember(Name = "instanceId")]
        public int InstanceId { get; set; }
        [DataMember(Name = "stepId")]
        public int StepId { get; set; }
        [DataMember(Name = "stepName")]
        public string StepName { get; set; }
        /// <summary>
        /// FormId and the other nullable ints stay null when omitted, so callers can tell "no form"
        /// from form zero.
        /// </summary>
        [DataMember(Name = "formId")]
        public int? FormId { get; set; }
        [DataMember(Name = "resumeCount")]
        public int ResumeCount { get; set; }
        [DataMember(Name = "status")]
        public int Status { get; set; }
        [DataMember(Name = "archivedBy")]
        public int? ArchivedBy { get; set; }
        [DataMember(Name = "teamId")]
        public int? TeamId { get; set; }
        [DataMember(Name = "ownerSnapshotId")]
        public int? OwnerSnapshotId { get; set; }
        [DataMember(Name = "dueDate")]
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// The full TeamDC object comes alongside the plain TeamId, so a team's details need no
        /// second lookup when the server fills both.
        /// </summary>
        [DataMember(Name = "team")]
        public TeamDC Team { get; set; }
    }
}
