/*
 * Plain settable properties with no serialization attributes, pairing the previous and current
 * resume ID, owner SID and team ID of a task with actor, title, text, event and submission ID.
 */
using System;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    #region Parameters
    public class CompactFormsTaskParameter
    {
        public string PrevResumeId { get; set; }
        public string PrevOwnerSid { get; set; }
        /// <summary>
        /// PrevTeamId, TeamId and SubmissionId are nullable, so an unknown value stays null instead
        /// of becoming zero.
        /// </summary>
        public int? PrevTeamId { get; set; }
        public string ResumeId { get; set; }
        public string OwnerSid { get; set; }
        public int? TeamId { get; set; }
        public string ActorSid { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Event { get; set; }
        public Nullable<int> SubmissionId { get; set; }
    }
    #endregion Parameters
}
