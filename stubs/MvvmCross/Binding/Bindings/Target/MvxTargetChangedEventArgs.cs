// Stands in for MvvmCross 6.4: MvvmCross.Binding.Bindings.Target.MvxTargetChangedEventArgs (namespace MvvmCross.Binding.Bindings.Target).
using System;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
