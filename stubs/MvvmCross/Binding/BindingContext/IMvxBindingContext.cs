// Stands in for MvvmCross 6.4: MvvmCross.Binding.BindingContext.IMvxBindingContext (namespace MvvmCross.Binding.BindingContext).
using System;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    /// <summary>
    /// Holds a view's data context (its view model) and the bindings made against it.
    /// </summary>
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        event EventHandler DataContextChanged;

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void DelayBind(Action action);

        void ClearBindings(object target);

        void ClearAllBindings();
    }
}
