using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    /// <summary>
    /// Base of the caches whose state is only touched under one lock. The helpers run an action
    /// under that lock on the calling thread, on a pool thread, or on the calling thread when the
    /// lock is free right away and on a pool thread otherwise. Results go back to the UI through
    /// InvokeOnMainThread.
    /// </summary>
    public abstract class LockableObject : MvxMainThreadDispatchingObject
    {
        private readonly object _lock = new object();

        /// <summary>
        /// Runs action under the lock on the calling thread, waiting for the lock if needed.
        /// </summary>
        protected void RunSyncWithLock(Action action)
        {
            lock (_lock)
            {
                action();
            }
        }

        /// <summary>
        /// Runs action under the lock on a pool thread; the caller does not wait.
        /// </summary>
        protected Task RunAsyncWithLock(Action action)
        {
            return Task.Run(() => RunSyncWithLock(action));
        }

        /// <summary>
        /// Runs lockedAction under the lock and then afterLock (if any) outside it. When the lock
        /// can be taken at once both run on the calling thread; otherwise both run on a pool thread,
        /// so the caller never waits for the lock.
        /// </summary>
        protected void RunSyncOrAsyncWithLock(Action lockedAction, Action afterLock = null)
        {
            if (Monitor.TryEnter(_lock))
            {
                try
                {
                    lockedAction();
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
                afterLock?.Invoke();
            }
            else
            {
                Task.Run(() =>
                {
                    RunSyncWithLock(lockedAction);
                    afterLock?.Invoke();
                });
            }
        }
    }
}
