// Stands in for Mono.Android's Java.Lang exception classes: Exception, RuntimeException,
// IllegalStateException, IllegalArgumentException, SecurityException, InterruptedException, Error, OutOfMemoryError.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Each class only passes its message and cause up to Throwable, which gives it a peer handle
    /// of its own, not a Java object. Unlike Mono.Android, the classes below Exception have no
    /// (IntPtr, JniHandleOwnership) constructor. Several that Java can build with a cause take only
    /// a message here.
    /// </summary>
    [Register ("java/lang/Exception", DoNotGenerateAcw = true)]
    public class Exception : Throwable
    {
        public Exception () { }
        public Exception (string message) : base (message) { }
        public Exception (string message, Throwable cause) : base (message, cause) { }
        public Exception (Throwable cause) : base (cause) { }
        protected Exception (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
    }

    [Register ("java/lang/RuntimeException", DoNotGenerateAcw = true)]
    public class RuntimeException : Exception
    {
        public RuntimeException () { }
        public RuntimeException (string message) : base (message) { }
        public RuntimeException (string message, Throwable cause) : base (message, cause) { }
        public RuntimeException (Throwable cause) : base (cause) { }
    }

    [Register ("java/lang/IllegalStateException", DoNotGenerateAcw = true)]
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException () { }
        public IllegalStateException (string message) : base (message) { }
    }

    [Register ("java/lang/IllegalArgumentException", DoNotGenerateAcw = true)]
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException () { }
        public IllegalArgumentException (string message) : base (message) { }
    }

    [Register ("java/lang/SecurityException", DoNotGenerateAcw = true)]
    public class SecurityException : RuntimeException
    {
        public SecurityException () { }
        public SecurityException (string message) : base (message) { }
    }

    [Register ("java/lang/InterruptedException", DoNotGenerateAcw = true)]
    public class InterruptedException : Exception
    {
        public InterruptedException () { }
        public InterruptedException (string message) : base (message) { }
    }

    [Register ("java/lang/Error", DoNotGenerateAcw = true)]
    public class Error : Throwable
    {
        public Error () { }
        public Error (string message) : base (message) { }
    }

    [Register ("java/lang/OutOfMemoryError", DoNotGenerateAcw = true)]
    public class OutOfMemoryError : Error
    {
        public OutOfMemoryError () { }
        public OutOfMemoryError (string message) : base (message) { }
    }
}

namespace Java.Lang
{
    [Register ("java/lang/IndexOutOfBoundsException", DoNotGenerateAcw = true)]
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException () { }
        public IndexOutOfBoundsException (string message) : base (message) { }
    }

    [Register ("java/lang/NullPointerException", DoNotGenerateAcw = true)]
    public class NullPointerException : RuntimeException
    {
        public NullPointerException () { }
        public NullPointerException (string message) : base (message) { }
    }

    [Register ("java/lang/UnsupportedOperationException", DoNotGenerateAcw = true)]
    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException () { }
        public UnsupportedOperationException (string message) : base (message) { }
    }
}
