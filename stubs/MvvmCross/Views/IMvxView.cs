// Stands in for MvvmCross 6.4: MvvmCross.Views.IMvxView (namespace MvvmCross.Views).
using MvvmCross.ViewModels;

namespace MvvmCross.Views
{
    /// <summary>
    /// A view with its view model.
    /// </summary>
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxView<TViewModel> : IMvxView where TViewModel : class, IMvxViewModel
    {
        new TViewModel ViewModel { get; set; }
    }
}
