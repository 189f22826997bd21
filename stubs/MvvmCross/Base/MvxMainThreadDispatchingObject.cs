// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxMainThreadDispatchingObject (namespace MvvmCross.Base).
using System;
using System.Threading.Tasks;

namespace MvvmCross.Base
{
    /// <summary>
    /// Gives subclasses InvokeOnMainThread through the current dispatcher. With no dispatcher
    /// (no setup ran) the action runs inline on the caller's thread.
    /// </summary>
    public abstract class MvxMainThreadDispatchingObject
    {
        private static IMvxMainThreadDispatcher CurrentDispatcher => MvxSingleton<IMvxMainThreadDispatcher>.Instance;

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            var dispatcher = CurrentDispatcher;
            if (dispatcher != null)
            {
                dispatcher.RequestMainThreadAction(action, maskExceptions);
            }
            else
            {
                MvxMainThreadDispatcher.ExceptionMaskedAction(action, maskExceptions);
            }
        }

        protected Task InvokeOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (CurrentDispatcher is IMvxMainThreadAsyncDispatcher asyncDispatcher)
            {
                return asyncDispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
            }
            InvokeOnMainThread(action, maskExceptions);
            return Task.CompletedTask;
        }
    }
}
