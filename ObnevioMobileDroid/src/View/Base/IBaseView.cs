using Obnevio.Mobile.Core.ViewModel;

namespace Obnevio.Mobile.Droid.View.Base
{
    /// <summary>
    /// A screen of the app, an activity or a fragment, showing a view model of the given type.
    /// </summary>
    public interface IBaseView<TViewModel> where TViewModel : BaseViewModel
    {
        TViewModel ViewModel { get; }
    }
}
