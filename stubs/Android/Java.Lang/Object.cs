// Stands in for Mono.Android's Java.Lang.Object (the base of every bound Java class) and
// Java.Lang.IObject. With no JVM, an object's "Java peer" is a handle of its own in a table, so that a
// handle given out for it leads back to the same managed object.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    /// <summary>
    /// Gives each managed object a peer handle from JniHandles in place of a Java object; the
    /// handle is made in the constructor or in SetHandle and released by Dispose.
    /// </summary>
    public interface IObject : IJavaObject, IJavaPeerable
    {
    }

    [Register ("java/lang/Object", DoNotGenerateAcw = true)]
    public partial class Object : IObject
    {
        static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));

        IntPtr handle;

        public Object ()
        {
            handle = JniHandles.NewPeer (this);
        }

        public Object (IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle (handle, transfer);
        }

        public IntPtr Handle => handle;

        public JniObjectReference PeerReference => new JniObjectReference (handle, JniObjectReferenceType.Global);

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => typeof (Object);

        public Class Class => new Class (GetType ());

        /// <summary>Binds this object to a peer handle; a handed-over local handle is replaced by one of its own.</summary>
        protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                JniHandles.DeletePeer (handle);
            if (value == IntPtr.Zero) {
                handle = IntPtr.Zero;
                return;
            }
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0 || (transfer & JniHandleOwnership.TransferGlobalRef) != 0)
                JniHandles.Delete (value);
            handle = JniHandles.NewPeer (this);
        }

        public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            // A handle with no entry in the peer table gives null, where Mono.Android would build
            // a new managed wrapper for a live Java object.
            object value = JniHandles.Get (handle);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                JniHandles.Delete (handle);
            return value as T;
        }

        public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T> (handle, transfer);
        }

        public static Object GetObject (IntPtr handle, JniHandleOwnership transfer)
        {
            return GetObject<Object> (handle, transfer);
        }

        public virtual bool Equals (Object obj)
        {
            // Compares identity only here, unlike Mono.Android, where this calls the object's Java
            // equals method.
            return ReferenceEquals (this, obj);
        }

        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        protected virtual void Dispose (bool disposing)
        {
            if (handle != IntPtr.Zero) {
                JniHandles.DeletePeer (handle);
                handle = IntPtr.Zero;
            }
        }

        public static implicit operator Object (string value)
        {
            return value == null ? null : new String (value);
        }

        public static implicit operator Object (int value) => new Integer (value);
        public static implicit operator Object (long value) => new Long (value);
        public static implicit operator Object (bool value) => new Boolean (value);
        public static implicit operator Object (float value) => new Float (value);
        public static implicit operator Object (double value) => new Double (value);

        public static implicit operator Object (Object[] value)
        {
            return value == null ? null : new Android.Runtime.JavaObjectArray (value);
        }

        public static implicit operator Object (string[] value)
        {
            if (value == null)
                return null;
            var items = new Object [value.Length];
            for (int i = 0; i < value.Length; i++)
                items [i] = value [i] == null ? null : new String (value [i]);
            return new Android.Runtime.JavaObjectArray (items);
        }

        public static explicit operator string (Object value)
        {
            return value?.ToString ();
        }

        // Unboxing a boxed Java number or boolean, as Mono.Android's explicit conversions do.
        public static explicit operator bool (Object value) => ((Boolean) value).BooleanValue ();
        public static explicit operator int (Object value) => ((Number) value).IntValue ();
        public static explicit operator long (Object value) => ((Number) value).LongValue ();
        public static explicit operator float (Object value) => ((Number) value).FloatValue ();
        public static explicit operator double (Object value) => ((Number) value).DoubleValue ();
    }
}
