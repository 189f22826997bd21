// Stands in for Mono.Android's Android.Runtime.Extensions (JavaCast), RaiseThrowableEventArgs and
// AndroidEnvironment, and for the wrapper Mono.Android makes around a managed array passed as a Java object.
using System;
using Java.Interop;

namespace Android.Runtime
{
    public static class Extensions
    {
        /// <summary>With no JVM, a Java cast is a managed cast: the object is handed back as TResult or the cast fails.</summary>
        public static TResult JavaCast<TResult> (this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            if (instance is TResult result)
                return result;
            throw new InvalidCastException ("Unable to convert instance of type '" + instance.GetType ().FullName + "' to type '" + typeof (TResult).FullName + "'.");
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs (Exception exception)
        {
            Exception = exception;
        }

        public bool Handled { get; set; }
        public Exception Exception { get; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers the exception to the handlers; rethrows it when none handled it.</summary>
        public static void RaiseThrowable (Java.Lang.Throwable throwable)
        {
            var args = new RaiseThrowableEventArgs (throwable);
            UnhandledExceptionRaiser?.Invoke (null, args);
            if (!args.Handled)
                throw throwable;
        }
    }

    /// <summary>A managed array handed to Java where a single object is expected.</summary>
    internal sealed class JavaObjectArray : Java.Lang.Object
    {
        public JavaObjectArray (Java.Lang.Object[] items)
        {
            Items = items;
        }

        public Java.Lang.Object[] Items { get; }
    }
}
