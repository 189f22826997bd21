// Stands in for MvvmCross 6.4: MvvmCross.ViewModels.MvxAppStart and MvxAppStart<TViewModel> (namespace MvvmCross.ViewModels).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Starts the app once: runs the app's Startup and then NavigateToFirstViewModel. A second
    /// start is ignored until ResetStart.
    /// </summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        protected readonly IMvxNavigationService NavigationService;

        protected readonly IMvxApplication Application;

        private int _startHasCommenced;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        /// <summary>
        /// Starts without waiting for the first view model; a failure is logged.
        /// </summary>
        public void Start(object hint = null)
        {
            var task = StartAsync(hint);
            task.ContinueWith(t => MvxLog.Instance.ErrorException("App start failed", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        public virtual async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _startHasCommenced, 1, 0) == 1)
            {
                return;
            }

            var applicationHint = await ApplicationStartup(hint).ConfigureAwait(false);
            if (applicationHint != null)
            {
                hint = applicationHint;
            }

            await NavigateToFirstViewModel(hint).ConfigureAwait(false);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);

        protected virtual Task<object> ApplicationStartup(object hint = null)
        {
            return Application != null ? Application.Startup(hint) : Task.FromResult(hint);
        }

        public virtual bool IsStarted => _startHasCommenced != 0;

        public virtual void ResetStart()
        {
            Reset();
            Interlocked.Exchange(ref _startHasCommenced, 0);
        }

        protected virtual void Reset()
        {
            Application?.Reset();
        }
    }

    /// <summary>
    /// An app start that navigates to TViewModel.
    /// </summary>
    public class MvxAppStart<TViewModel> : MvxAppStart where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override Task NavigateToFirstViewModel(object hint = null)
        {
            return NavigationService.Navigate<TViewModel>();
        }
    }
}
