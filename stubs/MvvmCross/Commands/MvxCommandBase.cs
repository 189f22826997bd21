// Stands in for MvvmCross 6.4: MvvmCross.Commands.MvxCommandBase (namespace MvvmCross.Commands).
using System;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    /// <summary>
    /// CanExecuteChanged raised through the main-thread dispatcher (inline in a headless run).
    /// </summary>
    public abstract class MvxCommandBase : MvxMainThreadDispatchingObject
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// A command parameter of the wrong type (or null for a value type) is treated as default(T).
        /// </summary>
        protected static T ConvertParameter<T>(object parameter)
        {
            if (parameter is T typed)
            {
                return typed;
            }
            if (parameter != null)
            {
                try
                {
                    var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (parameter is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    {
                        return (T)Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception)
                {
                }
            }
            return default;
        }
    }
}
