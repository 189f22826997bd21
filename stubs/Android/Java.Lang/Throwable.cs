// Stands in for Mono.Android's Java.Lang.Throwable (a Java exception seen from managed code).
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register ("java/lang/Throwable", DoNotGenerateAcw = true)]
    public partial class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        /// <summary>
        /// Makes a peer handle, not a Java object.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Throwable", typeof (Throwable));

        IntPtr handle;

        public Throwable ()
        {
            handle = JniHandles.NewPeer (this);
        }

        public Throwable (string message)
            : base (message)
        {
            handle = JniHandles.NewPeer (this);
        }

        public Throwable (string message, Throwable cause)
            : base (message, cause)
        {
            handle = JniHandles.NewPeer (this);
        }

        public Throwable (Throwable cause)
            : base (cause?.Message, cause)
        {
            handle = JniHandles.NewPeer (this);
        }

        public Throwable (IntPtr javaReference, JniHandleOwnership transfer)
        {
            handle = javaReference == IntPtr.Zero ? IntPtr.Zero : JniHandles.NewPeer (this);
        }

        public IntPtr Handle => handle;
        public JniObjectReference PeerReference => new JniObjectReference (handle, JniObjectReferenceType.Global);
        public virtual JniPeerMembers JniPeerMembers => _members;
        protected virtual IntPtr ThresholdClass => IntPtr.Zero;
        protected virtual Type ThresholdType => typeof (Throwable);

        public Throwable Cause => InnerException as Throwable;
        public virtual string LocalizedMessage => Message;

        public void PrintStackTrace ()
        {
            Console.Error.WriteLine (ToString ());
        }

        public static Throwable FromException (System.Exception e)
        {
            // Keeps only the message of a non-Throwable exception and loses its type, stack trace
            // and inner exception, where Mono.Android wraps the exception itself in a proxy
            // Throwable.
            return e as Throwable ?? new Throwable (e?.Message);
        }

        public void Dispose ()
        {
            if (handle != IntPtr.Zero) {
                JniHandles.DeletePeer (handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
