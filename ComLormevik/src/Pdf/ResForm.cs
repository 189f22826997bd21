/*
 * Exposes the Java class com/lormevik/pdf/ResForm to managed code. A static JniPeerMembers
 * instance names the Java class, and every field access, class lookup and constructor call goes
 * through it. Hand reads and writes the Java long field hand directly, so each get or set is a JNI
 * call and nothing is cached on the managed side.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Lormevik.Pdf
{
    /// <summary>
    /// DoNotGenerateAcw stops the build from emitting a Java wrapper class, so
    /// com/lormevik/pdf/ResForm must already exist on the Java side.
    /// </summary>
    [Android.Runtime.Register("com/lormevik/pdf/ResForm", DoNotGenerateAcw=true)]
    public class ResForm : Java.Lang.Object
    {
        [Android.Runtime.Register("hand")]
        protected long Hand {
            get {
                // The key joins the field name with its JNI type code, J for a 64-bit long; it
                // must match the Java field's declared type or the lookup fails.
                var __v = _members.InstanceFields.GetInt64Value ("hand.J", this);
                return __v;
            }
            set {
                try {
                    _members.InstanceFields.SetValue ("hand.J", this, value);
                } finally {
                }
            }
        }
        internal static nint class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public override Java.Interop.JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override IntPtr ThresholdClass {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override global::System.Type ThresholdType {
            get {
                return _members.ManagedPeerType;
            }
        }
        /// <summary>
        /// The runtime calls this to wrap an existing Java object, and transfer says whether this
        /// wrapper takes over the given reference.
        /// </summary>
        protected ResForm (IntPtr javaReference, JniHandleOwnership transfer) : base (
            javaReference, transfer)
        {
        }

        static readonly JniPeerMembers _members = new Android. Runtime. XAPeerMembers("com/lormevik/pdf/ResForm", typeof (ResForm));
        [Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe ResForm () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A handle is already set when the Java side created the object and the runtime is
            // building its managed peer, so no second Java instance is made.
            if (((Java.Lang.Object) this).Handle != IntPtr.Zero) return;
            try {
                JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
                SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            } finally {
            }
        }

    }
}
