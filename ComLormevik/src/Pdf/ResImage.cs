/*
 * Wraps the Java class com/lormevik/pdf/ResImage so managed code can create instances and read or
 * change their long field hand. A new object follows a fixed order: StartCreateInstance yields a
 * local reference, SetHandle adopts it, then FinishCreateInstance runs the Java no-argument
 * constructor.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Lormevik.Pdf
{
    /// <summary>
    /// DoNotGenerateAcw is set because this type only binds the existing Java class
    /// com/lormevik/pdf/ResImage.
    /// </summary>
    [Android.Runtime.Register("com/lormevik/pdf/ResImage", DoNotGenerateAcw=true)]
    public class ResImage : Java.Lang.Object
    {
        [Android.Runtime.Register("hand")]
        protected long Hand {
            get {
                // Each get reads the Java object's current value, so a change made by Java code is
                // seen at once.
                var __v = _members.InstanceFields.GetInt64Value ("hand.J", this);
                return __v;
            }
            set {
                try {
                    // The value is stored only in the Java field, so there is no managed copy to
                    // go stale.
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
        /// This wraps an existing Java reference without creating an object, and transfer decides
        /// how that reference is owned afterwards.
        /// </summary>
        protected ResImage (IntPtr javaReference, JniHandleOwnership transfer) : base (
            javaReference, transfer)
        {
        }

        static readonly JniPeerMembers _members = new Android. Runtime. XAPeerMembers("com/lormevik/pdf/ResImage", typeof (ResImage));
        [Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe ResImage () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (((Java.Lang.Object) this).Handle != IntPtr.Zero) return;
            try {
                JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
                // TransferLocalRef makes the wrapper take over the local reference from
                // StartCreateInstance. This must happen before FinishCreateInstance, which runs
                // the constructor on that object.
                SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            } finally {
            }
        }
    }
}
