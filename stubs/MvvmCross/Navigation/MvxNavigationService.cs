// Stands in for MvvmCross 6.4: MvvmCross.Navigation.MvxNavigationService (namespace MvvmCross.Navigation).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Navigation: the view model is built through the container and prepared by the loader
    /// (Prepare, Prepare(parameter), Initialize started), the registered IMvxViewPresenter is asked
    /// to show it, and the navigation completes when Initialize has finished. Result navigations
    /// complete when the view model is closed with a result (default when it closes without one).
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private IMvxViewModelLoader _viewModelLoader;

        /// <summary>
        /// MvvmCross's own constructor takes a navigation cache along with the loader. Here the
        /// loader may be left out, and ViewModelLoader then finds one on first use.
        /// </summary>
        public MvxNavigationService()
        {
        }

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader)
        {
            _viewModelLoader = viewModelLoader;
        }

        public event BeforeNavigateEventHandler WillNavigate;

        public event AfterNavigateEventHandler DidNavigate;

        public event BeforeCloseEventHandler WillClose;

        public event AfterCloseEventHandler DidClose;

        public event BeforeChangePresentationEventHandler WillChangePresentation;

        public event AfterChangePresentationEventHandler DidChangePresentation;

        protected IMvxViewModelLoader ViewModelLoader
        {
            get
            {
                if (_viewModelLoader == null)
                {
                    _viewModelLoader = Mvx.IoCProvider.TryResolve<IMvxViewModelLoader>(out var loader) ? loader : new MvxViewModelLoader();
                }
                return _viewModelLoader;
            }
        }

        /// <summary>
        /// The presenter registered by the platform setup; null in a run without one.
        /// </summary>
        protected virtual IMvxViewPresenter ViewPresenter
            => Mvx.IoCProvider.TryResolve<IMvxViewPresenter>(out var presenter) ? presenter : null;

        public Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = CreateRequest(viewModel, presentationBundle);
            ViewModelLoader.ReloadViewModel(viewModel, request, null);
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public Task Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = CreateRequest(viewModel, presentationBundle);
            ViewModelLoader.ReloadViewModel(viewModel, param, request, null);
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public async Task<TResult> Navigate<TResult>(IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = CreateRequest(viewModel, presentationBundle);
            var completion = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = completion;
            ViewModelLoader.ReloadViewModel(viewModel, request, null);
            await Navigate(request, viewModel, presentationBundle, cancellationToken).ConfigureAwait(false);
            return await WaitForResult<TResult>(completion).ConfigureAwait(false);
        }

        public async Task<TResult> Navigate<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = CreateRequest(viewModel, presentationBundle);
            var completion = new TaskCompletionSource<object>();
            viewModel.CloseCompletionSource = completion;
            ViewModelLoader.ReloadViewModel(viewModel, param, request, null);
            await Navigate(request, viewModel, presentationBundle, cancellationToken).ConfigureAwait(false);
            return await WaitForResult<TResult>(completion).ConfigureAwait(false);
        }

        public Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType) { PresentationValues = presentationBundle?.Data };
            var viewModel = ViewModelLoader.LoadViewModel(request, null);
            request.ViewModelInstance = viewModel;
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public Task Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType) { PresentationValues = presentationBundle?.Data };
            var viewModel = ViewModelLoader.LoadViewModel(request, param, null);
            request.ViewModelInstance = viewModel;
            return Navigate(request, viewModel, presentationBundle, cancellationToken);
        }

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel
        {
            return Navigate(typeof(TViewModel), presentationBundle, cancellationToken);
        }

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>
        {
            return Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);
        }

        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = (IMvxViewModel<TParameter, TResult>)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            return await Navigate<TParameter, TResult>(viewModel, param, presentationBundle, cancellationToken).ConfigureAwait(false);
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            var args = new ChangePresentationEventArgs(hint);
            WillChangePresentation?.Invoke(this, args);
            var presenter = ViewPresenter;
            var result = presenter == null || await OnMainThread(() => presenter.ChangePresentation(hint)).ConfigureAwait(false);
            args.Result = result;
            DidChangePresentation?.Invoke(this, args);
            return result;
        }

        public virtual async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Close);
            WillClose?.Invoke(this, args);
            if (args.Cancel || cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            var presenter = ViewPresenter;
            var closed = presenter == null || await OnMainThread(() => presenter.Close(viewModel)).ConfigureAwait(false);
            DidClose?.Invoke(this, args);
            return closed;
        }

        /// <summary>
        /// The result is handed to the navigator before the view closes, so the close of the view
        /// cannot cancel the wait first.
        /// </summary>
        public virtual async Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            // The result is handed to the waiting navigator before the close runs, and whether or
            // not the close succeeds. MvvmCross itself sets the result only after the close
            // returns true, and otherwise keeps the navigator waiting.
            var completion = viewModel.CloseCompletionSource;
            completion?.TrySetResult(result);
            return await Close((IMvxViewModel)viewModel, cancellationToken).ConfigureAwait(false);
        }

        protected virtual async Task Navigate(MvxViewModelRequest request, IMvxViewModel viewModel, IMvxBundle presentationBundle, CancellationToken cancellationToken)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Show);
            WillNavigate?.Invoke(this, args);
            if (args.Cancel || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var presenter = ViewPresenter;
            if (presenter != null)
            {
                await OnMainThread(() => presenter.Show(request)).ConfigureAwait(false);
            }
            else
            {
                MvxLog.Instance.Trace("No view presenter is registered; {0} is not shown", viewModel.GetType().Name);
            }

            if (viewModel.InitializeTask != null)
            {
                await viewModel.InitializeTask.ConfigureAwait(false);
            }

            DidNavigate?.Invoke(this, args);
        }

        private static MvxViewModelInstanceRequest CreateRequest(IMvxViewModel viewModel, IMvxBundle presentationBundle)
        {
            return new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data };
        }

        private static async Task<TResult> WaitForResult<TResult>(TaskCompletionSource<object> completion)
        {
            try
            {
                var value = await completion.Task.ConfigureAwait(false);
                return value is TResult typed ? typed : default;
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }

        /// <summary>
        /// Runs a presenter call through the main-thread dispatcher (inline in a headless run).
        /// </summary>
        private static async Task<bool> OnMainThread(Func<Task<bool>> call)
        {
            Task<bool> inner = null;
            var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
            if (dispatcher == null)
            {
                inner = call();
            }
            else
            {
                dispatcher.RequestMainThreadAction(() => inner = call(), false);
            }
            return inner == null || await inner.ConfigureAwait(false);
        }
    }
}
