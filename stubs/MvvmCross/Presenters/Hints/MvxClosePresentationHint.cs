// Stands in for MvvmCross 6.4: MvvmCross.Presenters.Hints.MvxClosePresentationHint (namespace MvvmCross.Presenters.Hints).
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Hints
{
    /// <summary>
    /// Asks the presenter to close the view of one view model.
    /// </summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }
}
