// Stands in for MvvmCross 6.4: MvvmCross.Base.MvxValueEventArgs<T> (namespace MvvmCross.Base).
using System;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
