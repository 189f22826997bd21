/*
 * Binds the Java class com/lormevik/pdf/ResGState with the same pattern as ResForm. The static
 * _members holds the class binding, Hand maps to the long field hand, and the constructors either
 * wrap an existing Java reference or create a new Java object.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Lormevik.Pdf
{
    /// <summary>
    /// No wrapper Java class is generated because com/lormevik/pdf/ResGState is expected to exist
    /// already.
    /// </summary>
    [Android.Runtime.Register("com/lormevik/pdf/ResGState", DoNotGenerateAcw=true)]
    public class ResGState : Java.Lang.Object
    {
        [Android.Runtime.Register("hand")]
        protected long Hand {
            get {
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
        /// <summary>
        /// This is the raw JNI handle of the Java class, for code in this assembly that needs the
        /// class reference itself rather than an instance.
        /// </summary>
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
        /// <summary>
        /// ThresholdClass and ThresholdType both come from _members, so they name ResGState's own
        /// Java class and managed type even when the object is a managed subclass.
        /// </summary>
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
        protected ResGState (IntPtr javaReference, JniHandleOwnership transfer) : base (
            javaReference, transfer)
        {
        }

        /// <summary>
        /// This is built once per type from the Java class name and typeof(ResGState), and the
        /// class is found by that name, so renaming or moving the Java class breaks every member
        /// here.
        /// </summary>
        static readonly JniPeerMembers _members = new Android. Runtime. XAPeerMembers("com/lormevik/pdf/ResGState", typeof (ResGState));
        [Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe ResGState () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (((Java.Lang.Object) this).Handle != IntPtr.Zero) return;
            try {
                // Passing this.GetType() lets a managed subclass get a Java instance of its own
                // registered class rather than a plain ResGState.
                JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
                SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            } finally {
            }
        }

    }
}
