// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxMainThreadAsyncDispatcher (namespace MvvmCross.Base).
using System;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    /// <summary>
    /// The dispatcher of a headless run: there is no UI thread, so every "main-thread" action runs
    /// at once, synchronously, on the caller's thread. A platform dispatcher may override
    /// RequestMainThreadAction and IsOnMainThread.
    /// </summary>
    public class MvxMainThreadAsyncDispatcher : MvxMainThreadDispatcher, IMvxMainThreadAsyncDispatcher
    {
        public override bool IsOnMainThread => true;

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            ExceptionMaskedAction(action, maskExceptions);
            return true;
        }

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            try
            {
                RequestMainThreadAction(action, maskExceptions);
                return Task.CompletedTask;
            }
            catch (Exception exception)
            {
                return Task.FromException(exception);
            }
        }

        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            Task inner = null;
            await ExecuteOnMainThreadAsync(() => { inner = action(); }, maskExceptions).ConfigureAwait(false);
            if (inner == null)
            {
                return;
            }
            try
            {
                await inner.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                if (!maskExceptions)
                {
                    throw;
                }
                MvxLog.Instance.ErrorException("Exception masked during async dispatch", exception);
            }
        }
    }
}
