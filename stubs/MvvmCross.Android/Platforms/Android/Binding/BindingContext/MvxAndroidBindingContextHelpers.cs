// Stands in for MvvmCross 6.4: MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContextHelpers (namespace MvvmCross.Platforms.Android.Binding.BindingContext).
using System;
using System.Collections.Generic;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>
    /// The binding context that is inflating a layout on this thread, if any.
    /// </summary>
    public static class MvxAndroidBindingContextHelpers
    {
        [ThreadStatic]
        private static Stack<IMvxAndroidBindingContext> _current;

        /// <summary>
        /// This stub reads a per-thread stack that only Push fills, while MvvmCross reads the
        /// binding context stack it resolves from its IoC container.
        /// </summary>
        public static IMvxAndroidBindingContext Current()
        {
            return _current != null && _current.Count > 0 ? _current.Peek() : null;
        }

        internal static IDisposable Push(IMvxAndroidBindingContext context)
        {
            var stack = _current ?? (_current = new Stack<IMvxAndroidBindingContext>());
            stack.Push(context);
            return new Popper(stack);
        }

        private sealed class Popper : IDisposable
        {
            private Stack<IMvxAndroidBindingContext> _stack;

            public Popper(Stack<IMvxAndroidBindingContext> stack)
            {
                _stack = stack;
            }

            public void Dispose()
            {
                if (_stack != null && _stack.Count > 0)
                {
                    _stack.Pop();
                }
                _stack = null;
            }
        }
    }
}
