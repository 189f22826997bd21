// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.IMvxChildViewModelCache (namespace MvvmCross.ViewModels).
namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Holds view models built before their view exists, by a key the view is started with.
    /// </summary>
    public interface IMvxChildViewModelCache
    {
        int Cache(IMvxViewModel viewModel);

        IMvxViewModel Get(int index);

        bool Exists(int index);

        void Remove(int index);
    }
}
