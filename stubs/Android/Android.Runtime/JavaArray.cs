// Stands in for Mono.Android's Android.Runtime.JavaArray<T> (a Java array seen as a managed list).
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public static class JavaArray<T>
    {
        public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
        {
            object value = JniHandles.Get (handle);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                JniHandles.Delete (handle);
            if (value is IList<T> list)
                return new List<T> (list);
            return null;
        }

        public static IntPtr ToLocalJniHandle (IList<T> value)
        {
            if (value == null)
                return IntPtr.Zero;
            var copy = new T [value.Count];
            value.CopyTo (copy, 0);
            return JniHandles.NewLocal (copy);
        }
    }
}
