// Stands in for MvvmCross 6.4: MvvmCross.Navigation.IMvxNavigationService (namespace MvvmCross.Navigation).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public delegate void BeforeNavigateEventHandler(object sender, MvxNavigateEventArgs e);

    public delegate void AfterNavigateEventHandler(object sender, MvxNavigateEventArgs e);

    public delegate void BeforeCloseEventHandler(object sender, MvxNavigateEventArgs e);

    public delegate void AfterCloseEventHandler(object sender, MvxNavigateEventArgs e);

    public delegate void BeforeChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);

    public delegate void AfterChangePresentationEventHandler(object sender, ChangePresentationEventArgs e);

    /// <summary>
    /// Navigates between view models: builds the view model, runs its lifecycle, and has the
    /// presenter show it; closes view models and hands results back.
    /// </summary>
    public interface IMvxNavigationService
    {
        event BeforeNavigateEventHandler WillNavigate;

        event AfterNavigateEventHandler DidNavigate;

        event BeforeCloseEventHandler WillClose;

        event AfterCloseEventHandler DidClose;

        event BeforeChangePresentationEventHandler WillChangePresentation;

        event AfterChangePresentationEventHandler DidChangePresentation;

        Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<TResult> Navigate<TResult>(IMvxViewModelResult<TResult> viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<TResult> Navigate<TParameter, TResult>(IMvxViewModel<TParameter, TResult> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }
}
