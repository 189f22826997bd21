// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxViewModelLoader (namespace MvvmCross.ViewModels).
using System;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.Logging;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Builds a view model through the container (constructor injection) and runs the first part
    /// of its lifecycle: Init with the parameter values, ReloadState with saved state, Prepare(),
    /// Prepare(parameter), then starts Initialize() and keeps its task in InitializeTask.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            {
                return instanceRequest.ViewModelInstance;
            }
            var viewModel = Construct(request);
            RunViewModelLifecycle(viewModel, request, savedState);
            return viewModel;
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            {
                return instanceRequest.ViewModelInstance;
            }
            var viewModel = Construct(request);
            if (!(viewModel is IMvxViewModel<TParameter> withParameter))
            {
                throw new MvxException("{0} does not take a parameter of type {1}", request.ViewModelType.FullName, typeof(TParameter).FullName);
            }
            RunViewModelLifecycle(withParameter, param, request, savedState);
            return viewModel;
        }

        public IMvxViewModel ReloadViewModel(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState)
        {
            RunViewModelLifecycle(viewModel, request, savedState);
            return viewModel;
        }

        public IMvxViewModel ReloadViewModel<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, MvxViewModelRequest request, IMvxBundle savedState)
        {
            RunViewModelLifecycle(viewModel, param, request, savedState);
            return viewModel;
        }

        private static IMvxViewModel Construct(MvxViewModelRequest request)
        {
            if (request?.ViewModelType == null)
            {
                throw new MvxException("The request names no view-model type");
            }
            try
            {
                return (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            }
            catch (Exception exception)
            {
                throw new MvxException(exception, "Failed to construct and initialize view model of type {0}", request.ViewModelType.FullName);
            }
        }

        protected virtual void RunViewModelLifecycle(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState)
        {
            CallBundleMethods(viewModel, request, savedState);
            viewModel.Prepare();
            viewModel.InitializeTask = RunInitialize(viewModel);
        }

        protected virtual void RunViewModelLifecycle<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, MvxViewModelRequest request, IMvxBundle savedState)
        {
            CallBundleMethods(viewModel, request, savedState);
            viewModel.Prepare();
            viewModel.Prepare(param);
            viewModel.InitializeTask = RunInitialize(viewModel);
        }

        private static void CallBundleMethods(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState)
        {
            // This stub calls only Init(IMvxBundle) and ReloadState(IMvxBundle). MvvmCross also
            // calls every other public method named Init or ReloadState, filling its parameters
            // from the bundle by name.
            viewModel.Init(new MvxBundle(request?.ParameterValues));
            if (savedState != null)
            {
                viewModel.ReloadState(savedState);
            }
        }

        /// <summary>
        /// Like the framework's notify task: a failing Initialize is logged, and the task that
        /// callers await completes either way.
        /// </summary>
        private static async Task RunInitialize(IMvxViewModel viewModel)
        {
            try
            {
                await viewModel.Initialize().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("Initialize of {0} failed", exception, viewModel.GetType().Name);
            }
        }
    }
}
