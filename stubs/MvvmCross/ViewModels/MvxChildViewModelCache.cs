// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxChildViewModelCache (namespace MvvmCross.ViewModels).
using System.Collections.Generic;
using System.Threading;

namespace MvvmCross.ViewModels
{
    public class MvxChildViewModelCache : IMvxChildViewModelCache
    {
        private readonly Dictionary<int, IMvxViewModel> _viewModels = new Dictionary<int, IMvxViewModel>();
        private int _unique;

        public int Cache(IMvxViewModel viewModel)
        {
            var index = Interlocked.Increment(ref _unique);
            lock (_viewModels)
            {
                _viewModels[index] = viewModel;
            }
            return index;
        }

        public IMvxViewModel Get(int index)
        {
            lock (_viewModels)
            {
                _viewModels.TryGetValue(index, out var viewModel);
                return viewModel;
            }
        }

        public bool Exists(int index)
        {
            lock (_viewModels)
            {
                return _viewModels.ContainsKey(index);
            }
        }

        public void Remove(int index)
        {
            lock (_viewModels)
            {
                _viewModels.Remove(index);
            }
        }
    }
}
