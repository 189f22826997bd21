using Obnevio.Mobile.Core.Model.BusinessLayer;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// This class is WorkerInstanceHistoy DC. TaskDetail page show a stack of steps. Those steps are play by the WorkerInstanceHistories
    /// </summary>
    [DataContract(Namespace = "", Name = "stepExecution")]
    public class WorkerInstanceHistoryDC
    {
        /// <summary>
        /// Members with DataMember attributes come from the server; the members below without them
        /// are filled in on the client only.
        /// </summary>
        [DataMember(Name = "historyId")]
        public int HistoryId { get; set; }
        [DataMember(Name = "instanceId")]
        public int InstanceId { get; set; }
        [DataMember(Name = "processId")]
        public int? ProcessId { get; set; }
        [DataMember(Name = "stepId")]
        public int? StepId { get; set; }
        [DataMember(Name = "resumeIdGroup")]
        public string ResumeIdGroup { get; set; }
        [DataMember(Name = "startDate")]
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// The property is spelled Finishdate while the wire name is "finishDate".
        /// </summary>
        [DataMember(Name = "finishDate")]
        public DateTime? Finishdate { get; set; }
        [DataMember(Name = "status")]
        public string Status { get; set; }
        [DataMember(Name = "comment")]
        public string Comment { get; set; }
        [DataMember(Name = "submissionId")]
        public int? SubmissionId { get; set; }
        [DataMember(Name = "externalOp")]
        public string ExternalOp { get; set; }
        [DataMember(Name = "externalOpData1")]
        public string ExternalOpData1 { get; set; }
        [DataMember(Name = "step")]
        public StepDC Step { get; set; }
        [DataMember(Name = "submission")]
        public SubmissionDC Submission { get; set; }
        [DataMember(Name = "teamAssignedId")]
        public int? TeamAssignedId { get; set; }
        [DataMember(Name = "teamAssigned")]
        public TeamDC Team { get; set; }
        [DataMember(Name = "ownerClaimed")]
        public UserDC OwnerClaimed { get; set; }
        /// <summary>
        /// Here is the history target for the due date.
        /// </summary>
        [DataMember(Name = "historyTarget")]
        public UserDC HistoryTarget { get; set; }
        /// <summary>
        /// dynamic due date 
        /// </summary>
        [DataMember(Name = "dueDate")]
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Used to store the assignee of the history step( here is the swimlane). Only be used in form client without 
        /// communicating with server.
        /// </summary>
        public List<Object> Assignees { get; set; }
        /// <summary>
        /// Used to store the step UID for generating the StepStartDate
        /// </summary>
        public string Uid { get; set; }
        /// <summary>
        /// StepStartDate
        /// </summary>
        public DateTime? StepStartDate { get; set; }
        /// <summary>
        /// Client-side only: these carry no DataMember attribute and so are never read from or
        /// written to the server by the data contract serializer.
        /// </summary>
        public List<WorkerInstanceHistoryDC> SubSteps { get; set; }
        public string StepElapsedTime { get; set; }
        public List<WorkerResumeDC> WorkerResumes { get; set; }
    }
}
