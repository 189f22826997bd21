/*
 * Maps one worker instance as the server returns it: its identifiers, current process, step,
 * status and priority, plus nested lists of step executions and resumes. The empty namespace and
 * the fixed DataMember names tie each property to a wire key. StepDC, WorkerInstanceHistoryDC and
 * WorkerResumeDC are deserialized along with it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// Get the instance data by calling GetInstnaceResumes in worker RWS. 
    /// </summary>
    [DataContract(Namespace = "", Name = "workerinstance")]
    public class WorkerInstanceDC
    {
        [DataMember(Name = "instanceId")]
        public int InstanceId { get; set; }
        [DataMember(Name = "instanceType")]
        public int InstanceType { get; set; }
        /// <summary>
        /// The nullable IDs (reference, parent and group) stay null when the server omits them,
        /// while the non-nullable ints default to zero, so a missing value cannot be told apart
        /// from 0.
        /// </summary>
        [DataMember(Name = "refInstanceId")]
        public int? RefInstanceId { get; set; }
        [DataMember(Name = "bpInstanceId")]
        public int BpInstanceId { get; set; }
        [DataMember(Name = "currentProcessId")]
        public int CurrentProcessId { get; set; }
        [DataMember(Name = "currentStepId")]
        public int CurrentStepId { get; set; }
        [DataMember(Name = "status")]
        public int Status { get; set; }
        /// <summary>
        /// UpdateDate is a nullable DateTime, and UpdateTimeagoDate is a separate string that the
        /// server sends ready to show.
        /// </summary>
        [DataMember(Name = "updateDate")]
        public DateTime? UpdateDate { get; set; }
        [DataMember(Name = "updateTimeagoDate")]
        public string UpdateTimeagoDate { get; set; }
        [DataMember(Name = "parentInstanceId")]
        public int? ParentInstanceId { get; set; }
        [DataMember(Name = "groupId")]
        public int? GroupId { get; set; }
        [DataMember(Name = "currentPriority")]
        public int CurrentPriority { get; set; }
        [DataMember(Name = "step")]
        public StepDC Step { get; set; }
        /// <summary>
        /// The wire key "stepExecutions" maps to WorkerInstanceHistories. Each item is a
        /// WorkerInstanceHistoryDC, whose contract name is stepExecution.
        /// </summary>
        [DataMember(Name = "stepExecutions")]
        public List<WorkerInstanceHistoryDC> WorkerInstanceHistories { get; set; }
        [DataMember(Name = "workerResumes")]
        public List<WorkerResumeDC> WorkerResumes { get; set; }
    }
}
