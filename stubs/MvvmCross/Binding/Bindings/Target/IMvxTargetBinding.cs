// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.IMvxTargetBinding (namespace MvvmCross.Binding.Bindings.Target).
using System;

namespace MvvmCross.Binding.Bindings.Target
{
    /// <summary>
    /// The view end of a binding: SetValue puts a source value on the view; ValueChanged reports
    /// a change made on the view (two-way bindings).
    /// </summary>
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        void SubscribeToEvents();

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }
}
