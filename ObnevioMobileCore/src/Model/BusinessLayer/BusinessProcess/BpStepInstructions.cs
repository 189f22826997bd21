namespace Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess
{
    /// <summary>
    /// The instructions of one step of a business process instance, with its sub-steps.
    /// Collapse tells whether the view shows the step folded.
    /// </summary>
    public class BpStepInstructions
    {
        public string StepName { get; set; }

        public string[] Participants { get; set; }

        public bool HasParticipants
        {
            get { return Participants != null && Participants.Length > 0; }
        }

        /// <summary>
        /// The participants as one text ("admin, Approvers"), as a step's row shows them.
        /// </summary>
        public string ParticipantsText
        {
            get { return HasParticipants ? string.Join(", ", Participants) : ""; }
        }

        public BpStepInstructions[] Children { get; set; }

        public bool Collapse { get; set; }
    }
}
