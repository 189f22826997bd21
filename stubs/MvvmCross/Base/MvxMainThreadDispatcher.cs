// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxMainThreadDispatcher (namespace MvvmCross.Base).
using System;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    /// <summary>
    /// Base of the main-thread dispatchers; the current one is MvxSingleton&lt;IMvxMainThreadDispatcher&gt;.Instance.
    /// </summary>
    public abstract class MvxMainThreadDispatcher : MvxSingleton<IMvxMainThreadDispatcher>, IMvxMainThreadDispatcher
    {
        /// <summary>
        /// Runs the action; with maskExceptions an exception is logged instead of thrown.
        /// </summary>
        public static void ExceptionMaskedAction(Action action, bool maskExceptions)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                if (!maskExceptions)
                {
                    throw;
                }
                MvxLog.Instance.ErrorException("Exception masked during dispatch", exception);
            }
        }

        public abstract bool RequestMainThreadAction(Action action, bool maskExceptions = true);

        public abstract bool IsOnMainThread { get; }
    }
}
