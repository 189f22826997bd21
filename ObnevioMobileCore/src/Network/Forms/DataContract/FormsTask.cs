/*
 * Describes one task as a data contract whose members keep their C# names, nesting FormsUser for
 * owner and approvers and FormsTeam for the team.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    public class FormsTask
    {
        #region Properties
        [DataMember]
        public String ResumeId { get; set; }
        /// <summary>
        /// SubmissionId, DueDate and FormId are nullable and stay null when the payload omits them,
        /// while ResumeStatus and Priority fall back to zero.
        /// </summary>
        [DataMember]
        public int? SubmissionId { get; set; }
        [DataMember]
        public int ResumeStatus { get; set; }
        [DataMember]
        public string StepName { get; set; }
        [DataMember]
        public string InstanceName { get; set; }
        [DataMember]
        public string BusinessProcessName { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public DateTime? DueDate { get; set; }
        [DataMember]
        public FormsUser TaskOwner { get; set; }
        /// <summary>
        /// Approvers is declared as IEnumerable and may be null when absent, so check before
        /// enumerating.
        /// </summary>
        [DataMember]
        public IEnumerable<FormsUser> Approvers { get; set; }
        [DataMember]
        public FormsTeam Team { get; set; }
        [DataMember]
        public int? FormId { get; set; }
        #endregion Properties
    }
}
