// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxViewModel and its generic forms (namespace MvvmCross.ViewModels).
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// The view-model lifecycle: Prepare, Initialize, the view events and saved state.
    /// </summary>
    public interface IMvxViewModel
    {
        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);

        void Init(IMvxBundle parameters);

        void ReloadState(IMvxBundle state);

        void SaveState(IMvxBundle state);

        void Prepare();

        Task Initialize();

        /// <summary>
        /// The running or finished Initialize() started by the navigation.
        /// </summary>
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        /// <summary>
        /// Completed with the result when the view model is closed with one; cancelled when the
        /// view model goes away without one.
        /// </summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
    {
    }
}
