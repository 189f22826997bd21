using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// A task entry in a task list. It uses EmitDefaultValue = false, so null or default fields are
    /// left out when serializing.
    /// </summary>
    [DataContract(Name = "task", Namespace = "")]
    public class TaskDC
    {
        /// <summary>
        /// Gets the step name.
        /// </summary>
        [DataMember(Name = "stepName", EmitDefaultValue = false)]
        public string StepName { get; set; }
        /// <summary>
        /// Gets the resume’s start date.
        /// </summary>
        [DataMember(Name = "startDate", EmitDefaultValue = false)]
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Gets the resume’s priority.
        /// The lower the value, the higher the priority.
        /// </summary>
        [DataMember(Name = "priority", EmitDefaultValue = true)]
        public int Priority { get; set; }
        /// <summary>
        /// Gets the workers that the task is assigned to.
        /// </summary>
        [DataMember(Name = "assignedTo", EmitDefaultValue = false)]
        public List<string> AssignedTo { get; set; }
        /// <summary>
        /// Gets the main instance of the resume.
        /// </summary>
        [DataMember(Name = "mainInstance", EmitDefaultValue = false)]
        public MainInstanceDC MainInstance { get; set; }
        /// <summary>
        /// Gets the type of the resume.
        /// </summary>
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public int Type { get; set; }
        /// <summary>
        /// Gets the unique ID of the resume.
        /// </summary>
        [DataMember(Name = "resumeId", EmitDefaultValue = false)]
        public string ResumeId { get; set; }
        /// <summary>
        /// Gets the lastest submission of the resume.
        /// </summary>
        [DataMember(Name = "submission", EmitDefaultValue = false)]
        public SubmissionDC Submission { get; set; }
        /// <summary>
        /// Gets the time since the resume was created, in a user-friendly format.
        /// </summary>
        [DataMember(Name = "timeAgoByStart", EmitDefaultValue = false)]
        public string TimeAgoByStart { get; set; }
        /// <summary>
        /// Gets the time since the resume was created, in detailed notation.
        /// </summary>
        [DataMember(Name = "timeAgoByStartDetail", EmitDefaultValue = false)]
        public string TimeAgoByStartDetail { get; set; }
    }
}
