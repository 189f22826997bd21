using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A worker resume (task) of the forms server: the step of a worker instance that a user
    /// resumes, with its draft, form and instance.
    /// </summary>
    [DataContract(Namespace = "", Name = "workerResume")]
    public class WorkerResumeDC
    {
        [DataMember(Name = "resumeId")]
        public string ResumeId { get; set; }

        [DataMember(Name = "workerInstanceId")]
        public int? WorkerInstanceId { get; set; }

        [DataMember(Name = "stepId")]
        public int? StepId { get; set; }

        [DataMember(Name = "stepName")]
        public string StepName { get; set; }

        [DataMember(Name = "formId")]
        public int? FormId { get; set; }

        [DataMember(Name = "draftId")]
        public int? DraftId { get; set; }

        [DataMember(Name = "workerInstance")]
        public WorkerInstanceDC WorkerInstance { get; set; }

        [DataMember(Name = "instance")]
        public MainInstanceDC Instance { get; set; }
    }
}
