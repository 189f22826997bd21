using System.Collections.Generic;
using Obnevio.Mobile.Core.Model.BusinessLayer.BusinessProcess;

namespace Obnevio.Mobile.Core.ViewModel.BusinessProcess
{
    /// <summary>
    /// Root of a step's instruction tree. Level -1 marks the root itself, and descendants are
    /// flattened into one list.
    /// </summary>
    public class BusinessProcessTopLevelInstructionViewModel : BusinessProcessSubInstructionViewModel
    {
        private List<BusinessProcessSubInstructionViewModel> _subInstructions;

        /// <summary>
        /// Highest ancestor instruction of a specific step. 
        /// Contains a list of recursively built instructions and child instructions leveled viewmodels
        /// </summary>
        /// <param name="instruction">Instruction from BP agent</param>
        public BusinessProcessTopLevelInstructionViewModel(BpStepInstructions instruction) : base(instruction, -1)
        {
            // Runs in the constructor, so SubInstructions is never null afterwards. It is empty
            // when there are no children.
            BuildSubInstructions();
        }

        public List<BusinessProcessSubInstructionViewModel> SubInstructions
        {
            get { return _subInstructions; }
            set
            {
                _subInstructions = value;
                RaisePropertyChanged(() => SubInstructions);
            }
        }

        private void BuildSubInstructions()
        {
            List<BusinessProcessSubInstructionViewModel> subs = new List<BusinessProcessSubInstructionViewModel>();
            if (Instructions.Children != null)
            {
                // Iterate through the children, and create sublevel instructions...in case children have children.
                foreach (var instruction in Instructions.Children)
                {
                    // Direct children start at level 1, and each deeper generation adds one.
                    subs.AddRange(BuildSubInstructionsIterative(instruction, 1));
                }
            }
            SubInstructions = subs;
        }

        /// <summary>
        /// Creates a viewmodel out of the instruction child. Then created view models out of all its children instructions,
        /// so that the highest instruction object can contain a list of instructions containing the appropriate wrapping viewmodel.
        /// </summary>
        /// <param name="instruction">Instruction from BP agent.</param>
        /// <param name="level">Level in the query i.e. a child instruction of a top level instruction would be level 1.</param>
        /// <returns>List containing child instructions and its own child instructions</returns>
        private static IEnumerable<BusinessProcessSubInstructionViewModel> BuildSubInstructionsIterative(BpStepInstructions instruction, int level)
        {
            // Builds a depth-first pre-order list: the parent comes first, then each child's
            // subtree in order. For example, A with children B (which has C) and D gives A1, B2,
            // C3, D2.
            List<BusinessProcessSubInstructionViewModel> listSubinstructions = new List<BusinessProcessSubInstructionViewModel>{new BusinessProcessSubInstructionViewModel(instruction, level)};
            if (instruction.Children != null)
            {
                foreach (var subInstruction in instruction.Children)
                {
                    // Recurses once per nesting depth, so a cycle in Children would never
                    // terminate.
                    listSubinstructions.AddRange(BuildSubInstructionsIterative(subInstruction, level + 1));
                }
            }
            return listSubinstructions;
        }
    }
}
