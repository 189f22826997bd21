using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;
using Obnevio.Mobile.Core.Resources;

namespace Obnevio.Mobile.Core.ViewModel.BusinessProcess
{
    /// <summary>
    /// One instruction row. Level gives its depth in the tree, which is -1 for roots and headers
    /// and 1 or more for descendants.
    /// </summary>
    public class BusinessProcessSubInstructionViewModel : BaseViewModel
    {
        public BpStepInstructions Instructions { get; private set; }
        public int Level { get; private set; }
        public string ParticipantsLabel
        {
            get
            {
                // Returns an empty label when the instruction has no participants. Otherwise the
                // singular or plural prompt is chosen by the count.
                if (!Instructions.HasParticipants)
                {
                    return "";
                }
                // Assumes Participants is not null whenever HasParticipants is true.
                return (Instructions.Participants.Length == 1
                    ? Strings.UI_BP_PARTICIPANT_PROMPT
                    : Strings.UI_BP_PARTICIPANTS_PROMPT);
            }
        }
        public string DueDateLabel
        {
            get { return Strings.UI_BP_DUE_PROMPT; }
        }
        public string InstructionLabel
        {
            get { return Strings.UI_BP_INSTRUCTIONS_PROMPT; }
        }

        /// <summary>
        /// General instruction that may or may not contain sublevel instructions (a list) depending on the constructor used.
        /// </summary>
        /// <param name="instruction"> Instruction from the BP agent</param>
        /// <param name="level">Level on the XML query</param>
        public BusinessProcessSubInstructionViewModel(BpStepInstructions instruction, int level)
        {
            Instructions = instruction;
            Level = level;
        }
    }
}
