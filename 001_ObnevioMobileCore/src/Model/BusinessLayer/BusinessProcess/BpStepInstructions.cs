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

        public BpStepInstructions[] Children { get; set; }

        public bool Collapse { get; set; }
    }
}
