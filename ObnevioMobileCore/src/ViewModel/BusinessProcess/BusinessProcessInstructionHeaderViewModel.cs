/*
 * Wraps a step's instruction as a collapsible header at level -1, titled by the step name.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;

namespace Obnevio.Mobile.Core.ViewModel.BusinessProcess
{
    public class BusinessProcessInstructionHeaderViewModel : BusinessProcessSubInstructionViewModel, IExpandable
    {
        public BusinessProcessInstructionHeaderViewModel(BpStepInstructions instruction) : base(instruction, -1) 
        {
        }
        public string Title
        {
            get
            {
                return Instructions.StepName;
            }
        }

        public bool Expanded
        {
            get
            {
                return !Instructions.Collapse;
            }
            set
            {
                // Expanded has no field of its own; it stores the inverse in
                // Instructions.Collapse, so setting true clears Collapse.
                Instructions.Collapse = !value;
                RaisePropertyChanged(() => Expanded);
            }
        }
    }
}
