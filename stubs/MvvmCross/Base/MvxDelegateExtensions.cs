// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxDelegateExtensions (namespace MvvmCross.Base).
using System;

namespace MvvmCross.Base
{
    public static class MvxDelegateExtensions
    {
        /// <summary>
        /// Raises the event (when it has subscribers) with empty arguments.
        /// </summary>
        public static void Raise(this EventHandler eventHandler, object sender)
        {
            eventHandler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
