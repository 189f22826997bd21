// Stands in for Java.Interop.JavaObjectExtensions (JavaCast from the Java.Interop side). With no JVM
// a Java cast is a managed cast. Its receiver is Java.Lang.Object, so where Android.Runtime's
// JavaCast is imported as well this one is the closer match and no ambiguity arises.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult> (this Java.Lang.Object instance) where TResult : class, IJavaObject
        {
            return Android.Runtime.Extensions.JavaCast<TResult> (instance);
        }
    }
}
