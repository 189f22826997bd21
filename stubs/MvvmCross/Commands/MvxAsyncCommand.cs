// Stands in for MvvmCross 6.4: MvvmCross.Commands.MvxAsyncCommand and MvxAsyncCommand<T> (namespace MvvmCross.Commands).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.Commands
{
    /// <summary>
    /// Runs a task when executed. While it runs the command cannot execute again (unless concurrent
    /// runs are allowed); Execute does not wait, ExecuteAsync does. A failing task is logged by
    /// Execute and thrown by ExecuteAsync.
    /// </summary>
    public class MvxAsyncCommand : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<CancellationToken, Task> _execute;
        private readonly Func<bool> _canExecute;
        private readonly bool _allowConcurrentExecutions;
        private CancellationTokenSource _cancellation;
        private int _concurrentExecutions;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : this(token => execute(), canExecute, allowConcurrentExecutions)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public MvxAsyncCommand(Func<CancellationToken, Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => _concurrentExecutions > 0;

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && IsRunning)
            {
                return false;
            }
            return _canExecute == null || _canExecute();
        }

        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("MvxAsyncCommand failed", exception);
            }
        }

        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            if (Interlocked.Increment(ref _concurrentExecutions) == 1)
            {
                RaiseCanExecuteChanged();
            }
            var cancellation = _cancellation = new CancellationTokenSource();
            try
            {
                await _execute(cancellation.Token).ConfigureAwait(false);
            }
            finally
            {
                if (Interlocked.Decrement(ref _concurrentExecutions) == 0)
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        public void Cancel()
        {
            _cancellation?.Cancel();
        }
    }

    /// <summary>
    /// An async command with a parameter of type T.
    /// </summary>
    public class MvxAsyncCommand<T> : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;
        private int _running;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool IsRunning => _running > 0;

        public bool CanExecute(object parameter) => !IsRunning && (_canExecute == null || _canExecute(ConvertParameter<T>(parameter)));

        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                MvxLog.Instance.ErrorException("MvxAsyncCommand failed", exception);
            }
        }

        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await _execute(ConvertParameter<T>(parameter)).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Cancel does nothing in this stub, while the library's async command signals the
        /// cancellation token of the running execution.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
